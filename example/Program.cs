// The host's part: loads Boot, then reads one command a line from standard input, runs frames for it and prints what
// the engine and plug-in stand-ins show. See README.md for the commands.
using System;
using System.IO;
using System.Linq;
using Game.App;
using Game.ScriptableObjects;
using Game.World;
using TelriRen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Drives the game from text: Main feeds lines to Execute, which turns each into a pointer
    /// event, key press, collider contact, dialog answer or scene load, and Frames advances the
    /// engine by fixed steps.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One step at 60 frames a second, about 0.0167 s; it is both the time passed to
        /// Host.RunFrame and the unit the wait command counts in.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Frames take their real time, as on a device (the start command); tests run them at once.</summary>
        private static bool _realTime;

        public static void Main()
        {
            // Set only here, so code that calls Start or Execute without Main runs its frames back
            // to back.
            _realTime = true;
            Start();
            string line;
            // Stops at end of input, when ReadLine returns null, or once the host reports a quit
            // request, which is checked before each read.
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Compared after trimming, so " quit " also ends the loop; quitting runs no frame.
                if (line.Trim() == "quit") break;
                Execute(line);
            }
        }

        /// <summary>Registers the scenes, loads Boot and runs the frames of the start.</summary>
        public static void Start()
        {
            Scenes.Register();
            Application.LoadLevel("Boot");
            Frames(5);
        }

        public static void Frames(int count)
        {
            // A count of zero or less runs nothing; in real time each step also sleeps
            // (int)(FrameTime * 1000) = 16 ms, so 60 frames take a little under a second of sleep.
            for (int i = 0; i < count; i++)
            {
                Host.RunFrame(FrameTime);
                if (_realTime) System.Threading.Thread.Sleep((int)(FrameTime * 1000));
            }
        }

        /// <summary>Runs one command; each runs at least one frame.</summary>
        public static void Execute(string line)
        {
            // At most three parts, so the text of type keeps its inner spaces: "type EmailInput a
            // b" gives "type", "EmailInput", "a b"; empty entries are dropped, so repeated spaces
            // do not shift the words.
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // An empty line gives no words, so the command is empty and falls through to the help
            // text.
            var command = words.FirstOrDefault() ?? "";
            var name = words.Length > 1 ? words[1] : "";
            // Looked up for every command, even those that ignore it; a name no object has gives
            // null.
            var target = GameObject.Find(name);
            switch (command)
            {
                case "tap":
                    Pointer(GameObject.Find("TapZone"), ExecuteEvents.pointerDownHandler);
                    Pointer(GameObject.Find("TapZone"), ExecuteEvents.pointerUpHandler);
                    // Returns rather than breaks because each Pointer call has already run its
                    // frame.
                    return;
                case "click":
                    Pointer(target, ExecuteEvents.pointerClickHandler);
                    return;
                case "key":
                    KeyCode key;
                    // This overload matches the enum name with its exact case, so "Space" parses
                    // and "space" prints "no key".
                    if (Enum.TryParse(name, out key))
                    {
                        // The key stays down over one frame so scripts reading GetKeyDown see it;
                        // the frame after the switch is the first after the release.
                        Host.Press(key);
                        Frames(1);
                        Host.Release(key);
                    }
                    else Console.WriteLine("no key " + name);
                    break;
                case "type":
                    var field = target != null ? target.GetComponent<InputField>() : null;
                    if (field != null) field.text = words.Length > 2 ? words[2] : "";
                    else Console.WriteLine("no active input field " + name);
                    break;
                case "touch":
                    // The first Collider2D under the player stands for its body, which in the
                    // level scenes is the Body child; a destroyed player counts as missing through
                    // Unity's bool conversion.
                    var body = BootedLevelBehaviour.Player ? BootedLevelBehaviour.Player.GetComponentInChildren<Collider2D>() : null;
                    var other = target != null ? target.GetComponent<Collider2D>() : null;
                    if (body != null && other != null) Host.Contact(body, other);
                    else Console.WriteLine("no active player or collider " + name);
                    break;
                case "yes":
                case "no":
                    if (!MobileNativeDialog.AnswerNewest(command == "yes" ? MNDialogResult.YES : MNDialogResult.NO)) Console.WriteLine("no open dialog");
                    break;
                case "wait":
                    float seconds;
                    // A failed parse leaves seconds at 0, so bad input still waits one frame;
                    // "wait 1" gives round(1 / (1/60)) = 60 frames and "wait 0.01" gives
                    // round(0.6) = 1.
                    float.TryParse(name, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds);
                    Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime)));
                    return;
                case "load":
                    // Application.LoadLevel, not BootBehaviour.LoadLevel, so the load does not
                    // pass through Boot and CurrentLevel is left as it was.
                    Application.LoadLevel(name);
                    Frames(1);
                    // Opening a scene in the editor runs its edit-mode scripts: the level's tile sprites reload.
                    LevelSettings.FIX();
                    break;
                case "show":
                    Show();
                    break;
                case "save":
                    // The file name is appended to persistentDataPath as it stands, with no
                    // separator added.
                    var path = Application.persistentDataPath + SaveGame.FILE_NAME;
                    Console.WriteLine(File.Exists(path) ? File.ReadAllText(path) : "no save");
                    break;
                default:
                    Console.WriteLine("commands: tap, click NAME, key NAME, type NAME TEXT, touch NAME, yes, no, wait SECONDS, load NAME, show, save, quit");
                    break;
            }
            // Every command that breaks out of the switch, the help text included, runs this one
            // frame.
            Frames(1);
        }

        /// <summary>
        /// Sends one event with a fresh PointerEventData for the current EventSystem; a missing
        /// target only prints, and one frame runs in either case so the handler's effects show.
        /// </summary>
        private static void Pointer<T>(GameObject target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            if (target == null) Console.WriteLine("no active object to point at");
            else ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), handler);
            Frames(1);
        }

        /// <summary>The loaded scenes' active objects with what they show.</summary>
        public static void Show()
        {
            Console.WriteLine("scenes: " + string.Join(", ", Host.LoadedScenes) + "; time scale " + Time.timeScale + "; tiles " + LevelSettings.PLATFORM_LEFT);
            // Objects inactive in the hierarchy are skipped; the rest print in the order
            // Host.Objects gives them.
            foreach (var go in Host.Objects.Where(g => g.activeInHierarchy))
            {
                var t = go.transform;
                // Parent and position are added only when present or non-zero, so a plain root
                // object at the origin prints just its name.
                var line = "  " + go.name + (t.parent != null ? " <" + t.parent.name : "") + (t.position != Vector3.zero ? " at " + t.position : "");
                if (t.eulerAngles.z != 0f) line += " turned " + t.eulerAngles.z.ToString("0");
                if (t.localScale != Vector3.one) line += " scale " + t.localScale;
                foreach (var c in go.GetComponents<Component>())
                {
                    if (c is Text) line += " text \"" + ((Text)c).text + "\"";
                    if (c is InputField) line += " input \"" + ((InputField)c).text + "\"";
                    if (c is Button) line += ((Button)c).interactable ? " [button]" : " [button off]";
                    if (c is Image) line += " image " + ((Image)c).sprite + " " + ((Image)c).color;
                    if (c is SpriteRenderer) line += " sprite " + ((SpriteRenderer)c).sprite + " " + ((SpriteRenderer)c).color;
                    if (c is Camera) line += " background " + ((Camera)c).backgroundColor;
                    if (c is AudioSource && ((AudioSource)c).isPlaying) line += " playing " + ((AudioSource)c).clip + " volume " + ((AudioSource)c).volume;
                    if (c is ScrollRect) line += " scroll " + ((ScrollRect)c).normalizedPosition;
                    // A PlayerActor's line also reads the SkeletonAnimation on the same object;
                    // the level scenes add both to the Player.
                    var actor = c as PlayerActor;
                    if (actor != null)
                    {
                        var anim = go.GetComponent<SkeletonAnimation>();
                        line += " state " + actor.Model.CurrentState + " skin " + anim.SkinName + " animation " + anim.AnimationName
                            + (anim.FlipX ? " facing left" : " facing right") + " velocity " + actor.Velocity;
                    }
                }
                Console.WriteLine(line);
            }
        }
    }
}
