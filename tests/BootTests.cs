using System.IO;
using Game.App;
using UnityEngine;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void StartMakesANewSaveAndOpensLevelSelect()
        {
            Start();
            Assert.Equal(new[] { "LevelSelect" }, Host.LoadedScenes);
            Assert.True(File.Exists(Application.persistentDataPath + "/save.gd"));
            Assert.Equal(10, Saved.Levels.Count);
            Assert.True(Saved.Levels[0].IsUnlocked);
            Assert.False(Saved.Levels[1].IsUnlocked);
            Assert.Equal(new[] { "Classic" }, Saved.Items);
            Assert.Empty(Host.Errors);
        }
    }
}
