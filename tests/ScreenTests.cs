/*
 * Screen-level tests that drive the game only through TestGame. Each test boots a fresh game,
 * sometimes with an edited save, and sends text commands through Do. It then checks scene objects,
 * game statics, the printed Output, Host.Errors and Host.LoadedScenes. Small helpers read button
 * state, sprite and skin names, and which audio is playing. WithMailChimp points the game at a
 * local server on a free port for the length of one test. Subscribe runs frames until a new answer
 * is printed. Commands within a test run in order against one live game, so each assertion depends
 * on every step before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using ChartboostSDK;
using Example;
using Game.App;
using Game.ScriptableObjects;
using Game.World;
using GameAnalyticsSDK;
using TelriRen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// The scale the shop gives its selected item; unselected items stay at Vector3.one, as the
        /// last shop test checks.
        /// </summary>
        private static readonly Vector3 Big = Vector3.one * 1.5f;

        /// <summary>
        /// Counts literal, non-overlapping occurrences in everything printed since the last Start.
        /// Regex.Escape matters because texts like "[RateUs]" would otherwise be read as a
        /// character class.
        /// </summary>
        private static int Count(string text) => Regex.Matches(Output, Regex.Escape(text)).Count;

        private static Button Btn(string name) => Find(name).GetComponent<Button>();

        /// <summary>
        /// The skin chosen in the settings, while PlayerSkin is what the player's animation shows;
        /// the shop can preview a skin on the player without choosing it, so tests check both.
        /// </summary>
        private static string Skin => GameSettings.Instance.CurrentSkin.SkinName;

        private static string PlayerSkin => Player.GetComponent<SkeletonAnimation>().SkinName;

        /// <summary>
        /// Throws a NullReferenceException when no object has that name, because Find returns null.
        /// </summary>
        private static string Sprite(string name) => Find(name).GetComponent<Image>().sprite.name;

        /// <summary>
        /// Lists each source that is playing as "clip volume". At full volume that reads
        /// "LevelTrack 1", and when muted it reads "LevelTrack 0", because a float 1 or 0 prints
        /// without decimals.
        /// </summary>
        private static string[] Playing() => Host.Objects.Select(g => g.GetComponent<AudioSource>())
            .Where(s => s != null && s.isPlaying).Select(s => s.clip.name + " " + s.volume).ToArray();

        /// <summary>Runs the test against the MailChimp replacement on 127.0.0.1.</summary>
        private static void WithMailChimp(Action test)
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped straight
            // away so the server can bind that port itself.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (var server = new global::MailChimp.MailChimpServer(port, Scenes.MailChimpApiKey, Scenes.MailChimpListId))
            {
                server.Start();
                // The variable is set only after the server has started and is cleared in finally,
                // so later tests never see this base address.
                Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:" + port);
                try { test(); }
                finally { Environment.SetEnvironmentVariable("UNITY_WWW_BASE", null); }
            }
        }

        /// <summary>Subscribes an address in the InfoScene; runs frames until the answer's message is printed.</summary>
        private static string Subscribe(string email)
        {
            // Rescans the whole Output on every call and returns the Success or Ouch words in the
            // order they were printed.
            Func<string[]> answers = () => Regex.Matches(Output, @"\[Message\] (Success|Ouch):").Select(m => m.Groups[1].Value).ToArray();
            // Only an answer beyond this count ends the wait, because a repeated subscribe can
            // print the same word as before.
            int before = answers().Length;
            Do("type EmailInput " + email, "click BtnSubscribe");
            // Waits up to 300 frames with a 10 ms sleep after each. If no new answer comes, the
            // result is the previous answer, or null when there was none.
            for (int i = 0; i < 300 && answers().Length == before; i++, Thread.Sleep(10)) Program.Frames(1);
            return answers().LastOrDefault();
        }

        // Job 10
        [Fact]
        public void ShopShowsOwnedSkinsDressesThePlayerAndHoldsInputWhileOpen()
        {
            // With the save owning Classic and Ninja, item 1 is selected, item 2 can be chosen,
            // and items 3 and 4 are disabled.
            StartWithSave(s => s.Items.Add("Ninja"));
            Do("click BtnShop", "wait 0.1");
            Assert.Equal(Big, Find("ShopItem1").transform.localScale);
            Assert.True(Btn("ShopItem2").interactable);
            Assert.False(Btn("ShopItem3").interactable);
            Assert.False(Btn("ShopItem4").interactable);
            Do("key Return", "wait 0.6");
            Assert.Null(Find("Shop"));
            Assert.True(PlayerController.ALLOW_INPUT);

            // The shop is opened inside a level, so this tap must not start the run while the shop
            // holds input.
            Do("click BtnLevel_1", "wait 0.1", "click BtnShop", "wait 0.1", "tap");
            Assert.False(PlayerController.ALLOW_INPUT);
            Assert.Equal(PlayerState.WaitingToStart, Player.Model.CurrentState);
            // The right arrow both dresses the player and chooses Ninja. The left arrow then shows
            // Classic again on the player only.
            Do("key RightArrow");
            Assert.Equal("Ninja", PlayerSkin);
            Assert.Equal("Ninja", Skin);
            Assert.Equal(Big, Find("ShopItem2").transform.localScale);
            Do("key LeftArrow");
            Assert.Equal("Classic", PlayerSkin);
            Do("click ShopItem2", "key Escape", "wait 0.4");
            Assert.Null(Find("Shop"));
            Assert.Equal("Ninja", PlayerSkin);
            // Input stays held right after the shop closes; only after a further 0.2 s does a tap
            // start the run.
            Assert.False(PlayerController.ALLOW_INPUT);
            Do("wait 0.2", "tap");
            Assert.Equal(PlayerState.Running, Player.Model.CurrentState);
            Assert.Empty(Host.Errors);
        }

        // Job 11
        [Fact]
        public void SoundButtonsSwitchEffectsAndMusicAndAScreenChangeStopsAllSounds()
        {
            // Booting to the level select plays LevelTrack at volume 1.
            Start();
            Assert.Contains("LevelTrack 1", Playing());
            Do("click BtnAudioFx");
            // The click sound still plays on the press that turns effects off.
            Assert.Contains("Click 1", Playing());
            Assert.False(SoundManager.Instance.FxEnabled);
            Assert.Equal("BtnAudioFxOff", Sprite("BtnAudioFx"));
            Do("click BtnAudioMusic");
            Assert.False(SoundManager.Instance.TrackEnabled);
            Assert.Equal("BtnAudioMusicOff", Sprite("BtnAudioMusic"));
            // Turning music off keeps the track playing at volume 0 rather than stopping it.
            Assert.Contains("LevelTrack 0", Playing());

            Do("click BtnLevel_1", "wait 0.1");
            // Only one source plays after the screen change, so the menu track and click were
            // stopped. The level track is one of Track1 to Track3 at 0, because the music setting
            // carries over.
            var playing = Assert.Single(Playing());
            Assert.Matches("^Track[123] 0$", playing);
            Assert.Equal("BtnAudioMusicOff", Sprite("BtnAudioMusic"));
            Do("click BtnAudioMusic", "click BtnAudioFx");
            Assert.True(SoundManager.Instance.TrackEnabled && SoundManager.Instance.FxEnabled);
            // Maps, for example, "Track2 0" to "Track2 1": the same clip is expected back at full
            // volume.
            Assert.Contains(playing.Replace(" 0", " 1"), Playing());
        }

        // Job 12: the store is not set up yet: a message and a retry; then the purchase answers unpaid.
        [Theory]
        [InlineData("LevelSelect", "BtnRemoveAds")]
        [InlineData("OfflineAd", "BtnOfflineRemoveAds")]
        public void RemoveAdsRetriesStoreSetupThenAnUnpaidPurchaseChangesNothing(string screen, string button)
        {
            Start();
            // Runs once from the level select and once from the offline ad screen.
            if (screen == "OfflineAd") Do("load OfflineAd");
            var root = Find(screen);
            // The first press finds the store not ready, prints Sorry, and leaves purchasing
            // available for the second press.
            Do("click " + button);
            Assert.Contains("[Message] Sorry", Output);
            Assert.True(UM_InAppPurchaseManager.instance.IsPurchasingAvailable);
            Do("click " + button, "wait 0.1");
            Assert.Contains("[Store] purchase Remove Ads: not paid", Output);
            Assert.DoesNotContain("Thank you!", Output);
            // The screen object is the same instance, so an unpaid answer reloads nothing.
            Assert.Same(root, Find(screen));
            Assert.Empty(Host.Errors);
        }

        // Job 12
        [Fact]
        public void RestorePurchasesReloadsAndTheBoughtProductTurnsTheButtonOff()
        {
            Start();
            var root = Find("LevelSelect");
            // This press sets up the store, as in the remove-ads test, before the purchase is
            // marked.
            Do("click BtnRemoveAds");
            UM_InAppPurchaseManager.instance.MarkPurchasedForTest("Remove Ads");
            Do("click BtnRestore");
            Assert.Contains("[Message] Hello!", Output);
            // A new LevelSelect instance shows that restoring reloaded the screen.
            Assert.NotSame(root, Find("LevelSelect"));
            Assert.False(Btn("BtnRemoveAds").interactable);
            Assert.Null(Find("BtnRestore"));
        }

        // Job 13
        [Theory]
        [InlineData(3, 0)]
        [InlineData(4, 1)]
        public void AReviewIsAskedOnceAfterLevelFive(int completed, int asks)
        {
            // Index 3 is the fourth level and index 4 the fifth, so only the second case asks. The
            // asked flag is read back from the save file.
            StartWithSave(s => s.Levels[completed].HasCompleted = true);
            Assert.Equal(asks, Count("[RateUs]"));
            Assert.Equal(asks == 1, Saved.HasAskedToReview);
            Do("load LevelSelect");
            // Reloading the level select does not ask again once the flag is saved.
            Assert.Equal(asks, Count("[RateUs]"));
        }

        // Job 14
        [Fact]
        public void PauseStopsTimeAndResumesAfterThreeSeconds()
        {
            Start();
            Do("click BtnLevel_1", "wait 0.1", "click ButtonPause");
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Btn("ButtonPause").interactable);
            // The waits must advance the resume countdown while timeScale is 0. The game is still
            // paused at 2.8 s and running again by 3.1 s.
            Do("wait 2.8");
            Assert.Equal(0f, Time.timeScale);
            Do("wait 0.3");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Btn("ButtonPause").interactable);
        }

        // Job 15
        [Fact]
        public void InfoSceneSubscribesOpensLinksAndCloses() => WithMailChimp(() =>
        {
            Start();
            Do("click BtnInfo");
            // The same address twice gives Success and then Ouch; a malformed address gives Ouch.
            Assert.Equal("Success", Subscribe("runner@example.com"));
            Assert.Equal("Ouch", Subscribe("runner@example.com"));
            Assert.Equal("Ouch", Subscribe("not-an-address"));
            Do("click BtnWebsite", "click BtnMoreGames");
            // Each link prints one OpenURL line with an http or https address and no spaces.
            Assert.Equal(2, Regex.Matches(Output, @"\[OpenURL\] https?://\S+").Count);
            Do("click BtnCloseInfo");
            Assert.Null(Find("InfoScene"));
            Assert.Empty(Host.Errors);
        });

        // Job 16
        [Fact]
        public void HelpOpensAndCloses()
        {
            Start();
            Do("click BtnHelp");
            Assert.NotNull(Find("Help"));
            Do("click BtnCloseHelp");
            Assert.Null(Find("Help"));
        }

        // Job 17
        [Theory]
        [InlineData("OkDiag", "ButtonOk", "[OkDiag] OK")]
        [InlineData("YesNoDiag", "ButtonYes", "[YesNoDiag] Yes")]
        [InlineData("YesNoDiag", "ButtonNo", "[YesNoDiag] No")]
        public void DialogsReportTheAnswerAndClose(string dialog, string button, string report)
        {
            Start();
            Do("load " + dialog, "click " + button);
            // Exactly one report, so the answer is not sent twice.
            Assert.Equal(1, Count(report));
            Assert.Null(Find(dialog));
            Assert.Empty(Host.Errors);
        }

        // Job 18
        [Theory]
        [InlineData("BtnLevel1", "Level1")]
        [InlineData("BtnLevel2", "Level2")]
        [InlineData("BtnConcept", "Concept")]
        [InlineData("BtnCrazy", "Crazy1")]
        public void MainMenuButtonsLoadTheirScenes(string button, string scene)
        {
            Start();
            Do("load MainMenu", "click " + button);
            // The list holds only the requested scene, so the click loads nothing else.
            Assert.Equal(new[] { scene }, Host.LoadedScenes);
        }

        // Job 19
        [Fact]
        public void LevelTileSpritesReloadFromTheScenesSettings()
        {
            Start();
            Do("load Level_3");
            // Each public static property of LevelSettings is cast to Sprite, so a property of
            // another type would fail this test.
            foreach (var p in typeof(LevelSettings).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                // Capitalises each underscore-separated word and lowercases the rest, so
                // "GROUND_TOP" becomes "GroundTop" and the expected sprite is "GroundTop_3". An
                // empty word from a double underscore would throw.
                var field = string.Concat(p.Name.Split('_').Select(w => w[0] + w.Substring(1).ToLower()));
                Assert.Equal(field + "_3", ((Sprite)p.GetValue(null)).name);
            }
        }

        // Job 20
        [Fact]
        public void TheHelpOverlayPassesAClickToTheCloseButtonBelow()
        {
            Start();
            Do("click BtnHelp");
            var overlay = Find("HelpOverlay");
            Do("click HelpOverlay");
            Assert.Null(Find("Help"));
            // The close still happens while the overlay stays active, so the click passed through
            // it rather than being swallowed.
            Assert.True(overlay.activeSelf);
            Assert.Empty(Host.Errors);
        }

        // Job 21
        [Fact]
        public void ThePopEffectOfAGlideDestroysItself()
        {
            Start();
            Do("click BtnLevel_1", "wait 0.1", "tap", "tap");
            // After the two taps, a pointer-down sent straight to TapZone puts the player into
            // Gliding and spawns the effect.
            ExecuteEvents.Execute(Find("TapZone"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.Equal(PlayerState.Gliding, Player.Model.CurrentState);
            Assert.NotNull(Find("PopEffect(Clone)"));
            // The effect clone must be gone within two frames.
            Program.Frames(2);
            Assert.Null(Find("PopEffect(Clone)"));
            Assert.Empty(Host.Errors);
        }

        // Job 22
        [Fact]
        public void SaveDataIsWrittenReadAndDeletedAndKeepsTheNewestTombstones()
        {
            Start();
            // The cheat save holds ten unlocked, completed levels with 4 stars each, every skin,
            // and the review already asked.
            var cheat = SaveGame.CreateNewCheate();
            SaveGame.Save(cheat);
            Assert.True(SaveGame.HasSave());
            Assert.All(Saved.Levels, l => Assert.True(l.IsUnlocked && l.HasCompleted && l.StarsCollected == 4));
            Assert.Equal(10, Saved.Levels.Count);
            Assert.Equal(Scenes.SkinNames, Saved.Items);
            Assert.True(Saved.HasAskedToReview);
            SaveGame.DeleteSave();
            Assert.False(SaveGame.HasSave());
            // Load returns null once the file is deleted rather than throwing.
            Assert.Null(SaveGame.Load());

            var level = GameSettings.Save.Levels[0];
            // Adding tombstones at x = 1 to 5 keeps only the newest three: 3, 4 and 5.
            for (int i = 1; i <= 5; i++) level.AddTombStone(new Vector3(i, 0f, 0f));
            Assert.Equal(new[] { 3f, 4f, 5f }, level.Tombstones.Select(t => t.x));
            Assert.Equal(Vector3.zero, level.ProgressMarker);
            level.ProgressMarker = new Vector3(1f, 2f, 3f);
            Assert.Equal(new Vector3(1f, 2f, 3f), level.ProgressMarker);
        }

        // Job 23
        [Fact]
        public void AnalyticsEventsReachTheService()
        {
            Start();
            GA_Design.NewEvent("Tried", 2.5f);
            GA_Design.NewEvent("Opened");
            GA_Error.NewEvent(GA_Error.GAErrorSeverity.GAErrorSeverityWarning, "odd");
            Assert.Contains("[GameAnalytics] design Tried 2.5", Output);
            Assert.Contains("[GameAnalytics] design Opened", Output);
            Assert.Contains("[GameAnalytics] error Warning odd", Output);
            // The progression start for the level select is printed exactly once during boot.
            Assert.Equal(1, Count("[GameAnalytics] progression Start LevelSelect"));

            UM_InAppPurchaseManager.instance.MarkPurchasedForTest("Remove Ads");
            // The first press sets up the store; the second buys the product already marked as
            // paid.
            Do("click BtnRemoveAds", "click BtnRemoveAds");
            Assert.Contains("[GameAnalytics] business Money 1 Non-Consumable NoAds Normal", Output);

            // Tapping starts the run and touching the kill zone ends it, before the rewarded video
            // callback.
            Do("click BtnLevel_1", "wait 0.1", "tap", "touch KillZone", "wait 0.1");
            Chartboost.didCompleteRewardedVideo(CBLocation.LevelComplete, 0);
            Do("wait 0.1");
            Assert.Contains("[GameAnalytics] resource Source Reward 1 LevelUnlock VideoReward", Output);
            // Only the level select is loaded after the reward.
            Assert.Equal(new[] { "LevelSelect" }, Host.LoadedScenes);
            Assert.Empty(Host.Errors);
        }

        // Rules: a damaged save file makes Load throw; the save keeps every field through its XML file.
        [Fact]
        public void ADamagedSaveThrowsAndTheXmlRoundTripKeepsEveryField()
        {
            // The prepare step writes a cut-off XML file before the game boots, so Load finds
            // broken XML.
            Start(folder => File.WriteAllText(folder + SaveGame.FILE_NAME, "<SaveGame><Levels>"));
            Assert.Throws<InvalidOperationException>(() => SaveGame.Load());

            Start();
            var save = GameSettings.Save;
            save.HasAskedToReview = true;
            int n = 1;
            // Each public int field gets a distinct value (1, 2, 3 and so on), so two fields
            // swapped on load would not compare equal.
            foreach (var f in typeof(SaveGame).GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType == typeof(int))) f.SetValue(save, n++);
            save.Items.Add("Robot");
            save.Levels[3] = new LevelSave { Tries = 6, HasCompleted = true, IsUnlocked = true, StarsCollected = 2, Tombstones = new List<Vector3>() };
            save.Levels[3].ProgressMarker = new Vector3(1f, 2f, 3f);
            SaveGame.Save(save);
            var loaded = Saved;
            // Value-type fields are compared one by one; Items is compared element by element, and
            // levels field by field.
            foreach (var f in typeof(SaveGame).GetFields().Where(f => f.FieldType.IsValueType)) Assert.Equal(f.GetValue(save), f.GetValue(loaded));
            Assert.Equal(save.Items, loaded.Items);
            for (int i = 0; i < 10; i++)
                foreach (var f in typeof(LevelSave).GetFields()) Assert.Equal(f.GetValue(save.Levels[i]), f.GetValue(loaded.Levels[i]));
            // ProgressMarker is checked on its own because GetFields does not see properties.
            Assert.Equal(new Vector3(1f, 2f, 3f), loaded.Levels[3].ProgressMarker);
        }

        // Rule: the shop never selects a skin the save does not own, by tap, by call or by remote.
        [Fact]
        public void TheShopRefusesASkinNotOwned()
        {
            Start();
            // Only Classic is owned here. The tap on item 3, the direct call for item 4 and the
            // right arrow toward item 2 must all be refused.
            Do("click BtnShop", "wait 0.1", "click ShopItem3");
            Find("Shop").GetComponent<ShopBehaviour>().OnItemSelected(Find("ShopItem4").GetComponent<ShopItemBehaviour>());
            Do("key RightArrow");
            Assert.Equal("Classic", Skin);
            Assert.Equal(Big, Find("ShopItem1").transform.localScale);
            Assert.Equal(Vector3.one, Find("ShopItem2").transform.localScale);
        }

        // Rule: the remote's left and right stop at the ends of the item list.
        [Fact]
        public void TheRemoteStopsAtTheEndsOfTheItems()
        {
            StartWithSave(s => s.Items = Scenes.SkinNames.ToList());
            Do("click BtnShop", "wait 0.1", "key LeftArrow", "key RightArrow");
            // Left at the first item stays on Classic, so one right reaches Ninja.
            Assert.Equal("Ninja", Skin);
            // Four more presses reach Robot at the end of the list and stop there; one left from
            // it gives Pirate.
            Do("key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow");
            Assert.Equal("Robot", Skin);
            Do("key LeftArrow");
            Assert.Equal("Pirate", Skin);
            Assert.Empty(Host.Errors);
        }

        // Rule: MailChimp answers a wrong key or list with an error, which the game reports as a failure.
        [Theory]
        [InlineData("wrongkey-us1", Scenes.MailChimpListId)]
        [InlineData(Scenes.MailChimpApiKey, "other")]
        public void MailChimpReportsAWrongKeyOrListAsAFailure(string key, string list) => WithMailChimp(() =>
        {
            var answers = new List<TelriRen.MailChimp.MailChimpReponse>();
            var mail = new TelriRen.MailChimp(key, list);
            mail.Response += answers.Add;
            // Subscribe returns an enumerator that the test drives by hand. The first MoveNext
            // yields the WWW request.
            var steps = mail.Subscribe("fan@example.com");
            steps.MoveNext();
            var request = (WWW)steps.Current;
            for (int i = 0; i < 300 && !request.isDone; i++) Thread.Sleep(10);
            // After the request is done, or about 3 s have passed, the second MoveNext reads the
            // answer and raises Response exactly once with Fail.
            steps.MoveNext();
            Assert.Equal(new[] { TelriRen.MailChimp.MailChimpReponse.Fail }, answers);
        });
    }
}
