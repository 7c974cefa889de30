/*
 * Defines the serialized per-night configuration of one entity: its definition asset, its starting
 * aggressiveness and an optional schedule of aggressiveness changes keyed by hour. The name and
 * room properties read through to the definition. When no definition is assigned, they fall back
 * to placeholder strings or an empty array, using Unity's object-to-bool check.
 */
using System;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    [Serializable]
    public struct EntityEntry
    {
        public readonly string Name => Definition ? Definition.EntityName : "Unnamed Entity";
        public EntityDefinition Definition;
        public int Aggressiveness;

        public readonly string StartRoomName => Definition ? Definition.StartRoomName : "UndefinedRoom";
        public readonly string ReturnRoomName => Definition ? Definition.ReturnRoomName : "UndefinedRoom";
        public readonly string[] ForbiddenRooms => Definition ? Definition.ForbiddenRooms : Array.Empty<string>();

        /// <summary>
        /// Each entry sets a new base aggressiveness for a given Hour. The entries are handed
        /// unchanged to the entity's SetDifficultySchedule.
        /// </summary>
        [Serializable]
        public struct AggressivenessIncreaseEntry
        {
            public int Hour;
            public int NewBaseAggressiveness;
        }
        public AggressivenessIncreaseEntry[] AggressivenessIncreases;
    }
}
