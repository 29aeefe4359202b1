// Stand-in for Unity's AudioSource and AudioMixer: they keep their state and make no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume = 1f, pitch = 1f;
        public bool loop;
        bool playing, paused;

        public bool isPlaying => playing && isActiveAndEnabled;
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; playing = true; } }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true returned here; Unity returns false for a parameter that is
        /// not exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
