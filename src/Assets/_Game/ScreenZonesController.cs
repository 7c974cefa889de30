/*
 * Provides a scene-wide lookup, found lazily, that reports whether the mouse lies inside one of
 * four screen-edge RectTransforms. PlayerControls uses the top and bottom zones to open and close
 * the monitor. Awake keeps one instance and shows or hides the zone overlay through the canvas
 * group's alpha.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public class ScreenZonesController : MonoBehaviour
    {
        private static ScreenZonesController _instance;
        public static ScreenZonesController Instance
        {
            get
            {
                // Searches the scene on first access, so callers that run before this Awake still
                // get an instance if one exists.
                if (_instance == null)
                {
                    _instance = FindAnyObjectByType<ScreenZonesController>();
                }
                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        [Header("UI Zones")]
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform leftZone, rightZone, topZone, bottomZone;

        [Header("Debug")]
        [SerializeField] private bool debugDrawZones = true;

        private void Awake()
        {
            // Any second controller destroys its whole GameObject, so the zones held by the first
            // one stay in use.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            // The zones still work when hidden; only their alpha changes.
            canvasGroup.alpha = debugDrawZones ? 1.0f : 0.0f;
        }


        public bool MouseInLeftZone => IsInZone(Mouse.current.position.ReadValue(), leftZone);
        public bool MouseInRightZone => IsInZone(Mouse.current.position.ReadValue(), rightZone);
        public bool MouseInTopZone => IsInZone(Mouse.current.position.ReadValue(), topZone);
        public bool MouseInBottomZone => IsInZone(Mouse.current.position.ReadValue(), bottomZone);

        /// <summary>
        /// No camera is passed, so the test treats the rectangle in screen space as on an overlay
        /// canvas.
        /// </summary>
        public bool IsInZone(Vector2 mousePos, RectTransform zone)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(zone, mousePos);
        }
    }
}
