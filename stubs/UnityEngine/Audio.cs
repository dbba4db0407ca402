// Stand-in for the engine's audio: AudioSource, AudioClip and AudioListener. Nothing is heard; a source
// counts as playing until its clip's length has passed in scaled time (for ever when looping).
namespace UnityEngine
{
    /// <summary>
    /// Plays a clip, silently.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        private bool playing, paused;
        private double startedAt, pausedAt;

        public bool isPlaying => playing && !paused && clip != null && (loop || Engine.time - startedAt < clip.length);

        public void Play()
        {
            playing = clip != null;
            paused = false;
            startedAt = Engine.time;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            pausedAt = Engine.time;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt += Engine.time - pausedAt;
        }
    }

    /// <summary>
    /// A sound. Here only a name and a length.
    /// </summary>
    public class AudioClip : Object
    {
        private float lengthValue;

        public float length => lengthValue;

        /// <summary>A silent clip of that length in seconds (for the host).</summary>
        public static AudioClip Create(string _name, float _length) => new AudioClip { objName = _name, lengthValue = _length };
    }

    /// <summary>
    /// The ears of the scene.
    /// </summary>
    public class AudioListener : Behaviour
    {
    }
}
