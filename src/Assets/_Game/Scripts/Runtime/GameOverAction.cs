/*
 * A step on the action stack that fades in the game-over panel and finishes once the player picks
 * restart or quit. OnStart resets the flag and timer, shows the panel transparent and locks the
 * buttons. OnUpdate raises the alpha and unlocks the buttons when the fade is done. IsDone reports
 * true after a click, and OnFinish hides the panel.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Utils.Gameplay.ActionStack;
using UnityEngine;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
	public class GameOverAction : ActionMonoBehaviour
	{
		[SerializeField] private CanvasGroup gameOverPanel;
		[SerializeField] private float fadeDuration = 1f;
		[SerializeField] private Button restartButton;
		[SerializeField] private Button quitButton;

		private bool closeWindow = false;

		private float t = 0f;

		public override bool IsDone()
		{
			return closeWindow;
		}

		public override void OnStart(bool firstTime)
		{
			base.OnStart(firstTime);

			closeWindow = false;

			// Starting at -2 keeps the alpha clamped to 0 for 2 seconds first. Example: with
			// fadeDuration 1, t runs from -2 to 1 over 3 s, and the panel becomes visible only in
			// the last second.
			t = -2f;

			gameOverPanel.alpha = 0f;

			gameOverPanel.gameObject.SetActive(true);

			restartButton.interactable = false;
			quitButton.interactable = false;

			// Listeners are added only on the first start, so later runs do not stack duplicate
			// handlers.
			if (firstTime)
			{
				restartButton.onClick.AddListener(() =>
				{
					closeWindow = true;
					FNHBMManager.Instance.RestartCurrentNight();
				});

				quitButton.onClick.AddListener(() =>
				{
					closeWindow = true;
					UIController.Instance.QuitToMainMenu();
				});
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if (t < fadeDuration)
			{
				t += Time.deltaTime;
				float normalizedTime = Mathf.Clamp01(t / fadeDuration);
				gameOverPanel.alpha = normalizedTime;
				
				// The buttons stay locked until the panel is fully opaque.
				if (normalizedTime >= 1f)
				{
					restartButton.interactable = true;
					quitButton.interactable = true;
				}
			}
		}

		public override void OnFinish()
		{
			base.OnFinish();

			gameOverPanel.gameObject.SetActive(false);
		}
	}
}
