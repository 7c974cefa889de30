/*
 * Tuning asset for the Soltalio entity, whose timers read these values every frame. MakeEntity
 * builds a SoltalioEntity with the start room as both start and return room, and OnValidate keeps
 * ReturnRoomName equal to StartRoomName to match. Activation, camera-safe and stun times are
 * interpolated by ThreatLevel / MaxAILevel, from the Max value at level 0 to the Min value at
 * MaxAILevel.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    [CreateAssetMenu(fileName = "SoltalioDefinition", menuName = "FNHBM/Entities/SoltalioDefinition")]
    public class SoltalioDefinition : EntityDefinition
    {
        private static readonly DLogCategory SoltalioDefinitionCategory = new DLogCategory("SoltalioDefinition", "#171409");

        // --- Specific Configuration ---

        [Header("Audio Settings")]
        [field: SerializeField] public AudioResource RunAudio { get; private set; }
        [field: SerializeField] public AudioResource StealthAudio { get; private set; }

        [Header("Room Settings")]
        [field: SerializeField] public string LeftCorridor { get; private set; } = "LeftCorridorNear";
        [field: SerializeField] public string RightCorridor { get; private set; } = "RightCorridorNear";
        [field: SerializeField] public string HallwayRoomName { get; private set; } = "Hall";
        [field: SerializeField, Range(0f, 1f)] public float MoveSoundChance { get; private set; } = 0.3f;

        [Header("Stage & Activation Settings")]
        [field: SerializeField] public int MaxStage { get; private set; } = 3;
        /// <summary>
        /// At threat 10 with MaxAILevel 20 the activation time is Lerp(25, 4, 0.5) = 14.5 s, then
        /// shifted by up to ±ActivationVariance.
        /// </summary>
        [field: SerializeField] public float MaxActivationTime { get; private set; } = 25f;
        [field: SerializeField] public float MinActivationTime { get; private set; } = 4f;
        [field: SerializeField] public float ActivationVariance { get; private set; } = 2f;

        [Header("Anti-Camping (Camera Watch)")]
        [field: SerializeField] public float MaxCameraSafeTime { get; private set; } = 8f;
        [field: SerializeField] public float MinCameraSafeTime { get; private set; } = 2f;

        [Header("Ambush / Stealth Settings")]
        [field: SerializeField] public float MaxStealthTime { get; private set; } = 20f;
        [field: SerializeField] public float MinStealthTime { get; private set; } = 5f;
        /// <summary>
        /// Seconds in the corridor before the player's view is checked; the same timer continues
        /// into the patience count.
        /// </summary>
        [field: SerializeField] public float AmbushStartDelay { get; private set; } = 0.5f;

        [Header("Attack Settings")]
        [field: SerializeField] public float VisualArriveTime { get; private set; } = 2.5f;
        [field: SerializeField] public float NonVisualArriveTime { get; private set; } = 1.0f;

        [Header("Punishment & Reset")]
        [field: SerializeField] public int BasePowerDrain { get; private set; } = 1;
        /// <summary>
        /// Drain is BasePowerDrain + ThreatLevel / PowerDrainDivisor in integer division, e.g. 1 +
        /// 10 / 4 = 3; the divisor must not be zero.
        /// </summary>
        [field: SerializeField] public int PowerDrainDivisor { get; private set; } = 4;
        /// <summary>
        /// The stun base is Lerp(Max, Min, threat ratio), then a random value up to StunVariance
        /// above it: threat 10 of 20 gives 12.5 to 17.5 s.
        /// </summary>
        [field: SerializeField] public float MaxStunTime { get; private set; } = 20f;
        [field: SerializeField] public float MinStunTime { get; private set; } = 5f;
        [field: SerializeField] public float StunVariance { get; private set; } = 5f;
        /// <summary>
        /// Probability that a reset lands on stage 1 instead of stage 0.
        /// </summary>
        [field: SerializeField, Range(0f, 1f)] public float ResetToStage1Chance { get; private set; } = 0.5f;

        [Header("Global Constants")]
        [field: SerializeField] public float MaxAILevel { get; private set; } = 20f;

        public override Entity MakeEntity(EntityEntry entry, GameMap gameMap)
        {
            MapNode room = gameMap[entry.StartRoomName];

            if (room == null)
            {
                DLogger.LogDevError($"Start room '{entry.StartRoomName}' not found for {entry.Name}", null, SoltalioDefinitionCategory);
                return null;
            }

            SoltalioEntity entity = new SoltalioEntity(entry.Definition, entry.Aggressiveness, room, room);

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
            ReturnRoomName = StartRoomName;
        }

    }

}
