using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Example;
using Game.App;
using Game.ScriptableObjects;
using TelriRen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game afresh for a test, as the example does: the engine is reset, the game's statics go back to
    /// their first values, the save lives in a new temporary folder, and what the stand-ins print is kept.
    /// </summary>
    public static class TestGame
    {
        private static readonly List<KeyValuePair<FieldInfo, object>> Statics = new List<KeyValuePair<FieldInfo, object>>();
        private static StringWriter _output = new StringWriter();

        static TestGame()
        {
            foreach (var type in typeof(SaveGame).Assembly.GetTypes().Concat(typeof(Scenes).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
                {
                    Statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                }
            }
        }

        public static string Output => _output.ToString();

        /// <summary>A fresh game, booted to the level select; prepare may write a save file first.</summary>
        public static void Start(Action<string> prepare = null)
        {
            Host.Reset();
            foreach (var s in Statics)
            {
                if (!s.Key.IsInitOnly) s.Key.SetValue(null, s.Value);
                else if (s.Value is IDictionary) ((IDictionary)s.Value).Clear();
                else if (s.Value is IList && !(s.Value is Array)) ((IList)s.Value).Clear();
            }
            var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            prepare?.Invoke(folder);
            _output = new StringWriter();
            Console.SetOut(_output);
            Program.Start();
        }

        /// <summary>A fresh game whose save (10 levels, the first unlocked, Classic owned) edit changed first.</summary>
        public static void StartWithSave(Action<SaveGame> edit) => Start(folder =>
        {
            var save = new SaveGame { Items = new List<string> { "Classic" }, Levels = Enumerable.Range(0, 10).Select(i => new LevelSave()).ToList() };
            save.Levels[0].IsUnlocked = true;
            edit(save);
            SaveGame.Save(save);
        });

        public static void Do(params string[] commands)
        {
            foreach (var c in commands) Program.Execute(c);
        }

        public static GameObject Find(string name) => GameObject.Find(name);

        public static string Text(string name) => Find(name).GetComponent<Text>().text;

        public static PlayerActor Player => BootedLevelBehaviour.Player.GetComponent<PlayerActor>();

        /// <summary>The save as written to its file.</summary>
        public static SaveGame Saved => SaveGame.Load();
    }
}
