/*
 * Turns a hinge about its local Y axis between closedAngle and openAngle over 1/openCloseSpeed
 * seconds. Each SetOpen call raises OnDoorStateChanged and plays the matching open or close
 * one-shot sound. Toggle flips the stored state. Calling SetOpen mid-swing stops the running
 * rotation and starts a new one from the hinge's current rotation, and that new swing again takes
 * the full duration.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class Door : MonoBehaviour
	{
		public event Action<bool> OnDoorStateChanged;

		[Header("Door Settings")]
		[SerializeField] private float openAngle = 90f;
		[SerializeField] private float closedAngle = 0f;
		[SerializeField] private float openCloseSpeed = 2f;

		[SerializeField] private Transform hinge;

		[SerializeField] private AudioResource openSound;
		[SerializeField] private AudioResource closeSound;

		private bool isOpen = false;
		private Coroutine rotateCoroutine;

		private void Awake()
		{
			// Without an assigned hinge, the door turns its own transform.
			if (hinge == null)
				hinge = transform;
		}

		private void Start()
		{
			hinge.localRotation = Quaternion.Euler(0f, closedAngle, 0f);
		}

		public void SetOpen(bool open)
		{
			// The state, the event and the sound all fire even when open matches the current
			// state.
			isOpen = open;

			if (rotateCoroutine != null)
				StopCoroutine(rotateCoroutine);

			Quaternion fromRot = hinge.localRotation;
			Quaternion toRot = Quaternion.Euler(0f, isOpen ? openAngle : closedAngle, 0f);
			rotateCoroutine = StartCoroutine(RotateDoor(fromRot, toRot));

			OnDoorStateChanged?.Invoke(isOpen);
			FNHBMSoundManager.Instance.PlayOneShot(isOpen ? openSound : closeSound, pitch: 1f, volume: 1f, autoDestroy: true);
		}

		public void Toggle()
		{
			SetOpen(!isOpen);
		}

		private IEnumerator RotateDoor(Quaternion from, Quaternion to)
		{
			float elapsed = 0f;
			// Example: a speed of 2 gives 0.5 s; very large or negative speeds fall to the 0.01 s
			// floor.
			float duration = Mathf.Max(0.01f, 1f / openCloseSpeed);

			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;
				float t = Mathf.Clamp01(elapsed / duration);
				hinge.localRotation = Quaternion.Slerp(from, to, t);
				yield return null;
			}

			hinge.localRotation = to;
			// Clearing the handle lets SetOpen skip StopCoroutine once a swing has ended.
			rotateCoroutine = null;
		}
	}
}
