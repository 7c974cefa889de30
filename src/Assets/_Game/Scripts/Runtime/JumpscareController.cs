/*
 * Shows an entity's jumpscare when the game manager reports one. The code builds a temporary
 * full-screen overlay canvas with the jumpscare's sprite, silences all sounds and plays its sound
 * once. After the jumpscare's Duration it destroys the overlay. Entities whose definition has no
 * jumpscare only produce a developer warning.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Logging;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    public class JumpscareController : MonoBehaviour
    {
        private static readonly DLogCategory JumpscareControllerCategory = new DLogCategory("JumpscareController", "#373D2C");

        private void OnEnable()
        {
            FNHBMManager.Instance.OnEntityJumpscared += HandleEntityJumpscared;
        }

        private void OnDisable()
        {
            // Skips unsubscribing when the manager is already gone, for example during scene
            // teardown.
            if (FNHBMManager.Instance == null)
            {
                return;
            }

            FNHBMManager.Instance.OnEntityJumpscared -= HandleEntityJumpscared;
        }

        private void HandleEntityJumpscared(Entity entity)
        {
            if (entity.Definition.Jumpscare == null)
            {
                DLogger.LogDevWarning($"Entity {entity.Name} does not have a jumpscare defined.", null, JumpscareControllerCategory);
                return;
            }

            StartCoroutine(JumpscareRoutine(entity.Definition.Jumpscare));
        }

        /// <summary>
        /// Each call creates its own GameObject, so overlapping jumpscares stack separate overlays,
        /// and each is destroyed after its own duration.
        /// </summary>
        private IEnumerator JumpscareRoutine(JumpscareDefinition jumpscare)
        {
            GameObject jumpscareGO = new GameObject("JumpscareImage");
            Canvas canvas = jumpscareGO.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;

            Image jumpscareImage = jumpscareGO.AddComponent<Image>();
            jumpscareImage.sprite = jumpscare.Image;

            // Anchors spanning 0 to 1 with zero offsets stretch the image to cover the whole
            // screen.
            jumpscareImage.rectTransform.anchorMin = Vector2.zero;
            jumpscareImage.rectTransform.anchorMax = Vector2.one;
            jumpscareImage.rectTransform.offsetMin = Vector2.zero;
            jumpscareImage.rectTransform.offsetMax = Vector2.zero;

            FNHBMSoundManager.Instance.StopAll();

            FNHBMSoundManager.Instance.PlayOneShot(jumpscare.Sound, 1, 1, true);

            // WaitForSeconds uses scaled time, so the wait depends on Time.timeScale.
            yield return new WaitForSeconds(jumpscare.Duration);

            Destroy(jumpscareGO);
        }
    }
}
