/*
 * Sets the post-exposure of the Color Adjustments override on this object's URP Volume from the
 * saved brightness. The saved value is applied on enable and again on each change event while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    [RequireComponent(typeof(Volume))]
    public class BrightnessController : MonoBehaviour
    {
        private ColorAdjustments colorAdjustments;

        private void Awake()
        {
            Volume volume = GetComponent<Volume>();
            // If the profile has no Color Adjustments override, colorAdjustments stays null and
            // SetBrightness does nothing.
            if (volume.profile.TryGet(out ColorAdjustments color))
            {
                colorAdjustments = color;
            }
        }

        private void OnEnable()
        {
            PersistentSettings.OnBrightnessChanged += SetBrightness;
            // The current value is applied at once so the Volume matches the saved setting without
            // waiting for a change event.
            SetBrightness(PersistentSettings.Brightness);
        }

        private void OnDisable()
        {
            PersistentSettings.OnBrightnessChanged -= SetBrightness;
        }

        public void SetBrightness(float value)
        {
            if (colorAdjustments != null)
            {
                colorAdjustments.postExposure.value = value;
            }
        }
    }
}
