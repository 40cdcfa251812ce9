namespace Game.World {

    using Framework.Extensions;
    using TelriRen;
    using UnityEngine;

    /// <summary>
    ///     Teleports the player's game object to a location.
    /// </summary>
    public class TeleportBehaviour : MonoBehaviour, IWorldObject {
        // EXPOSED VARIABLES
        public GameObject Ending;
        /// <summary>
        /// Power is never read here.
        /// </summary>
        public float Power = 1;

        // INTERFACE IMPLIMENTATION
        public GameObject Target { get; set; }

        // EVENT HANDLERS
        public void OnTriggerEnter2D(Collider2D collision) {
            if (collision.gameObject.CompareTag("Player")) {
                PlayerActor actor = Target.GetComponent<PlayerActor>();

                // Target must hold a PlayerActor; the player who touched the trigger is not looked
                // up.
                actor.TeleportTo(Ending.transform.position, Target.transform.GetDirectionFromRotation()*actor.Settings.RunSpeed);
            }
        }

        public void OnPlayerReplayed() {
        }
    }
}
