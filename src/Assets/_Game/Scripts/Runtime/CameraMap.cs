/*
 * Shows a map of camera buttons while the camera view is open and turns a button click into an
 * OnCameraButtonClicked event that carries the room's MapNode. Start wires each entry's button,
 * subscribes to PlayerControls' camera toggle, then disables the component. Enabling and disabling
 * show and hide the canvas group, so the enabled flag tracks whether the camera view is open.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class CameraMap : MonoBehaviour
	{
		public event Action<MapNode> OnCameraButtonClicked;

		private static readonly DLogCategory CameraMapCategory = new("CameraMap", "#26C496");

		[SerializeField] private CameraMapEntry[] cameraMapEntries;
		[SerializeField] private CanvasGroup canvasGroup;

		private void Start()
		{
			// With no entries, Start returns before it subscribes or disables the component, so
			// the map stays visible and never reacts to the toggle.
			if (cameraMapEntries == null || cameraMapEntries.Length == 0)
			{
				DLogger.LogDevWarning("CameraMap: No camera map entries assigned.", category: CameraMapCategory);
				return;
			}

			foreach (CameraMapEntry entry in cameraMapEntries)
			{
				if (entry.CameraButton != null)
				{
					// The foreach variable is new on each pass, so each lambda captures its own
					// entry.
					entry.CameraButton.onClick.AddListener(() =>
					{
						HandleCameraButtonClicked(entry.RoomName);
					});
				}
			}

			PlayerControls.OnCameraViewToggled += OnCameraViewToggled;

			enabled = false;
		}

		private void OnDestroy()
		{
			PlayerControls.OnCameraViewToggled -= OnCameraViewToggled;
		}

		public void OnEnable()
		{
			canvasGroup.alpha = 1f;
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		public void OnDisable()
		{
			canvasGroup.alpha = 0f;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

		private void OnCameraViewToggled(bool isOpen)
		{
			enabled = isOpen;
		}

		private void HandleCameraButtonClicked(string roomName)
		{
			// The room name is looked up in GameMap at click time, not when the listener is added.
			MapNode node = FNHBMManager.Instance.GameMap[roomName];
			if (node != null)
			{
				OnCameraButtonClicked?.Invoke(node);
			}
			else
			{
				DLogger.LogDevWarning($"CameraMap: No MapNode found for room name '{roomName}'", category: CameraMapCategory);
			}
		}
	}
}
