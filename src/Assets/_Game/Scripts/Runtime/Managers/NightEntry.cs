/*
 * Serializable per-night setup: which entities take part, how many hours the night lasts, and how
 * many seconds each hour takes.
 */
using ZenleVia.Logging;
using UnityEngine;
using System;
using UnityEngine.UI;
using ZenleVia.Utils;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Visuals;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    [Serializable]
    public struct NightEntry
    {
        public EntityEntry[] Entities;
        public int Hours;
        public float HourDurationSeconds;
    }
}
