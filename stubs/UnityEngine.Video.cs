// Stand-in for Unity's video module (UnityEngine.Video): a VideoPlayer that keeps its clip and play state and
// advances its time each frame (no pictures), and a VideoClip holding its length.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public bool isLooping;
        public double time;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; time = 0; }

        protected internal override void StandInTick(float dt)
        {
            if (!isPlaying || clip == null) return;
            time += Time.unscaledDeltaTime;
            if (clip.length > 0 && time >= clip.length)
            {
                if (isLooping) time %= clip.length;
                else Stop();
            }
        }
    }
}
