/*
 * Switches the computer screen between an unpowered base renderer and a powered full renderer when
 * FNHBMManager starts a night or runs out of power. Each night start also picks the full screen's
 * material: eEMaterial with a chance of eEProbabilityPercent, and poweredMaterial otherwise.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using TMPro;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class Computer : MonoBehaviour
	{
		[Header("Materials")]
		[SerializeField] private Material poweredMaterial;
		[SerializeField] private Material eEMaterial;
		[SerializeField] private float eEProbabilityPercent = 10f;

		[Header("Screens")]
		[SerializeField] private MeshRenderer screenRenderer_Base;
		[SerializeField] private MeshRenderer screenRenderer_Full;

		private void OnEnable()
		{
			FNHBMManager.Instance.OnPowerDepleted += HandlePowerDepleted;
			FNHBMManager.Instance.OnNightStarted += HandleNightStarted;
		}

		private void OnDisable()
		{
			// The manager may already be destroyed during teardown, so the unsubscribe is skipped
			// then.
			if (FNHBMManager.Instance == null)
				return;

			FNHBMManager.Instance.OnPowerDepleted -= HandlePowerDepleted;
			FNHBMManager.Instance.OnNightStarted -= HandleNightStarted;
		}

		private void HandlePowerDepleted()
		{
			// Both renderers must be assigned; if either is missing, the event changes nothing.
			if (screenRenderer_Base != null && screenRenderer_Full != null)
			{
				screenRenderer_Full.enabled = false;
				screenRenderer_Base.enabled = true;
			}
		}

		private void HandleNightStarted()
		{
			if (screenRenderer_Base != null && screenRenderer_Full != null)
			{
				// Random.Range(0, 100) returns whole numbers 0..99, so 10 picks eEMaterial on
				// 0..9, a 10% chance; a fractional value such as 10.5 also matches 10, giving 11%.
				if (Random.Range(0, 100) < eEProbabilityPercent)
				{
					screenRenderer_Full.material = eEMaterial;
				}
				else
				{
					screenRenderer_Full.material = poweredMaterial;
				}

				screenRenderer_Full.enabled = true;
				screenRenderer_Base.enabled = false;
			}
		}
	}
}
