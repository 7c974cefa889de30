/*
 * Implements a stage-based enemy that ignores the base clock-driven movement and runs entirely on
 * per-frame timers. Tick accumulates activation time, held back by camera use within a
 * threat-scaled safe window, and each time the random threshold is reached AdvanceStage reports
 * the new stage to the context. At MaxStage it jumps quietly to a random corridor and enters
 * ambush mode, where HandleAmbushLogic waits for the player to look or for patience to run out,
 * then hands the run to the context through TriggerSoltalioRun. The context reports the outcome
 * through OnAttackBlocked, which drains power and resets via ResetSoltalio, or through
 * OnAttackSuccessful.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using ZenleVia.Util.DevCon;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    public class SoltalioEntity : Entity
    {
        private static readonly DLogCategory SoltalioEntityCategory = new DLogCategory("SoltalioEntity", "#D6D9AE");

        // State & Timers
        private readonly SoltalioDefinition sDef;
        /// <summary>
        /// 0 at spawn; one above MaxStage while in ambush mode.
        /// </summary>
        private int currentStage = 0;
        /// <summary>
        /// Set from the start of a run until ResetSoltalio; Tick does nothing while it is true.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// Seconds of rest left after a reset; counted down before any other Tick logic.
        /// </summary>
        private float stunTimer = 0f;

        // Logic Trackers
        private float activationTimer = 0f;
        /// <summary>
        /// Seconds of activation time needed for the next stage, rerolled by ResetActivationTimer.
        /// </summary>
        private float activationThreshold;
        private float cameraUsageTimer = 0f;

        private readonly MapNode leftCorridor;
        private readonly MapNode rightCorridor;

        /// <summary>
        /// Corridor chosen at MaxStage; HandleAmbushLogic watches it and StartRunningAttack derives
        /// the side from it.
        /// </summary>
        private MapNode selectedCorridor;
        private float stealthTimer = 0f;

        // SoltalioEntity must ALWAYS tick to process its internal stage timers
        public override bool ShouldTickContinously => true;

        public SoltalioEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, MapNode returnRoom, IGameContext context = null)
            : base(definition, threatLevel, startRoom, returnRoom, context)
        {
            // The definition must be a SoltalioDefinition, otherwise sDef is null and the lines
            // below throw; the corridor lookups use the context already resolved by the base
            // constructor.
            sDef = definition as SoltalioDefinition;
            leftCorridor = this.context.GameMap[sDef.LeftCorridor];
            rightCorridor = this.context.GameMap[sDef.RightCorridor];

            // Needs sDef and ThreatLevel, both set by now, to roll the first threshold.
            ResetActivationTimer();
        }

        // Custom AI movement (Staying static in hallway)
        public override void MoveAI()
        {
        }

        public override void Tick()
        {
            // 1. Handle Sleep/Stun
            if (stunTimer > 0)
            {
                // Returning here means no activation time builds up while resting.
                stunTimer -= Time.deltaTime;
                return;
            }

            // 2. If running, logic is handled by Attack() coroutine
            if (isRunning)
                return;

            // 3. Stage 4: Ambush Mode
            if (currentStage > sDef.MaxStage)
            {
                // Checked before the ThreatLevel guard, so an ambush already under way continues
                // even if the level is set to 0.
                HandleAmbushLogic();
                return;
            }

            // 4. Standard Progression
            if (ThreatLevel <= 0)
                return; // Soltalio doesn't proceed until the player has set the AI to something non-zero

            if (context.IsCameraMonitorUp())
            {
                // Anti-Camping logic
                cameraUsageTimer += Time.deltaTime;
                // Mathf.Lerp clamps its ratio, so levels above MaxAILevel use MinCameraSafeTime.
                float safeTime = Mathf.Lerp(sDef.MaxCameraSafeTime, sDef.MinCameraSafeTime, ThreatLevel / sDef.MaxAILevel);

                // Once camera use exceeds the safe window, progress resumes at full rate even with
                // the monitor up; lowering the monitor resets the window.
                if (cameraUsageTimer > safeTime)
                    activationTimer += Time.deltaTime;
            }
            else
            {
                cameraUsageTimer = 0f;
                activationTimer += Time.deltaTime;
            }

            // Check Movement Threshold
            if (activationTimer >= activationThreshold)
            {
                AdvanceStage();
                // Rerolled after advancing so each stage gets its own random threshold.
                ResetActivationTimer();
                cameraUsageTimer = 0f;
            }
        }

        private void ResetActivationTimer()
        {
            activationTimer = 0f;

            // The division is floating-point because MaxAILevel is a float.
            float t = Mathf.Clamp01(ThreatLevel / sDef.MaxAILevel);
            activationThreshold = Mathf.Lerp(sDef.MaxActivationTime, sDef.MinActivationTime, t);
            // With the defaults the threshold spans 2 s (at MaxAILevel, 4 - 2) to 27 s (at level
            // 0, 25 + 2).
            activationThreshold += Random.Range(-sDef.ActivationVariance, sDef.ActivationVariance);
        }

        private void AdvanceStage()
        {
            currentStage++;

            // Capped so the context never receives a stage above MaxStage, even though
            // currentStage goes one higher.
            context.UpdateEntityState(this, Mathf.Min(currentStage, sDef.MaxStage));

            DLogger.LogDev($"<color=orange>[SOLTALIO MOVES]</color> Stage {currentStage}. Threshold was {activationThreshold:F1}s.", null, SoltalioEntityCategory);

            // The sound roll happens only below MaxStage, e.g. on stages 1 and 2 with the default
            // of 3.
            if (currentStage < sDef.MaxStage && Random.value < sDef.MoveSoundChance)
            {
                context.TriggerRandomSoundEffect(Definition.DefaultMoveAudioEntries, CurrentRoom);
            }

            // Transition to Hallway
            if (currentStage == sDef.MaxStage)
            {
                selectedCorridor = Random.value > 0.5f ? leftCorridor : rightCorridor;
                ChangeRoom(selectedCorridor, true);
                // The extra increment pushes currentStage past MaxStage so the next Tick enters
                // ambush mode; with MaxStage 3 the counter goes from 3 to 4.
                currentStage++;
            }
        }

        private void HandleAmbushLogic()
        {
            bool playerLooking = context.IsPlayerWatchingNode(selectedCorridor);

            if (stealthTimer < sDef.AmbushStartDelay)
            {
                stealthTimer += Time.deltaTime;
                return;
            }

            // Case A: Player looks -> Immediate Run
            if (playerLooking)
            {
                DLogger.LogDev("<color=orange>[SOLTALIO]</color> Visual confirm! Running now!", null, SoltalioEntityCategory);
                StartRunningAttack(true);
                return;
            }

            // Patience counts from the start of the ambush, so it includes AmbushStartDelay.
            float currentMaxTime = Mathf.Clamp(sDef.MaxStealthTime - (ThreatLevel * 0.5f), sDef.MinStealthTime, sDef.MaxStealthTime);

            // Case B: Patience Expired -> Blind Run
            if (stealthTimer >= currentMaxTime)
            {
                DLogger.LogDev("<color=orange>[SOLTALIO]</color> Patience lost! Running without visual confirm.", null, SoltalioEntityCategory);
                StartRunningAttack(false);
                return;
            }

            stealthTimer += Time.deltaTime;
        }

        private void StartRunningAttack(bool visualConfirm)
        {
            isRunning = true;
            // Cleared here so a later ambush starts its delay from zero.
            stealthTimer = 0f;

            // Any corridor other than the left one is reported as the right side.
            bool isLeft = selectedCorridor == leftCorridor;
            float time = visualConfirm ? sDef.VisualArriveTime : sDef.NonVisualArriveTime;

            context.TriggerSoltalioRun(this, isLeft, time, visualConfirm);
        }

        // Called by AttackDoor coroutine if successful
        public void OnAttackBlocked()
        {
            int drainAmount = sDef.BasePowerDrain + (ThreatLevel / sDef.PowerDrainDivisor);
            context.DrainPower(drainAmount);

            DLogger.LogDev($"{Name} blocked! Drained {drainAmount}% power.", null, SoltalioEntityCategory);

            // Reset immediately on block
            ResetSoltalio();
        }

        // Called by ForceReset if attack succeeded (Game Over interrupted)
        public void OnAttackSuccessful()
        {
            // Hard reset nodes to Start
            OnEnterRoot();
        }

        /// <summary>
        /// Returns the entity to its resting state; Tick stays stalled until the stun computed here
        /// runs out.
        /// </summary>
        private void ResetSoltalio()
        {
            isRunning = false;
            stealthTimer = 0f;

            // Reset Stage
            currentStage = Random.value > sDef.ResetToStage1Chance ? 0 : 1;
            // The stage is 1 when Random.value is at or below ResetToStage1Chance, otherwise 0.
            context.UpdateEntityState(this, currentStage);

            // Return to WC (or definition start)
            ChangeRoom(ReturnRoom, true);

            // Recalculate Stun
            float t = Mathf.Lerp(sDef.MaxStunTime, sDef.MinStunTime, ThreatLevel / sDef.MaxAILevel);
            // Float Range includes both ends: at threat 0 with the defaults t is 20, so the stun
            // lasts 20 to 25 s.
            stunTimer = Random.Range(t, t + sDef.StunVariance);

            // Rerolled with the current ThreatLevel, which may have changed since the last
            // threshold.
            ResetActivationTimer();
            cameraUsageTimer = 0f;

            DLogger.LogDev($"{Name} reset to start. Resting for {stunTimer:F1}s.", null, SoltalioEntityCategory);
        }
    }

}
