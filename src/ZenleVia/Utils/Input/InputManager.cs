/*
 * Gives scripts access, by action name, to a serialized array of input actions. It attaches or
 * detaches a callback on the started, performed or canceled event of an action. The scene instance
 * is looked up on first access and cached.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZenleVia.Utils.Input
{
    /// <summary>
    /// Holds the game's input actions and lets scripts find them by name and listen to their phases.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        private static InputManager _instance;
        public static InputManager Instance
        {
            get
            {
                // Unity's null check is also true for a destroyed instance, so a destroyed manager
                // is looked up again.
                if (_instance == null)
                    _instance = FindAnyObjectByType<InputManager>();
                return _instance;
            }
        }

        [SerializeField] private InputAction[] actions;

        /// <summary>
        /// Returns the first action with exactly that name, or null when none matches.
        /// </summary>
        public InputAction this[string actionName] => Array.Find(actions, a => a.name == actionName);

        public void RegisterActionCallback(string actionName, Action<InputAction.CallbackContext> callback, InputActionPhase phase)
        {
            InputAction action = this[actionName];
            // An unknown action name is ignored without any message.
            if (action == null)
                return;

            // Phases other than Started, Performed and Canceled attach nothing.
            switch (phase)
            {
                case InputActionPhase.Started: action.started += callback; break;
                case InputActionPhase.Performed: action.performed += callback; break;
                case InputActionPhase.Canceled: action.canceled += callback; break;
            }
        }

        /// <summary>
        /// Removal only takes effect for the same delegate under the same phase it was registered
        /// with.
        /// </summary>
        public void UnregisterActionCallback(string actionName, Action<InputAction.CallbackContext> callback, InputActionPhase phase)
        {
            InputAction action = this[actionName];
            if (action == null)
                return;

            switch (phase)
            {
                case InputActionPhase.Started: action.started -= callback; break;
                case InputActionPhase.Performed: action.performed -= callback; break;
                case InputActionPhase.Canceled: action.canceled -= callback; break;
            }
        }
    }
}
