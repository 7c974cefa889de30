/*
 * Plays game sounds by spawning a temporary child AudioSource for each sound. Each one copies
 * spatial blend and mixer group from the attached AudioSource and is tracked in a set until a
 * timed coroutine or StopAll destroys it. The handlers subscribed in OnEnable turn entity moves,
 * door blocks, lightswitch arrivals, random effects and the Soltalio run into such sounds,
 * lowering volume by the map depth of the node involved. The looping run sound is kept in a field
 * so a later run or a block can stop it early. The mixer's main volume follows the persisted
 * volume setting, converted to decibels.
 */
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    /// <summary>
    /// It's what manages all the sounds for the entities.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class FNHBMSoundManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later instance destroys its own GameObject.
        /// </summary>
        public static FNHBMSoundManager Instance { get; private set; }

        [SerializeField] private AudioMixer mixer;

        [SerializeField] private EntityDefinition.AudioEntry horrorStingEntry = EntityDefinition.AudioEntry.Empty;

        [Header("Sound Falloff Settings")]
        [SerializeField] private float depthVolumeFalloff = 0.15f;
        [SerializeField] private float minDistanceVolume = 0.1f;

        private AudioSource audioSource;
        /// <summary>
        /// Every source made by PlayOneShot, so StopAll can stop them together; DestroySource
        /// removes entries as they go.
        /// </summary>
        private readonly HashSet<AudioSource> tempSources = new();

        /// <summary>
        /// The looping Soltalio run sound while one plays; otherwise null or an already destroyed
        /// source.
        /// </summary>
        private AudioSource activeSoltalioSource;

        private void Awake()
        {
            if (Instance == null) Instance = this;
            else if (Instance != this) Destroy(gameObject);

            audioSource = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            // FNHBMManager.Instance must already exist when this component is enabled, since it is
            // dereferenced here without a check.
            FNHBMManager.Instance.OnEntityMoved += HandleEntityMoved;
            FNHBMManager.Instance.OnEntityBlocked += HandleEntityBlocked;
            FNHBMManager.Instance.OnEntityStateUpdated += HandleEntityStateUpdated;
            // A new night silences every sound still playing from the previous one.
            FNHBMManager.Instance.OnNightStarted += StopAll;
            FNHBMManager.Instance.OnSoltalioRunTriggered += HandleSoltalioRunTriggered;
            FNHBMManager.Instance.OnRandomSoundEffectTriggered += HandleRandomSoundTriggered;

            LightSwitch.OnNewEntityAtLitLightswitch += OnNewEntityAtLitLightswitch;


            // Applies the stored volume now, because OnVolumeChanged only reports later changes.
            mixer.SetFloat("MainVolume", MapVolumeToDb(PersistentSettings.Volume));
            PersistentSettings.OnVolumeChanged += OnVolumeChanged;
        }

        private void OnDisable()
        {
            // The manager may already be destroyed when this is disabled, so only its
            // unsubscription is guarded; the static events below need no instance.
            if (FNHBMManager.Instance != null)
            {
                FNHBMManager.Instance.OnEntityMoved -= HandleEntityMoved;
                FNHBMManager.Instance.OnEntityBlocked -= HandleEntityBlocked;
                FNHBMManager.Instance.OnEntityStateUpdated -= HandleEntityStateUpdated;
                FNHBMManager.Instance.OnNightStarted -= StopAll;
                FNHBMManager.Instance.OnSoltalioRunTriggered -= HandleSoltalioRunTriggered;
                FNHBMManager.Instance.OnRandomSoundEffectTriggered -= HandleRandomSoundTriggered;
            }

            LightSwitch.OnNewEntityAtLitLightswitch -= OnNewEntityAtLitLightswitch;
            PersistentSettings.OnVolumeChanged -= OnVolumeChanged;
        }

        private void OnVolumeChanged(float newVolume)
        {
            mixer.SetFloat("MainVolume", MapVolumeToDb(newVolume));
        }

        /// <summary>
        /// Converts a linear 0..1 volume to mixer decibels: 1 gives 0 dB, 0.5 gives about -6.02 dB,
        /// and 0 or less gives -80 dB.
        /// </summary>
        private float MapVolumeToDb(float volume)
        {
            // Avoid log(0) error
            if (volume <= 0f) return -80f;

            // Convert perceived volume to dB
            return 20f * Mathf.Log10(volume);
        }

        #region Entity Events

        /// <summary>
        /// Picks a sound in priority order: entries for the destination room, then entries for the
        /// room left, then the defaults, taking a random clip from the first list that matches and
        /// is non-empty.
        /// </summary>
        private void HandleEntityMoved(Entity entity, MapNode from, MapNode to, bool isQuiet)
        {
            if (isQuiet) return;
            if (entity.Definition == null) return;

            EntityDefinition.AudioEntry entry = EntityDefinition.AudioEntry.Empty;

            if (entry == EntityDefinition.AudioEntry.Empty)
            {
                foreach (var moveAudioEntry in entity.Definition.MoveToAudioEntries)
                {
                    if (moveAudioEntry.RoomName == to.Name && moveAudioEntry.MoveAudioEntries.Length > 0)
                    {
                        entry = moveAudioEntry.MoveAudioEntries[Random.Range(0, moveAudioEntry.MoveAudioEntries.Length)];
                        break;
                    }
                }
            }

            if (entry == EntityDefinition.AudioEntry.Empty)
            {
                foreach (var moveAudioEntry in entity.Definition.MoveFromAudioEntries)
                {
                    if (moveAudioEntry.RoomName == from.Name && moveAudioEntry.MoveAudioEntries.Length > 0)
                    {
                        entry = moveAudioEntry.MoveAudioEntries[Random.Range(0, moveAudioEntry.MoveAudioEntries.Length)];
                        break;
                    }
                }
            }

            if (entry == EntityDefinition.AudioEntry.Empty && entity.Definition.DefaultMoveAudioEntries.Length > 0)
            {
                entry = entity.Definition.DefaultMoveAudioEntries[Random.Range(0, entity.Definition.DefaultMoveAudioEntries.Length)];
            }

            // A negative MaxDepth means no limit; with MaxDepth 2, a move into a depth-3 node
            // stays silent.
            if (entry != EntityDefinition.AudioEntry.Empty && (entry.MaxDepth < 0 || to.Depth <= entry.MaxDepth))
            {
                float finalVolume = CalculateDepthVolume(to, entry.Volume);
                PlayOneShot(entry.Audio, finalVolume, Random.Range(entry.PitchRange.x, entry.PitchRange.y), true);
            }
        }

        private void HandleEntityBlocked(Entity entity)
        {
            // The run loop stops before the thud check, so it ends even when the entity has no
            // thud entries.
            if (entity is SoltalioEntity) StopSoltalioRunSound();
            if (entity.Definition == null || entity.Definition.DoorThudAudioEntries.Length == 0) return;

            EntityDefinition.AudioEntry entry = entity.Definition.DoorThudAudioEntries[
                Random.Range(0, entity.Definition.DoorThudAudioEntries.Length)
            ];

            if (entry != EntityDefinition.AudioEntry.Empty)
            {
                PlayOneShot(entry.Audio, entry.Volume, Random.Range(entry.PitchRange.x, entry.PitchRange.y), true);
            }
        }

        private void HandleEntityStateUpdated(Entity entity, int newState)
        {
            if (entity.Definition == null) return;
        }

        private void HandleSoltalioRunTriggered(SoltalioEntity soltalio, bool isLeft, float duration, bool visualConfirm)
        {
            // Only a SoltalioDefinition carries run and stealth audio; any other definition makes
            // this a no-op.
            if (soltalio.Definition == null || soltalio.Definition is not SoltalioDefinition def)
                return;

            // Stopping the previous run first keeps at most one run loop in the field.
            StopSoltalioRunSound();

            // Full left or full right stereo pan.
            float pan = isLeft ? -1f : 1f;

            if (visualConfirm)
            {
                if (def.RunAudio)
                {
                    // Played without auto-destroy because a looping source has no natural end; it
                    // is destroyed half a second after the run duration instead.
                    activeSoltalioSource = PlayOneShot(def.RunAudio, 1f, 1f, false);
                    if (activeSoltalioSource != null)
                    {
                        activeSoltalioSource.panStereo = pan;
                        activeSoltalioSource.loop = true;
                        // Once that timer destroys it, the field compares equal to null under
                        // Unity's object equality, so StopSoltalioRunSound skips it.
                        DestroyAfterDelay(activeSoltalioSource, duration + 0.5f);
                    }
                }
            }
            else
            {
                if (def.StealthAudio)
                {
                    // A run without visual confirmation plays the stealth sound once at pitch 1.2
                    // and lets it clean itself up.
                    AudioSource src = PlayOneShot(def.StealthAudio, 1f, 1.2f, true);
                    if (src != null) src.panStereo = pan;
                }
            }
        }

        private void StopSoltalioRunSound()
        {
            if (activeSoltalioSource != null)
            {
                activeSoltalioSource.Stop();
                DestroySource(activeSoltalioSource);
                activeSoltalioSource = null;
            }
        }

        #endregion

        private void OnNewEntityAtLitLightswitch()
        {
            // The sting is skipped when left at its Empty default.
            if (horrorStingEntry != EntityDefinition.AudioEntry.Empty)
            {
                PlayOneShot(horrorStingEntry.Audio, horrorStingEntry.Volume, Random.Range(horrorStingEntry.PitchRange.x, horrorStingEntry.PitchRange.y), true);
            }
        }

        private void HandleRandomSoundTriggered(EntityDefinition.AudioEntry[] entries, MapNode node)
        {
            // entries must hold at least one element, since index 0 is read even when the array is
            // empty.
            var entry = entries[Random.Range(0, entries.Length)];
            float finalVolume = CalculateDepthVolume(node, entry.Volume);
            PlayOneShot(entry.Audio, finalVolume, Random.Range(entry.PitchRange.x, entry.PitchRange.y), true);
        }

        #region Audio Playback

        /// <summary>
        /// Volume and pitch are made positive, and anything under 0.0001 becomes 1: -0.5 plays at
        /// 0.5, and 0 plays at 1.
        /// </summary>
        public AudioSource PlayOneShot(AudioResource resource, float volume, float pitch, bool autoDestroy = true)
        {
            if (resource == null)
            {
                Debug.LogWarning("Tried to play null audio clip in EntitySoundController.");
                return null;
            }

            // Fix potential invalid pitch/volume values
            volume = Mathf.Abs(volume);
            if (volume < 0.0001f) volume = 1f;

            pitch = Mathf.Abs(pitch);
            if (pitch < 0.0001f) pitch = 1f;

            // Each sound gets its own child object so it can be stopped and destroyed on its own
            // without touching the shared AudioSource.
            GameObject go = new GameObject("TempAudio_" + resource.name);
            go.transform.SetParent(transform);

            AudioSource s = go.AddComponent<AudioSource>();
            s.resource = resource;
            s.volume = volume;
            s.pitch = pitch;
            s.spatialBlend = audioSource.spatialBlend;
            s.outputAudioMixerGroup = audioSource.outputAudioMixerGroup;
            s.Play();

            tempSources.Add(s);

            if (autoDestroy)
            {
                // Higher pitch plays faster, so the clip length is divided by pitch: a 2 s clip at
                // pitch 2 lives 1.1 s. When the resource is not an AudioClip, s.clip is null and
                // 30 s is assumed.
                float lifespan = (s.clip ? s.clip.length : 30f) / pitch;
                DestroyAfterDelay(s, lifespan + 0.1f);
            }

            return s;
        }

        public void PlaySoundAtRoom(MapNode room, AudioResource resource, float volume, float pitch)
        {
            if (room == null)
            {
                return;
            }

            // Depth scaling is applied here; PlayOneShot itself never adjusts for distance.
            float finalVolume = CalculateDepthVolume(room, volume);
            PlayOneShot(resource, finalVolume, pitch, true);
        }

        public void PlaySoundAtRoom(string roomName, AudioResource resource, float volume, float pitch)
        {
            // Looks the room up by name in the manager's map, then defers to the node overload,
            // which ignores a null room.
            var room = FNHBMManager.Instance.GameMap[roomName];
            PlaySoundAtRoom(room, resource, volume, pitch);
        }

        public void PlayAfterDelay(AudioResource resource, float volume, float pitch, float delay)
        {
            StartCoroutine(PlayAfterDelayCoroutine(resource, volume, pitch, delay));
        }

        public void DestroyAfterDelay(AudioSource s, float delay)
        {
            StartCoroutine(DestroyAfterDelayCoroutine(s, delay));
        }

        /// <summary>
        /// Also destroys the Soltalio run loop, after which activeSoltalioSource reads as null.
        /// </summary>
        public void StopAll()
        {
            foreach (var s in tempSources)
            {
                if (s != null)
                {
                    s.Stop();
                    Destroy(s.gameObject);
                }
            }
            tempSources.Clear();
        }

        private IEnumerator PlayAfterDelayCoroutine(AudioResource resource, float volume, float pitch, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlayOneShot(resource, volume, pitch, true);
        }

        private IEnumerator DestroyAfterDelayCoroutine(AudioSource s, float delay)
        {
            yield return new WaitForSeconds(delay);
            // The source may already be gone through StopAll or StopSoltalioRunSound before the
            // delay ends.
            if (s == null) yield break;
            DestroySource(s);
        }

        private void DestroySource(AudioSource s)
        {
            if (s == null) return;

            // Keeps tempSources limited to live sources so StopAll does not reach destroyed
            // entries.
            if (tempSources.Contains(s)) tempSources.Remove(s);
            Destroy(s.gameObject);
        }

        #endregion

        private float CalculateDepthVolume(MapNode node, float baseVolume)
        {
            // Negative depths count as depth 0, giving full volume.
            int depth = Mathf.Max(0, node.Depth);

            // With falloff 0.15, depth 3 gives 1 - 0.45 = 0.55, so a base of 0.8 becomes 0.44.
            // Depth 7 gives -0.05, which the clamp raises to minDistanceVolume (0.1).
            float multiplier = 1f - (depth * depthVolumeFalloff);
            multiplier = Mathf.Clamp(multiplier, minDistanceVolume, 1f);

            return baseVolume * multiplier;
        }
    }
}
