/*
 * Drives an entity that freezes while the player's camera shows its room, usually advances, and
 * retreats a random distance when a door blocks it. When it is blocked, it walks back along the
 * first back-link of each room to collect up to RetreatSearchDepth candidates. It then picks the
 * near, middle or far candidate from one random roll checked against the definition's thresholds.
 * On reaching the root room, it moves there and starts a coroutine on the context. That coroutine
 * waits for the camera monitor to go down, waits the configured delay, and then reports a
 * jumpscare. All tuning comes from the AimoDefinition cast in the constructor.
 */
using System.Collections;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    public class AimoEntity : Entity
    {
        private static readonly DLogCategory AimoEntityCategory = new DLogCategory(nameof(AimoEntity), "#90C1D3");

        private readonly AimoDefinition aDef;

        public AimoEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, MapNode returnRoom, MapNode secondaryReturnRoom, IGameContext context = null)
            : base(definition, threatLevel, startRoom, returnRoom, context)
        {
            // The definition must be an AimoDefinition, because every decision below reads aDef,
            // and an `as` cast yields null for any other type.
            aDef = definition as AimoDefinition;
        }

        /// <summary>
        /// Returning before base.MoveAI skips this movement tick entirely, so Aimo stays in its
        /// room for every tick in which the player's camera points at that room.
        /// </summary>
        public override void MoveAI()
        {
            // Aimo pauses if watched
            if (context.IsPlayerWatchingNode(CurrentRoom))
            {
                DLogger.LogDev($"<color=purple>[AIMO]</color> {Name} hesitates because the player is watching.", category: AimoEntityCategory);
                return;
            }
            base.MoveAI();
        }

        protected override EntityAction DecideNextAction()
        {
            // Random.value lies in 0..1, so the default of 0.9 means about nine advances for every
            // roam.
            if (Random.value < aDef.AdvanceChance)
                return EntityAction.Advance;
            return EntityAction.Roam;
        }

        protected override void OnDoorBlocked()
        {
            // Retreat logic
            if (CurrentRoom.BackLinks == null || CurrentRoom.BackLinks.Count == 0)
            {
                // With no back-link to retreat along, the base blocked behaviour takes over, which
                // the log describes as a reset to the start room.
                DLogger.LogDevWarning($"{Name} blocked at {CurrentRoom.Name} but has no path back! Resetting to start.", category: AimoEntityCategory);
                base.OnDoorBlocked();
                return;
            }

            // Build a list of candidates going back up to N steps
            var candidates = new System.Collections.Generic.List<MapNode>();
            MapNode currentCandidate = CurrentRoom;

            // The loop runs exactly RetreatSearchDepth times. If the chain of back-links ends
            // early, currentCandidate stops moving and the same room is added again. For example,
            // with a depth of 3 and only one room behind, the list becomes [A, A, A].
            for (int i = 0; i < aDef.RetreatSearchDepth; i++)
            {
                if (currentCandidate.BackLinks != null && currentCandidate.BackLinks.Count > 0)
                {
                    currentCandidate = currentCandidate.BackLinks[0];
                }

                candidates.Add(currentCandidate);
            }

            // Weighted selection with the default settings
            // 25% Chance: Near (Index 0)
            // 25% Chance: Mid (Index 1 - if exists)
            // 50% Chance: Far (Index Last)

            float roll = Random.value;
            MapNode retreatTarget;

            // Example with the defaults: a roll of 0.1 picks index 0, a roll of 0.4 picks index 1,
            // and a roll of 0.7 picks the last entry. With only one candidate, rolls from 0.25 to
            // 0.5 also fall through to the last entry, which is index 0.
            if (roll < aDef.RetreatNearChance && candidates.Count > 0)
            {
                retreatTarget = candidates[0]; // Nearest
            }
            else if (roll < aDef.RetreatMidThreshold && candidates.Count > 1)
            {
                retreatTarget = candidates[1]; // Middle
            }
            else
            {
                retreatTarget = candidates[^1]; // Furthest
            }

            ChangeRoom(retreatTarget, true);
            DLogger.LogDev($"<color=purple>[AIMO]</color> {Name} blocked. Retreated to {retreatTarget.Name}.", category: AimoEntityCategory);
            context.NotifyEntityBlocked(this);
        }

        protected override void OnEnterRoot()
        {
            // Aimo is placed in the root room before the coroutine starts, so it occupies that
            // room for the whole wait.
            ChangeRoom(context.GameMap.Root, true);

            DLogger.LogDev($"<color=purple>[AIMO]</color> {Name} has entered the root room. Triggering special event!", category: AimoEntityCategory);
            context.RunCoroutine(WaitForMonitorDownCoroutine());
        }

        /// <summary>
        /// The coroutine polls the monitor once per frame. Doors and power are never checked, so
        /// only lowering the camera starts the countdown. The coroutine runs on the context, so
        /// stopping the context's coroutines cancels a pending jumpscare.
        /// </summary>
        private IEnumerator WaitForMonitorDownCoroutine()
        {
            // 1. Wait until Camera goes down
            while (context.IsCameraMonitorUp())
            {
                yield return null; // Wait a frame
            }

            // 2. Wait the configured delay
            yield return new WaitForSeconds(aDef.MonitorDownDelay);

            // 3. Trigger the jumpscare REGARDLESS of power/door state.
            DLogger.LogDev($"<color=purple>[AIMO]</color> {Name} notices the monitor is down and proceeds to move.", category: AimoEntityCategory);
            // In FNHBMManager this also clears isNightActive, which halts movement, power drain
            // and the hour clock.
            context.NotifyEntityJumpscare(this);
        }
    }
}
