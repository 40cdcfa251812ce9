using Game.ScriptableObjects;
using TelriRen;
using UnityEngine;

namespace Game.App
{
    /// <summary>
    /// Boot scene object, kept across loads: the skins, level colours and tombstone limit, the
    /// current skin and the loaded save.
    /// </summary>
    public class GameSettings : MonoBehaviour
    {
        public SkinData[] Skins;
        public LevelColorChoice[] LevelColours;
        public int MaxTombStones;

        /// <summary>
        /// The first skin until the shop changes it.
        /// </summary>
        public SkinData CurrentSkin;

        public static GameSettings Instance;
        public static SaveGame Save;

        /// <summary>
        /// True once the settings object and the save are both there.
        /// </summary>
        public static bool IsInstanceReady
        {
            get { return Instance != null && Save != null; }
        }

        private void Awake()
        {
            // A second copy, from Boot loading again, removes itself so the first keeps its state.
            if (Instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }
            // Set first: SaveGame.CreateNew reads Instance.Skins.
            Instance = this;
            DontDestroyOnLoad(gameObject);

            if (CurrentSkin == null && Skins != null && Skins.Length > 0)
            {
                CurrentSkin = Skins[0];
            }

            SaveGame save = SaveGame.Load();
            if (save == null)
            {
                save = SaveGame.CreateNew();
                SaveGame.Save(save);
            }
            Save = save;
        }
    }
}
