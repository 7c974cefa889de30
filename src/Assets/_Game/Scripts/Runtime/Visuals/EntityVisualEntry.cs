/*
 * Pairs an entity name with the scene object that shows it.
 */
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Visuals
{
    [System.Serializable]
    public struct EntityVisualEntry
    {
        public string EntityName;
        public GameObject VisualObject;
    }
}
