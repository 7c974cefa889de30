/*
 * Pairs an entity name with one scene object per stage, so each stage index has its own object.
 */
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Visuals
{
    [System.Serializable]
    public struct StatefulEntityVisualEntry
    {
        public string EntityName;
        [Tooltip("Index 0 = Stage 0, Index 1 = Stage 1, etc.")]
        public GameObject[] StageObjects;
    }
}
