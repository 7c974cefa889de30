/*
 * Pairs a room name with its camera's UI button, set in the Inspector.
 */
using System;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    [Serializable]
    public struct CameraMapEntry
    {
        public string RoomName;
        public Button CameraButton;
    }
}
