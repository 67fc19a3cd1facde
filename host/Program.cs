// The start: does the engine's part. Loads the boot scene, runs frames and reads commands from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Beldera;
using Beldera.Gameserver.Debugger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Drives the engine from standard input, one command per line. Main registers the scenes,
    /// loads the boot scene and hands each line to Run, which simulates the input and steps frames
    /// through EngineLoop. Wait paces frames to real time. Drag and the release command share the
    /// dragged array, so a release ends whatever the last drag began. Click and Screen find buttons
    /// and texts among the loaded behaviours by reflection, and Screen skips objects that Visible
    /// judges hidden. When quit is asked or input ends, the engine is paused, run for half a second
    /// more and quit, and then the report server stops.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed for an unknown command or for arguments that fail to parse.
        /// </summary>
        const string Help = "commands: wait SECONDS | click NAME | touch X Y | drag X1 Y1 X2 Y2 SECONDS | release | key NAME | screen | quit";

        public static int Main(string[] args)
        {
            Scenes.Tester = args.Contains("--tester");
            // Listens on the port of the debugger settings' server address, and is stopped only
            // after the engine has quit.
            var reports = ReportServer.Server.Start(new Uri(SingletonScriptable<DebuggerSettings>.Instance.serverAddress).Port);
            Scenes.Register();
            SceneManager.LoadScene("boot");
            // One frame runs so that the boot scene starts before the first command is read.
            EngineLoop.Frame();
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // A line of only spaces leaves no words after RemoveEmptyEntries and is skipped.
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try
                {
                    // A missing argument raises IndexOutOfRangeException, a bad number
                    // FormatException and an unknown key name ArgumentException; each of these
                    // prints the help and the loop goes on, while any other exception leaves Main.
                    Run(words);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine(Help);
                }
            }
            // After the engine is paused, half a second of paced frames still runs before it
            // quits.
            EngineLoop.Pause(true);
            Wait(0.5f);
            EngineLoop.Quit();
            reports.Stop();
            return 0;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same whatever the machine's locale is.
        /// </summary>
        static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

        static void Run(string[] words)
        {
            switch (words[0])
            {
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "click":
                    // The words are joined back together, so "click Play again" looks for "Play
                    // again".
                    Click(string.Join(" ", words.Skip(1)));
                    break;
                case "touch":
                    Input.PointerDown(new Vector2(Number(words[1]), Number(words[2])));
                    EngineLoop.Frame();
                    break;
                case "drag":
                    Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])), Number(words[5]));
                    break;
                case "release":
                    // The cast to MonoBehaviour is false for destroyed objects, so those are
                    // skipped; the array is then cleared, and a second release ends nothing.
                    foreach (var handler in dragged) if ((MonoBehaviour)handler) handler.OnEndDrag(new PointerEventData { position = Input.mousePosition });
                    dragged = new IEndDragHandler[0];
                    Input.PointerUp();
                    EngineLoop.Frame();
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    EngineLoop.Frame();
                    break;
                case "screen":
                    Screen();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        /// <summary>Runs frames for that much game time, paced to real time as on the device, so servers and threads keep up.</summary>
        static void Wait(float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // With a step of 1/60 and 0.5 seconds this gives 30 frames, because subtracting 0.001
            // stops a float error such as 30.00001 from rounding up to 31. Zero or negative
            // seconds run no frames.
            int frames = Mathf.CeilToInt(seconds / EngineLoop.Step - 0.001f);
            for (int i = 1; i <= frames && !EngineLoop.QuitRequested; i++)
            {
                EngineLoop.Frame();
                // Sleeps only when frames have run ahead of the wall clock; slow frames follow one
                // another without any pause.
                var ahead = TimeSpan.FromSeconds(i * EngineLoop.Step) - clock.Elapsed;
                if (ahead > TimeSpan.Zero) System.Threading.Thread.Sleep(ahead);
            }
        }

        /// <summary>The UI's drag handlers that a drag began on; the release ends it on them.</summary>
        static IEndDragHandler[] dragged = new IEndDragHandler[0];

        /// <summary>
        /// Drags the finger; as the UI has no layout to hit, the drag begins on every active drag handler, as the
        /// event system would begin it on the one under the finger.
        /// </summary>
        static void Drag(Vector2 from, Vector2 to, float seconds)
        {
            Input.PointerDown(from);
            EngineLoop.Frame();
            var handlers = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled && b is IBeginDragHandler).ToArray();
            foreach (IBeginDragHandler handler in handlers) handler.OnBeginDrag(new PointerEventData { position = from });
            dragged = handlers.OfType<IEndDragHandler>().ToArray();
            // At least one move is made even for zero seconds. t runs from 1/frames up to 1, so
            // the last frame lands exactly on the end point: 3 frames move to 1/3, 2/3 and then 1.
            // The pointer stays down until release.
            int frames = Math.Max(1, Mathf.CeilToInt(seconds / EngineLoop.Step));
            for (int i = 1; i <= frames && !EngineLoop.QuitRequested; i++)
            {
                float t = (float)i / frames;
                Input.PointerMove(new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
                EngineLoop.Frame();
            }
        }

        /// <summary>Clicks the active, interactable button on the GameObject of that name, else the one showing that label.</summary>
        public static bool Click(string name)
        {
            var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.IsActive() && b.interactable).ToArray();
            // A match on the object's name wins over a match on the label; among several matches
            // the first that FindObjectsOfType returned is used.
            var button = buttons.FirstOrDefault(b => b.name == name) ?? buttons.FirstOrDefault(b => Label(b) == name);
            if (button == null)
            {
                Console.WriteLine("no active button named " + name);
                return false;
            }
            // onClick is invoked directly, with no pointer events, and one frame then runs so that
            // its effects show.
            button.onClick.Invoke();
            EngineLoop.Frame();
            return true;
        }

        static string TextOf(Component c)
        {
            // Any component with a public string property named text counts, so UI Text and
            // TextMeshPro are both read without naming their types; every other component gives
            // null.
            var text = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
            return text != null && text.PropertyType == typeof(string) ? (string)text.GetValue(c, null) : null;
        }

        /// <summary>The first text shown on a button or its children.</summary>
        static string Label(Button button)
        {
            // The button's own object is searched along with its children, empty texts are
            // skipped, and the result is null when no text is found.
            return button.GetComponentsInChildren<Behaviour>().Select(TextOf).FirstOrDefault(t => !string.IsNullOrEmpty(t));
        }

        /// <summary>Shrunk to nothing or faded out, an object does not show.</summary>
        static bool Visible(Transform t)
        {
            var scale = t.lossyScale;
            // Only x and y are checked; a zero scale on any parent also makes the lossy scale
            // zero.
            if (scale.x == 0f || scale.y == 0f) return false;
            // Walks up to the root, and any CanvasGroup on the way with alpha under 0.01 hides the
            // object; the alphas are not multiplied together.
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha < 0.01f) return false;
            }
            return true;
        }

        /// <summary>Prints the active scene's name, then the texts and buttons on active objects.</summary>
        public static void Screen()
        {
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<Behaviour>())
            {
                if (!behaviour.isActiveAndEnabled || !Visible(behaviour.transform)) continue;
                var button = behaviour as Button;
                if (button != null)
                {
                    var label = Label(button);
                    // The label appears in brackets only when it differs from the object's name.
                    Console.WriteLine("button: " + button.name + (string.IsNullOrEmpty(label) || label == button.name ? string.Empty : " [" + label + "]")
                        + (button.interactable ? string.Empty : " (disabled)"));
                    continue;
                }
                var value = TextOf(behaviour);
                if (!string.IsNullOrEmpty(value)) Console.WriteLine("text: " + behaviour.name + ": " + value);
            }
        }
    }
}
