/*
 * Editor asset that configures an entity and builds its runtime Entity. MakeEntity resolves the
 * start and return rooms named in an EntityEntry through the GameMap indexer, logs and returns
 * null if either is missing, then copies the entry's forbidden rooms and hourly aggressiveness
 * schedule onto a new base Entity. Subclasses override MakeEntity to build specialised entities.
 * The nested AudioEntry and MoveAudioEntry structs hold sound settings exposed through the
 * definition's properties.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    [CreateAssetMenu(fileName = "EntityDefinition", menuName = "FNHBM/Entity Definition")]
    public class EntityDefinition : ScriptableObject
    {
        private static readonly DLogCategory EntityDefinitionCategory = new DLogCategory("EntityDefinition", "#03E286");

        [field: SerializeField] public string EntityName { get; protected set; }
        [field: SerializeField] public string StartRoomName { get; protected set; } // Where they spawn (Left/Right Far)
        [field: SerializeField] public string ReturnRoomName { get; protected set; } // Where they go after getting blocked
        [field: SerializeField] public string[] ForbiddenRooms { get; protected set; } // Rooms the entity is not allowed to enter

        [field: Header("Jumpscare")]
        [field: SerializeField] public JumpscareDefinition Jumpscare { get; protected set; } = null;

        /// <summary>
        /// Reads room names, aggressiveness and forbidden rooms from the entry rather than from
        /// this asset's own fields, and hands entry.Definition to the new entity.
        /// </summary>
        public virtual Entity MakeEntity(EntityEntry entry, GameMap gameMap)
        {
            MapNode room = gameMap[entry.StartRoomName];

            if (room == null)
            {
                DLogger.LogDevError($"Start room '{entry.StartRoomName}' not found for {entry.Name}", null, EntityDefinitionCategory);
                return null;
            }

            MapNode returnRoom = gameMap[entry.ReturnRoomName];

            if (returnRoom == null)
            {
                DLogger.LogDevError($"Return room '{ReturnRoomName}' not found for {entry.Name}", null, EntityDefinitionCategory);
                return null;
            }

            Entity entity = new Entity(entry.Definition, entry.Aggressiveness, room, returnRoom);

            foreach (string roomName in entry.ForbiddenRooms)
            {
                entity.AddForbiddenRoom(roomName);
            }

            // The schedule is optional; without it the entity keeps entry.Aggressiveness until
            // something else changes it.
            if (entry.AggressivenessIncreases != null)
                entity.SetDifficultySchedule(entry.AggressivenessIncreases);

            return entity;
        }

        [Serializable]
        public struct AudioEntry
        {
            [Range(0f, 1f)] public float Volume;
            public Vector2 PitchRange;
            [Tooltip("The max allowed depth (nodes away from root) the sound can be heard from")] public int MaxDepth;
            public AudioResource Audio;

            /// <summary>
            /// Zero volume and no clip; any entry with null Audio and Volume 0 compares equal to
            /// it, whatever its pitch range or depth.
            /// </summary>
            public static AudioEntry Empty => new AudioEntry() { Volume = 0f, Audio = null };

            public static bool operator ==(AudioEntry a, AudioEntry b)
            {
                // Equality looks only at Audio and Volume; PitchRange and MaxDepth are ignored,
                // and GetHashCode combines the same two fields so hashing agrees with equality.
                return a.Audio == b.Audio && a.Volume == b.Volume;
            }

            public static bool operator !=(AudioEntry a, AudioEntry b)
            {
                return !(a == b);
            }

            public readonly override bool Equals(object obj)
            {
                if (obj is AudioEntry other)
                {
                    if (Audio == other.Audio && Volume == other.Volume)
                        return true;
                }

                return false;
            }

            public readonly override int GetHashCode()
            {
                return HashCode.Combine(Audio, Volume);
            }
        }

        [Header("Movement Audio")]
        [field: SerializeField] public MoveAudioEntry[] MoveToAudioEntries { get; protected set; } = Array.Empty<MoveAudioEntry>();
        [field: SerializeField] public MoveAudioEntry[] MoveFromAudioEntries { get; protected set; } = Array.Empty<MoveAudioEntry>();
        [field: SerializeField] public AudioEntry[] DefaultMoveAudioEntries { get; protected set; } = Array.Empty<AudioEntry>();

        [Header("Misc Audio")]
        [field: SerializeField] public AudioEntry[] DoorThudAudioEntries { get; protected set; } = Array.Empty<AudioEntry>();

        [Serializable]
        public struct MoveAudioEntry
        {
            public string RoomName;
            public AudioEntry[] MoveAudioEntries;
        }
    }
}
