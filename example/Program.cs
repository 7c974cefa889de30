/*
 * Drives the game from typed command lines instead of Unity's player loop. Start registers the
 * scenes built in code, runs the game assembly's runtime initializers and loads the main menu;
 * Main then feeds each input line to Run. Run handles wait, mouse, press, hold, click, slide and
 * screen itself, and passes any other line to DevConsole.Execute. Most commands step Host frames
 * after acting, so their effects appear in the next screen listing. PrintScreen reads the live
 * scene and prints one line for each non-empty category: UI, IMGUI output, renderers, lights and
 * audio.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Util.DevCon;
using ZenleVia.Utils.Common.Attributes;
using ZenleVia.Utils.Input;

namespace ZenleVia.FiveNightsHosBengansMormor.Example
{
    /// <summary>
    /// Plays Unity's part: registers the scenes, loads the main menu, runs the frames and passes typed input on.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Start();

            string line;
            // Reads until standard input ends. Lines are trimmed first, and blank lines and lines
            // starting with '#' are skipped, so Run only ever gets a trimmed, non-empty line.
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length > 0 && !line.StartsWith("#"))
                    Run(line);
            }

            Application.Quit();
        }

        /// <summary>What Unity does at launch: the pointer in the middle of the screen, the initializers, the first scene.</summary>
        public static void Start()
        {
            Scenes.Register();
            // Puts the pointer at the screen centre before any scene exists, e.g. (960, 540) on a
            // 1920x1080 screen.
            Mouse.current.WarpCursorPosition(new Vector2(Screen.width / 2f, Screen.height / 2f));
            Host.RunRuntimeInitializers(typeof(FNHBMManager).Assembly);
            SceneManager.LoadScene("MainMenu");
            // Two frames run before the first command is read.
            Host.Frame();
            Host.Frame();
        }

        public static void Run(string line)
        {
            // words[0] always exists because Main passes only trimmed, non-empty lines. Because
            // the line is trimmed, the first word starts at index 0, so cutting its length off
            // leaves the arguments in rest with their inner spacing kept, e.g. "click Main Menu"
            // gives rest "Main Menu".
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            Console.WriteLine("> " + line);

            // The guards are tried in order. A known verb whose guard fails drops through to the
            // shared case below, e.g. "wait soon" or a bare "press", and gets an error message
            // instead of going to the developer console.
            switch (words[0])
            {
                // Host.Run gets the parsed seconds, e.g. "wait 2.5" passes 2.5.
                case "wait" when words.Length == 2 && Number(words[1], out float seconds):
                    Host.Run(seconds);
                    break;
                case "mouse" when words.Length == 3 && Number(words[1], out float x) && Number(words[2], out float y):
                    Mouse.current.WarpCursorPosition(new Vector2(x, y));
                    Host.Frame();
                    break;
                case "press" when words.Length >= 2:
                case "hold" when words.Length >= 3:
                    Press(words);
                    break;
                case "click" when rest.Length > 0:
                    Click(rest);
                    break;
                case "slide" when words.Length == 3 && Number(words[2], out float value):
                    // Only sliders passing Shown are searched, and the first match by object name
                    // wins. A frame is stepped even when no slider matches.
                    Slider slider = Shown<Slider>().FirstOrDefault(s => s.name == words[1]);
                    if (slider == null) Console.WriteLine($"No slider '{words[1]}' is shown.");
                    else slider.value = value;
                    Host.Frame();
                    break;
                case "screen":
                    PrintScreen();
                    break;
                // This case must stay below the guarded cases. Placed above them, it would catch
                // every use of these verbs.
                case "wait": case "mouse": case "press": case "hold": case "click": case "slide":
                    Console.WriteLine($"Can't take '{line}': a number is missing or is not a number (see the README).");
                    break;
                default:
                    // Any unrecognised first word goes to the developer console with the whole
                    // line, followed by one frame.
                    DevConsole.Execute(line);
                    Host.Frame();
                    break;
            }
        }

        private static void Press(string[] words)
        {
            bool hold = words[0] == "hold";
            // A trailing "screen" only counts for hold. It is removed before the numbers are read,
            // so "hold Interact 2 screen" is parsed as "hold Interact 2".
            bool show = hold && words[^1] == "screen";
            if (show) words = words[..^1];
            // The optional press value follows the action for press and follows the seconds for
            // hold. For "press Interact 0.5", value is 0.5. For "hold ToggleDoor 3 0.5", seconds
            // is 3 and value is 0.5. Without a value, 1 is used; any further words are ignored.
            int valueAt = hold ? 3 : 2;
            float seconds = 0f, value = 1f;
            if ((hold && (words.Length < 3 || !Number(words[2], out seconds))) || (words.Length > valueAt && !Number(words[valueAt], out value)))
            {
                Console.WriteLine($"Can't take '{string.Join(" ", words)}': a number is missing or is not a number.");
                return;
            }

            // The Unity bool test on InputManager.Instance makes the lookup null when no manager
            // exists. The game scene builds the only InputManager, so on the main menu every
            // action is reported unknown.
            InputAction action = InputManager.Instance ? InputManager.Instance[words[1]] : null;
            if (action == null)
            {
                Console.WriteLine($"Unknown action '{words[1]}' (Cancel, Interact, LightSwitch, ToggleDoor, in the game scene).");
                return;
            }

            // Order matters here. The action stays pressed for one frame (press) or for the given
            // seconds (hold). The screen is printed while it is still held, and the release gets a
            // frame of its own.
            action.Press(value);
            if (hold) Host.Run(seconds);
            else Host.Frame();
            if (show) PrintScreen();
            action.Release();
            Host.Frame();
        }

        private static void Click(string label)
        {
            // A Button matches on its object name or on its child TMP text, so the map button
            // "Kitchen" and the menu button named "MainMenu" with text "Main Menu" can each be
            // clicked by name or by label.
            Button button = Shown<Button>().FirstOrDefault(b => b.name == label || b.GetComponentInChildren<TMP_Text>()?.text == label);
            if (button != null)
            {
                // Click returns false when the button can't be used; the frame is still stepped.
                if (!button.Click()) Console.WriteLine($"'{label}' can't be clicked now.");
                Host.Frame();
                return;
            }

            // Casting to the nullable type makes FirstOrDefault return null when nothing matches,
            // instead of a default struct. An IMGUI button also matches when its text starts with
            // the label and a space, so "Start" finds "Start Night".
            GUIDrawn? drawn = GUI.Drawn.Where(d => d.kind == "button" && (d.text == label || d.text.StartsWith(label + " "))).Cast<GUIDrawn?>().FirstOrDefault();
            if (drawn.HasValue)
            {
                GUI.Click(drawn.Value.rect.center);
                Host.Frame();
                return;
            }

            // The Editor's Inspector buttons ([ButtonMethod]) on the scene's components.
            foreach (MonoBehaviour component in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
            {
                // GetMethods lists only public methods. The first one whose ButtonMethod label
                // equals the typed text is invoked with no arguments, so it must take no
                // parameters. FindObjectsSortMode.None fixes no order, so if two components share
                // a label, which one runs is not fixed.
                MethodInfo method = component.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<ButtonMethodAttribute>()?.Label == label);
                if (method != null)
                {
                    method.Invoke(component, null);
                    Console.WriteLine($"{component.GetType().Name}: {label}");
                    Host.Frame();
                    return;
                }
            }

            // Reached only when no uGUI button, IMGUI button or labelled method matches; no frame
            // is stepped then.
            Console.WriteLine($"No button '{label}' is shown.");
        }

        private static void PrintScreen()
        {
            if (CameraManager.Instance)
            {
                Vector3 forward = CameraManager.Instance.Camera.transform.forward;
                // Yaw is the heading of the camera's forward vector in degrees, clockwise from +z.
                // Forward (0,0,1) prints 0; forward (0.94,0,0.34) prints 70.
                Console.WriteLine($"camera: {CameraManager.Instance.CurrentEntry.name} (yaw {Math.Atan2(forward.x, forward.z) * 180 / Math.PI:0})");
            }
            Material staticPass = Scenes.StaticFeature.passMaterial;
            // With no pass material, the strength counts as 0, and the static line is left out.
            float staticStrength = staticPass != null ? staticPass.GetFloat("_Intensity") : 0f;
            if (staticStrength > 0f) Console.WriteLine($"static: {staticStrength:0.00}");

            // Texts whose parent is a Selectable are skipped; these are button labels, and the
            // button line prints them.
            Print("text", Shown<TMP_Text>().Where(t => t.text.Length > 0 && !(t.transform.parent && t.transform.parent.GetComponent<Selectable>()))
                .Select(t => $"{t.name} \"{t.text}\""));
            Print("panel", Shown<CanvasGroup>().Where(g => g.transform.parent).Select(g => $"{g.name} (alpha {g.alpha:0.00})"));
            // Names ending in Background or Zone are the button backgrounds and screen zone images
            // that Scenes creates, so they are left out of the list.
            Print("image", Shown<Image>().Where(i => !i.name.EndsWith("Background") && !i.name.EndsWith("Zone"))
                .Select(i => $"{i.name}{(i.sprite ? " " + i.sprite.name : "")} (fill {i.fillAmount:0.00})"));
            Print("button", Shown<Button>().Select(b => b.GetComponentInChildren<TMP_Text>().text + (b.IsInteractable() ? "" : " (can't click)")));
            Print("slider", Shown<Slider>().Select(s => $"{s.name} {s.value:0.00}"));
            Print("imgui", GUI.Drawn.Where(d => d.kind != "texture").Select(d => $"{d.kind} \"{d.text.Replace("\n", ", ")}\""));
            // Textures are not listed one by one; they are counted per colour, e.g. "12 RGBA(...)"
            // for twelve draws of one colour.
            Print("imgui textures", GUI.Drawn.Where(d => d.kind == "texture").GroupBy(d => d.color.ToString()).Select(g => $"{g.Count()} {g.Key}"));
            Print("visual", UnityEngine.Object.FindObjectsByType<MeshRenderer>(FindObjectsSortMode.None).Where(r => r.enabled)
                .Select(r => $"{r.name} ({r.material?.name}{(r.material != null && r.material.color != Color.white ? ", " + r.material.color : "")})"));
            Print("light", UnityEngine.Object.FindObjectsByType<Light>(FindObjectsSortMode.None).Where(l => l.enabled).Select(l => l.name));
            Print("audio", UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Where(s => s.resource != null).Select(s =>
            {
                // Only the notes that apply are kept, so a looping sound at centre pan prints
                // "name (loop)", and one with neither note prints just its name.
                string[] notes = new[] { s.loop ? "loop" : null, s.panStereo != 0f ? $"pan {s.panStereo:0.00}" : null }.Where(n => n != null).ToArray();
                return s.resource.name + (notes.Length > 0 ? $" ({string.Join(", ", notes)})" : "");
            }));
            if (Gizmos.drawn > 0) Console.WriteLine($"gizmos (Editor): {Gizmos.drawn} drawn");
        }

        private static void Print(string what, System.Collections.Generic.IEnumerable<string> items)
        {
            string[] list = items.ToArray();
            // Empty categories print nothing, so a listing has only the lines that have content.
            if (list.Length > 0) Console.WriteLine($"{what}: {string.Join(" | ", list)}");
        }

        /// <summary>UI components that are on screen: active, and no CanvasGroup above them is faded out.</summary>
        private static System.Collections.Generic.IEnumerable<T> Shown<T>() where T : Component =>
            UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).Where(c =>
            {
                // Walks from the component up to the scene root. Any CanvasGroup at alpha 0 or
                // below anywhere on that path hides it, while alpha 0.01 still counts as shown.
                // FindObjectsByType with this overload also leaves out inactive objects.
                for (Transform t = c.transform; t != null; t = t.parent)
                {
                    CanvasGroup group = t.GetComponent<CanvasGroup>();
                    if (group != null && group.alpha <= 0f) return false;
                }
                return true;
            });

        /// <summary>
        /// The invariant culture makes "0.5" parse on any system locale, while "0,5" is rejected.
        /// </summary>
        private static bool Number(string word, out float value) =>
            float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
