/*
 * Holds a player's whole save: owned skin names, per-level records, a review flag and running
 * counters. It is read and written as XML with XmlSerializer in one file under
 * Application.persistentDataPath. CreateNew and CreateNewCheate build fresh saves, and Save
 * overwrites the file. Load returns null when there is no file. Gameplay code bumps the counters
 * on the in-memory instance between saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Game.App;
using TelriRen;
using UnityEngine;

namespace Game.ScriptableObjects
{
    [Serializable]
    public class SaveGame : IInventory
    {
        public const int VERSION = 0;

        public const string FILE_NAME = "/save.gd";

        /// <summary>
        /// Skins are kept by SkinName, not as assets, so GetItem resolves them against
        /// GameSettings.Instance.Skins.
        /// </summary>
        public List<string> Items;
        
        public bool HasAskedToReview;

        public int Version;

        public List<LevelSave> Levels;

        public int TotalAttempts;

        public int TotalJumps;
        
        public int TotalPops;

        public int TotalTeleports;

        public int TotalFlips;

        public void Add(SkinData item)
        {
            Items.Add(item.SkinName);
        }

        public SkinData GetItem(string name)
        {
            // Returns null for a name that isn't owned, and also when no configured skin carries
            // that name.
            if (Items.Contains(name))
            {
                return GameSettings.Instance.Skins.ToList().Find(i => i.SkinName == name);
            }

            return null;
        }

        public static SaveGame CreateNew()
        {
            var gc = new SaveGame();
            gc.Version = VERSION;
            gc.Items = new List<string>();
            gc.Levels = new List<LevelSave>();
            // Makes ten level records. Only the first starts unlocked, and the first configured
            // skin is owned from the start.
            for (int i = 0; i < 10; i++)
            {
                var save = new LevelSave();
                // An empty tombstone list, so AddTombStone has a list to add to.
                save.Tombstones = new List<Vector3>();
                gc.Levels.Add(save);
            }

            gc.Levels[0].IsUnlocked = true;

            gc.Add(GameSettings.Instance.Skins[0]);
            return gc;
        }

        /// <summary>
        /// Builds a save with all ten levels completed, unlocked and at 4 stars. Every configured
        /// skin is owned and the review prompt is marked as asked.
        /// </summary>
        public static SaveGame CreateNewCheate()
        {
            var gc = new SaveGame();
            gc.Version = VERSION;
            gc.Items = new List<string>();
            gc.Levels = new List<LevelSave>();
            gc.HasAskedToReview = true;
            for (int i = 0; i < 10; i++)
            {
                var save = new LevelSave();
                save.Tombstones = new List<Vector3>();
                save.HasCompleted = true;
                save.StarsCollected = 4;
                save.IsUnlocked = true;
                gc.Levels.Add(save);
            }

            for (int i = 0; i < GameSettings.Instance.Skins.Length; i++)
            {
                gc.Add(GameSettings.Instance.Skins[i]);
            }
            return gc;
        }

        public static void Save(SaveGame save)
        {
            var serializer = new XmlSerializer(typeof(SaveGame));
            using (TextWriter writer = new StreamWriter(Application.persistentDataPath + FILE_NAME))
            {
                serializer.Serialize(writer, save);
            }
        }

        public static SaveGame Load()
        {
            SaveGame file = null;
            // Errors while reading or deserializing go to the caller.
            if (HasSave())
            {
                var serializer = new XmlSerializer(typeof(SaveGame));
                using (TextReader reader = new StreamReader(Application.persistentDataPath + FILE_NAME))
                {
                    var deserialized = serializer.Deserialize(reader);
                    file = (SaveGame) deserialized;
                }
            }

            return file;
        }

        public static void DeleteSave()
        {
            if (HasSave())
            {
                File.Delete(Application.persistentDataPath + FILE_NAME);
            }
        }

        public static bool HasSave()
        {
            return File.Exists(Application.persistentDataPath + FILE_NAME);
        }
    }
}
