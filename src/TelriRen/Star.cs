/*
 * Collectable star. The first player trigger marks it collected, increments
 * BootedLevelBehaviour.StarsCollected, plays a sound and flashes the camera background white for
 * 0.1 s. It then swaps which of the Collected/NotCollected children is shown and posts
 * StarCollected. On replay it resets its own state and sets the shared star count to zero.
 */
namespace TelriRen {
    using System.Collections;
    using Game.App;
    using Game.World;
    using Messaging;
    using UnityEngine;

    [ExecuteInEditMode]
    public class Star : MonoBehaviour, IWorldObject {
        private Color _camColor;

        private GameObject _collected;
        private GameObject _notCollected;

        // INTERFACE IMPLIMENTATIONS
        public void OnPlayerReplayed() {
            IsCollected = false;
            // Every star zeroes the shared count on replay rather than subtracting its own star,
            // so the total starts again from zero.
            BootedLevelBehaviour.StarsCollected = 0;
            UpdateState();
        }

        public GameObject Target { get; set; }
        public bool IsCollected { get; set; }

        // UNITY MESSAGES
        private void Awake() {
            _collected = transform.FindChild("Collected").gameObject;
            _notCollected = transform.FindChild("NotCollected").gameObject;
            // The background colour captured here is what Flash restores after the white flash.
            _camColor = Camera.main.backgroundColor;
        }

        private void Start() {
            IsCollected = false;
            UpdateState();
        }

        private void OnTriggerEnter2D(Collider2D com) {
            // Stops the same star from being counted again when the player re-enters its trigger.
            if (IsCollected) {
                return;
            }

            if (com.CompareTag("Player")) {
                IsCollected = true;
                BootedLevelBehaviour.StarsCollected++;
                SoundManager.Instance.PlayFx("Coin", transform.position);

                StartCoroutine(Flash());

                UpdateState();

                GlobalHub.Post(Messages.StarCollected);
            }
        }

        private IEnumerator Flash()
        {
            Camera.main.backgroundColor = Color.white;
            yield return new WaitForSeconds(0.1f);
            Camera.main.backgroundColor = _camColor;
        }

        private void UpdateState() {
            if (IsCollected) {
                _collected.SetActive(true);
                _notCollected.SetActive(false);
            }
            else {
                _collected.SetActive(false);
                _notCollected.SetActive(true);
            }
        }
    }
}
