/*
 * Fills in the end-of-level screen for the current level and persists progress. On enable it
 * clamps the booted level index into the saved level list, tints the "ReplayUiBacking" image from
 * the matching per-level colour entry, and writes the tries and level number into Text objects it
 * finds by name. It then runs the OnEndGameStarted hook for subclasses and saves. The button
 * handlers play a click and then save, restart or load another scene, while a coroutine captures
 * the screen and shares it with a message built from the level and score.
 */
using System;
using System.Collections;
using Game.ScriptableObjects;
using TelriRen;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class BaseEndOfGameUiController : MonoBehaviour
    {
        public virtual void OnEnable()
        {
            // When the settings are not ready the save cannot be read, so nothing is filled in and
            // nothing is saved.
            if (!App.GameSettings.IsInstanceReady)
            {
                return;
            }
            // An index past the end is pulled back to the last level, so with 10 saved levels an
            // index of 12 becomes 9; the clamped value is written back, so every later use on this
            // screen agrees.
            App.BootedLevelBehaviour.LEVEL_INDEX = (App.BootedLevelBehaviour.LEVEL_INDEX >= App.GameSettings.Save.Levels.Count) ? App.GameSettings.Save.Levels.Count - 1 : App.BootedLevelBehaviour.LEVEL_INDEX;
            LevelSave save = App.GameSettings.Save.Levels[App.BootedLevelBehaviour.LEVEL_INDEX];

            // Any exception while tinting, such as the backing object not being found, is
            // swallowed so the text setup and save below still run.
            try
            {
                if (App.GameSettings.Instance.LevelColours != null) {

                    var i = App.BootedLevelBehaviour.LEVEL_INDEX;
                    App.LevelColorChoice levelChoice = null;
                    // Takes the first entry whose LevelIndex matches; later entries for the same
                    // level are ignored.
                    for (int it = 0; it < App.GameSettings.Instance.LevelColours.Length; it++)
                    {
                        if (App.GameSettings.Instance.LevelColours[it].LevelIndex == i)
                        {
                            levelChoice = App.GameSettings.Instance.LevelColours[it];
                            break;
                        }
                    }

                    if (levelChoice != null) {
                        var obj = GameObject.Find("ReplayUiBacking");
                        var img = obj.GetComponent<Image>();
                        if (img != null) {
                            // Channels are stored on a 0 to 255 scale and Color takes 0 to 1, so a
                            // Red of 51 becomes 0.2.
                            img.color = new Color(levelChoice.Red / 255f, levelChoice.Green / 255f, levelChoice.Blue / 255f, levelChoice.Alpha / 255f);
                        }
                    }
                }
            }
            catch (Exception) {}

            GameObject txtDeathsObj = GameObject.Find("TxtDeaths");
            if (txtDeathsObj) {
                var txtDeaths = txtDeathsObj.GetComponent<Text>();
                txtDeaths.text = "TRIES: " + save.Tries;
            }

            GameObject txtLevelObj = GameObject.Find("TxtLevel");
            if (txtLevelObj) {
                var txtDeaths = txtLevelObj.GetComponent<Text>();
                // The index is zero-based, so index 0 shows "LEVEL 1".
                txtDeaths.text = "LEVEL " + (App.BootedLevelBehaviour.LEVEL_INDEX + 1);
            }

            var compObj = GameObject.Find("TxtCompleted");
            if (compObj) {
                var txtDeaths = compObj.GetComponent<Text>();
                txtDeaths.text = "LEVEL " + (App.BootedLevelBehaviour.LEVEL_INDEX + 1) + " COMPLETED!";
            }

            // The hook runs before Save so that changes a subclass makes to the save data are
            // written in the same pass.
            OnEndGameStarted();
            Save();
        }

        /// <summary>
        /// Saving on disable keeps progress when the screen goes away through a scene load rather
        /// than a button.
        /// </summary>
        private void OnDisable()
        {
            Save();
        }

        protected virtual void OnEndGameStarted()
        {
        }

        public void GoToLevelSelect()
        {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            App.BootBehaviour.LoadLevel("LevelSelect");
        }

        public void OnReplayClicked()
        {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            Save();
            // Order: save first, restart the player, remove this screen, rebuild the world, then
            // broadcast GameRestarted so listeners such as the HUD reset against the fresh state.
            App.BootedLevelBehaviour.Player.GetComponent<PlayerActor>().Controller.Restart();
            Destroy(gameObject);
            Game.World.WorldToPlayerLinker.Instance.ReplayWorld();
            TelriRen.Messaging.GlobalHub.Post(Messages.GameRestarted);
        }

        public void OnQuitClicked()
        {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            Save();
            App.BootBehaviour.LoadLevel("LevelSelect");
        }

        public void GoToNextLevel()
        {
            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            int i = App.BootedLevelBehaviour.LEVEL_INDEX;
            // The last level has no next scene, so the player goes to level select; otherwise
            // scene names are one-based, so index 0 loads "Level_2".
            if (i == App.GameSettings.Save.Levels.Count - 1)
            {
                GoToLevelSelect();
            }
            else
            {
                App.BootBehaviour.LoadLevel("Level_" + (i + 2));
            }
        }

        public void OnShareOnTwitter()
        {

            SoundManager.Instance.PlayFx("Click", Vector3.zero);
            StartCoroutine(ScreenToTwitterNoAuth());
        }

        IEnumerator ScreenToTwitterNoAuth()
        {
            // Waiting for the end of the frame lets rendering finish, so ReadPixels copies the
            // complete screen.
            yield return new WaitForEndOfFrame();
            int width = Screen.width;
            int height = Screen.height;

            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();


            float scaler = 1f;
            // Shrinks in steps of 0.1 until the width fits within 1000 pixels; a 1920-wide screen
            // stops near 0.5, giving an image about 960 wide.
            while (width * scaler > 1000f) {
                scaler -= 0.1f;
            }
            
            Framework.Utility.Texture2DResizer.Bilinear(tex, (int) (width * scaler), (int) (height * scaler));
            if (App.BootedLevelBehaviour.HasCompleted) {
                UM_ShareUtility.TwitterShare("#UmbrellaJump I just completed level "+ (App.BootedLevelBehaviour.LEVEL_INDEX + 1) +"! Can you?\nhttp://telriren.com/", tex);
            }
            else {
                // The score is shown ten times larger and truncated, so 12.37 becomes 123.
                int score = (int) (App.BootedLevelBehaviour.CurrentScore * 10);
                UM_ShareUtility.TwitterShare("#UmbrellaJump Will you beat my score of " + score  + " on level " +
                                             (App.BootedLevelBehaviour.LEVEL_INDEX + 1) + "?\nhttp://telriren.com/", tex);
            }

            Destroy(tex);
        }

        protected void Save()
        {
            // Stars are recorded only for a completed run and are only ever raised: with 2 stored,
            // collecting 3 stores 3, while collecting 1 leaves 2.
            if (App.BootedLevelBehaviour.HasCompleted) {
                LevelSave currentLevelSave = App.GameSettings.Save.Levels[App.BootedLevelBehaviour.LEVEL_INDEX];

                if (App.BootedLevelBehaviour.StarsCollected > currentLevelSave.StarsCollected)
                {
                    currentLevelSave.StarsCollected = App.BootedLevelBehaviour.StarsCollected;
                }
            }

            SaveGame save = App.GameSettings.Save;
            SaveGame.Save(save);
        }



    }
}
