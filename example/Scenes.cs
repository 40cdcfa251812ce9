// The host's part of the scenes: a builder for every scene name the scripts load, holding only the objects,
// children, names, tags, layers, fields and button wiring that the scripts look up or are wired to. Art is blank
// placeholder sprites and clips are silent.
using System.Linq;
using System.Reflection;
using Game.App;
using Game.Fx;
using Game.UI;
using Game.World;
using TelriRen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Each builder creates its scene's objects when the host loads that name, so Register must run
    /// before the first load, as Program.Start does.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The key and list the InfoScene subscribes with: those the MailChimp replacement is started with.</summary>
        public const string MailChimpApiKey = "localkey-us1";
        /// <summary>
        /// Set on the InfoSceneController together with the key above.
        /// </summary>
        public const string MailChimpListId = "news";

        /// <summary>
        /// Boot builds one SkinData per name in this order, using the name for both the asset name
        /// and SkinName.
        /// </summary>
        public static readonly string[] SkinNames = { "Classic", "Ninja", "Pirate", "Robot" };

        /// <summary>
        /// Cached, and kept across loads, so every level load hands the same pop effect to its
        /// PlayerActor.
        /// </summary>
        private static GameObject _popEffect;

        public static void Register()
        {
            Host.RegisterScene("Boot", Boot);
            Host.RegisterScene("LevelSelect", LevelSelect);
            for (int i = 0; i < 10; i++)
            {
                // The for loop shares one variable across iterations, so the copy gives each
                // lambda its own index; Level_1 to Level_10 map to indices 0 to 9.
                int index = i;
                Host.RegisterScene("Level_" + (i + 1), () => Level(index));
            }
            // Registered under the names BootedLevelBehaviour loads additively on death and on
            // finish.
            Host.RegisterScene(BootedLevelBehaviour.REPLAY_SCENE, ReplayUi);
            Host.RegisterScene(BootedLevelBehaviour.FINISHED_SCENE, FinishedUi);
            Host.RegisterScene("ShopScene", Shop);
            Host.RegisterScene("OfflineAd", OfflineAd);
            Host.RegisterScene("Thankyou", Thankyou);
            Host.RegisterScene("Help", Help);
            Host.RegisterScene("InfoScene", InfoScene);
            Host.RegisterScene("MainMenu", MainMenu);
            // These names reuse the level builders: Level1 and Level2 build the first two levels,
            // Concept and Crazy1 the first.
            Host.RegisterScene("Level1", () => Level(0));
            Host.RegisterScene("Level2", () => Level(1));
            Host.RegisterScene("Concept", () => Level(0));
            Host.RegisterScene("Crazy1", () => Level(0));
            // The dialogs' own scenes; the host prints what they report.
            Host.RegisterScene("OkDiag", () => Diag<OkDiag>("ButtonOk").Response += () => Debug.Log("[OkDiag] OK"));
            // Diag returns the added script, so its Response event is subscribed in the same
            // expression; YesNoDiag's passes a result that is logged as text.
            Host.RegisterScene("YesNoDiag", () => Diag<YesNoDiag>("ButtonYes", "ButtonNo").Response += r => Debug.Log("[YesNoDiag] " + r));
        }

        private static void Boot()
        {
            // BootBehaviour is added last; its Start, which loads the next scene, runs after the
            // Awakes of the objects made here.
            var settings = Make("GameSettings").AddComponent<GameSettings>();
            settings.Skins = SkinNames.Select(n =>
            {
                var skin = ScriptableObject.CreateInstance<SkinData>();
                skin.name = skin.SkinName = n;
                skin.Icon = Blank("Icon" + n);
                return skin;
            }).ToArray();
            // Green rises by 25 per level: Level_1 gets 0 and Level_10 gets 225, with red, blue
            // and alpha fixed at 255, 0 and 255.
            settings.LevelColours = Enumerable.Range(0, 10).Select(i => new LevelColorChoice { LevelIndex = i, Red = 255, Green = 25 * i, Blue = 0, Alpha = 255 }).ToArray();
            settings.MaxTombStones = 3;

            var database = ScriptableObject.CreateInstance<SoundDatabase>();
            var effects = new[] { "Click", "Coin", "Flip", "Teleport", "Jump", "Glide", "Die", "Finish", "LevelUnlocked" };
            // Each effect is a half-second clip of 0.5 × 44100 = 22050 samples; LevelTrack and the
            // three in-game tracks run 60 s each.
            database.Sounds = effects.Select(n => new SoundFile { Name = n, Clip = Clip(n, 0.5f) })
                .Concat(new[] { new SoundFile { Name = "LevelTrack", Clip = Clip("LevelTrack", 60f) } }).ToArray();
            database.InGameTracks = new[] { Clip("Track1", 60f), Clip("Track2", 60f), Clip("Track3", 60f) };
            // The database goes into SoundManager's non-public _database field by reflection,
            // right after the component is added.
            Serialized(Make("SoundManager").AddComponent<SoundManager>(), "_database", database);

            // FireTvInput destroys its own copy if Boot is loaded again, so one instance survives
            // across loads.
            Make("FireTvInput").AddComponent<FireTvInput>();
            Make("Boot").AddComponent<BootBehaviour>();
        }

        private static void LevelSelect()
        {
            var root = Make("LevelSelect");
            var controller = root.AddComponent<LevelSelectController>();
            var scroll = Make("ScrollView", root.transform);
            scroll.AddComponent<ScrollRect>();
            // n is the lambda's own parameter, so each button BtnLevel_1 to BtnLevel_10 changes to
            // its own level.
            controller.LevelButtons = Enumerable.Range(1, 10).Select(n =>
            {
                var button = MakeButton("BtnLevel_" + n, scroll.transform, () => controller.ChangeLevelTo("Level_" + n));
                // Spreads the buttons evenly from 0 for the first to 1 for the tenth: level 5 gets
                // 4/9, about 0.444.
                button.AddComponent<UnlockableLevel>().HoriNormal = (n - 1) / 9f;
                Make("Locked", button.transform);
                Make("Newest", button.transform);
                var stars = Make("Stars", button.transform);
                // Each button gets Locked, Newest and Stars children, with Star1 to Star4 under
                // Stars, named for lookup by the scripts.
                for (int s = 1; s <= 4; s++) Make("Star" + s, stars.transform);
                return button;
            }).ToArray();
            var removeAds = MakeButton("BtnRemoveAds", root.transform, controller.RemoveAds);
            // The restore button is made first and handed to the RemoveAdsView, so both buttons
            // sit under the root; the call is wrapped in a lambda to fit UnityAction.
            removeAds.AddComponent<RemoveAdsView>().Restore = MakeButton("BtnRestore", root.transform, () => controller.RestorePurchases());
            MakeButton("BtnHelp", root.transform, controller.ShowHelp);
            MakeButton("BtnInfo", root.transform, controller.OpenWebpage);
            MakeButton("BtnShop", root.transform, controller.OpenShop);
            AudioButtons(root.transform);
        }

        /// <summary>
        /// index is zero-based; it becomes BootedLevelBehaviour.LevelIndex and numbers the tile
        /// sprites, so index 2 names them with _3.
        /// </summary>
        private static void Level(int index)
        {
            // Camera and player both start at (0, 2); the camera follows the player set as its
            // Override below.
            var camera = Make("Main Camera", null, 0f, 2f);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().backgroundColor = new Color(0.2f, 0.6f, 1f);
            camera.AddComponent<FollowPlayerBehaviour>();
            Make("Parallax", camera.transform).AddComponent<ParallaxLayerbehaviour>().MultiX = 2f;

            var player = Make("Player", null, 0f, 2f);
            player.tag = "Player";
            player.AddComponent<Rigidbody2D>();
            player.AddComponent<SkeletonAnimation>();
            var actor = player.AddComponent<PlayerActor>();
            // The design settings go into PlayerActor's non-public _settings field by reflection,
            // as a scene file would fill them.
            Serialized(actor, "_settings", new PlayerActor.PlayerDesignSettings
            {
                StartDirection = PlayerDirection.Right, RunSpeed = 5f, JumpPower = 10f,
                GlideGravityScale = 0.2f, RunGravityScale = 1f, FallGravityScale = 2f,
                PopEffectprefab = PopEffect()
            });
            player.AddComponent<PlayerVelocityFailSafe>();
            // The player's only collider is on this child, also tagged Player; it is what the
            // touch command finds under the player.
            var body = Make("Body", player.transform);
            body.tag = "Player";
            body.AddComponent<BoxCollider2D>();
            body.AddComponent<BodyBehaviour>();
            camera.GetComponent<FollowPlayerBehaviour>().Override = player;

            var level = Make("Level");
            var booted = level.AddComponent<BootedLevelBehaviour>();
            booted.LevelIndex = index;
            booted.PlayerObject = player;
            var tiles = level.AddComponent<LevelSettings>();
            // GetFields returns public static and instance fields alike, so every public Sprite
            // field of LevelSettings gets a blank sprite named field name, underscore, level
            // number.
            foreach (var f in typeof(LevelSettings).GetFields().Where(f => f.FieldType == typeof(Sprite))) f.SetValue(tiles, Blank(f.Name + "_" + (index + 1)));

            var world = Make("World");
            // The linker finds the player by the name "Player" given above.
            world.AddComponent<WorldToPlayerLinker>().PlayerObjectName = "Player";
            var platform = Make("Platform", world.transform, 0f, 0f);
            platform.tag = "Platform";
            platform.layer = 9;
            platform.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
            for (int s = 1; s <= 4; s++)
            {
                // Stars sit at x = 2, 4, 6 and 8, y = 3, each a box trigger with Collected and
                // NotCollected children.
                var star = Trigger(Make("Star" + s, world.transform, 2f * s, 3f));
                star.AddComponent<Star>();
                Make("Collected", star.transform);
                Make("NotCollected", star.transform);
            }
            var checkpoint = Trigger(Make("Checkpoint", world.transform, 8f, 1f));
            checkpoint.AddComponent<SpriteRenderer>().sprite = Blank("CheckpointIdle");
            // One unit above the checkpoint in local space, so at world (8, 2).
            var spawn = Make("SpawnZone", checkpoint.transform, 0f, 1f);
            var cp = checkpoint.AddComponent<Checkpoint>();
            cp.SpawnZone = spawn;
            cp.Collected = Blank("CheckpointCollected");
            // Flip and Teleport take circle triggers; the other triggers here take boxes.
            Trigger(Make("Flip", world.transform, 12f, 1f), true).AddComponent<FlipBehaviour>();
            // The teleport's ending is a bare object at (30, 2).
            Trigger(Make("Teleport", world.transform, 14f, 1f), true).AddComponent<TeleportBehaviour>().Ending = Make("TeleportEnd", world.transform, 30f, 2f);
            // Below the platform's top at y = -3, tagged KillZone for the scripts that check tags.
            var kill = Trigger(Make("KillZone", world.transform, 16f, -3f));
            kill.tag = "KillZone";
            kill.AddComponent<Killable>();
            Trigger(Make("Flag", world.transform, 38f, 1f));
            Make("Umbrella", world.transform, 20f, 1f).AddComponent<BoxCollider2D>();
            var sign = Make("TutorialSign", world.transform, 6f, 2f);
            sign.AddComponent<SpriteRenderer>();
            sign.AddComponent<TutorialItemBehaviour>();
            Make("Spinner", world.transform, 24f, 4f).AddComponent<Spin>().Speed = 90f;
            Make("Bobber", world.transform, 26f, 4f).AddComponent<Bob>();

            Hud();
            // The tap command sends its pointer down and up to the object named TapZone.
            Make("TapZone").AddComponent<TapZone>();
            var pause = MakeButton("ButtonPause", null, null);
            // Made without a listener and wired afterwards, since the PauseResume it calls is
            // added to the button itself.
            pause.GetComponent<Button>().onClick.AddPersistentListener(pause.AddComponent<PauseResume>().OnPauseButtonClick);
        }

        private static void Hud()
        {
            var root = Make("Hud");
            var hud = root.AddComponent<HudBehaviour>();
            hud.Container = Make("StarContainer", root.transform);
            // Four HudStar images under StarContainer, one for each star placed in the level.
            hud.Stars = Enumerable.Range(1, 4).Select(s => Make("HudStar" + s, hud.Container.transform).AddComponent<Image>()).ToArray();
            hud.Collected = Blank("StarCollected");
            hud.NotCollected = Blank("StarEmpty");
            hud.NewSkinText = Make("TxtNewSkin", root.transform).AddComponent<Text>();
            hud.NewSkinText.text = "NEW SKIN!";
            hud.ShopButton = MakeButton("BtnShop", root.transform, hud.OpenShop);
            // AudioButtons returns its container, which the Hud keeps as SoundContainer.
            hud.SoundContainer = AudioButtons(root.transform);
        }

        /// <summary>The effects and music switches, under an AudioSection.</summary>
        private static GameObject AudioButtons(Transform parent)
        {
            // Made anew under each caller's parent, here LevelSelect's root or the Hud.
            var container = Make("SoundContainer", parent);
            var section = container.AddComponent<AudioSection>();
            foreach (var name in new[] { "BtnAudioFx", "BtnAudioMusic" })
            {
                // Casting one branch gives the conditional a delegate type both method groups
                // convert to; BtnAudioFx calls AudioFxToggled and BtnAudioMusic
                // AudioPlaylistToggled.
                var button = MakeButton(name, container.transform, name == "BtnAudioFx" ? (UnityAction)section.AudioFxToggled : section.AudioPlaylistToggled);
                var toggler = button.AddComponent<ButtonToggler>();
                // Normal and Toggled are named with On and Off, for example BtnAudioFxOn and
                // BtnAudioFxOff.
                toggler.Normal = Blank(name + "On");
                toggler.Toggled = Blank(name + "Off");
            }
            return container;
        }

        private static void ReplayUi()
        {
            var root = EndScreenRoot("ReplayUi");
            var replay = root.AddComponent<ReplayUiController>();
            // The ad behaviour shares the root with the replay controller; BtnUnlock calls its
            // video reward and is handed to the controller as Unlock.
            var ads = root.AddComponent<ChartboostAdBehaviour>();
            Make("TxtDeaths", root.transform).AddComponent<Text>();
            MakeButton("BtnReplay", root.transform, replay.OnReplayClicked);
            MakeButton("BtnQuit", root.transform, replay.OnQuitClicked);
            MakeButton("BtnShare", root.transform, replay.OnShareOnTwitter);
            replay.Unlock = MakeButton("BtnUnlock", root.transform, ads.DisplayVideoReward);
        }

        private static void FinishedUi()
        {
            var root = EndScreenRoot("FinishedUi");
            var finished = root.AddComponent<FinishedLevelController>();
            Make("TxtCompleted", root.transform).AddComponent<Text>();
            // Four finish stars; UnlockedStar shares the name StarCollected with the Hud's sprite
            // but is a separate Sprite.
            finished.Stars = Enumerable.Range(1, 4).Select(s => Make("FinishStar" + s, root.transform).AddComponent<Image>()).ToArray();
            finished.UnlockedStar = Blank("StarCollected");
            finished.SkinContainer = Make("SkinContainer", root.transform);
            finished.SkinImage = Make("SkinImage", finished.SkinContainer.transform).AddComponent<Image>();
            MakeButton("BtnNext", root.transform, finished.GoToNextLevel);
            MakeButton("BtnLevelSelect", root.transform, finished.GoToLevelSelect);
            MakeButton("BtnReplay", root.transform, finished.OnReplayClicked);
            MakeButton("BtnShare", root.transform, finished.OnShareOnTwitter);
        }

        /// <summary>The root of an end-of-level screen, with the backing and level text its base class looks up.</summary>
        private static GameObject EndScreenRoot(string name)
        {
            var root = Make(name);
            Make("ReplayUiBacking", root.transform).AddComponent<Image>();
            Make("TxtLevel", root.transform).AddComponent<Text>();
            return root;
        }

        private static void Shop()
        {
            var root = Make("Shop");
            var shop = root.AddComponent<ShopBehaviour>();
            shop.Panel = Make("ShopPanel", root.transform).AddComponent<Image>();
            shop.Items = Enumerable.Range(1, 4).Select(n =>
            {
                // Made without a listener so the click can pass this item's ShopItemBehaviour,
                // which exists only after it is added below.
                var item = MakeButton("ShopItem" + n, root.transform, null);
                var behaviour = item.AddComponent<ShopItemBehaviour>();
                item.GetComponent<Button>().onClick.AddPersistentListener(() => shop.OnItemSelected(behaviour));
                return behaviour;
            }).ToArray();
            // The shop root also takes the remote's input for browsing the items.
            root.AddComponent<FireTvShopInput>();
            MakeButton("BtnCloseShop", root.transform, shop.OnClose);
        }

        private static void OfflineAd()
        {
            var offline = Make("OfflineAd").AddComponent<OfflineAdScript>();
            MakeButton("BtnOfflineRemoveAds", offline.transform, offline.RemoveAds);
            MakeButton("BtnCloseOfflineAd", offline.transform, offline.OnCloseWindow);
        }

        private static void Thankyou()
        {
            var thanks = Make("Thankyou").AddComponent<ThankyouScript>();
            MakeButton("BtnCloseThankyou", thanks.transform, thanks.CloseIt);
        }

        private static void Help()
        {
            var help = Make("Help").AddComponent<HelpController>();
            MakeButton("BtnCloseHelp", help.transform, help.CloseHelpScreen);
            // The overlay is a child of the help screen, after its close button.
            Make("HelpOverlay", help.transform).AddComponent<RaycastPointerBehindSelf>();
        }

        private static void InfoScene()
        {
            var info = Make("InfoScene").AddComponent<InfoSceneController>();
            info.ApiKey = MailChimpApiKey;
            info.ListId = MailChimpListId;
            // The type command fills this field by its name: "type EmailInput TEXT".
            info.Input = Make("EmailInput", info.transform).AddComponent<InputField>();
            MakeButton("BtnSubscribe", info.transform, info.OnEmailSubmit);
            MakeButton("BtnWebsite", info.transform, info.OnUrlClicked);
            MakeButton("BtnMoreGames", info.transform, info.OnMoreGameClicked);
            MakeButton("BtnCloseInfo", info.transform, info.OnCloseClicked);
        }

        /// <summary>A dialog with its buttons and text; the script wires the buttons itself in Awake.</summary>
        private static T Diag<T>(params string[] buttons) where T : Component
        {
            // The object is named after the script type, and the buttons and Text are made before
            // AddComponent runs the script's Awake, so it finds them when wiring.
            var dialog = Make(typeof(T).Name);
            foreach (var b in buttons) MakeButton(b, dialog.transform, null);
            Make("Text", dialog.transform).AddComponent<Text>();
            return dialog.AddComponent<T>();
        }

        private static void MainMenu()
        {
            var menu = Make("MainMenu").AddComponent<MainMenuBehaviour>();
            MakeButton("BtnLevel1", menu.transform, menu.OnLevel1Click);
            MakeButton("BtnLevel2", menu.transform, menu.OnLevel2Click);
            MakeButton("BtnConcept", menu.transform, menu.OnConceptClick);
            MakeButton("BtnCrazy", menu.transform, menu.OnCrazyClicked);
        }

        /// <summary>The glide's pop effect: a prefab kept inactive across loads, whose animation destroys it.</summary>
        private static GameObject PopEffect()
        {
            // Unity's bool conversion treats a destroyed cached object as missing, so a new one is
            // then made.
            if (_popEffect) return _popEffect;
            _popEffect = Make("PopEffect");
            _popEffect.SetActive(false);
            _popEffect.AddComponent<Animator>().states.Add(ScriptableObject.CreateInstance<SelfDestroy>());
            // Kept across loads, so the cached reference stays valid for later levels.
            Object.DontDestroyOnLoad(_popEffect);
            return _popEffect;
        }

        private static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            // The position is set after parenting, so x and y are local to the parent, or world
            // values when parent is null.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        private static GameObject MakeButton(string name, Transform parent, UnityAction onClick)
        {
            var go = Make(name, parent);
            var button = go.AddComponent<Button>();
            // A null onClick leaves the button unwired for the caller; the listener is added as
            // persistent, as one saved in a scene.
            if (onClick != null) button.onClick.AddPersistentListener(onClick);
            go.AddComponent<Image>();
            return go;
        }

        private static GameObject Trigger(GameObject go, bool circle = false)
        {
            // The cast lets the conditional choose between the two collider types; either is made
            // a trigger.
            var collider = circle ? (Collider2D)go.AddComponent<CircleCollider2D>() : go.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;
            return go;
        }

        /// <summary>
        /// A sprite that carries only a name; Show prints sprites, so the names tell them apart.
        /// </summary>
        private static Sprite Blank(string name) => new Sprite { name = name };

        /// <summary>
        /// A mono clip at 44100 Hz whose sample count is seconds × 44100 truncated: 0.5 s gives
        /// 22050 samples.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        /// <summary>Sets a private serialized field, as the scene file would.</summary>
        private static void Serialized(object target, string field, object value)
        {
            // The field is looked up by name among the runtime type's non-public instance fields;
            // a name that matches none makes GetField return null and the SetValue call throw.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
