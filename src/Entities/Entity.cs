/*
 * Models an enemy that moves between MapNodes and drives its room-to-room movement. MoveAI runs a
 * fixed pipeline: ShouldAttemptMove rolls a chance from ThreatLevel, DecideNextAction picks
 * Advance, Roam or Retreat, SelectTargetNode draws a neighbour through PickWeighted, and
 * AttemptMoveTo routes the result to a door-blocked, root-reached or normal-move hook. Room
 * changes made by this class go through ChangeRoom, which records previousRoom and reports the
 * move to the IGameContext. ThreatLevel starts from the constructor and is replaced at hours
 * listed in the difficulty schedule or by the SetThreatLevel console command.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using ZenleVia.Util.DevCon;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    /// <summary>
    /// Base behaviour for enemies; subclasses override the virtual hooks to change one stage of the
    /// movement pipeline without rewriting the rest.
    /// </summary>
    public class Entity
    {
        private static readonly DLogCategory EntityCategory = new DLogCategory("Entity", "#55514A");

        /// <summary>
        /// Receives the move, block and jumpscare notifications raised by this class.
        /// </summary>
        protected readonly IGameContext context;

        // --- Public Properties ---
        public EntityDefinition Definition { get; set; }
        /// <summary>
        /// Falls back to "Unknown" when no definition is set; the console commands match entities
        /// against this value case-insensitively.
        /// </summary>
        public string Name => Definition != null ? Definition.EntityName : "Unknown";
        public int ThreatLevel { get; private set; }

        // --- Runtime State ---
        public MapNode CurrentRoom { get; protected set; }
        public MapNode StartRoom { get; protected set; }
        /// <summary>
        /// Destination used when a closed door stops the entity at the root; it can differ from
        /// StartRoom.
        /// </summary>
        public MapNode ReturnRoom { get; protected set; }
        /// <summary>
        /// Room left by the last ChangeRoom; PickWeighted gives it weight 1 so the entity rarely
        /// steps straight back.
        /// </summary>
        protected MapNode previousRoom;

        // --- State ---
        private readonly HashSet<string> forbiddenRooms = new HashSet<string>();
        /// <summary>
        /// Maps an hour to the ThreatLevel that takes effect at that hour; hours without an entry
        /// leave the level unchanged.
        /// </summary>
        private readonly Dictionary<int, int> difficultySchedule = new Dictionary<int, int>();

        // If true, Unity will call Tick() every frame.
        // If false, Unity only calls Tick() when OnHourChanged fires.
        public virtual bool ShouldTickContinously { get; protected set; } = false;

        public Entity(EntityDefinition definition, int threatLevel, MapNode startRoom, MapNode returnRoom, IGameContext context = null)
        {
            Definition = definition;
            ThreatLevel = threatLevel;
            CurrentRoom = startRoom;
            StartRoom = startRoom;
            ReturnRoom = returnRoom;
            previousRoom = null;

            // When no context is passed, the entity depends on FNHBMManager.Instance existing at
            // construction time.
            this.context = context ?? FNHBMManager.Instance;
        }

        public void AddForbiddenRoom(string roomName)
        {
            // Duplicate names are ignored; PickWeighted matches these against MapNode.Name
            // exactly.
            if (!forbiddenRooms.Contains(roomName))
                forbiddenRooms.Add(roomName);
        }

        // Method to receive the schedule
        public void SetDifficultySchedule(EntityEntry.AggressivenessIncreaseEntry[] schedule)
        {
            // Replaces any earlier schedule; if two entries share an hour, the later one wins
            // because the indexer overwrites.
            difficultySchedule.Clear();

            foreach (var entry in schedule)
            {
                difficultySchedule[entry.Hour] = entry.NewBaseAggressiveness;
            }
        }

        // Method called by the Controller when the hour ticks
        public void NotifyHourChanged(int newHour)
        {
            // Check if we have an aggressiveness rule for this specific hour
            if (difficultySchedule.TryGetValue(newHour, out int newLevel))
            {
                int oldLevel = ThreatLevel;
                // The new level replaces the old one rather than adding to it, e.g. a schedule {2:
                // 5, 4: 8} gives level 5 from hour 2 and level 8 from hour 4.
                ThreatLevel = newLevel;

                DLogger.LogDev($"<color=orange>[AI UPDATE]</color> {Name} changed AI Level: {oldLevel} -> {ThreatLevel}", null, EntityCategory);
            }
        }

        // Called every frame (if ShouldTickContinously is true)
        public virtual void Tick()
        {
            // To be overridden by children (e.g. Soltalio timers)
        }

        // Called based on Clock Logic
        public virtual void MoveAI()
        {
            // A room with no connections can never produce a target, so the random rolls are
            // skipped.
            if (CurrentRoom.Connections.Count == 0) return;

            // Calculate Move Chance
            if (!ShouldAttemptMove()) return;

            // Decide Action
            EntityAction action = DecideNextAction();

            // Only an override can return None; the base DecideNextAction always returns one of
            // the other three actions.
            if (action == EntityAction.None) return;

            // Select Target
            MapNode target = SelectTargetNode(action);

            // Null when every candidate list was empty or all candidates were forbidden; the
            // entity then stays put this cycle.
            if (target != null)
            {
                AttemptMoveTo(target, action);
            }
        }

        protected void ChangeRoom(MapNode newRoom, bool isQuiet = false)
        {
            // Cache the soon-to-be-departed room for the event
            MapNode oldRoom = CurrentRoom;

            // Update local state
            previousRoom = oldRoom;
            // State is updated before notifying, so the context already sees CurrentRoom equal to
            // newRoom.
            CurrentRoom = newRoom;

            // Notify the context
            context.NotifyEntityMoved(this, oldRoom, newRoom, isQuiet);
        }

        protected virtual bool ShouldAttemptMove()
        {
            // Zero or negative threat disables clock-driven movement.
            if (ThreatLevel <= 0)
                return false;

            // The chance is a percentage: level 3 gives 15, and level 20 or above gives 100 or
            // more, so the roll always succeeds.
            float moveChance = ThreatLevel * 5f;

            // One step from the root the chance is at least 25, so a level-2 entity (10) still
            // moves one time in four there.
            if (CurrentRoom.Connections.Contains(context.GameMap.Root))
                moveChance = Mathf.Max(moveChance, 25f);

            // Integer Range(0, 100) returns 0 to 99, so a moveChance of 15 succeeds on 15 of the
            // 100 values.
            return UnityEngine.Random.Range(0, 100) < moveChance;
        }

        protected virtual EntityAction DecideNextAction()
        {
            // 50% Forward, 30% Roam, 20% Retreat
            int roll = UnityEngine.Random.Range(0, 10);

            // Integer Range(0, 10) returns 0 to 9: 0-4 give Advance, 5-7 Roam, 8-9 Retreat.
            if (roll < 5) return EntityAction.Advance;
            if (roll < 8) return EntityAction.Roam;

            return EntityAction.Retreat;
        }

        protected virtual MapNode SelectTargetNode(EntityAction action)
        {
            MapNode target = null;

            switch (action)
            {
                case EntityAction.Advance:
                    // Advance tries forward rooms, then sideways, then any connection, so it
                    // returns null only when all candidates are forbidden.
                    target = PickWeighted(CurrentRoom.ForwardNodes);

                    if (target == null)
                        target = PickWeighted(CurrentRoom.SidewaysNodes);

                    if (target == null)
                        target = PickWeighted(CurrentRoom.Connections);

                    break;
                case EntityAction.Retreat:
                    // Retreat never falls back to the full connection list, so a room with no
                    // usable backward or sideways neighbour leaves the entity in place.
                    target = PickWeighted(CurrentRoom.BackwardNodes);

                    if (target == null)
                        target = PickWeighted(CurrentRoom.SidewaysNodes);

                    break;
                case EntityAction.Roam:
                    // Roam tries sideways rooms first and otherwise any connection, which may
                    // include forward or backward rooms.
                    target = PickWeighted(CurrentRoom.SidewaysNodes);

                    if (target == null)
                        target = PickWeighted(CurrentRoom.Connections);

                    break;
            }

            return target;
        }

        /// <summary>
        /// Checks run in a fixed order: a closed door wins over reaching the root, so a shut door
        /// in front of the root prevents the jumpscare.
        /// </summary>
        protected void AttemptMoveTo(MapNode target, EntityAction actionDebug)
        {
            // Door Check
            if (CurrentRoom.HasDoorTo(target, out bool doorOpen) && !doorOpen)
            {
                OnDoorBlocked(target);
                return;
            }

            // Root Check (Jumpscare)
            if (target == context.GameMap.Root)
            {
                OnEnterRoot();
                return;
            }

            OnMoveSuccessful(target, actionDebug);
        }

        // --- Event Hooks ---

        protected virtual void OnDoorBlocked(MapNode target)
        {
            // Only a closed door to the root triggers the reset; a closed door to any other room
            // leaves the entity where it is with no notification.
            if (target == context.GameMap.Root)
                OnDoorBlocked();
        }

        protected virtual void OnDoorBlocked()
        {
            // Standard Entities reset to their defined Start or WC logic
            // Can be overridden for specific behavior (retreat, trap sound, etc.)
            ChangeRoom(ReturnRoom, true);
            // Cleared after ChangeRoom, which has just set it to the room the entity was blocked
            // in, so no neighbour of the return room is penalised.
            previousRoom = null;

            DLogger.LogDev($"<color=green>CLANK!</color> {Name} blocked by door.", null, EntityCategory);
            DLogger.LogDev($"{Name} resets to {StartRoom.Name}.", null, EntityCategory);

            // Raised after the quiet move, so listeners already see the entity in ReturnRoom.
            context.NotifyEntityBlocked(this);
        }

        protected virtual void OnEnterRoot()
        {
            // The move is not quiet and happens before the jumpscare notification, so the context
            // has the entity in the root when the jumpscare is raised.
            ChangeRoom(context.GameMap.Root, false);
            context.NotifyEntityJumpscare(this);
            DLogger.LogDev($"<color=red>SCREECH!</color> {Name} entered the root node!", null, EntityCategory);
        }

        protected virtual void OnMoveSuccessful(MapNode target, EntityAction action)
        {
            ChangeRoom(target, false);

            DLogger.LogDev($"{Name} ({action}) moved to {CurrentRoom.Name} [D:{CurrentRoom.Depth}]", null, EntityCategory);
        }

        // --- Helpers ---

        protected MapNode PickWeighted(List<MapNode> nodes)
        {
            // Returns null for a null or empty list so SelectTargetNode can fall through to its
            // next candidate list.
            if (nodes == null || nodes.Count == 0)
                return null;

            List<MapNode> weightedList = new List<MapNode>();

            foreach (var node in nodes)
            {
                // Forbidden rooms are dropped by name before any weighting.
                if (forbiddenRooms.Contains(node.Name))
                    continue;

                if (node == previousRoom)
                {
                    weightedList.Add(node);
                    continue;
                }

                // Shallower rooms and higher threat weigh more: depth 3 at threat 5 gives 10 - 3 +
                // 2 = 9 copies; depth 12 at threat 0 gives -2, raised to the floor of 1.
                // ThreatLevel / 2 is integer division.
                int w = Mathf.Max(1, 10 - node.Depth + ThreatLevel / 2);

                for (int i = 0; i < w; i++)
                    weightedList.Add(node);
            }

            if (weightedList.Count == 0)
                return null;

            // A uniform pick over the expanded list chooses each room in proportion to its copy
            // count.
            return weightedList[UnityEngine.Random.Range(0, weightedList.Count)];
        }

        // --- Debug Commands ---

        [ConsoleCommand("SetThreatLevel", "Sets the threat level of a specified entity.")]
        public static void SetThreatLevelCommand(Action<string, bool> response, string entityName, int newLevel)
        {
            FNHBMManager context = FNHBMManager.Instance;

            if (context == null)
            {
                response?.Invoke("Game context not available.", false);
                return;
            }

            foreach (var entity in context.GetEntities())
            {
                // The first case-insensitive name match wins; later entities with the same name
                // are not changed.
                if (entity.Name.Equals(entityName, StringComparison.OrdinalIgnoreCase))
                {
                    int oldLevel = entity.ThreatLevel;
                    // Sets the level directly; the next hour with a schedule entry overwrites it.
                    entity.ThreatLevel = newLevel;

                    response?.Invoke($"Set aggressiveness of {entityName} from {oldLevel} to {newLevel}.", true);
                    return;
                }
            }

            response?.Invoke($"Entity '{entityName}' not found.", false);
        }

        [ConsoleCommand("SetEntityRoom", "Moves a specified entity to a specified room.")]
        public static void SetRoomCommand(Action<string, bool> response, string entityName, string roomName)
        {
            FNHBMManager context = FNHBMManager.Instance;

            if (context == null)
            {
                response?.Invoke("Game context not available.", false);
                return;
            }

            MapNode targetRoom = context.GameMap[roomName];

            if (targetRoom == null)
            {
                response?.Invoke($"Room '{roomName}' not found.", false);
                return;
            }

            foreach (var entity in context.GetEntities())
            {
                if (entity.Name.Equals(entityName, StringComparison.OrdinalIgnoreCase))
                {
                    // Uses ChangeRoom with isQuiet false and no door or root checks, so the move
                    // is announced and previousRoom updated, but moving into the root this way
                    // raises no jumpscare.
                    entity.ChangeRoom(targetRoom);

                    response?.Invoke($"Moved {entityName} to room '{roomName}'.", true);
                    return;
                }
            }

            response?.Invoke($"Entity '{entityName}' not found.", false);
        }
    }

}
