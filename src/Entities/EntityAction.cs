/*
 * Lists the actions an entity's move step can choose, with None as the default.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    public enum EntityAction { None, Hesitate, Advance, Retreat, Roam }
}
