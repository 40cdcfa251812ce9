/*
 * Runs end-to-end xUnit checks of the level flow through the shared TestGame helpers. Each test
 * starts the game from a fresh save or from one built by StartWith. It then gives Do scripted
 * commands such as clicks, taps, touches, key presses and simulated waits, and inspects the loaded
 * scenes, objects, sprites, playing audio, player state and the save. The helpers below read that
 * state, and Down and Up send raw pointer presses to TapZone so that a hold can last across waits.
 * Every test ends by requiring that the host logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ChartboostSDK;
using Game.App;
using Game.ScriptableObjects;
using Game.World;
using TelriRen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
    public class LevelFlowTests
    {
        /// <summary>
        /// Overwrites all ten level entries. For example, StartWith(2, 1, 3) gives level 1
        /// completed with 3 stars, level 2 open with 0 stars, and levels 3 to 10 locked. Assigning
        /// indices 0 to 9 requires Levels to hold ten entries already, as a fresh save does.
        /// </summary>
        private static void StartWith(int unlocked, int completed = 0, int stars = 0) => StartWithSave(save =>
        {
            for (int i = 0; i < 10; i++)
                save.Levels[i] = new LevelSave { IsUnlocked = i < unlocked, HasCompleted = i < completed, StarsCollected = i < completed ? stars : 0 };
        });

        /// <summary>
        /// Gives the clip names of every AudioSource that is playing a clip, taking only the first
        /// AudioSource on each object.
        /// </summary>
        private static IEnumerable<string> Playing() => Host.Objects.Select(g => g.GetComponent<AudioSource>())
            .Where(a => a != null && a.isPlaying && a.clip != null).Select(a => a.clip.name);

        /// <summary>
        /// Gives null when the level's button does not exist, which is how locked levels show up
        /// and how the loop at the end stops.
        /// </summary>
        private static Transform Level(int n) => Find("BtnLevel_" + n)?.transform;

        /// <summary>
        /// Reads activeSelf, so a child that is switched on counts as shown even under an inactive
        /// parent.
        /// </summary>
        private static bool Child(string name, string child) => Find(name).transform.Find(child).gameObject.activeSelf;

        private static bool Newest(int n) => Child("BtnLevel_" + n, "Newest");

        /// <summary>
        /// Gives null rather than throwing when the Image has no sprite.
        /// </summary>
        private static string Sprite(string name) => Find(name).GetComponent<Image>().sprite?.name;

        private static PlayerState State => Player.Model.CurrentState;

        /// <summary>
        /// Sends the event straight to TapZone's enabled handlers and ignores the result, so a
        /// press can be held across waits. If TapZone has no handler, nothing happens.
        /// </summary>
        private static void Down() => ExecuteEvents.Execute(Find("TapZone"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);

        private static void Up() => ExecuteEvents.Execute(Find("TapZone"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);

        [Fact]
        public void LevelSelectShowsTheSaveRevealsTheUnlockRestoresScrollAndQuits()
        {
            StartWith(unlocked: 2, completed: 1, stars: 3);
            // Opening LevelSelect asks the store to restore purchases.
            Assert.Contains("[Store] restore purchases", Output);
            // Level 1 was saved with 3 stars, so stars 1 to 3 are shown and star 4 is hidden.
            // Level 2, not yet completed, shows none.
            Assert.Equal(new[] { true, true, true, false }, new[] { 1, 2, 3, 4 }.Select(i => Child("BtnLevel_1", "Stars/Star" + i)));
            Assert.False(Child("BtnLevel_2", "Stars/Star1"));
            Assert.True(Newest(2));
            Assert.False(Newest(1));
            Assert.Null(Level(3));

            // The scroll offset set here must come back unchanged after a trip into level 2 and
            // out again through BtnQuit.
            Find("ScrollView").GetComponent<ScrollRect>().normalizedPosition = new Vector2(0.5f, 0.25f);
            Do("click BtnLevel_2", "tap", "touch KillZone", "click BtnQuit", "wait 0.1");
            Assert.Equal(new Vector2(0.5f, 0.25f), Find("ScrollView").GetComponent<ScrollRect>().normalizedPosition);

            // Completing level 2 unlocks level 3. Its button starts more than 100 units below its
            // place while LevelUnlocked plays, and 1.6 s later it rests at zero with the
            // level-select track back on.
            Do("click BtnLevel_2", "tap", "touch Flag", "wait 3.1", "click BtnLevelSelect");
            Assert.True(Level(3).localPosition.y < -100f);
            Assert.Contains("LevelUnlocked", Playing());
            Assert.True(Newest(3));
            Assert.False(Newest(2));
            Do("wait 1.6");
            Assert.Equal(Vector3.zero, Level(3).localPosition);
            Assert.Contains("LevelTrack", Playing());

            Do("key Escape");
            Assert.True(Host.QuitRequested);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ChoosingALevelLoadsItWithANewTrackEachTime()
        {
            StartWith(unlocked: 3);
            Do("click BtnLevel_3");
            Assert.Equal(new[] { "Level_3" }, Host.LoadedScenes);
            // The index is zero-based, so Level_3 gives 2.
            Assert.Equal(2, BootedLevelBehaviour.LEVEL_INDEX);
            Assert.Same(Find("Player"), BootedLevelBehaviour.Player);
            Assert.Equal(new Vector3(0f, 2f, 0f), BootedLevelBehaviour.PlayerStartPos);
            Assert.Equal(PlayerState.WaitingToStart, State);
            var last = Assert.Single(Playing());
            Assert.Matches("^Track[123]$", last);
            // Twelve reloads must each pick a track other than the previous one. With three tracks
            // chosen independently, avoiding a repeat twelve times by chance has odds of (2/3)^12,
            // about 0.8%.
            for (int i = 0; i < 12; i++)
            {
                Do("load Level_3");
                var track = Assert.Single(Playing());
                Assert.NotEqual(last, track);
                last = track;
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PlayRunsJumpsGlidesLandsFlipsTeleportsAndCountsInTheSave()
        {
            Start();
            // The first tap only starts the run at 5 units/s. The second tap jumps and adds 10
            // upward, so the save later counts exactly one jump.
            Do("click BtnLevel_1", "tap");
            Assert.Equal(PlayerState.Running, State);
            Assert.Equal(new Vector2(5f, 0f), Player.Velocity);
            Do("tap");
            Assert.Equal(PlayerState.Jumping, State);
            Assert.Equal(new Vector2(5f, 10f), Player.Velocity);
            // Holding for 0.1 s turns the jump into a glide, and 0.02 s after the release the
            // player is falling.
            Down();
            Do("wait 0.1");
            Assert.Equal(PlayerState.Gliding, State);
            Up();
            Do("wait 0.02");
            Assert.Equal(PlayerState.Falling, State);
            Do("touch Platform");
            Assert.Equal(PlayerState.Running, State);
            // A flip mirrors the skeleton and reverses the run, so x velocity goes from 5 to -5.
            Do("touch Flip");
            Assert.True(Player.GetComponent<SkeletonAnimation>().FlipX);
            Assert.Equal(-5f, Player.Velocity.x);
            Do("touch Teleport");
            Assert.Equal(new Vector3(30f, 2f, 0f), Player.Position);
            Assert.Equal(PlayerState.Falling, State);
            Do("touch KillZone");
            Assert.Equal(PlayerState.Dead, State);
            var saved = Saved;
            Assert.Equal(1, saved.TotalJumps);
            Assert.Equal(1, saved.TotalFlips);
            Assert.Equal(1, saved.TotalTeleports);
            Assert.True(saved.TotalPops > 0);
            Assert.Equal(1, saved.Levels[0].Tries);
            Assert.Equal(1, saved.TotalAttempts);

            // The second try is counted before the second run dies.
            Do("click BtnReplay", "tap");
            Assert.Equal(2, GameSettings.Save.Levels[0].Tries);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BeingStuckKillsAndTheFlagOrUmbrellaFinishesThreeSecondsLater()
        {
            Start();
            Do("click BtnLevel_1", "tap");
            // With the runner stopped, death comes after 1.8 s but by 2.1 s, so the stuck limit
            // lies in that window, give or take one simulated step.
            Player.Velocity = Vector2.zero; // a wall stopped the runner
            Do("wait 1.8");
            Assert.Equal(PlayerState.Running, State);
            Do("wait 0.3");
            Assert.Equal(PlayerState.Dead, State);

            // The finish screen is not there at 2.9 s but is there by 3.1 s, which puts its delay
            // between the two.
            Do("click BtnReplay", "tap", "touch Flag");
            Assert.Equal(PlayerState.Finished, State);
            Do("wait 2.9");
            Assert.DoesNotContain("FinishedUi", Host.LoadedScenes);
            Do("wait 0.2");
            Assert.Contains("FinishedUi", Host.LoadedScenes);

            // The umbrella ends the run into UmbrellaTutorial and removes itself. The finish still
            // waits for a landing plus 3.1 s.
            Do("click BtnReplay", "tap", "touch Umbrella");
            Assert.Equal(PlayerState.UmbrellaTutorial, State);
            Assert.Null(Find("Umbrella"));
            Do("touch Platform", "wait 3.1");
            Assert.Contains("FinishedUi", Host.LoadedScenes);
            Assert.True(BootedLevelBehaviour.HasCompleted);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WorldCountsStarsMovesRespawnFollowsAndResetsOnReplay()
        {
            Start();
            Do("click BtnLevel_1", "tap");
            // Setting the flag before touching makes the flip object go away on contact, which is
            // checked a few lines below.
            Find("Flip").GetComponent<FlipBehaviour>().DestroyOnCollision = true;
            // Touching Star1 twice still counts once, so three touches give 2 stars.
            Do("touch Star1", "touch Star2", "touch Star1", "wait 0.2");
            Assert.Equal(2, BootedLevelBehaviour.StarsCollected);
            Assert.True(Child("Star1", "Collected"));
            var camera = Find("Main Camera");
            var sky = camera.GetComponent<Camera>().backgroundColor;
            // A checkpoint flashes the camera white, moves the respawn point to (8, 2, 0), and
            // restores the sky colour within 0.2 s.
            Do("touch Checkpoint");
            Assert.Equal(Color.white, camera.GetComponent<Camera>().backgroundColor);
            Assert.Equal(new Vector3(8f, 2f, 0f), BootedLevelBehaviour.PlayerStartPos);
            Do("wait 0.2");
            Assert.Equal(sky, camera.GetComponent<Camera>().backgroundColor);
            Do("touch Flip");
            Assert.Null(Find("Flip"));

            // The sign fades in to full alpha within 0.2 s and is back to about zero 0.5 s after
            // the teleport.
            var sign = Find("TutorialSign").GetComponent<SpriteRenderer>();
            Do("wait 0.2");
            Assert.Equal(1f, sign.color.a);
            var spin = Find("Spinner").transform.eulerAngles.z;
            var bob = Find("Bobber").transform.position;
            Do("touch Teleport", "wait 0.5");
            Assert.Equal(0f, sign.color.a, 3);
            var x = camera.transform.position.x;
            Assert.InRange(x, 0.1f, 30f);
            // The parallax layer moves at -0.2 times the camera x. A camera at x = 10 puts it at
            // -2.
            Assert.Equal(-0.2f * x, Find("Parallax").transform.localPosition.x, 3);
            Assert.NotEqual(spin, Find("Spinner").transform.eulerAngles.z);
            Assert.NotEqual(bob, Find("Bobber").transform.position);

            // Replay respawns at the checkpoint, clears the stars and their Collected markers, and
            // brings the destroyed Flip back.
            Do("touch KillZone", "click BtnReplay");
            Assert.Equal(new Vector3(8f, 2f, 0f), Player.Position);
            Assert.Equal(0, BootedLevelBehaviour.StarsCollected);
            Assert.Null(Find("Collected"));
            Assert.NotNull(Find("Flip"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HudFillsStarsPulsesHidesButtonsAndShowsTheNewSkinNotice()
        {
            Start();
            // The new-skin notice is absent on a first visit, and the shop button is shown until
            // the first tap hides it and the sound buttons.
            Do("click BtnLevel_1");
            Assert.Null(Find("TxtNewSkin"));
            Assert.NotNull(Find("BtnShop"));
            Do("tap");
            Assert.Null(Find("BtnShop"));
            Assert.Null(Find("SoundContainer"));
            Do("touch Star1", "touch Star2", "touch Star3");
            Assert.Equal(new[] { "StarCollected", "StarCollected", "StarCollected", "StarEmpty" }, new[] { 1, 2, 3, 4 }.Select(i => Sprite("HudStar" + i)));
            // The star container keeps scale 1 through three stars and pulses above 1.1 only after
            // the fourth.
            Assert.Equal(1f, Find("StarContainer").transform.localScale.x);
            Do("touch Star4", "wait 0.1");
            Assert.Equal("StarCollected", Sprite("HudStar4"));
            Assert.True(Find("StarContainer").transform.localScale.x > 1.1f);

            Do("touch KillZone", "click BtnReplay");
            Assert.NotNull(Find("BtnShop"));
            Assert.NotNull(Find("SoundContainer"));
            Assert.Equal("StarEmpty", Sprite("HudStar1"));

            // Finishing level 1 with all four stars and moving on shows the new-skin notice on
            // Level_2.
            Do("tap", "touch Star1", "touch Star2", "touch Star3", "touch Star4", "touch Flag", "wait 3.1", "click BtnNext");
            Assert.Equal(new[] { "Level_2" }, Host.LoadedScenes);
            Assert.NotNull(Find("TxtNewSkin"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DeathScreenShowsTriesLevelAndColourReplaysAndQuits()
        {
            StartWith(unlocked: 3);
            Do("click BtnLevel_3", "tap", "touch Star1", "touch KillZone");
            Assert.Equal("TRIES: 1", Text("TxtDeaths"));
            // The label is one-based, so LEVEL_INDEX 2 reads "LEVEL 3". The backing colour is red
            // 1, green 50/255 and blue 0.
            Assert.Equal("LEVEL 3", Text("TxtLevel"));
            Assert.Equal(new Color(1f, 50f / 255f, 0f, 1f), Find("ReplayUiBacking").GetComponent<Image>().color);

            // Replay unloads the death screen and restores the start position, the star count and
            // the shop button.
            Do("click BtnReplay");
            Assert.DoesNotContain("ReplayUi", Host.LoadedScenes);
            Assert.Equal(PlayerState.WaitingToStart, State);
            Assert.Equal(new Vector3(0f, 2f, 0f), Player.Position);
            Assert.Equal(0, BootedLevelBehaviour.StarsCollected);
            Assert.NotNull(Find("BtnShop"));
            Do("tap", "touch KillZone");
            Assert.Equal("TRIES: 2", Text("TxtDeaths"));

            Do("click BtnQuit");
            Assert.Equal(new[] { "LevelSelect" }, Host.LoadedScenes);
            Assert.Empty(Host.Errors);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EveryFifthDeathScreenShowsTheOfflineAdUnlessAdsAreRemoved(bool removed)
        {
            Start();
            if (removed) UM_InAppPurchaseManager.instance.MarkPurchasedForTest("Remove Ads");
            Do("click BtnLevel_1");
            // Each loop dies once, waits 0.05 s for any ad scene and replays. Only the fifth death
            // shows OfflineAd, and never when Remove Ads is marked bought.
            for (int i = 1; i <= 5; i++)
            {
                Do("tap", "touch KillZone", "wait 0.05");
                Assert.Equal(i == 5 && !removed, Host.LoadedScenes.Contains("OfflineAd"));
                Do("click BtnReplay");
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DeathScreenOffersAVideoToUnlockTheLevel()
        {
            Start();
            Do("click BtnLevel_1", "tap", "touch KillZone", "click BtnUnlock");
            Assert.Contains("[Dialog] Unlock this level?", Output);
            // Accepting the dialog with no video ready gives the whoops message and leaves the
            // music track on.
            Do("yes");
            Assert.Contains("[Message] Whoops: Could not load a video this time.", Output);
            Assert.True(SoundManager.Instance.TrackEnabled);

            // Raising the rewarded-video completion callback by hand completes level 1, unlocks
            // level 2 and returns to LevelSelect.
            Chartboost.didCompleteRewardedVideo(CBLocation.LevelComplete, 0);
            Do("wait 0.1");
            Assert.Contains("[Message] Success", Output);
            Assert.Equal(new[] { "LevelSelect" }, Host.LoadedScenes);
            Assert.True(Saved.Levels[0].HasCompleted);
            Assert.True(Saved.Levels[1].IsUnlocked);
            Do("click BtnLevel_1", "tap", "touch KillZone");
            Assert.Null(Find("BtnUnlock")); // a completed level offers no unlock
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void FinishScreenShowsStarsSavesTheBestWinsASkinAndUnlocks()
        {
            Start();
            // A full four-star finish shows every finish star, wins the Ninja skin and saves 4
            // stars, completion and the unlock of level 2.
            Do("click BtnLevel_1", "tap", "touch Star1", "touch Star2", "touch Star3", "touch Star4", "touch Flag", "wait 3.1");
            Assert.Equal("LEVEL 1 COMPLETED!", Text("TxtCompleted"));
            Assert.All(new[] { 1, 2, 3, 4 }, i => Assert.Equal("StarCollected", Sprite("FinishStar" + i)));
            Assert.Equal("IconNinja", Sprite("SkinImage"));
            Assert.Equal(4, Saved.Levels[0].StarsCollected);
            Assert.True(Saved.Levels[0].HasCompleted);
            Assert.True(Saved.Levels[1].IsUnlocked);
            Assert.Contains("Ninja", Saved.Items);

            Do("click BtnReplay");
            Assert.DoesNotContain("FinishedUi", Host.LoadedScenes);
            Assert.Equal(PlayerState.WaitingToStart, State);
            // A one-star replay shows one finish star and no skin panel, since the skin is already
            // owned, and the best of 4 is kept.
            Do("tap", "touch Star1", "touch Flag", "wait 3.1");
            Assert.Equal("StarCollected", Sprite("FinishStar1"));
            Assert.NotEqual("StarCollected", Sprite("FinishStar2"));
            Assert.Null(Find("SkinContainer"));
            Assert.Equal(4, Saved.Levels[0].StarsCollected);

            Do("click BtnNext");
            Assert.Equal(new[] { "Level_2" }, Host.LoadedScenes);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void FinishingTheLastLevelShowsTheThankyouScreen()
        {
            StartWith(unlocked: 10, completed: 9);
            // Moving on from level 10 loads Thankyou on top of LevelSelect, so both scenes are
            // loaded.
            Do("click BtnLevel_10", "tap", "touch Flag", "wait 3.1", "click BtnNext", "wait 0.05");
            Assert.Equal(new[] { "LevelSelect", "Thankyou" }, Host.LoadedScenes);
            Assert.True(Saved.Levels[9].HasCompleted);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ShareSendsAShrunkPictureWithTheLevelOrTheScore()
        {
            Start();
            Do("click BtnLevel_1", "tap", "wait 1", "touch KillZone", "click BtnShare", "wait 0.1");
            // After a run of about one second, the score is expected between 9 and 11, and the
            // picture between 900 and 1000 wide and between 500 and 563 high.
            var m = Regex.Match(Output, @"\[Twitter\] #\w+ Will you beat my score of (\d+) on level 1\?.*\(picture (\d+)x(\d+)\)", RegexOptions.Singleline);
            Assert.True(m.Success, Output);
            Assert.InRange(int.Parse(m.Groups[1].Value), 9, 11);
            Assert.InRange(int.Parse(m.Groups[2].Value), 900, 1000);
            Assert.InRange(int.Parse(m.Groups[3].Value), 500, 563);

            Do("click BtnReplay", "tap", "touch Flag", "wait 3.1", "click BtnShare", "wait 0.1");
            Assert.Matches(@"\[Twitter\] #\w+ I just completed level 1! Can you\?\s+\S+ \(picture \d+x\d+\)", Output);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TapsJumpOnTheGroundNeedAReleaseAreOffWithoutInputAndFinishedIsFinal()
        {
            Start();
            Do("click BtnLevel_1", "tap", "tap");
            // Placing the player just above the platform lets a third tap jump again, raising the
            // jump count to 2.
            Player.Position = new Vector3(0f, 0.55f, 0f); // just above the platform
            Do("tap");
            Assert.Equal(PlayerState.Jumping, State);
            Assert.Equal(2, GameSettings.Save.TotalJumps);

            Do("touch Platform");
            // Two presses with no release between them give one jump (3 in total), so another jump
            // needs a release first.
            Down();
            Do("wait 0.05");
            Down();
            Do("wait 0.05");
            Assert.Equal(PlayerState.Jumping, State);
            Assert.Equal(3, GameSettings.Save.TotalJumps);
            Up();

            // The flag is static, so the finally block restores it and it cannot leak into other
            // tests.
            PlayerController.ALLOW_INPUT = false;
            try
            {
                Do("tap", "tap");
                Assert.Equal(PlayerState.Jumping, State);
                Assert.Equal(3, GameSettings.Save.TotalJumps);
            }
            finally
            {
                PlayerController.ALLOW_INPUT = true;
            }
            // Once finished, taps, landings and the kill zone change neither the state nor the
            // jump count.
            Do("touch Flag", "tap", "tap", "touch Platform", "touch KillZone");
            Assert.Equal(PlayerState.Finished, State);
            Assert.Equal(3, GameSettings.Save.TotalJumps);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BestStarsAreKeptOnlyForACompletedRun()
        {
            StartWith(unlocked: 2, completed: 1, stars: 1);
            // Three stars in a lost run and two in a quit run both leave the saved best at 1. Only
            // the completed two-star run raises it to 2.
            Do("click BtnLevel_1", "tap", "touch Star1", "touch Star2", "touch Star3", "touch KillZone", "click BtnReplay");
            Assert.Equal(1, Saved.Levels[0].StarsCollected);
            Do("tap", "touch Star1", "touch Star2", "touch KillZone", "click BtnQuit");
            Assert.Equal(1, Saved.Levels[0].StarsCollected);
            Do("click BtnLevel_1", "tap", "touch Star1", "touch Star2", "touch Flag", "wait 3.1", "click BtnLevelSelect");
            Assert.Equal(2, Saved.Levels[0].StarsCollected);
            Assert.Empty(Host.Errors);
        }

        [Theory]
        [InlineData(2, 1, 1, 0)]   // replaying a completed level reveals nothing
        [InlineData(10, 8, 9, 10)] // every level open: the last one is revealed, none marked newest
        public void LevelSelectRevealsOnlyAFirstUnlock(int unlocked, int completed, int play, int revealed)
        {
            StartWith(unlocked, completed);
            // Case (2, 1, 1, 0) replays a completed level while level 2 is already open, so
            // nothing is revealed. Case (10, 8, 9, 10) completes level 9 with every level open, so
            // level 10 is revealed.
            Do("click BtnLevel_" + play, "tap", "touch Flag", "wait 3.1", "click BtnLevelSelect");
            Assert.Equal(revealed != 0, Playing().Contains("LevelUnlocked"));
            for (int n = 1; n <= 10 && Level(n) != null; n++)
            {
                Assert.Equal(n == revealed, Level(n).localPosition.y < -100f);
                // Newest is expected only on the last unlocked button, and on none when all ten
                // levels are open.
                Assert.Equal(n == unlocked && unlocked < 10, Newest(n));
            }
            Assert.Empty(Host.Errors);
        }
    }
}
