namespace Game.World {

    using System.Collections;
    using TelriRen;
    using UnityEngine;

    /// <summary>
    ///     Flips the player on collision, and optionally deactivates itself.
    /// </summary>
    public class FlipBehaviour : MonoBehaviour, IWorldObject {
        /// <summary>
        ///     Flag that when true, deactivates the game object it is attached to, when the Character collides with it.
        /// </summary>
        public bool DestroyOnCollision;

        /// <summary>
        /// Brings back a flip that turned itself off on contact, so each replay starts with every
        /// flip present.
        /// </summary>
        public void OnPlayerReplayed() {
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
        }

        // INTERFACE IMPLIMENTATION
        public GameObject Target { get; set; }

        // EVENT HANDLERS
        private void OnTriggerEnter2D(Collider2D collision) {
            if (collision.gameObject.CompareTag("Player")) {
                // The flip acts on Target's PlayerActor, not on the object that touched it, so
                // Target must be set.
                PlayerActor actor = Target.GetComponent<PlayerActor>();
                actor.OnCollidedWithFlip();
                SoundManager.Instance.PlayFx("Flip", transform.position);

                if (DestroyOnCollision) {
                    gameObject.SetActive(false);
                }
                else {
                    StartCoroutine(OnCollidedHandler());
                }
            }
        }

        private IEnumerator OnCollidedHandler() {
            // The one-second cooldown stops a player still inside the trigger from flipping again
            // straight away.
            GetComponent<CircleCollider2D>().enabled = false; // Turn off the trigger
            yield return new WaitForSeconds(1f); // Wait
            GetComponent<CircleCollider2D>().enabled = true; // Re-enable the trigger
        }
    }
}
