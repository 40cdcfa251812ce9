/*
 * A one-button dialog that shows Message and, when OK is pressed, runs Response and then destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TelriRen
{
    public class OkDiag : MonoBehaviour
    {
        private Button _ok;
        private Text _text;
        /// <summary>
        /// Starts as an empty action, so invoking it never hits null.
        /// </summary>
        public Action Response = () => { };
        public string Message = "MESSAGE HERE";

        private void Awake()
        {
            Response += OnResponse;
            _ok = transform.FindChild("ButtonOk").GetComponent<Button>();
            _text = transform.FindChild("Text").GetComponent<Text>();
            _text.text = Message;
            // The lambda reads Response at click time, so handlers added after Awake still run;
            // Message is read only once, just above.
            _ok.onClick.AddListener(() => Response());
            Response += OnResponse;
        }

        private void OnResponse()
        {
            Destroy(gameObject);
        }
    }
}
