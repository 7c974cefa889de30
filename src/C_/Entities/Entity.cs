using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    public enum EntityAction { Hesitate, Advance, Retreat, Roam }
}
