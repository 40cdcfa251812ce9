/*
 * Skin shop panel. On start it tints the panel with the current level's configured colour and
 * binds each item slot to a skin from GameSettings. It highlights the current skin and enables
 * only skins the save reports as owned. Selecting an owned item moves the enlarged highlight,
 * stores the item's skin as the current skin and posts CostumeSelected with it. Both paths do
 * nothing until GameSettings is ready.
 */
using TelriRen;

namespace TelriRen {
    using Game.App;
    using Game.ScriptableObjects;
    using Messaging;
    using UnityEngine;
    using UnityEngine.UI;

    public class ShopBehaviour : MonoBehaviour {
        // EXPOSED VARIABLES
        public ShopItemBehaviour[] Items;
        public Image Panel;

        private ShopItemBehaviour _selected;

        private void Start() {
            if (!GameSettings.IsInstanceReady) {
                return;
            }

            SaveGame save = GameSettings.Save;

            SetBackcolour();

            for (var count = 0; count < Items.Length; count++) {
                // Slots beyond the skin list fall back to the first skin; with 5 slots and 3
                // skins, slots 3 and 4 get skin 0.
                Items[count].Skin = (count) < GameSettings.Instance.Skins.Length ? GameSettings.Instance.Skins[count] : GameSettings.Instance.Skins[0];
                Items[count].OnDeSelected();

                // This runs before the ownership check, but OnItemSelected ignores skins the save
                // doesn't report as owned.
                if (Items[count].Skin.SkinName == GameSettings.Instance.CurrentSkin.SkinName)
                {
                    OnItemSelected(Items[count]);
                }

                if (!save.GetItem(Items[count].Skin.SkinName)) {
                    Items[count].OnNotAvailable();
                    continue;
                }

                Items[count].OnUnlocked();
            }
        }

        private void SetBackcolour()
        {
            var save = GameSettings.Save.Levels[BootedLevelBehaviour.LEVEL_INDEX];

            if (GameSettings.Instance.LevelColours != null)
            {
                int levelIndex = BootedLevelBehaviour.LEVEL_INDEX;
                LevelColorChoice choice = null;
                // The first entry whose LevelIndex matches wins; with no match, the panel keeps
                // its colour.
                for (int i = 0; i < GameSettings.Instance.LevelColours.Length; i++)
                {
                    if (GameSettings.Instance.LevelColours[i].LevelIndex == levelIndex)
                    {
                        choice = GameSettings.Instance.LevelColours[i];
                        break;
                    }
                }

                if (choice != null)
                {
                    // Channels are stored on a 0–255 scale; Red 255 becomes 1.0.
                    Panel.color = new Color(choice.Red / 255f, choice.Green / 255f, choice.Blue / 255f, choice.Alpha / 255f);
                }
            }
        }

        public void OnClose() {
            Destroy(gameObject);
        }

        public void OnItemSelected(ShopItemBehaviour item) {
            if (!GameSettings.IsInstanceReady) {
                return;
            }

            SaveGame save = GameSettings.Save;

            if (!save.GetItem(item.Skin.SkinName)) {
                return;
            }

            if (_selected != null) {
                _selected.OnDeSelected();
            }

            _selected = item;
            _selected.OnSelected();
            GameSettings.Instance.CurrentSkin = item.Skin;

            GlobalHub.Post(Messages.CostumeSelected, item.Skin);
        }
    }
}
