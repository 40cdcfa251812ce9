using UnityEngine;

namespace Game.App
{
    /// <summary>
    /// The start, in the Boot scene beside GameSettings, SoundManager and FireTvInput; every scene
    /// change goes through LoadLevel, which passes through Boot until the boot has run.
    /// </summary>
    public class BootBehaviour : MonoBehaviour
    {
        public static bool HasBootedMain;
        public static string CurrentLevel;

        /// <summary>
        /// Remembers name as CurrentLevel and loads it, or loads Boot first if it has not run.
        /// </summary>
        public static void LoadLevel(string name)
        {
            CurrentLevel = name;
            Application.LoadLevel(HasBootedMain ? name : "Boot");
        }

        // Start runs after the Awakes of the Boot scene, so settings, sounds and input are ready.
        private void Start()
        {
            HasBootedMain = true;
            LoadLevel(string.IsNullOrEmpty(CurrentLevel) ? "LevelSelect" : CurrentLevel);
        }
    }
}
