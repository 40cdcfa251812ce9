using UnityEngine;

namespace Game.World
{
    /// <summary>
    /// A level object that WorldToPlayerLinker links to the player and resets on replay.
    /// </summary>
    public interface IWorldObject
    {
        /// <summary>
        /// The player object, set by WorldToPlayerLinker in its Awake.
        /// </summary>
        GameObject Target { get; set; }

        void OnPlayerReplayed();
    }
}
