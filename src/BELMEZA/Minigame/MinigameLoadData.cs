/*
 * Serializable record tying a minigame name to its load, display, version, frame-rate and weight
 * settings.
 */
using System;

namespace BELMEZA.Minigame
{
    [Serializable]
    public class MinigameLoadData
    {
        public string Minigame;
        public bool AlwaysLoaded;
        public string displayName;
        public ReleaseVersion Version;
        public int FrameRate;
        public float Weight = 1f;
    }
}
