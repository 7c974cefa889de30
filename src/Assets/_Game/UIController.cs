/*
 * Pushes the game's UI panels onto an action stack in response to game-manager events: the
 * game-over panel on a jumpscare, the night-ended panel when a night ends and the menu when
 * PlayerControls reports it opened. It also updates the night label, the clock, the power-usage
 * bar and the power percentage. Events are subscribed in OnEnable and removed in OnDisable, and a
 * single instance is kept per scene.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Utils.Gameplay.ActionStack;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public class UIController : ActionStack
    {
        private static UIController _instance;
        public static UIController Instance
        {
            get
            {
                // Looks the controller up in the scene on first access, so the property can return
                // an instance before this Awake has run.
                if (_instance == null)
                {
                    _instance = FindAnyObjectByType<UIController>();
                }
                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        [Header("Night Info")]
        [SerializeField] private TMP_Text nightText;
        [SerializeField] private TMP_Text timeText;

        [Header("Night Ended Panel")]
        [SerializeField] private NightEndedAction nightEndedPanel;

        [Header("Game Over Panel")]
        [SerializeField] private GameOverAction gameOverAction;

        [Header("Power Usage")]
        [SerializeField] private Image powerUsageImage;
        [SerializeField] private TMP_Text powerPercentageText;

        [Header("Menu")]
        [SerializeField] private MenuAction menuAction;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                // Duplicates destroy their GameObject; the remaining instance keeps the UI
                // references.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// The manager must already exist here, because it is used without a null check.
        /// </summary>
        private void OnEnable()
        {
            FNHBMManager.Instance.OnHourChanged += OnHourChanged;
            FNHBMManager.Instance.OnNightEnded += OnNightEnded;
            FNHBMManager.Instance.OnNightStarted += OnNightStarted;
            FNHBMManager.Instance.OnEntityJumpscared += OnJumpscare;
            FNHBMManager.Instance.OnUsageChanged += OnUsageChanged;
            FNHBMManager.Instance.OnPowerChanged += OnPowerChanged;

            PlayerControls.OnMenuToggled += OnMenuToggled;
        }

        private void OnDisable()
        {
            if (FNHBMManager.Instance)
            {
                FNHBMManager.Instance.OnHourChanged -= OnHourChanged;
                FNHBMManager.Instance.OnNightEnded -= OnNightEnded;
                FNHBMManager.Instance.OnNightStarted -= OnNightStarted;
                FNHBMManager.Instance.OnEntityJumpscared -= OnJumpscare;
                FNHBMManager.Instance.OnUsageChanged -= OnUsageChanged;
                FNHBMManager.Instance.OnPowerChanged -= OnPowerChanged;
            }

            PlayerControls.OnMenuToggled -= OnMenuToggled;
        }

        private void OnHourChanged(int newHour)
        {
            timeText.text = HourUtil.GetHourString(newHour);
        }

        private void OnNightStarted()
        {
            // CurrentNight is shown plus one, so a value of 0 displays as Night 1.
            nightText.text = $"Night {FNHBMManager.Instance.CurrentNight + 1}";
        }

        private void OnJumpscare(Entities.Entity entity)
        {
            PushAction(gameOverAction);
        }

        private void OnNightEnded()
        {
            PushAction(nightEndedPanel);
        }

        private void OnUsageChanged(int newUsage)
        {
            // Usage is shown as a fraction of 6; for example, a usage of 3 fills the bar halfway.
            powerUsageImage.fillAmount = newUsage / 6f;
        }

        private void OnPowerChanged(float newPower)
        {

            // Mathf.RoundToInt rounds halves to the even integer, so 42.5 shows as 42% and 43.5 as
            // 44%.
            powerPercentageText.text = $"{Mathf.RoundToInt(newPower)}%";
        }

        /// <summary>
        /// Only opening is handled. Closing is left to the callback handed to the menu action, so
        /// the false notifications are ignored here.
        /// </summary>
        private void OnMenuToggled(Action closeMenuAction, bool isOpen)
        {
            if (isOpen)
            {
                menuAction.SetCloseAction(closeMenuAction);
                PushAction(menuAction);
            }
        }

        public void QuitToMainMenu()
        {
            // Loads the scene by its name, which must be included in the build's scene list.
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        }
    }
}
