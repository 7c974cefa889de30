/*
 * Runs the pause menu as a stacked action. Starting it shows the panel and freezes game time. It
 * reports done once the close button, the main-menu button or a toggle-off event sets shouldClose.
 * Finishing hides the panel, restores time scale 1 and unsubscribes from the toggle event, while
 * the sliders write straight through to PersistentSettings.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public class MenuAction : ZenleVia.Utils.Gameplay.ActionStack.ActionMonoBehaviour
    {

        [SerializeField] private GameObject menuPanel;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button mainMenuButton;
        [SerializeField] private Slider brightnessSlider;
        [SerializeField] private Slider volumeSlider;

        private Action closeAction;

        private bool shouldClose = false;

        public void SetCloseAction(Action action)
        {
            this.closeAction = action;
        }

        public override void OnStart(bool firstTime)
        {
            menuPanel.SetActive(true);
            Time.timeScale = 0f;
            this.shouldClose = false;

            // Button and slider listeners persist across restarts, so they are added only on the
            // first start to avoid duplicates; the toggle subscription below is paired with the
            // unsubscribe in OnFinish instead.
            if (firstTime)
            {
                closeButton.onClick.AddListener(() =>
                {
                    this.shouldClose = true;
                    this.closeAction?.Invoke();
                });

                mainMenuButton.onClick.AddListener(() =>
                {
                    this.shouldClose = true;
                    UIController.Instance.QuitToMainMenu();
                });

                // Takes the stored value before the listener is attached, so this assignment does
                // not write back to the settings.
                brightnessSlider.value = PersistentSettings.Brightness;
                brightnessSlider.onValueChanged.AddListener((float b) =>
                {
                    PersistentSettings.Brightness = b;
                });

                volumeSlider.value = PersistentSettings.Volume;
                volumeSlider.onValueChanged.AddListener((float v) =>
                {
                    PersistentSettings.Volume = v;
                });
            }

            PlayerControls.OnMenuToggled += HandleMenuToggled;
        }

        public override void OnFinish()
        {
            menuPanel.SetActive(false);
            Time.timeScale = 1f;
            this.closeAction = null;

            PlayerControls.OnMenuToggled -= HandleMenuToggled;
        }

        /// <summary>
        /// Runs the callback supplied with the event, not the one stored by SetCloseAction.
        /// </summary>
        private void HandleMenuToggled(Action closeAction, bool isOpen)
        {
            if (!isOpen)
            {
                this.shouldClose = true;
                closeAction?.Invoke();
            }
        }

        public override bool IsDone()
        {
            return this.shouldClose;
        }

    }

}
