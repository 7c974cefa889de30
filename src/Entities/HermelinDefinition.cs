/*
 * Definition for the Hermelin entity: holds its trap timing settings and builds a HermelinEntity
 * whose start room also serves as its return room.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    [CreateAssetMenu(fileName = "HermelinDefinition", menuName = "FNHBM/Entities/Hermelin")]
    public class HermelinDefinition : EntityDefinition
    {
        private static readonly DLogCategory HermelinDefinitionCategory = new DLogCategory("HermelinDefinition", "#8A8E80");

        // --- Hermelin Specific Config ---
        [Header("Trap Settings")]
        [field: SerializeField] public float MaxStareTime { get; private set; } = 1.367f; // 41/30 fps
        [field: SerializeField] public float SummonCheckInterval { get; private set; } = 0.1f;
        [field: SerializeField, Range(0f, 1f)] public float SummonChancePerCheck { get; private set; } = 0.1f;

        public override Entity MakeEntity(EntityEntry entry, GameMap gameMap)
        {
            MapNode room = gameMap[entry.StartRoomName];

            if (room == null)
            {
                DLogger.LogDevError($"Start room '{entry.StartRoomName}' not found for {entry.Name}", null, HermelinDefinitionCategory);
                return null;
            }

            // ReturnRoomName is never looked up; the start room is passed for both rooms, so the
            // entity's ReturnRoom equals its StartRoom.
            HermelinEntity entity = new HermelinEntity(entry.Definition, entry.Aggressiveness, room, room);

            foreach (string roomName in entry.ForbiddenRooms)
            {
                entity.AddForbiddenRoom(roomName);
            }

            if (entry.AggressivenessIncreases != null)
                entity.SetDifficultySchedule(entry.AggressivenessIncreases);

            return entity;

        }

        private void OnValidate()
        {
            // Keeps the serialized ReturnRoomName in step with StartRoomName whenever the asset is
            // validated, matching what MakeEntity uses.
            ReturnRoomName = StartRoomName;
        }

    }

}
