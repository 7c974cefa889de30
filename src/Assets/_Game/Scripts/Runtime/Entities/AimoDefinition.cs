/*
 * Builds an AimoEntity from an EntityEntry by resolving the entry's room names against the
 * GameMap, and holds the tuning values that the entity reads while it runs. These values cover the
 * advance chance, how far back a blocked Aimo searches, the weighted retreat thresholds and the
 * delay before its jumpscare. MakeEntity logs a dev error and returns null when the start or
 * return room cannot be resolved. An unset secondary return room is simply passed on as null.
 * Forbidden rooms and the aggressiveness schedule are applied to the new entity after it is
 * constructed.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    public class AimoDefinition : EntityDefinition
    {
        private static readonly DLogCategory AimoDefinitionCategory = new DLogCategory(nameof(AimoDefinition), "#C6D2C4");

        [field: SerializeField] public string SecondaryReturnRoomName { get; private set; }

        [Header("AI Behavior")]
        [field: SerializeField, Range(0, 1)] public float AdvanceChance { get; private set; } = 0.9f;

        [Header("Retreat Logic (On Door Blocked)")]
        [field: SerializeField, Tooltip("How many rooms back to search for a retreat spot")]
        public int RetreatSearchDepth { get; private set; } = 3;
        [field: SerializeField, Range(0, 1), Tooltip("Chance to pick the nearest room (Option 0)")]
        public float RetreatNearChance { get; private set; } = 0.25f;
        /// <summary>
        /// Compared against the same roll as RetreatNearChance, so the middle room's real
        /// probability is this value minus the near chance: with defaults, 0.5 - 0.25 = 0.25, and
        /// the remaining 0.5 goes to the furthest room.
        /// </summary>
        [field: SerializeField, Range(0, 1), Tooltip("Threshold for picking the middle room (Option 1)")]
        public float RetreatMidThreshold { get; private set; } = 0.5f;

        [Header("Jumpscare Settings")]
        [field: SerializeField] public float MonitorDownDelay { get; private set; } = 0.5f;

        public override Entity MakeEntity(EntityEntry entry, GameMap gameMap)
        {
            MapNode startRoom = gameMap[entry.StartRoomName];
            if (startRoom == null)
            {
                DLogger.LogDevError($"Start room '{entry.StartRoomName}' not found for {entry.Name}", category: AimoDefinitionCategory);
                return null;
            }

            MapNode returnRoom = gameMap[entry.ReturnRoomName];
            if (returnRoom == null)
            {
                DLogger.LogDevError($"Return not found for {entry.Name}", category: AimoDefinitionCategory);
                return null;
            }

            MapNode secondaryReturnRoom = null;
            // An empty or null name skips the lookup entirely, and the entity receives null for
            // its secondary return room.
            if(!string.IsNullOrEmpty(SecondaryReturnRoomName))
                secondaryReturnRoom = gameMap[SecondaryReturnRoomName];

            AimoEntity entity = new AimoEntity(entry.Definition, entry.Aggressiveness, startRoom, returnRoom, secondaryReturnRoom);
            foreach (string roomName in entry.ForbiddenRooms)
            {
                entity.AddForbiddenRoom(roomName);
            }

            // The schedule is applied only when the array exists, so an entry without one keeps
            // the aggressiveness it was constructed with.
            if (entry.AggressivenessIncreases != null)
            {
                entity.SetDifficultySchedule(entry.AggressivenessIncreases);
            }
            return entity;
        }
    }
}
