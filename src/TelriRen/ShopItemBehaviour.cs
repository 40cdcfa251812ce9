/*
 * One shop slot. It caches its Button, Image and starting scale on Awake. ShopBehaviour then sets
 * its skin icon and clickability and scales it to 1.5 times the starting scale while it is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelriRen {
    [RequireComponent(typeof(Button))]
    public class ShopItemBehaviour : MonoBehaviour {
        // PROPERTIES
        public SkinData Skin { get; set; }

        private Vector3 _defaultScale;
        private Button _button;
        private Image _img;

        private void Awake() {
            _button = GetComponent<Button>();
            _img = GetComponent<Image>();

            _defaultScale = transform.localScale;
        }

        public void OnUnlocked() {
            // Skin must be assigned before this call, because the icon is read from it.
            _img.sprite = Skin.Icon;

            _button.interactable = true;
        }

        public void OnNotAvailable() {
            _button.interactable = false;
        }

        public void OnSelected() {
            transform.localScale = _defaultScale*1.5f;
        }

        public void OnDeSelected() {
            transform.localScale = _defaultScale;
        }
    }
}
