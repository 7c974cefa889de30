// Stand-in for Unity (audio): plays nothing; each AudioSource.Play() prints one line at the end of the frame with the
// clip's name, volume, pitch, and pan and loop where set. Clips are silent placeholders; the mixer keeps its floats.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioResource : Object { }

    public class AudioMixerGroup : Object { }

    public class AudioMixer : ScriptableObject
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }
}

namespace UnityEngine
{
    using UnityEngine.Audio;

    public class AudioClip : AudioResource
    {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> played = new List<AudioSource>();

        public AudioResource resource { get; set; }
        public AudioClip clip => resource as AudioClip;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            if (resource != null) played.Add(this);
        }

        public void Stop() { }

        internal static void PrintPlayed()
        {
            foreach (AudioSource s in played)
            {
                string line = string.Format(CultureInfo.InvariantCulture, "[sound] {0} volume {1:0.00} pitch {2:0.00}", s.resource.name, s.volume, s.pitch);
                if (s.panStereo != 0f) line += string.Format(CultureInfo.InvariantCulture, " pan {0:0.00}", s.panStereo);
                if (s.loop) line += " loop";
                Console.WriteLine(line);
            }
            played.Clear();
        }
    }
}
