// Stand-in for Unity (the Input System): the host presses and releases actions and moves the mouse; the actions fire
// started, performed and canceled in the input step of the next frame, as the Input System does.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Started, Performed, Canceled }

    [Serializable]
    public class InputAction
    {
        private static readonly List<(InputAction action, float? value)> pending = new List<(InputAction, float?)>();

        [SerializeField] private string m_Name;
        private float value;
        private bool pressed;
        private int pressedFrame = -1;

        public InputAction(string name) => m_Name = name;

        public string name => m_Name;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public bool IsPressed() => pressed;
        public bool WasPressedThisFrame() => pressedFrame == Time.frameCount;
        public T ReadValue<T>() where T : struct => (T)(object)value;

        /// <summary>The host presses the action with a value (a button's is 1).</summary>
        public void Press(float pressValue = 1f) => pending.Add((this, pressValue));

        /// <summary>The host releases the action.</summary>
        public void Release() => pending.Add((this, null));

        internal static void Update()
        {
            var changes = pending.ToArray();
            pending.Clear();
            foreach (var (action, newValue) in changes) action.Apply(newValue);
        }

        private void Apply(float? newValue)
        {
            if (newValue.HasValue)
            {
                bool wasPressed = pressed;
                pressed = true;
                value = newValue.Value;
                pressedFrame = Time.frameCount;
                if (!wasPressed) started?.Invoke(new CallbackContext(this));
                performed?.Invoke(new CallbackContext(this));
            }
            else if (pressed)
            {
                pressed = false;
                value = 0f;
                canceled?.Invoke(new CallbackContext(this));
            }
        }

        public readonly struct CallbackContext
        {
            private readonly InputAction action;
            internal CallbackContext(InputAction action) => this.action = action;
            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }
    }

    public class Vector2Control
    {
        internal Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();

        /// <summary>Moves the pointer (pixels, origin bottom-left).</summary>
        public void WarpCursorPosition(Vector2 newPosition) => position.value = newPosition;
    }
}
