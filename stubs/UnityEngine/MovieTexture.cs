// Stand-in for the Unity engine (UnityEngine.MovieTexture): a movie held as state; it plays for `duration` seconds of unscaled game time.
namespace UnityEngine
{
    public sealed class MovieTexture : Texture
    {
        bool playing;
        bool paused;
        float startedAt;
        float playedBeforePause;

        public MovieTexture() { }

        // Length in seconds; a blank placeholder movie has no frames (0).
        public float duration { get; set; }
        public bool loop { get; set; }
        public AudioClip audioClip { get; set; }

        float Elapsed { get { return playedBeforePause + (paused ? 0f : Time.unscaledTime - startedAt); } }

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (loop) return true;
                if (Elapsed >= duration) { playing = false; return false; }
                return true;
            }
        }

        public bool isReadyToPlay { get { return true; } }

        public void Play()
        {
            if (playing && paused) { paused = false; startedAt = Time.unscaledTime; return; }
            if (playing) return;
            playing = true;
            paused = false;
            playedBeforePause = 0f;
            startedAt = Time.unscaledTime;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            playedBeforePause = Elapsed;
            paused = true;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            playedBeforePause = 0f;
        }
    }
}
