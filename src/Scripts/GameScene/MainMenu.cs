/*
 * Builds one start button per night, disabling those beyond the unlocked count, and links the
 * volume and brightness sliders to PersistentSettings. Buttons are rebuilt whenever the
 * unlocked-night count changes, and a click stores the chosen night in FNHBMManager.InitialNight
 * before loading the game scene.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public class MainMenu : MonoBehaviour
    {
        [SerializeField] private int nightsCount = 5;
        [SerializeField] private Button startButtonPrefab;
        [SerializeField] private RectTransform startButtonsRect;

        [SerializeField] private Slider volumeSlider;
        [SerializeField] private Slider brightnessSlider;

        private void Awake()
        {
            CreateStartButtons();

            // Settings
            volumeSlider.value = PersistentSettings.Volume;
            // The listener is added after the value is set, so loading the stored value does not
            // write it back.
            volumeSlider.onValueChanged.AddListener((v) => PersistentSettings.Volume = v);

            brightnessSlider.value = PersistentSettings.Brightness;
            brightnessSlider.onValueChanged.AddListener((b) => PersistentSettings.Brightness = b);
        }

        private void OnEnable() => PersistentSettings.OnUnlockedNightsChanged += OnUnlockedNightsChanged;
        private void OnDisable() => PersistentSettings.OnUnlockedNightsChanged -= OnUnlockedNightsChanged;
        private void OnUnlockedNightsChanged(int _) => CreateStartButtons();

        private void CreateStartButtons()
        {
            // Clear
            foreach (Transform child in startButtonsRect)
            {
                // Destroy takes effect at the end of the frame, so old buttons sit beside the new
                // ones until then.
                Destroy(child.gameObject);
            }

            var unlockedNights = PersistentSettings.UnlockedNights;

            // Create buttons for each night
            for (int i = 0; i < nightsCount; i++)
            {
                var nightNumber = i + 1;

                var button = Instantiate(startButtonPrefab, startButtonsRect);
                var text = button.GetComponentInChildren<TMP_Text>();
                text.text = $"Start Night {nightNumber}";

                // With UnlockedNights at 1, buttons for i 0 and 1 stay clickable and i 2 to 4 are
                // locked.
                if (i > unlockedNights)
                {
                    // Locked, disable button
                    button.interactable = false;
                    continue;
                }

                // Copied per iteration so each listener keeps its own index; the zero-based index
                // is what StartNight receives.
                int capturedIndex = i;
                button.onClick.AddListener(() => StartNight(capturedIndex));
            }
        }

        private void StartNight(int nightNumber)
        {
            FNHBMManager.InitialNight = nightNumber;

            // Start game
            SceneManager.LoadScene("GameScene");
        }

        private void OnStartButtonClicked()
        {
            SceneManager.LoadScene("GameScene");
        }
    }
}
