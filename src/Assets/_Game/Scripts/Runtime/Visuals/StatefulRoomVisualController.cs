/*
 * Extends the room visuals with entities that have several stage objects, of which at most one is
 * active. It keeps the latest stage reported for each such entity even while the entity is
 * elsewhere, so that entering the room shows its current stage. Leaving the room shows the last
 * stage object. A new night hides all stages and resets the cached stages to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.FiveNightsHosBengansMormor.Entities;

namespace ZenleVia.FiveNightsHosBengansMormor.Visuals
{
    public class StatefulRoomVisualController : RoomVisualController
    {
        [Header("Stateful Visuals")]
        [Tooltip("Entities that change appearance (e.g. Soltalio). Order matters: Index 0 = Stage 0, etc.")]
        [SerializeField] private List<StatefulEntityVisualEntry> StatefulEntityVisuals;

        /// <summary>
        /// Maps an entity name to its stage objects; the array index is the stage number.
        /// </summary>
        private readonly Dictionary<string, GameObject[]> stateVisualLookup = new Dictionary<string, GameObject[]>();

        /// <summary>
        /// The last stage reported per tracked entity, whether or not the entity is in this room.
        /// </summary>
        private readonly Dictionary<string, int> currentStageCache = new Dictionary<string, int>();

        /// <summary>
        /// Entries with a null or empty stage array are not tracked. All stage objects start hidden
        /// and the cached stage starts at 0.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            foreach (var entry in StatefulEntityVisuals)
            {
                if (entry.StageObjects != null && entry.StageObjects.Length > 0)
                {
                    foreach (var obj in entry.StageObjects)
                    {
                        if (obj) obj.SetActive(false);
                    }

                    stateVisualLookup[entry.EntityName] = entry.StageObjects;
                    currentStageCache[entry.EntityName] = 0;
                }
            }
        }

        protected override void Start()
        {
            base.Start();

            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnEntityStateUpdated += HandleEntityStateUpdated;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnEntityStateUpdated -= HandleEntityStateUpdated;
            }
        }

        protected override void HandleNightStarted()
        {
            base.HandleNightStarted();
            foreach (var entityName in stateVisualLookup.Keys)
            {
                // Passing -1 matches no index, so every stage object is hidden before the stages
                // are shown again.
                SetVisualStage(entityName, -1);
                currentStageCache[entityName] = 0;
            }

            CheckInitialState();
        }

        /// <summary>
        /// Entities found in the room always start at stage 0 here, regardless of the cached stage.
        /// </summary>
        protected override void CheckInitialState()
        {
            base.CheckInitialState();
            foreach (Entity entity in FNHBMManager.Instance.GetEntities())
            {
                if (entity.CurrentRoom == connectedRoom && stateVisualLookup.ContainsKey(entity.Name))
                {
                    SetVisualStage(entity.Name, 0);
                }
            }
        }

        /// <summary>
        /// The cache is updated before the room check, so a stage change that happens elsewhere is
        /// still remembered.
        /// </summary>
        private void HandleEntityStateUpdated(Entity entity, int newStage)
        {
            if (stateVisualLookup.ContainsKey(entity.Name))
            {
                currentStageCache[entity.Name] = newStage;
            }

            if (entity.CurrentRoom != connectedRoom)
                return;

            if (stateVisualLookup.ContainsKey(entity.Name))
            {
                SetVisualStage(entity.Name, newStage);
            }
        }

        /// <summary>
        /// After the base hide or show, the stateful objects are switched. Leaving shows the final
        /// stage object; for example, with three stages index 2 becomes active. Entering shows the
        /// cached stage, or 0 if none is cached.
        /// </summary>
        protected override void HandleEntityMoved(Entity entity, MapNode fromRoom, MapNode toRoom, bool isQuiet)
        {
            base.HandleEntityMoved(entity, fromRoom, toRoom, isQuiet);

            if (fromRoom == connectedRoom)
            {
                if (stateVisualLookup.ContainsKey(entity.Name))
                {
                    int lastIndex = stateVisualLookup[entity.Name].Length - 1;
                    SetVisualStage(entity.Name, lastIndex);
                }
            }

            if (toRoom == connectedRoom)
            {
                if (stateVisualLookup.ContainsKey(entity.Name))
                {
                    int stage = currentStageCache.TryGetValue(entity.Name, out int s) ? s : 0;
                    SetVisualStage(entity.Name, stage);
                }
            }
        }

        /// <summary>
        /// Activates only the object at activeIndex and deactivates the others. Any index outside
        /// the array, such as -1 or Length, hides them all, and null slots are skipped.
        /// </summary>
        private void SetVisualStage(string entityName, int activeIndex)
        {
            if (!stateVisualLookup.TryGetValue(entityName, out GameObject[] visuals))
                return;

            for (int i = 0; i < visuals.Length; i++)
            {
                if (visuals[i] != null)
                {
                    visuals[i].SetActive(i == activeIndex);
                }
            }
        }
    }
}
