using Game.App;
using System.Collections;
using UnityEngine;

namespace Game.World
{
    using TelriRen;
    
    /// <summary>
    ///     Sets the spawn to the save point position, giving the player a new down spot.
    /// </summary>
    public class Checkpoint : MonoBehaviour, IWorldObject
    {
        /// <summary>
        /// Touching the checkpoint makes its SpawnZone the respawn position and briefly flashes the
        /// background.
        /// </summary>
        public GameObject SpawnZone;

        private Color _camColor;
        public Sprite Collected;

        private bool _collected;
        // INTERFACE IMPLIMENTATION
        public GameObject Target { get; set; }

        private void Awake() {
            // The original background colour is stored so the flash can restore it.
            _camColor = Camera.main.backgroundColor;
        }

        // EVENT HANDLERS
        // When the player touches the checkpoint.
        private void OnTriggerEnter2D(Collider2D collider) {
            // A checkpoint triggers once, and nothing here clears the flag on replay.
            if (_collected)
            {
                return;
            }

            if (collider.CompareTag("Player")) {
                BootedLevelBehaviour.PlayerStartPos = SpawnZone.transform.position;
                GetComponent<SpriteRenderer>().sprite = Collected;
                SoundManager.Instance.PlayFx("Coin", transform.position);
                _collected = true;
                StartCoroutine(Flash());
            }
        }

        /// <summary>
        /// Background turns white for 0.1 seconds of game time, then returns to the stored colour.
        /// </summary>
        private IEnumerator Flash()
        {
            Camera.main.backgroundColor = Color.white;
            yield return new WaitForSeconds(0.1f);
            Camera.main.backgroundColor = _camColor;
        }

        // INTERFACE IMPLIMENTATIONS
        public void OnPlayerReplayed() {
        }
    }
}
