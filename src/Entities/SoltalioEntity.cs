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
        private readonly SoltalioDefinition bDef;
        private int currentStage = 0;
        private bool isRunning = false;
        private float stunTimer = 0f;

        // Logic Trackers
        private float activationTimer = 0f;
        private float activationThreshold;
        private float cameraUsageTimer = 0f;

        private readonly MapNode leftCorridorFar;
        private readonly MapNode rightCorridorFar;

        private MapNode selectedCorridor;
        private float stealthTimer = 0f;

        // SoltalioEntity must ALWAYS tick to process its internal stage timers
        public override bool ShouldTickContinously => true;

        public SoltalioEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, MapNode returnRoom, IGameContext context = null)
            : base(definition, threatLevel, startRoom, returnRoom, context)
        {
            bDef = definition as SoltalioDefinition;
            leftCorridorFar = this.context.GameMap[bDef.LeftCorridor];
            rightCorridorFar = this.context.GameMap[bDef.RightCorridor];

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
                stunTimer -= Time.deltaTime;
                return;
            }

            // 2. If running, logic is handled by Attack() coroutine
            if (isRunning)
                return;

            // 3. Stage 4: Ambush Mode
            if (currentStage > bDef.MaxStage)
            {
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
                float safeTime = Mathf.Lerp(bDef.MaxCameraSafeTime, bDef.MinCameraSafeTime, ThreatLevel / bDef.MaxAILevel);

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
                ResetActivationTimer();
                cameraUsageTimer = 0f;
            }
        }

        private void ResetActivationTimer()
        {
            activationTimer = 0f;

            float t = Mathf.Clamp01(ThreatLevel / bDef.MaxAILevel);
            activationThreshold = Mathf.Lerp(bDef.MaxActivationTime, bDef.MinActivationTime, t);
            activationThreshold += Random.Range(-bDef.ActivationVariance, bDef.ActivationVariance);
        }

        private void AdvanceStage()
        {
            currentStage++;

            context.UpdateEntityState(this, Mathf.Min(currentStage, bDef.MaxStage));

            DLogger.LogDev($"<color=orange>[SOLTALIO MOVES]</color> Stage {currentStage}. Threshold was {activationThreshold:F1}s.", null, SoltalioEntityCategory);

            if (currentStage < bDef.MaxStage && Random.value < bDef.MoveSoundChance)
            {
                context.TriggerRandomSoundEffect(Definition.DefaultMoveAudioEntries, CurrentRoom);
            }

            // Transition to Hallway
            if (currentStage == bDef.MaxStage)
            {
                selectedCorridor = Random.value > 0.5f ? leftCorridorFar : rightCorridorFar;
                ChangeRoom(selectedCorridor, true);
                currentStage++;
            }
        }

        private void HandleAmbushLogic()
        {
            bool playerLooking = context.IsPlayerWatchingNode(selectedCorridor);

            if (stealthTimer < bDef.AmbushStartDelay)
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

            float currentMaxTime = Mathf.Clamp(bDef.MaxStealthTime - (ThreatLevel * 0.5f), bDef.MinStealthTime, bDef.MaxStealthTime);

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
            stealthTimer = 0f;

            bool isLeft = selectedCorridor == leftCorridorFar;
            float time = visualConfirm ? bDef.VisualArriveTime : bDef.NonVisualArriveTime;

            context.TriggerSoltalioRun(this, isLeft, time, visualConfirm);
        }

        // Called by AttackDoor coroutine if successful
        public void OnAttackBlocked()
        {
            int drainAmount = bDef.BasePowerDrain + (ThreatLevel / bDef.PowerDrainDivisor);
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

        private void ResetSoltalio()
        {
            isRunning = false;
            stealthTimer = 0f;

            // Reset Stage
            currentStage = Random.value > bDef.ResetToStage1Chance ? 0 : 1;
            context.UpdateEntityState(this, currentStage);

            // Return to WC (or definition start)
            ChangeRoom(ReturnRoom, true);

            // Recalculate Stun
            float t = Mathf.Lerp(bDef.MaxStunTime, bDef.MinStunTime, ThreatLevel / bDef.MaxAILevel);
            stunTimer = Random.Range(t, t + bDef.StunVariance);

            ResetActivationTimer();
            cameraUsageTimer = 0f;

            DLogger.LogDev($"{Name} reset to start. Resting for {stunTimer:F1}s.", null, SoltalioEntityCategory);
        }
    }

}
