/*
 * A light switch that stays lit only while SetOn(true) keeps being called each frame: LateUpdate
 * turns it off on any frame without such a call, and a power-depleted event forces it off until
 * the next night starts. It tracks which entities are in the connected room through the base
 * class's move notifications, and while lit it shows the matching entity visuals, hiding all of
 * them when dark. When the occupants change while lit, or the switch comes on after such a change,
 * it raises the static OnNewEntityAtLitLightswitch event if the target room has an open door to
 * the map root.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.FiveNightsHosBengansMormor.Visuals;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public class LightSwitch : RoomVisualController
    {
        public static event Action OnNewEntityAtLitLightswitch;

        [Header("Rendering")]
        [SerializeField] private Color lightSwitchOnColor = Color.yellow;
        [SerializeField] private Color lightSwitchOffColor = Color.red;
        [SerializeField] private MeshRenderer lightSwitchRenderer;
        [Header("Audio")]
        [SerializeField] private AudioClip clickSound;
        [Header("Light")]
        [SerializeField] private Light controlledLight;

        private bool isOn;
        public bool IsOn => isOn;

        /// <summary>
        /// Set by SetOn and cleared by LateUpdate; it is what keeps the switch on from one frame to
        /// the next.
        /// </summary>
        private bool turnedOnThisFrame;
        /// <summary>
        /// A change in occupants that has not yet been reported through
        /// OnNewEntityAtLitLightswitch.
        /// </summary>
        private bool entityHasChanged;
        private bool powerDepleted;

        private List<Entity> entitiesInConnectedNode = new List<Entity>();

        private void OnEnable()
        {
            // Subscribes only if the manager already exists when this component is enabled.
            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnPowerDepleted += OnPowerDepleted;
                FNHBMManager.Instance.OnNightStarted += OnNightStarted;
            }

            // Reset state
            SetOn(false); // Start off

            // SetOn only touches the light and renderer when the state flips, so these lines set
            // them even when isOn was already false.
            if (controlledLight) controlledLight.enabled = isOn;
            if (lightSwitchRenderer) lightSwitchRenderer.material.color = isOn ? lightSwitchOnColor : lightSwitchOffColor;
        }

        private void OnDisable()
        {
            if(FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnPowerDepleted -= OnPowerDepleted;
                FNHBMManager.Instance.OnNightStarted -= OnNightStarted;
            }
        }

        protected override void CheckInitialState()
        {
            base.CheckInitialState();

            // Initial population
            entitiesInConnectedNode.Clear();
            // Without a manager the list stays empty and visuals are not refreshed.
            if (FNHBMManager.Instance == null) return;

            foreach (var entity in FNHBMManager.Instance.GetEntities())
            {
                if (entity.CurrentRoom == connectedRoom)
                {
                    entitiesInConnectedNode.Add(entity);
                }
            }

            // Update visuals
            UpdateActiveVisuals();
        }

        protected override void HandleEntityMoved(Entity entity, MapNode fromNode, MapNode toNode, bool isQuiet)
        {
            base.HandleEntityMoved(entity, fromNode, toNode, isQuiet);

            bool changed = false;

            // A move within the connected room counts as an arrival; Contains keeps an entity from
            // being listed twice.
            if (toNode == connectedRoom)
            {
                if (!entitiesInConnectedNode.Contains(entity))
                {
                    entitiesInConnectedNode.Add(entity);
                    changed = true;
                }
            }
            else if (fromNode == connectedRoom)
            {
                if (entitiesInConnectedNode.Remove(entity))
                {
                    changed = true;
                }
            }

            // Update Visuals
            if (changed)
            {
                entityHasChanged = true;
                UpdateActiveVisuals();

                if (isOn)
                {
                    // The event needs at least one occupant and an open door from the target room
                    // to the map root; while lit, the pending flag is cleared here whether or not
                    // the event fired.
                    var targetRoomPossiblyLeadsToRoot = FNHBMManager.Instance.GameMap[targetRoomName].HasDoorTo(FNHBMManager.Instance.GameMap.Root, out bool isOpen) && isOpen;
                    if (entitiesInConnectedNode.Count > 0 && targetRoomPossiblyLeadsToRoot)
                    {
                        OnNewEntityAtLitLightswitch?.Invoke();
                    }
                    entityHasChanged = false;
                }
            }
        }

        private void OnPowerDepleted()
        {
            powerDepleted = true;
            SetOn(false);
        }

        private void OnNightStarted()
        {
            powerDepleted = false;
            entityHasChanged = false;
            SetOn(false);
        }

        /// <summary>
        /// Because this runs after Update, a caller holding the switch must call SetOn(true) every
        /// frame before LateUpdate, or the light goes off that same frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!turnedOnThisFrame)
            {
                if (isOn)
                {
                    SetOn(false);
                }
            }

            turnedOnThisFrame = false;
        }

        public void SetOn(bool on)
        {
            // After power runs out, requests to turn on are treated as off.
            if(powerDepleted && on)
            {
                on = false;
            }

            bool changedState = isOn != on;

            isOn = on;

            if(changedState)
            {
                if (controlledLight) controlledLight.enabled = isOn;
                if (lightSwitchRenderer) lightSwitchRenderer.material.color = isOn ? lightSwitchOnColor : lightSwitchOffColor;

                // Play click sound
                if(clickSound != null && FNHBMSoundManager.Instance != null)
                {
                    FNHBMSoundManager.Instance.PlayOneShot(clickSound, 0.5f, 1f, true);
                }
            }

            UpdateActiveVisuals();

            // Also need to trigger if state changed to ON while entities are already inside
            // effectively "entering" the lit area while on
            if (isOn && entityHasChanged)
            {
                // Switching on with a pending change fires the event; here the flag is cleared
                // only when it fires, so it stays pending until the door condition holds.
                var targetRoomPossiblyLeadsToRoot = FNHBMManager.Instance.GameMap[targetRoomName].HasDoorTo(FNHBMManager.Instance.GameMap.Root, out bool isOpen) && isOpen;
                if (entitiesInConnectedNode.Count > 0 && targetRoomPossiblyLeadsToRoot)
                {
                    OnNewEntityAtLitLightswitch?.Invoke();
                    entityHasChanged = false;
                }
            }

            turnedOnThisFrame = isOn;
        }

        private void UpdateActiveVisuals()
        {
            foreach (var entityVisual in EntityVisuals)
            {
                // Check if entity is in the node
                var active = isOn && entitiesInConnectedNode.Exists(e => e.Name == entityVisual.EntityName);

                // When dark, every visual is deactivated directly; when lit, the object is fetched
                // through visualLookup.
                if (!isOn)
                {
                    if (entityVisual.VisualObject.activeSelf)
                    {
                        entityVisual.VisualObject.SetActive(false);
                    }

                    continue;
                }

                if (visualLookup.TryGetValue(entityVisual.EntityName, out var visualObject))
                {
                    if (visualObject.activeSelf != active)
                    {
                        visualObject.SetActive(active);
                    }
                }
            }
        }
    }
}
