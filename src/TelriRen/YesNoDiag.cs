/*
 * A two-button dialog that shows Message, passes Yes or No to Response when a button is pressed,
 * and then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml.Serialization;


namespace TelriRen
{
    public class YesNoDiag : MonoBehaviour
    {
        private Button _yes;
        private Button _no;
        private Text _text;

        public enum YesNoResult
        {
            Yes, No
        }

        public Action<YesNoResult> Response = a => { };
        public string Message = "MESSAGE HERE";

        private void Awake()
        {
            _yes = transform.FindChild("ButtonYes").GetComponent<Button>();
            _no = transform.FindChild("ButtonNo").GetComponent<Button>();
            _text = transform.FindChild("Text").GetComponent<Text>();
            _text.text = Message;
            _yes.onClick.AddListener(() => Response(YesNoResult.Yes));
            _no.onClick.AddListener(() => Response(YesNoResult.No));
            // OnResponse is added last, after any handlers already set; handlers added later still
            // run, because Destroy takes effect at the end of the frame. Message must be set
            // before Awake reads it.
            Response += OnResponse;
        }

        private void OnResponse(YesNoResult result)
        {
            Destroy(gameObject);
        }
    }
}
