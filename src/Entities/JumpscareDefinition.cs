/*
 * Editor-created asset holding a jumpscare's sound, image and duration, with the duration
 * defaulting to 2. All three are set in the Inspector and are read-only from code.
 */
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor.Entities
{
    [CreateAssetMenu(fileName = "JumpscareDefinition", menuName = "FNHBM/Jumpscare Definition")]
    public class JumpscareDefinition : ScriptableObject
    {
        [field: SerializeField] public AudioClip Sound { get; private set; }
        [field: SerializeField] public Sprite Image { get; private set; }
        [field: SerializeField] public float Duration { get; private set; } = 2f;
    }
}
