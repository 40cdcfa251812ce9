/*
 * Pauses gameplay for three seconds. The pause button sets Time.timeScale to 0, disables itself
 * and starts a coroutine that waits until three seconds of unscaled time have passed, then
 * restores time and the button. Update resets the elapsed counter every frame while not paused, so
 * the count starts at the pause click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI {

    using System.Collections;
    using Game.App;
    using TelriRen.Messaging;

    public class PauseResume : MonoBehaviour {
        private Button _buttonPause;

        private float _elapsedUnscaled;

        // PROPERTIES
        public bool IsPaused { get; private set; }

        private void Start() {
            // Defaults
            IsPaused = false;
            _elapsedUnscaled = 0f;

            // Cache
            _buttonPause = GameObject.Find("ButtonPause").GetComponent<Button>();
        }

        // PUBLIC APIs
        public void OnPauseButtonClick() {
            if (IsPaused) {
                return;
            }

            IsPaused = true;
            Time.timeScale = 0;
            _buttonPause.interactable = false;
            StartCoroutine(TimeOutThenResume());
        }

        private IEnumerator TimeOutThenResume() {
            // Unscaled time is used because scaled time stands still at timeScale 0; at 60 fps,
            // about 180 frames pass before resuming.
            while (_elapsedUnscaled < 3f) {
                yield return new WaitForEndOfFrame();
            }

            OnPauseScreenClosed();
        }

        public void OnPauseScreenClosed() {
            IsPaused = false;
            Time.timeScale = 1f;
            _buttonPause.interactable = true;
        }

        private void Update() {
            if (!IsPaused) {
                _elapsedUnscaled = 0f;
            }

            _elapsedUnscaled += Time.unscaledDeltaTime;
        }
    }
}
