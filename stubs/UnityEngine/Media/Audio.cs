// Stands in for UnityEngine's AudioSource, AudioClip and AudioType: state only, no sound.
namespace UnityEngine
{
    /// <summary>
    /// Keeps audio settings and a playing flag without making sound. isPlaying needs both Play and
    /// a clip, and PlayOneShot does nothing.
    /// </summary>
    public enum AudioType
    {
        UNKNOWN = 0,
        ACC = 1,
        AIFF = 2,
        IT = 10,
        MOD = 12,
        MPEG = 13,
        OGGVORBIS = 14,
        S3M = 17,
        WAV = 20,
        XM = 21,
        XMA = 22,
        VAG = 23,
        AUDIOQUEUE = 24,
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds (0 when unknown).</summary>
        public float length { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 2;
        public int samples => (int)(length * frequency);
    }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        /// <summary>Play position in seconds; kept as set, it does not advance.</summary>
        public float time { get; set; }
        public bool isPlaying => playing && clip != null;

        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; }
        public void Stop() { playing = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
