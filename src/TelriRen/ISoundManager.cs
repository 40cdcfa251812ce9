using UnityEngine;

namespace TelriRen
{
    /// <summary>
    /// The sound calls the game makes through SoundManager.Instance.
    /// </summary>
    public interface ISoundManager
    {
        bool FxEnabled { get; set; }
        bool TrackEnabled { get; set; }

        void PlayFx(string name, Vector3 position);

        /// <summary>
        /// Loops one of the in-game tracks, not the one played last.
        /// </summary>
        void PlayRandomInGameTrack();

        void PlayTrack(string name);

        /// <summary>
        /// Stops and removes every sound playing.
        /// </summary>
        void KillAll();
    }
}
