using System;

namespace Game.App
{
    /// <summary>
    /// The backing colour of a level's screens; each channel is 0 to 255.
    /// </summary>
    [Serializable]
    public class LevelColorChoice
    {
        public int LevelIndex;
        public int Red;
        public int Green;
        public int Blue;
        public int Alpha;
    }
}
