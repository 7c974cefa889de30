/*
 * Makes a Light flicker by setting its intensity every frame from Perlin noise mapped into
 * minIntensity..maxIntensity, plus random jitter of up to ±noiseAmount. It listens to
 * FNHBMManager: power depletion turns the light off and stops each AudioSource on it or its
 * children, and night start turns the light on and plays them.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    [RequireComponent(typeof(Light))]
    public class LightFlicker : MonoBehaviour
    {
        [Header("Flicker Settings")]
        public float minIntensity = 0.5f;
        public float maxIntensity = 1.5f;
        [Tooltip("Speed of the flicker variation")]
        public float flickerSpeed = 1f;
        [Tooltip("Amount of rapid fluctuation")]
        public float noiseAmount = 0.1f;

        private Light light;
        private float baseIntensity;

        private void Awake()
        {
            light = GetComponent<Light>();
            baseIntensity = (minIntensity + maxIntensity) / 2f;
        }

        private void OnEnable()
        {
            FNHBMManager.Instance.OnPowerDepleted += HandlePowerDepleted;
            FNHBMManager.Instance.OnNightStarted += HandleNightStarted;
        }

        private void OnDisable()
        {
            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnPowerDepleted -= HandlePowerDepleted;
                FNHBMManager.Instance.OnNightStarted -= HandleNightStarted;
            }
        }

        private void HandlePowerDepleted()
        {
            light.enabled = false;
            // Update keeps writing the intensity after this, so the disabled light is what keeps
            // the scene dark.
            light.intensity = 0f;

            // The sources are fetched on each call and include any on this GameObject itself; by
            // default, sources on inactive children are left out.
            AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();

            foreach (AudioSource audioSource in audioSources)
                audioSource.Stop();
        }

        private void HandleNightStarted()
        {
            light.enabled = true;

            AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();

            foreach (AudioSource audioSource in audioSources)
                audioSource.Play();

        }

        private void Update()
        {
            // Example: with min 0.5 and max 1.5, a noise value of 0.3 gives 0.8 before jitter.
            float flicker = Mathf.PerlinNoise(Time.time * flickerSpeed, 0f);

            // Scale to intensity range
            float targetIntensity = Mathf.Lerp(minIntensity, maxIntensity, flicker);

            // Add a bit of random jitter
            float jitter = (Random.value - 0.5f) * 2f * noiseAmount;

            // The jitter spans -noiseAmount to +noiseAmount, so the final intensity can go
            // slightly outside min..max.
            light.intensity = targetIntensity + jitter;
        }
    }

}
