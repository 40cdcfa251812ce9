/*
 * Closes the help screen by destroying its own GameObject.
 */
using UnityEngine;

namespace Game.UI {
    public class HelpController : MonoBehaviour {
        public void CloseHelpScreen() {
            Destroy(gameObject);
        }
    }
}
