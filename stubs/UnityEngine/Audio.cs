// Stand-in for Unity's audio: sources play their clip (silently) for the clip's length,
// and the listener's master volume.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Settable and one second by default here; in Unity it is read-only and comes from the
        /// audio data.
        /// </summary>
        public float length = 1f;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour, IEngineComponent
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        float playedAt = -1f;
        float pausedAfter = -1f;

        public bool isPlaying => playedAt >= 0 && pausedAfter < 0 && clip != null && (loop || Time.time - playedAt < clip.length);
        public float time => playedAt < 0 ? 0 : pausedAfter >= 0 ? pausedAfter : Time.time - playedAt;

        public void Play() { playedAt = Time.time; pausedAfter = -1f; }
        public void Pause() { if (isPlaying) pausedAfter = Time.time - playedAt; }

        void IEngineComponent.OnActivate() { if (playOnAwake && enabled && playedAt < 0) Play(); }
        void IEngineComponent.OnRemove() { }
    }
}
