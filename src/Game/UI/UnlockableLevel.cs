using Game.App;
using Game.ScriptableObjects;

namespace Game.UI {
    using TelriRen;
    using UnityEngine;
    using UnityEngine.UI;
    using TelriRen.Messaging;

    /// <summary>
    /// A level-select button with a locked overlay as child 0 and a newly-unlocked marker as child
    /// 1.
    /// </summary>
    public class UnlockableLevel : MonoBehaviour {
        /// <summary>
        ///     The normal width of the container, that will be seen, after mobile scaling.
        /// </summary>
        public float HoriNormal;

        // PROPERTIES
        public bool IsLatestState 
        { 
            get
            {
                // Needs at least two children; the marker child's active state shows whether this
                // is the latest level.
                return this.transform.GetChild(1).gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Reset the level to a state.
        /// </summary>
        /// <param name="isLocked">True if the user cannot click the level select.</param>
        /// <param name="isLatest">True to show the newly unlocked marker.</param>
        public void SetState(bool isLocked, bool isLatest) {
            var btn = GetComponent<Button>();
            btn.interactable = !isLocked;

            // Buttons without children skip the overlays; only interactivity is set.
            if (transform.childCount == 0) {
                return;
            }

            var locked = transform.GetChild(0).gameObject;
            locked.SetActive(!btn.interactable);

            var isNewlyUnlocked = transform.GetChild(1).gameObject;
            isNewlyUnlocked.SetActive(isLatest);
        }

        /// <summary>
        /// Plays the unlock animation: the button rises from 300 units below and pulses once, then
        /// the level music resumes.
        /// </summary>
        public void Reveal() {
            // Stops all other sounds so the unlock sound is heard alone until the track restarts.
            TelriRen.SoundManager.Instance.KillAll();
            var restingScale = transform.localScale;
            var restingPos = transform.localPosition;
            transform.localPosition += new Vector3 (0, -300,0);
            // One ping-pong loop grows to 1.5 times size over half a second, then shrinks back.
            LeanTween.scale(
                this.gameObject,
                restingScale*1.5f,0.50f
            ).setEase(LeanTweenType.easeInBack).setLoopPingPong(1);

            LeanTween.moveLocal(
                this.gameObject,
                restingPos,1.5f
            ).setEase(LeanTweenType.easeSpring).setOnComplete(()=>
            {
                // Music resumes only after the 1.5 second move has finished.
                TelriRen.SoundManager.Instance.PlayTrack("LevelTrack");
            });

            SoundManager.Instance.PlayFx("LevelUnlocked", default(Vector3));
        }
    }
}
