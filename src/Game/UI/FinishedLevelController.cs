/*
 * Extends the end-of-level screen for a finished level. It lights the star images, awards the skin
 * tied to the next level index after a four-star run, marks the level completed, unlocks the next
 * level and saves. It also sets static flags that the HUD, level select and ad counter read.
 */
using Game.ScriptableObjects;
using TelriRen;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class FinishedLevelController : BaseEndOfGameUiController
    {
        public Image[] Stars;
        public Sprite UnlockedStar;
        public GameObject SkinContainer;
        public Image SkinImage;
        public static bool HasUnlockedNewSkin = false;

        protected override void OnEndGameStarted() {
            base.OnEndGameStarted();
            if (!App.GameSettings.IsInstanceReady) {
                return;
            }
            HasUnlockedNewSkin = false;

            SaveGame save = App.GameSettings.Save;
            LevelSave levelSave = save.Levels[App.BootedLevelBehaviour.LEVEL_INDEX];

            // if there's a new skin, unlock it.
            int i = App.BootedLevelBehaviour.LEVEL_INDEX + 1;
            if (i < App.GameSettings.Instance.Skins.Length)
            {
                var skin = App.GameSettings.Instance.Skins[i];
                // The skin index is the level index plus one, so finishing level index 2 with all
                // 4 stars awards skin 3, unless the save already holds it.
                bool willShowNewSkin = App.BootedLevelBehaviour.StarsCollected == 4 && !save.GetItem(skin.SkinName);
                SkinContainer.SetActive(willShowNewSkin);
                HasUnlockedNewSkin = willShowNewSkin;

                if (willShowNewSkin)
                {
                    SkinImage.sprite = skin.Icon;

                    save.Add(skin); // adds our skin unlock.

                    Vector3 originalScale = SkinContainer.transform.localScale;
                    // Pulses the skin badge up to 1.5 times its size and back, with no end.
                    LeanTween.scale(SkinContainer, originalScale * 1.5f, 1f).setLoopPingPong(-1).setEase(LeanTweenType.easeOutBack);

                    HudBehaviour.ShowNewSkin = true;
                }
            }

            // Lights the first StarsCollected images, so Stars needs at least that many entries.
            for (int i1 = 0; i1 < App.BootedLevelBehaviour.StarsCollected; i1++)
            {
                Stars[i1].sprite = UnlockedStar;
            }

            ChartboostAdBehaviour.count = 0;
            // This is read before HasCompleted is set, so the flag is true only on a level's first
            // completion.
            LevelSelectController.HasUnlockedNewLevel = !levelSave.HasCompleted;
            levelSave.HasCompleted = true;
            if (App.BootedLevelBehaviour.LEVEL_INDEX < save.Levels.Count - 1)
            {
                save.Levels[App.BootedLevelBehaviour.LEVEL_INDEX + 1].IsUnlocked = true;
            }
            SaveGame.Save(save);
        }
    }
}
