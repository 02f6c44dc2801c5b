// Part of the stand-in for the Unity engine: AudioClip and AudioSource (playing prints `sound NAME`).
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        AudioClip() { }
        /// <summary>
        /// The channels and stream arguments are ignored here, whereas Unity's clip keeps its
        /// channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        float _volume = 1f;
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }

        public void Play()
        {
            if (Object.IsNull(clip) || !isActiveAndEnabled) return;
            if (mute || volume <= 0f) return;
            if (volume >= 1f) Engine.WriteLine("sound " + clip.name);
            else Engine.WriteLine("sound " + clip.name + " at " + volume.ToString("0.##", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity stops the clip that is playing.
        /// </summary>
        public void Stop() { }

        internal override void EngineEnable() { if (playOnAwake && !Object.IsNull(clip)) Play(); }
    }
}
