/*
 * On enable, after the base setup, hides Unlock if the current level's save is marked completed
 * and clears LevelSelectController's new-level flag; if settings aren't ready, it does only the
 * base call.
 */
using Game.App;
using Game.ScriptableObjects;

namespace Game.UI {

    using TelriRen;
    using UnityEngine;
    using UnityEngine.UI;

    public class ReplayUiController : BaseEndOfGameUiController {
        public GameObject Unlock;

        public override void OnEnable() {
            base.OnEnable();

            if (!GameSettings.IsInstanceReady) {
                return;
            }

            LevelSave save = GameSettings.Save.Levels[BootedLevelBehaviour.LEVEL_INDEX];

            if (save.HasCompleted) {
                Unlock.SetActive(false);
            }

            LevelSelectController.HasUnlockedNewLevel = false;
        }

        private void OnDisable() {
        }
    }
}
