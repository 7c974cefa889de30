/*
 * Shows or hides per-entity GameObjects in one camera room, according to where the game manager
 * says each entity is. Awake hides every listed visual and indexes them by entity name. Start
 * resolves the watched MapNode by name, subscribes to movement and night-start events and shows
 * entities already present. Subclasses extend each step through the virtual methods.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.FiveNightsHosBengansMormor.Entities;

namespace ZenleVia.FiveNightsHosBengansMormor.Visuals
{
    public class RoomVisualController : MonoBehaviour
    {
        [Header("Settings")]
        [Tooltip("The Name of the MapNode this camera watches (e.g. 'Kitchen')")]
        [SerializeField] protected string targetRoomName;

        [Header("Visuals")]
        [SerializeField] protected List<EntityVisualEntry> EntityVisuals;

        protected Dictionary<string, GameObject> visualLookup = new Dictionary<string, GameObject>();

        protected MapNode connectedRoom;

        /// <summary>
        /// Entries without a visual are skipped. If two entries share an EntityName, the later one
        /// is the one shown or hidden, although both start hidden.
        /// </summary>
        protected virtual void Awake()
        {
            foreach (var entry in EntityVisuals)
            {
                if (entry.VisualObject != null)
                {
                    entry.VisualObject.SetActive(false);
                    visualLookup[entry.EntityName] = entry.VisualObject;
                }
            }
        }

        /// <summary>
        /// Room lookup happens in Start rather than Awake, so that it runs after all Awake calls;
        /// with no manager the controller stays inert.
        /// </summary>
        protected virtual void Start()
        {
            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnEntityMoved += HandleEntityMoved;
                FNHBMManager.Instance.OnNightStarted += HandleNightStarted;

                connectedRoom = FNHBMManager.Instance.GameMap[targetRoomName];

                CheckInitialState();
            }
        }

        protected virtual void OnDestroy()
        {
            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnEntityMoved -= HandleEntityMoved;
                FNHBMManager.Instance.OnNightStarted -= HandleNightStarted;
            }
        }

        protected virtual void HandleNightStarted()
        {
            foreach (var visual in visualLookup.Values)
            {
                visual.SetActive(false);
            }

            CheckInitialState();
        }

        /// <summary>
        /// Only shows visuals and never hides any, so callers that need a reset hide everything
        /// first, as HandleNightStarted does.
        /// </summary>
        protected virtual void CheckInitialState()
        {
            foreach (Entity entity in FNHBMManager.Instance.GetEntities())
            {
                if (entity.CurrentRoom == connectedRoom)
                {
                    ShowEntity(entity.Name);
                }
            }
        }

        /// <summary>
        /// When fromRoom and toRoom are both this room, the hide runs first and the show second,
        /// leaving the visual shown.
        /// </summary>
        protected virtual void HandleEntityMoved(Entity entity, MapNode fromRoom, MapNode toRoom, bool isQuiet)
        {
            if (fromRoom == connectedRoom)
            {
                HideEntity(entity.Name);
            }
            if (toRoom == connectedRoom)
            {
                ShowEntity(entity.Name);
            }
        }

        /// <summary>
        /// Names without a visual in this room are ignored.
        /// </summary>
        protected void ShowEntity(string name)
        {
            if (visualLookup.ContainsKey(name)) visualLookup[name].SetActive(true);
        }

        protected void HideEntity(string name)
        {
            if (visualLookup.ContainsKey(name)) visualLookup[name].SetActive(false);
        }
    }
}
