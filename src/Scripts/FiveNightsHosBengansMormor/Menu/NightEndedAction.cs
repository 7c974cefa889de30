/*
 * Shows a banner that fades in over one second, holds for two seconds and fades out over one, then
 * reports done. Finishing the action hides the banner and starts the following night. The banner
 * shows CurrentNight + 1, so night index 0 reads as Night 1.
 */
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    public class NightEndedAction : ZenleVia.Utils.Gameplay.ActionStack.ActionMonoBehaviour
    {

        [SerializeField] private CanvasGroup nightEndedPanel;

        private bool isDone = false;

        public override bool IsDone()
        {
            return isDone;
        }

        public override void OnStart(bool firstTime)
        {
            base.OnStart(firstTime);
            isDone = false;
            StartCoroutine(NightEndedCoroutine());
        }

        private IEnumerator NightEndedCoroutine()
        {
            // Zeroes alpha before the panel is activated so it never flashes at full opacity.
            nightEndedPanel.alpha = 0f;
            nightEndedPanel.GetComponentInChildren<TMP_Text>().text = $"Night {FNHBMManager.Instance.CurrentNight + 1} Ended!";
            nightEndedPanel.gameObject.SetActive(true);

            float duration = 1f; // Fade in/out duration
            float elapsed = 0f;

            // Clamp01 keeps alpha at exactly 1 when the last frame's deltaTime overshoots the
            // duration.
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                nightEndedPanel.alpha = t;
                yield return null;
            }

            yield return new WaitForSeconds(2f); // Wait for 2 seconds after fade in

            elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                nightEndedPanel.alpha = 1f - t;
                yield return null;
            }

            isDone = true;
        }

        public override void OnFinish()
        {
            base.OnFinish();
            nightEndedPanel.gameObject.SetActive(false);
            // The night counter advances here, so the next night starts only when this action
            // finishes.
            int nextNight = FNHBMManager.Instance.CurrentNight + 1;
            FNHBMManager.Instance.StartNight(nextNight);
        }

    }

}
