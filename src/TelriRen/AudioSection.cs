/*
 * Keeps the two audio buttons in step with the sound manager. On start, each toggle shows its
 * toggled sprite when its channel is off, and the handlers flip effects or music.
 */
using Game.UI;
using UnityEngine;

namespace TelriRen
{
    public class AudioSection : MonoBehaviour
    {
        private void Start()
        {
            GameObject fx = transform.FindChild("BtnAudioFx").gameObject;
            if (fx)
            {
                var toggler = fx.GetComponent<ButtonToggler>();
                // Toggled means the channel is off, hence the negation.
                toggler.IsToggled = !SoundManager.Instance.FxEnabled;
                toggler.InvalidateButtonState();
            }

            GameObject music = transform.FindChild("BtnAudioMusic").gameObject;
            if (music)
            {
                var toggler = music.GetComponent<ButtonToggler>();
                toggler.IsToggled = !SoundManager.Instance.TrackEnabled;
                toggler.InvalidateButtonState();
            }
        }

        public void AudioFxToggled()
        {
            // The click plays before the flip, so it is heard when effects are being turned off
            // and is silent when they are being turned on.
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            SoundManager.Instance.FxEnabled = !SoundManager.Instance.FxEnabled;
        }

        public void AudioPlaylistToggled()
        {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            SoundManager.Instance.TrackEnabled = !SoundManager.Instance.TrackEnabled;
        }
    }
}
