/*
 * Plays the corridor run of the Soltalio entity. When FNHBMManager triggers a visual run, the left
 * or right corridor visual is shown. It moves linearly from that side's start transform to its end
 * over the given duration, with a small vertical bob, then is hidden and returned to its start.
 * One run plays at a time: BeginRun and night start both stop the running coroutine and hide both
 * visuals.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System.Collections;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class SoltalioRunner : MonoBehaviour
	{
		[Header("Corridor Visuals")]
		[SerializeField] private GameObject leftCorridorVisual;
		[SerializeField] private GameObject rightCorridorVisual;

		[Header("Corridor Transforms")]
		[Header("Left")]
		[SerializeField] private Transform leftCorridorStart;
		[SerializeField] private Transform leftCorridorEnd;

		[Header("Right")]
		[SerializeField] private Transform rightCorridorStart;
		[SerializeField] private Transform rightCorridorEnd;

		private Coroutine runCoroutine;

		private void Awake()
		{
			// Both corridor visuals start hidden until a run shows one.
			leftCorridorVisual.SetActive(false);
			rightCorridorVisual.SetActive(false);
		}

		private void OnEnable()
		{
			FNHBMManager.Instance.OnSoltalioRunTriggered += HandleSoltalioRunTriggered;
			FNHBMManager.Instance.OnNightStarted += HandleNightStarted;
		}

		private void OnDisable()
		{
			if (FNHBMManager.Instance != null)
			{
				FNHBMManager.Instance.OnSoltalioRunTriggered -= HandleSoltalioRunTriggered;
				FNHBMManager.Instance.OnNightStarted -= HandleNightStarted;
			}
		}

		private void HandleSoltalioRunTriggered(SoltalioEntity entity, bool isLeft, float duration, bool visual)
		{
			// Triggers marked as not visual produce no corridor animation.
			if (!visual) return;

			BeginRun(isLeft, duration);
		}

		private void HandleNightStarted()
		{
			if (runCoroutine != null)
			{
				StopCoroutine(runCoroutine);
				runCoroutine = null;
			}

			leftCorridorVisual.SetActive(false);
			rightCorridorVisual.SetActive(false);
		}

		public void BeginRun(bool isLeft, float durationInSeconds)
		{
			// A new run cancels the current one; that run's visual is hidden next but keeps its
			// last position until a later run places it.
			if (runCoroutine != null) StopCoroutine(runCoroutine);
			leftCorridorVisual.SetActive(false);
			rightCorridorVisual.SetActive(false);

			GameObject visual = isLeft ? leftCorridorVisual : rightCorridorVisual;
			Vector3 startPos = GetCorridorStart(isLeft).position;
			Vector3 endPos = GetCorridorEnd(isLeft).position;

			runCoroutine = StartCoroutine(RunCoroutine(visual, startPos, endPos, durationInSeconds));
		}

		private IEnumerator RunCoroutine(GameObject visual, Vector3 startPos, Vector3 endPos, float duration)
		{
			float timer = 0f;

			// The Animator, if the visual has one, is turned on before the visual is shown.
			if (visual.TryGetComponent(out Animator animator))
				animator.enabled = true;

			visual.SetActive(true);
			visual.transform.position = startPos;

			while (timer < duration)
			{
				timer += Time.deltaTime;
				// t can pass 1 on the last frame, and Vector3.Lerp clamps it. A duration of 0 or
				// less skips the loop, so the visual is hidden at once.
				float t = timer / duration;

				visual.transform.position = Vector3.Lerp(startPos, endPos, t);

				// Add slight stumble-like vertical bounce
				float bob = Mathf.Sin(Time.time * 20f) * 0.05f;
				// The bob follows Time.time rather than run progress: sin at 20 rad/s is about 3.2
				// Hz, moving ±0.05 units.
				visual.transform.position += new Vector3(0f, bob, 0f);

				yield return null;
			}

			visual.SetActive(false);
			visual.transform.position = startPos; // reset to start

			runCoroutine = null;
		}

		private Transform GetCorridorStart(bool isLeft) => isLeft ? leftCorridorStart : rightCorridorStart;
		private Transform GetCorridorEnd(bool isLeft) => isLeft ? leftCorridorEnd : rightCorridorEnd;
	}
}
