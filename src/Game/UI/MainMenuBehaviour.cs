/*
 * Menu button handlers; each one passes a fixed scene name to BootBehaviour.LoadLevel, so a button
 * wired to it opens that level.
 */
using Game.App;

namespace Game.UI {

    using TelriRen;
    using UnityEngine;

    public class MainMenuBehaviour : MonoBehaviour {

        // PUBLIC APIs
        public void OnLevel1Click() {
            BootBehaviour.LoadLevel("Level1");
        }

        public void OnLevel2Click() {
            BootBehaviour.LoadLevel("Level2");
        }

        public void OnConceptClick() {
            BootBehaviour.LoadLevel("Concept");
        }

        public void OnCrazyClicked() {
            BootBehaviour.LoadLevel("Crazy1");
        }
    }
}
