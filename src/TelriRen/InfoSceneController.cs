/*
 * Backs an info screen that subscribes the typed email address to a MailChimp list, opens two
 * external pages and closes itself. The subscription runs as a coroutine and reports through a
 * Response callback, which maps each outcome to a native message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EasyJSON;

namespace TelriRen
{
    public class InfoSceneController : MonoBehaviour {
        public InputField Input;
        public string ApiKey = "YOUR_MAILCHIMP_API_KEY";
        public string ListId = "YOUR_MAILCHIMP_LIST_ID";
        public void OnEmailSubmit()
        {
            var msg = new MobileNativeMessage("Subscribed!", "You have been subscribed to our news list!");

            var sendTo = new MailChimp(ApiKey, ListId);
            // Only the three listed outcomes show a message; any other value shows nothing.
            sendTo.Response += r =>
            {
                if (r == MailChimp.MailChimpReponse.Success) {
                    new MobileNativeMessage("Success", "A confirmation message has been emailed to you!");
                }
                else if (r == MailChimp.MailChimpReponse.Fail) {
                    new MobileNativeMessage("Ouch", "Something went wrong :(");
                }
                else if (r == MailChimp.MailChimpReponse.NotConnected) {
                    new MobileNativeMessage("Whoops", "You need to turn that internet on...");
                }
            };
            // The request runs as a coroutine on this component, so destroying the screen stops
            // it.
            StartCoroutine(sendTo.Subscribe(Input.text));
        }

        public void OnUrlClicked() {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            Application.OpenURL("http://telriren.com/");
        }

        public void OnMoreGameClicked() {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.telriren.UmbrellaJump");
        }

        public void OnCloseClicked() {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            Destroy(gameObject);
        }
    }
}
