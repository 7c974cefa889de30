/*
 * Keeps player settings in PlayerPrefs behind static properties; each reads its key with a default
 * and raises its change event when a new value is stored. The brightness, volume, FPS limit and
 * VSync setters return early when the normalized value matches the stored one, so listeners fire
 * only on real changes. The unlocked-nights setter always writes, notifies and saves to disk.
 * Console commands reset or adjust these values.
 */
using ZenleVia.Util.DevCon;
using System;
using System.Text;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public static class PersistentSettings
    {

        private const string BrightnessKey = "Brightness";
        private const string VolumeKey = "Volume";
        private const string FPSLimitKey = "FPSLimit";
        private const string VSyncKey = "VSync";

        public const string UnlockedNightsKey = "CompletedNights";

        public static event Action<float> OnBrightnessChanged;
        public static float Brightness
        {
            get => PlayerPrefs.GetFloat(BrightnessKey, 0.0f);
            set
            {
                // Mathf.Approximately treats near-equal floats as unchanged, so tiny slider
                // movements neither write nor fire the event; unset, brightness reads 0.
                if (Mathf.Approximately(value, Brightness))
                    return;

                PlayerPrefs.SetFloat(BrightnessKey, value);
                OnBrightnessChanged?.Invoke(value);
            }
        }

        public static event Action<float> OnVolumeChanged;
        public static float Volume
        {
            // Volume reads 0.75 until it is first set.
            get => PlayerPrefs.GetFloat(VolumeKey, 0.75f);
            set
            {
                if (Mathf.Approximately(value, Volume))
                    return;

                PlayerPrefs.SetFloat(VolumeKey, value);
                OnVolumeChanged?.Invoke(value);
            }
        }

        public static event Action<int> OnFPSLimitChanged;
        public static int FPSLimit
        {
            get => PlayerPrefs.GetInt(FPSLimitKey, 60);
            set
            {
                // Clamp value to allowed options
                if (value <= 0)
                    value = -1;

                // Any zero or negative request becomes -1, so 0 and -30 both store -1 while 144
                // stays 144; unset, the limit reads 60.
                int newValue = Mathf.Clamp(value, -1, int.MaxValue);
                if (newValue == FPSLimit)
                    return;

                PlayerPrefs.SetInt(FPSLimitKey, newValue);
                OnFPSLimitChanged?.Invoke(newValue);
            }
        }

        public static event Action<int> OnVSyncChanged;
        public static int VSync
        {
            get => PlayerPrefs.GetInt(VSyncKey, 1);
            set
            {
                // Clamp value to allowed options
                int newValue = Mathf.Clamp(value, 0, 3);
                // Values are clamped to 0..3 before comparing, so 5 stores 3 and -2 stores 0.
                if (newValue == VSync)
                    return;

                PlayerPrefs.SetInt(VSyncKey, newValue);
                OnVSyncChanged?.Invoke(newValue);
            }
        }

        public static event Action<int> OnUnlockedNightsChanged;
        public static int UnlockedNights
        {
            get => PlayerPrefs.GetInt(UnlockedNightsKey, 0);
            set
            {
                PlayerPrefs.SetInt(UnlockedNightsKey, value);
                OnUnlockedNightsChanged?.Invoke(value);
                PlayerPrefs.Save();
            }
        }

        [ConsoleCommand("ClearSettings", "Clears all persistent settings.")]
        static void ClearSettingsCommand(Action<string, bool> response)
        {
            // Deletes only the brightness and volume keys; FPS limit, VSync and unlocked nights
            // keep their values. Reading the properties afterwards returns the defaults 0 and
            // 0.75, which are broadcast and reported.
            PlayerPrefs.DeleteKey(BrightnessKey);
            PlayerPrefs.DeleteKey(VolumeKey);

            OnBrightnessChanged?.Invoke(Brightness);
            OnVolumeChanged?.Invoke(Volume);

            var sb = new StringBuilder();
            sb.AppendLine("Cleared Persistent Settings:");
            sb.AppendLine($"Brightness: {Brightness}");
            sb.AppendLine($"Volume: {Volume}");
            response.Invoke(sb.ToString(), true);

            PlayerPrefs.Save();
        }

        [ConsoleCommand("UnlockAllNights", "Unlocks all nights for testing purposes.")]
        static void UnlockAllNightsCommand(Action<string, bool> response)
        {
            UnlockedNights = int.MaxValue;
            response.Invoke("All nights unlocked.", true);
        }

        [ConsoleCommand("LockAllNights", "Locks all nights for testing purposes.")]
        static void LockAllNightsCommand(Action<string, bool> response)
        {
            UnlockedNights = 0;
            response.Invoke("All nights locked.", true);
        }

    }
}
