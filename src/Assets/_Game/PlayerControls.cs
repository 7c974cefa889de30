/*
 * Turns mouse and keyboard input into office actions. The player can open and close a camera
 * monitor view, toggle the left and right doors, turn on the light switches and open a pause menu.
 * OnEnable caches the singletons and input actions and subscribes to the game manager, which later
 * forces the monitor closed on power loss, night end or a jumpscare. Update polls the screen zones
 * and the held actions each frame, while the door and interact callbacks react to performed input.
 * Opening and closing the monitor share one coroutine handle, so only one camera transition runs
 * at a time.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using ZenleVia.Utils.Input;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;


namespace ZenleVia.FiveNightsHosBengansMormor
{
    [RequireComponent(typeof(MapVisualizer))]
    public class PlayerControls : MonoBehaviour
    {
        /// <summary>
        /// Raised with true as soon as the monitor view is requested and with false as soon as it
        /// is closed, before the camera transition has finished.
        /// </summary>
        public static event Action<bool> OnCameraViewToggled;
        /// <summary>
        /// Carries the CloseMenu callback with true when the menu opens; on close it carries either
        /// that callback with false (Cancel pressed again) or null with false (CloseMenu).
        /// </summary>
        public static event Action<Action, bool> OnMenuToggled;

        [SerializeField] private LightSwitch leftLightSwitch;
        [SerializeField] private LightSwitch rightLightSwitch;

        private CameraMap cameraMap;
        private ScreenZonesController screenZonesController;

        /// <summary>
        /// Holds whichever open or close transition coroutine is running; each coroutine clears it
        /// when it finishes.
        /// </summary>
        private Coroutine openCameraCoroutine;


        private bool cameraViewOpen = false;
        private bool isMenuOpen = false;

        private InputAction cancelAction;
        private InputAction interactAction;
        private InputAction toggleLightSwitchAction;

        /// <summary>
        /// Set when power runs out and cleared only when a new night starts; while set, Update does
        /// nothing and door, interact and monitor opening are refused.
        /// </summary>
        private bool powerDepleted = false;

        /// <summary>
        /// The desk camera's rotation when the component is enabled; its forward vector is the
        /// centre direction used to decide whether the player is looking left or right.
        /// </summary>
        private Quaternion cameraStartRot;

        private Transform mainCameraTransform;

        /// <summary>
        /// Needs FNHBMManager, InputManager, CameraManager and a CameraMap to exist already,
        /// because each is used here without a null check.
        /// </summary>
        private void OnEnable()
        {
            screenZonesController = ScreenZonesController.Instance;

            FNHBMManager.Instance.OnPowerDepleted += OnPowerDepleted;
            FNHBMManager.Instance.OnNightStarted += OnNightStarted;
            FNHBMManager.Instance.OnNightEnded += OnNightEnded;
            FNHBMManager.Instance.OnEntityJumpscared += OnJumpscare;

            InputManager.Instance.RegisterActionCallback(
            "ToggleDoor",
            OnToggleDoor,
            InputActionPhase.Performed);

            InputManager.Instance.RegisterActionCallback(
            "Interact",
            OnInteract,
            InputActionPhase.Performed);

            cancelAction = InputManager.Instance["Cancel"];
            interactAction = InputManager.Instance["Interact"];
            toggleLightSwitchAction = InputManager.Instance["LightSwitch"];

            cameraMap = FindAnyObjectByType<CameraMap>();
            cameraMap.OnCameraButtonClicked += OnNodeClicked;

            cameraStartRot = CameraManager.Instance.DeskCameraEntry.rotation;

            mainCameraTransform = CameraManager.Instance.Camera.transform;

            // Keeps the cursor inside the game window while these controls are active; OnDisable
            // releases it again.
            Cursor.lockState = CursorLockMode.Confined;
        }

        private void OnDisable()
        {
            if (InputManager.Instance)
            {
                InputManager.Instance.UnregisterActionCallback(
                "ToggleDoor",
                OnToggleDoor,
                InputActionPhase.Performed);

                InputManager.Instance.UnregisterActionCallback(
                "Interact",
                OnInteract,
                InputActionPhase.Performed);
            }

            if (FNHBMManager.Instance)
            {
                FNHBMManager.Instance.OnPowerDepleted -= OnPowerDepleted;
                FNHBMManager.Instance.OnNightStarted -= OnNightStarted;
                FNHBMManager.Instance.OnNightEnded -= OnNightEnded;
                FNHBMManager.Instance.OnEntityJumpscared -= OnJumpscare;
            }

            if (cameraMap != null)
            {
                cameraMap.OnCameraButtonClicked -= OnNodeClicked;
            }

            Cursor.lockState = CursorLockMode.None;
        }

        private void OnPowerDepleted()
        {
            if (cameraViewOpen)
            {
                CloseCameraView();
            }

            powerDepleted = true;
        }

        private void OnNightStarted()
        {
            powerDepleted = false;
        }

        private void OnNightEnded()
        {
            if (cameraViewOpen)
            {
                CloseCameraView();
            }
        }

        private void OnJumpscare(Entities.Entity entity)
        {
            if (cameraViewOpen)
            {
                CloseCameraView();
            }
        }

        void Awake()
        {
        }

        /// <summary>
        /// Menu handling comes first and returns early, so the frame Cancel opens the menu never
        /// also closes the monitor. When the monitor is open, Cancel instead closes the view,
        /// because the first branch requires the monitor to be closed.
        /// </summary>
        void Update()
        {
            if (powerDepleted)
            {
                return;
            }

            if (cancelAction.WasPressedThisFrame() && !cameraViewOpen)
            {
                isMenuOpen = !isMenuOpen;
                OnMenuToggled?.Invoke(CloseMenu, isMenuOpen);
                return;
            }

            // Hovering the bottom screen zone or pressing Cancel closes the monitor, and hovering
            // the top zone opens it. Both are ignored while the menu is open.
            if (cameraViewOpen && (screenZonesController.MouseInBottomZone || cancelAction.WasPressedThisFrame()) && !isMenuOpen)
            {
                CloseCameraView();
            }
            else if (!cameraViewOpen && screenZonesController.MouseInTopZone && !isMenuOpen)
            {
                OpenCameraView();
            }

            // Runs every frame the interact action is held, so a light switch under the cursor is
            // set on again each frame.
            if (!cameraViewOpen && interactAction.IsPressed() && !isMenuOpen)
            {
                Ray ray = CameraManager.Instance.Camera.ScreenPointToRay(Mouse.current.position.ReadValue());

                if (Physics.Raycast(ray, out RaycastHit hit))
                {
                    if (hit.transform.TryGetComponent<LightSwitch>(out LightSwitch lightSwitch))
                    {
                        lightSwitch.SetOn(true);
                    }
                }
            }

            if (!cameraViewOpen && !isMenuOpen && toggleLightSwitchAction.IsPressed())
            {
                // The angle test compares the current camera forward with the starting forward. A
                // dot below 0.65 means the camera is turned more than about 49.5 degrees away. In
                // Unity's left-handed axes, Cross(forward, right) has y = +1, so a positive
                // cross.y means the camera is turned right and a negative one means it is turned
                // left.
                Vector3 middle = cameraStartRot * Vector3.forward;
                Vector3 current = mainCameraTransform.forward;

                float dot = Vector3.Dot(current, middle);
                Vector3 cross = Vector3.Cross(middle, current);

                if (dot < 0.65f)
                {
                    if (cross.y < 0)
                    {
                        leftLightSwitch.SetOn(true);
                    }
                    else if (cross.y > 0)
                    {
                        rightLightSwitch.SetOn(true);
                    }
                }
            }
        }

        /// <summary>
        /// Passed out through OnMenuToggled so the menu UI can close itself; it clears the flag
        /// that Update checks before accepting any further input.
        /// </summary>
        private void CloseMenu()
        {
            isMenuOpen = false;

            OnMenuToggled?.Invoke(null, false);
        }


        /// <summary>
        /// Uses the same left/right test as the light switches but with a narrower threshold: a dot
        /// below 0.85 is about 31.8 degrees.
        /// </summary>
        private void OnToggleDoor(InputAction.CallbackContext context)
        {
            if (cameraViewOpen || powerDepleted)
            {
                return;
            }

            // The axis sign must agree with the facing side. For example, a value of -1 while the
            // camera is turned left toggles the left door, while +1 in that same pose does
            // nothing.
            bool isRaised = context.ReadValue<float>() > 0;

            Vector3 middle = cameraStartRot * Vector3.forward;
            Vector3 current = mainCameraTransform.forward;

            float dot = Vector3.Dot(current, middle);
            Vector3 cross = Vector3.Cross(middle, current);

            if (dot < 0.85f)
            {
                if (!isRaised && cross.y < 0)
                {
                    FNHBMManager.Instance.ToggleLeftDoor();
                }
                else if (isRaised && cross.y > 0)
                {
                    FNHBMManager.Instance.ToggleRightDoor();
                }
            }
        }

        /// <summary>
        /// Clicks are ray-cast from the mouse through the main camera. Because of the early return
        /// while the monitor is open, clicking the computer here can only open the view.
        /// </summary>
        private void OnInteract(InputAction.CallbackContext context)
        {
            if (cameraViewOpen || powerDepleted || isMenuOpen)
            {
                return;
            }

            Vector2 pos = Mouse.current.position.ReadValue();

            Ray ray = CameraManager.Instance.Camera.ScreenPointToRay(pos);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                if (hit.transform.TryGetComponent<Computer>(out Computer _))
                {
                    ToggleCameraView();
                }
                else if (hit.transform.TryGetComponent<Door>(out Door door))
                {
                    // The two doors the manager tracks are toggled through the manager, and any
                    // other door toggles itself.
                    if (door == FNHBMManager.Instance.PhysicalRightDoor)
                    {
                        FNHBMManager.Instance.ToggleRightDoor();
                    }
                    else if (door == FNHBMManager.Instance.PhysicalLeftDoor)
                    {
                        FNHBMManager.Instance.ToggleLeftDoor();
                    }
                    else
                    {
                        door.Toggle();
                    }
                }
            }
        }

        private void ToggleCameraView()
        {
            if (powerDepleted)
            {
                CloseCameraView();
                return;
            }

            if (cameraViewOpen)
            {
                CloseCameraView();
            }
            else
            {
                OpenCameraView();
            }
        }

        /// <summary>
        /// The flag is set and the event is raised immediately, and the camera animation follows
        /// over the coroutine.
        /// </summary>
        private void OpenCameraView()
        {
            if (cameraViewOpen || powerDepleted)
            {
                return;
            }

            // The handle also holds a running close transition, so opening is refused until the
            // closing animation has finished.
            if (openCameraCoroutine != null)
            {
                Debug.Log("Camera view already opening");
                return;
            }

            openCameraCoroutine = StartCoroutine(OpenCameraViewCoroutine());

            cameraViewOpen = true;

            OnCameraViewToggled?.Invoke(true);
        }

        /// <summary>
        /// Stops a running open transition midway, so the close coroutine takes over the shared
        /// handle.
        /// </summary>
        private void CloseCameraView()
        {
            if (!cameraViewOpen)
            {
                return;
            }

            if (openCameraCoroutine != null)
            {
                StopCoroutine(openCameraCoroutine);
            }

            openCameraCoroutine = StartCoroutine(CloseCameraViewCoroutine());

            cameraViewOpen = false;

            OnCameraViewToggled?.Invoke(false);
        }

        /// <summary>
        /// First moves to the monitor entry with a 0.25 argument, then jumps to the previously
        /// viewed camera, then enables the map's buttons.
        /// </summary>
        private IEnumerator OpenCameraViewCoroutine()
        {
            yield return CameraManager.Instance.LerpToEntry(CameraManager.Instance.MonitorCameraEntry, 0.25f);

            CameraEntry entry = CameraManager.Instance.GetPreviousEntry();
            CameraManager.Instance.RestoreToEntry(entry);

            cameraMap.enabled = true;

            openCameraCoroutine = null;
        }

        /// <summary>
        /// The map is disabled first and the camera is snapped back to the monitor entry, so the
        /// lerp to the desk always starts from the monitor.
        /// </summary>
        private IEnumerator CloseCameraViewCoroutine()
        {
            cameraMap.enabled = false;

            CameraManager.Instance.RestoreToEntry(CameraManager.Instance.MonitorCameraEntry);
            yield return CameraManager.Instance.LerpToEntry(CameraManager.Instance.DeskCameraEntry, 0.25f);

            openCameraCoroutine = null;
        }

        /// <summary>
        /// Map clicks resolve a camera entry by the node's Name. Unknown names, the desk entry and
        /// the monitor entry are ignored, so the map can only switch between room cameras.
        /// </summary>
        private void OnNodeClicked(MapNode node)
        {
            CameraEntry entry = CameraManager.Instance[node.Name];

            if (entry == CameraEntry.Empty)
                return;

            if (entry == CameraManager.Instance.DeskCameraEntry || entry == CameraManager.Instance.MonitorCameraEntry)
            {
                return;
            }

            CameraManager.Instance.RestoreToEntry(entry);
        }
    }
}
