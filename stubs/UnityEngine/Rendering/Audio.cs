// Stand-in for UnityEngine.AudioSource and AudioListener: volume and play state (no sound is produced).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        /// <summary>
        /// Stays true until Stop, unlike Unity, where a finished clip ends it.
        /// </summary>
        public bool isPlaying => playing && isActiveAndEnabled;
        public void Play() => playing = clip != null;
        public void Stop() => playing = false;
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() { Host.OnReset(() => { pause = false; volume = 1f; }); }
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }
}
