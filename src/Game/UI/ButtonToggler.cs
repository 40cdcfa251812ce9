/*
 * Swaps a button's image between two sprites, flipping IsToggled on each click while enabled and
 * showing the sprite that matches the flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ButtonToggler : MonoBehaviour
    {
        public bool IsToggled = false;

        public Sprite Normal;
        public Sprite Toggled;

        private Button _btn;
        private void Awake()
        {
            _btn = GetComponent<Button>();
            InvalidateButtonState();
        }

        private void OnEnable()
        {
            // The listener is added on enable and all listeners are cleared on disable, so
            // repeated enabling does not stack click handlers.
            _btn.onClick.AddListener(() =>
            {
                IsToggled = !IsToggled;
                InvalidateButtonState();
            }
                );
        }

        private void OnDisable()
        {
            _btn = GetComponent<Button>();
            _btn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Code that sets IsToggled directly calls this afterwards to bring the sprite into line.
        /// </summary>
        public void InvalidateButtonState()
        {
            var image = GetComponent<Image>();
            if (IsToggled) {
                image.sprite = Toggled;
            }
            else {
                image.sprite = Normal;
            }
        }
    }
}
