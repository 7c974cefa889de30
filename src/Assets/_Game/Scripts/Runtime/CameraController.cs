/*
 * Turns the scene camera left or right around the current camera entry's base rotation while the
 * mouse is in a screen edge zone. A camera-entry change from CameraManager stores the new entry
 * and resets the swivel to zero. Each frame the swivel grows by swivelSpeed degrees per second and
 * is clamped to the entry's swivelRange. The camera is then placed at the entry's position with
 * the combined rotation.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	[RequireComponent(typeof(CameraManager))]
	public class CameraController : MonoBehaviour
	{
		[Header("Swivel Settings")]
		[SerializeField] private float swivelSpeed = 40f;

		private ScreenZonesController screenZonesController;

		private CameraManager cameraManager;
		private CameraEntry currentEntry;
		private float currentSwivel = 0f;
		private Vector2 currentMousePos;

		private void Awake()
		{
			cameraManager = GetComponent<CameraManager>();
		}

		private void OnEnable()
		{
			cameraManager.OnCameraEntryChanged += OnCameraEntryChanged;

			// ScreenZonesController comes from its singleton, so it must exist before this
			// component enables.
			screenZonesController = ScreenZonesController.Instance;
		}

		private void OnDisable()
		{
			cameraManager.OnCameraEntryChanged -= OnCameraEntryChanged;
		}

		private void Start()
		{
			// Start takes in the entry that was already active before the subscription, since no
			// change event fires for it.
			OnCameraEntryChanged(cameraManager.CurrentEntry);
		}

		private void OnCameraEntryChanged(CameraEntry entry)
		{
			currentEntry = entry;
			currentSwivel = 0f;
		}

		private void Update()
		{
			currentMousePos = Mouse.current.position.ReadValue();

			float swivelDelta = 0f;

			bool mouseInLeftZone = screenZonesController.MouseInLeftZone;
			bool mouseInRightZone = screenZonesController.MouseInRightZone;

			// If both zone flags are set, the left zone wins.
			if (mouseInLeftZone)
			{
				swivelDelta = -swivelSpeed * Time.deltaTime;
			}
			else if (mouseInRightZone)
			{
				swivelDelta = swivelSpeed * Time.deltaTime;
			}

			// With no zone hovered, the transform is not touched, so a swivel reset from an entry
			// change only moves the camera once the mouse next enters a zone.
			if (Mathf.Approximately(swivelDelta, 0f))
				return;

			currentSwivel += swivelDelta;
			// Example: at speed 40, half a second in the right zone adds 20°, but a range of (-30,
			// 15) clamps the result to 15.
			currentSwivel = Mathf.Clamp(currentSwivel, currentEntry.swivelRange.x, currentEntry.swivelRange.y);

			Quaternion swivelRot = Quaternion.Euler(0f, currentSwivel, 0f);
			// The swivel is multiplied on the right, so the yaw turns about the entry's own up
			// axis.
			Quaternion combinedRotation = currentEntry.rotation * swivelRot;

			cameraManager.Camera.transform.SetPositionAndRotation(currentEntry.position, combinedRotation);
		}
	}
}
