using UnityEngine;

namespace TelriRen
{
    /// <summary>
    /// What PlayerController drives: the player's body, its design settings and its model.
    /// </summary>
    public interface IPlayerView
    {
        Vector3 Position { get; set; }
        PlayerActor.PlayerDesignSettings Settings { get; }
        Vector2 Velocity { get; set; }
        bool Enabled { get; set; }
        float GravityScale { get; set; }
        PlayerModel Model { get; }
        PlayerController Controller { get; }

        /// <summary>
        /// Moves the player to position and sets its velocity to force.
        /// </summary>
        void TeleportTo(Vector3 position, Vector3 force);
    }
}
