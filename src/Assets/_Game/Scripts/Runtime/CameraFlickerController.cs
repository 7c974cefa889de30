/*
 * Drives the _Intensity float of a static material drawn by a URP full-screen pass. Awake clones
 * the source material, gives the copy to the renderer feature and turns the feature on; OnDestroy
 * destroys the copy and turns the feature off. A camera-entry change sets a base intensity from
 * the entry's staticStrength and plays a spike-then-fade transition. An entity move or state
 * update that the player is watching plays a shorter spike back to that same base. Both coroutines
 * share the changeCameraCoroutine handle, so starting either one cancels whichever is running.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class CameraFlickerController : MonoBehaviour
	{
		private static readonly DLogCategory CameraFlickerControllerCategory = new("CameraFlickerController", "#7E3028");

		/// <summary>
		/// x is the intensity at staticStrength 0 and y the intensity at 1.
		/// </summary>
		[SerializeField] private Vector2 flickerIntensityRange = new Vector2(0f, 0.75f);
		[SerializeField] private FullScreenPassRendererFeature fullScreenPassRendererFeature;
		[SerializeField] private Material sourceMaterial;

		private Coroutine changeCameraCoroutine;

		// How strong the continuous static effect will be for the current camera
		private float currentTargetBaseIntensity = 0f;

		private Material activeMaterial;
		
		private void Awake()
		{
			if (fullScreenPassRendererFeature != null && sourceMaterial != null)
			{
				// The handlers change only this copy, so the material asset's own _Intensity is
				// left alone.
				activeMaterial = new Material(sourceMaterial);
				fullScreenPassRendererFeature.passMaterial = activeMaterial;
				fullScreenPassRendererFeature.SetActive(true);

				activeMaterial.SetFloat("_Intensity", 0f);
			}
			else
			{
				DLogger.LogDevError("CameraFlickerController saknar referenser!", category: CameraFlickerControllerCategory);
				// Disabling in Awake stops OnEnable from running, so the handlers, which use
				// activeMaterial without a null check, are never subscribed.
				enabled = false;
			}
		}

		private void OnDestroy()
		{
			if (activeMaterial != null)
				Destroy(activeMaterial);

			if (fullScreenPassRendererFeature)
				fullScreenPassRendererFeature.SetActive(false);
		}

		private void OnEnable()
		{
			// These singletons must exist before this component enables; OnDisable null-checks
			// them because they may already be destroyed.
			CameraManager.Instance.OnCameraEntryChanged += HandleCameraEntryChanged;
			FNHBMManager.Instance.OnEntityMoved += HandleEntityMoved;
			FNHBMManager.Instance.OnEntityStateUpdated += HandleEntityStateUpdated;
		}

		private void OnDisable()
		{
			if (CameraManager.Instance) CameraManager.Instance.OnCameraEntryChanged -= HandleCameraEntryChanged;

			if (FNHBMManager.Instance)
			{
				FNHBMManager.Instance.OnEntityMoved -= HandleEntityMoved;
				FNHBMManager.Instance.OnEntityStateUpdated -= HandleEntityStateUpdated;	
			}
		}

		private void HandleCameraEntryChanged(CameraEntry newEntry)
		{
			if (changeCameraCoroutine != null)
				StopCoroutine(changeCameraCoroutine);

			// If EMPTY
			if (newEntry == CameraEntry.Empty || newEntry == CameraManager.Instance.DeskCameraEntry || newEntry == CameraManager.Instance.MonitorCameraEntry)
			{
				// The empty, desk and monitor entries show no static: the running flicker is
				// cancelled above and the intensity is zeroed at once.
				activeMaterial.SetFloat("_Intensity", 0f);

				// Pick a new static intensity for the continuous flicker of the next camera
				currentTargetBaseIntensity = 0f;
			}
			else
			{
				// LerpUnclamped lets a staticStrength outside 0..1 extrapolate past the range.
				// Example: with a range of (0, 0.75), a strength of 0.4 gives 0.3.
				currentTargetBaseIntensity = Mathf.LerpUnclamped(flickerIntensityRange.x, flickerIntensityRange.y, newEntry.staticStrength);

				changeCameraCoroutine = StartCoroutine(ChangeCameraCoroutine());
			}
		}

		private void HandleEntityMoved(Entities.Entity entity, MapNode from, MapNode to, bool isQuiet)
		{
			// The flicker plays if either end of the move is the node the player is watching.
			if (FNHBMManager.Instance.IsPlayerWatchingNode(from) || FNHBMManager.Instance.IsPlayerWatchingNode(to))
			{
				if (changeCameraCoroutine != null)
					StopCoroutine(changeCameraCoroutine);

				changeCameraCoroutine = StartCoroutine(TemporaryFlickerCoroutine());
			}
		}

		private void HandleEntityStateUpdated(Entities.Entity entity, int newState)
		{
			bool shouldFlicker = FNHBMManager.Instance.IsPlayerWatchingNode(entity.CurrentRoom);

			// For a Soltalio entity whose own room is not being watched, it also flickers when the
			// player watches the hallway room named in its definition.
			if (!shouldFlicker && entity is Entities.SoltalioEntity soltalio && soltalio.Definition is Entities.SoltalioDefinition def)
			{
				MapNode hallway = FNHBMManager.Instance.GameMap[def.HallwayRoomName];
				shouldFlicker = FNHBMManager.Instance.IsPlayerWatchingNode(hallway);
			}

			if (shouldFlicker)
			{
				if (changeCameraCoroutine != null)
					StopCoroutine(changeCameraCoroutine);

				changeCameraCoroutine = StartCoroutine(TemporaryFlickerCoroutine());
			}
		}

		// TRANSITION FLICKER
		private IEnumerator ChangeCameraCoroutine()
		{
			float duration = 0.5f;
			float elapsed = 0f;
			// The ramp starts from whatever intensity an interrupted flicker left behind, so
			// cutting in mid-fade does not jump.
			float startIntensity = activeMaterial.GetFloat("_Intensity");

			float quickFlipDuration = 0.1f;
			// The first 0.1 s ramps up to 1; t can pass 1 on the last frame, but Mathf.Lerp clamps
			// it. The whole transition lasts about 0.6 s.
			while (elapsed < quickFlipDuration)
			{
				elapsed += Time.deltaTime;
				float t = elapsed / quickFlipDuration;

				// Spike rapidly to max intensity
				float intensity = Mathf.Lerp(startIntensity, 1f, t);
				activeMaterial.SetFloat("_Intensity", intensity);
				yield return null;
			}

			// Slowly fade down to the new camera's base static level
			elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				float t = elapsed / duration;

				// Example: with a base of 0.3, the intensity halfway through this 0.5 s fade is
				// 0.65.
				float intensity = Mathf.Lerp(1f, currentTargetBaseIntensity, t);
				activeMaterial.SetFloat("_Intensity", intensity);
				yield return null;
			}

			// Ensure it lands perfectly on the target
			activeMaterial.SetFloat("_Intensity", currentTargetBaseIntensity);
		}

		// UPDATE FLICKER
		private IEnumerator TemporaryFlickerCoroutine()
		{
			activeMaterial.SetFloat("_Intensity", 1f);

			// WaitForSeconds and Time.deltaTime both use scaled time, so this hold and the fade
			// slow down or stop along with Time.timeScale.
			yield return new WaitForSeconds(0.1f);

			// Fade back down to whatever the current camera's base static is
			float duration = 0.4f;
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				float t = elapsed / duration;

				// This fade runs over 0.4 s from full intensity back to the base the last camera
				// change set, which is 0 on the empty, desk and monitor entries.
				float intensity = Mathf.Lerp(1f, currentTargetBaseIntensity, t);
				activeMaterial.SetFloat("_Intensity", intensity);
				yield return null;
			}

			activeMaterial.SetFloat("_Intensity", currentTargetBaseIntensity);
		}

	}
}
