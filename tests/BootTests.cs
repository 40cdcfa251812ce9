/*
 * Checks start-up through the shared TestGame helpers. A fresh start writes save.gd with ten
 * levels, only the first unlocked and only the Classic item owned, and ends on LevelSelect.
 * Loading LevelSelect while HasBootedMain is false goes to Boot first and reaches LevelSelect
 * within 0.1 s of simulated time.
 */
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

        [Fact]
        public void LevelSelectOpenedBeforeTheBootGoesThroughBoot()
        {
            Start();
            // Clearing the static flag after Start makes the next load act like a cold launch, so
            // the detour through Boot can be seen.
            BootBehaviour.HasBootedMain = false;
            Do("load LevelSelect");
            Assert.Equal(new[] { "Boot" }, Host.LoadedScenes);
            Do("wait 0.1");
            Assert.Equal(new[] { "LevelSelect" }, Host.LoadedScenes);
            Assert.True(BootBehaviour.HasBootedMain);
            Assert.NotNull(Find("BtnLevel_1"));
            Assert.Empty(Host.Errors);
        }
    }
}
