/*
 * Runs an entity that never walks the map and instead reacts each frame to the camera monitor.
 * While the player watches its start room on camera, it rolls a chance to be summoned at a fixed
 * interval. Once summoned, lowering the monitor puts it in the map's root node. From there,
 * raising the monitor sends it to its return room, and keeping the monitor down long enough
 * triggers a jumpscare followed by the same reset.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    public class HermelinEntity : Entity
    {
        /// <summary>
        /// Supplies the summon interval, the summon chance and the maximum stare time.
        /// </summary>
        readonly HermelinDefinition hDef;
        static readonly DLogCategory HermelinEntityCategory = new("HermelinEntity", "#4969A8");

        public HermelinEntity(EntityDefinition definition, int threatLevel, MapNode startRoom, MapNode returnRoom, IGameContext context = null) : 
            base(definition, threatLevel, startRoom, returnRoom, context) 
        {
            hDef = definition as HermelinDefinition;
        }

        public override bool ShouldTickContinously => true;

        /// <summary>
        /// Phase state: neither flag means waiting, isSummoned means armed, isInBedroom means
        /// standoff; SpawnInBedroom and ResetEntity keep at most one true.
        /// </summary>
        bool isSummoned = false;
        bool isInBedroom = false;
        
        float stareTimer = 0f;
        float summonCheckTimer = 0f;

        /// <summary>
        /// Monitor state from the previous Tick, used to catch the frame the monitor goes from up
        /// to down.
        /// </summary>
        bool wasMonitorUpLastFrame = false;

        public override void MoveAI() {} // No movement logic

        public override void Tick()
        {
            // Zero or below disables the entity, and its timers keep their current values.
            if (ThreatLevel <= 0)
                return;

            bool isMonitorUp = context.IsCameraMonitorUp();

            if (isInBedroom)
                HandleBedroomStare(isMonitorUp);
            else
                HandleSummon(isMonitorUp, Time.deltaTime);

            // Stored only after the handlers run, so HandleSummon compares this frame with the
            // previous one.
            wasMonitorUpLastFrame = isMonitorUp;
        }

        // Phase 1: Waiting to be summoned
        void HandleSummon(bool isMonitorUp, float dt)
        {
            // CHECK FOR TRAP: Camera just went down while summoned
            if (isSummoned && wasMonitorUpLastFrame && !isMonitorUp)
            {
                SpawnInBedroom();
                return; 
            }

            // Once armed, the entity makes no further rolls and only waits for the monitor to
            // drop.
            if (isSummoned)
                return;

            // Example: with an interval of 2 and a chance of 0.25, each unbroken 2 seconds of
            // watching gives one roll at 25%. Looking away or lowering the monitor sets the timer
            // back to zero.
            if (isMonitorUp && context.IsPlayerWatchingNode(StartRoom))
            {
                summonCheckTimer += dt;
                if (summonCheckTimer >= hDef.SummonCheckInterval)
                {
                    summonCheckTimer = 0;
                    if (Random.value < hDef.SummonChancePerCheck)
                    {
                        DLogger.LogDev($"<color=cyan>[HERMELIN]</color> {Name} has been summoned to the bedroom!", null, HermelinEntityCategory);
                        isSummoned = true;
                        // The trap triggers on the NEXT Tick when isMonitorUp becomes false
                    }
                }
            }
            else
            {
                summonCheckTimer = 0;
            }
        }

        // Phase 2: The Bedroom Standoff
        void HandleBedroomStare(bool isMonitorUp)
        {
            // Raising the monitor at any time during the standoff ends it without a jumpscare,
            // even on the first frame after spawning.
            if (isMonitorUp)
            {
                DLogger.LogDev($"<color=cyan>[HERMELIN]</color>{Name} has gone reset since monitor is up.", null, HermelinEntityCategory);
                ResetEntity();
                return;
            }

            // Because any raise resets the entity, this timer measures one unbroken stretch with
            // the monitor down.
            stareTimer += Time.deltaTime;

            if (stareTimer >= hDef.MaxStareTime)
            {
                DLogger.LogDev($"<color=cyan>[HERMELIN]</color> {Name} has jumpscared the player from the bedroom!", null, HermelinEntityCategory);
                context.NotifyEntityJumpscare(this);

                // Leaves the room after the jumpscare so he isn't stuck permanently
                ResetEntity(); 
            }
        }

        void SpawnInBedroom()
        {
            isInBedroom = true;
            stareTimer = 0f;
            isSummoned = false;
            
            ChangeRoom(context.GameMap.Root, true);
            DLogger.LogDev($"<color=cyan>[HERMELIN]</color> {Name} has spawned in the bedroom!", null, HermelinEntityCategory);
        }

        /// <summary>
        /// Returns the flags and timers to their initial values. It moves the entity to ReturnRoom,
        /// which the constructor takes separately from StartRoom.
        /// </summary>
        void ResetEntity()
        {
            isInBedroom = false;
            isSummoned = false;
            stareTimer = 0f;
            summonCheckTimer = 0f;
            
            // Send him back to the start location
            ChangeRoom(ReturnRoom, true);
            DLogger.LogDev($"<color=cyan>[HERMELIN]</color> {Name} has reset to start room.", null, HermelinEntityCategory);
        }
    }
}
