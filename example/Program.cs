// The example: starts the game the way the engine would (build index 0) and plays it from text
// commands, one per line, read from standard input or from a file named as the argument.
using System;
using System.IO;
using System.Linq;
using System.Text;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Host host = new Host();
            host.Start();
            using (TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
                host.Run(input);
            // Main returns 0 whenever Run comes back; a malformed command throws out of Main
            // instead, and no later line is read.
            return 0;
        }
    }

    /// <summary>
    /// Drives the game from text: Start loads scene 0, Run reads commands, Execute turns each into
    /// simulated input, and Frames steps the engine.
    /// </summary>
    public class Host
    {
        /// <summary>A fresh start: engine state forgotten, saved prefs read again, scene 0 loaded.</summary>
        public void Start()
        {
            // These resets run before the load, so the scene starts with no engine state, input
            // devices, input listeners or language left from an earlier start, and with prefs read
            // afresh.
            Engine.Reset();
            InControl.InputManager.Reset();
            SmartLocalization.LanguageManager.Reset();
            UnityEngine.PlayerPrefs.Reload();
            // The scenes are registered before the load, with "Startup" first, which is scene 0 in
            // the build order Scenes gives.
            Scenes.Register();
            SceneManager.Load(0);
        }

        public void Run(TextReader input)
        {
            string line;
            // QuitRequested is tested before ReadLine, so once the game asks to quit no further
            // line is read; the loop also ends at end of input or on a quit command.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
                if (!Execute(line)) break;
            // Shutdown runs on each of those three exits, but not when a command throws.
            Engine.Shutdown();
        }

        public void Frames(int count)
        {
            // Stops early if the game asks to quit part way through; a count of zero or less runs
            // no frame.
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Execute(string line)
        {
            // Only spaces separate words, and empty entries are dropped, so a run of spaces acts
            // as one separator; a tab inside a line stays part of a word.
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            // The words after the command, rejoined with single spaces: "click  Play   Now" gives
            // "Play Now".
            string rest = string.Join(" ", w.Skip(1));
            switch (w[0])
            {
                case "frames": Frames(int.Parse(w[1])); break;
                // Seconds become a rounded frame count: with a FrameTime of 1/60 s, "wait 0.5"
                // gives 30 frames, and a wait shorter than half a frame runs none.
                case "wait": Frames((int)Math.Round(F(w[1]) / Engine.FrameTime)); break;
                // "key down Name" holds the key, and any other second word releases it; the name
                // matches KeyCode members ignoring case.
                case "key": UnityEngine.Input.SetKey(Key(w[2]), w[1] == "down"); Frames(1); break;
                // Two frames: one with the key held, then one after its release, so the game sees
                // both the press and the release.
                case "press":
                    UnityEngine.Input.SetKey(Key(w[1]), true); Frames(1);
                    UnityEngine.Input.SetKey(Key(w[1]), false); Frames(1);
                    break;
                case "touch":
                    TouchPhase phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), w[2], true);
                    // Phase is a TouchPhase name in any case, and x, y are screen pixels with y
                    // up. For the first touch, Began becomes MouseDown, Moved MouseDrag, Ended or
                    // Canceled MouseUp, with y flipped because Mouse takes y down.
                    UnityEngine.Input.SetTouch(int.Parse(w[1]), phase, new Vector2(F(w[3]), F(w[4])));
                    // The engine also gives the first finger as the mouse.
                    if (UnityEngine.Input.GetTouch(0).fingerId == int.Parse(w[1]) && phase != TouchPhase.Stationary)
                        Mouse(phase == TouchPhase.Began ? EventType.MouseDown : phase == TouchPhase.Moved ? EventType.MouseDrag : EventType.MouseUp, F(w[3]), Screen.height - F(w[4]));
                    Frames(1);
                    break;
                case "mouse":
                    // GUI pixels with y down; any action word other than "down" or "drag" gives
                    // MouseUp.
                    Mouse(w[1] == "down" ? EventType.MouseDown : w[1] == "drag" ? EventType.MouseDrag : EventType.MouseUp, F(w[2]), F(w[3]));
                    Frames(1);
                    break;
                case "tilt":
                    UnityEngine.Input.gyro.gravity = UnityEngine.Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3]));
                    Frames(1);
                    break;
                case "device": Device(rest); Frames(1); break;
                case "pad": Pad(w); Frames(1); break;
                case "click": Click(rest); Frames(1); break;
                case "contact": case "leave": Contact(rest, w[0]); Frames(1); break;
                case "show": Console.Write(Show()); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line); break;
            }
            return true;
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same whatever the machine's decimal separator.
        /// </summary>
        private static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
        private static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        /// <summary>A mouse event at GUI pixels (y down) for the next frame's OnGUI.</summary>
        private static void Mouse(EventType type, float x, float y)
        {
            // mousePosition has y up: with Screen.height 600, a GUI y of 100 becomes 500. The
            // queued event keeps the GUI coordinates.
            UnityEngine.Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
            UnityEngine.Event.Queue(type, new Vector2(x, y));
        }

        private static void Device(string name)
        {
            // Reuses the first attached device with exactly this name, or else creates one. The
            // device is attached before SetActiveDevice, which throws for an unattached device.
            InputDevice device = InControl.InputManager.Devices.FirstOrDefault(d => d.Name == name);
            if (device == null) InControl.InputManager.AttachDevice(device = new InputDevice(name));
            InControl.InputManager.SetActiveDevice(device);
        }

        private static void Pad(string[] w)
        {
            // Values go to whichever device is active; while none is attached, that is
            // InputDevice.Null.
            InputDevice device = InControl.InputManager.ActiveDevice;
            if (w[1] == "Direction")
            {
                device.Direction.SetValue(F(w[2]), F(w[3]));
                return;
            }
            // Any other control is found by its exact property name; "pad Action1 1" sets Action1
            // to 1, which counts as pressed because it is above 0.5. An unknown name throws.
            InputControl control = (InputControl)typeof(InputDevice).GetProperty(w[1]).GetValue(device);
            control.SetValue(F(w[2]));
        }

        /// <summary>An active NGUI button by its object name, else an IMGUI button by its text.</summary>
        public static void Click(string name)
        {
            // NGUI buttons are searched before UIEventListener objects, and the first object whose
            // name matches exactly is used.
            GameObject button = UnityEngine.Object.FindObjectsOfType<UIButton>().Select(b => b.gameObject).FirstOrDefault(g => g.name == name)
                ?? UnityEngine.Object.FindObjectsOfType<UIEventListener>().Select(l => l.gameObject).FirstOrDefault(g => g.name == name);
            // Only when no NGUI object matches is the name tried as the text of an IMGUI button.
            if (button != null) UICamera.Click(button);
            else GUI.Click(name);
        }

        /// <summary>The contact between the ball and the named object beginning ("contact") or ending
        /// ("leave"), sent to both sides as the engine sends it.</summary>
        public static void Contact(string name, string command)
        {
            // The ball is the object tagged "Player"; the other side is whatever GameObject.Find
            // returns for the name.
            GameObject ball = GameObject.FindGameObjectWithTag("Player");
            GameObject other = GameObject.Find(name);
            Collider otherCollider = other != null ? other.GetComponentInChildren<Collider>() : null;
            // Reports what is missing and sends nothing, e.g. "contact: no Wall", or "contact: no
            // collider on Wall".
            if (ball == null || otherCollider == null) { Console.WriteLine(command + ": no " + (ball == null ? "ball" : other == null ? name : "collider on " + name)); return; }
            Collider ballCollider = ball.GetComponentInChildren<Collider>();
            Rigidbody body = ball.GetComponent<Rigidbody>();
            string phase = command == "leave" ? "Exit" : "Enter";
            // The other object's collider alone decides between trigger and collision messages.
            if (otherCollider.isTrigger)
            {
                other.SendMessage("OnTrigger" + phase, ballCollider, SendMessageOptions.DontRequireReceiver);
                ball.SendMessage("OnTrigger" + phase, otherCollider, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                // The ball's velocity, or zero without a Rigidbody, is the other side's relative
                // velocity, and its negation is the ball's, as if the other object stood still.
                Vector3 v = body != null ? body.velocity : Vector3.zero;
                // The normal points from the other object to the ball, and the point lies half a
                // unit from the ball towards it: ball (0,1,0), other (0,0,0) gives normal (0,1,0),
                // point (0,0.5,0).
                Vector3 normal = (ball.transform.position - other.transform.position).normalized;
                ContactPoint[] contacts = { new ContactPoint { point = ball.transform.position - normal * 0.5f, normal = normal, thisCollider = ballCollider, otherCollider = otherCollider } };
                other.SendMessage("OnCollision" + phase, new Collision { collider = ballCollider, relativeVelocity = v, contacts = contacts }, SendMessageOptions.DontRequireReceiver);
                ball.SendMessage("OnCollision" + phase, new Collision { collider = otherCollider, relativeVelocity = -v, contacts = contacts }, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>The screen: each active label, sprite, texture and text (TextMesh, UI Text, GUIText) in
        /// hierarchy order, then the IMGUI labels and buttons of the last frame.</summary>
        public static string Show()
        {
            StringBuilder b = new StringBuilder();
            // Each root object (one without a parent) is printed with its subtree, with the roots
            // in FindObjectsOfType's order.
            foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
                Print(root.transform, b);
            foreach (string line in Engine.GuiLines) b.AppendLine("gui " + line);
            return b.ToString();
        }

        private static void Print(Transform t, StringBuilder b)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (UIWidget w in t.GetComponents<UIWidget>())
            {
                // Disabled or fully transparent widgets print nothing.
                if (!w.enabled || w.alpha <= 0f) continue;
                // Newlines are escaped so each entry stays on one output line; an empty label, an
                // empty sprite name or a UITexture without a texture prints nothing.
                if (w is UILabel l && l.text.Length > 0) b.AppendLine("label " + t.name + ": " + l.text.Replace("\n", "\\n"));
                else if (w is UISprite s && s.spriteName.Length > 0) b.AppendLine("sprite " + t.name + ": " + s.spriteName);
                else if (w is UITexture x && x.mainTexture != null) b.AppendLine("texture " + t.name + ": " + x.mainTexture.name);
            }
            // A TextMesh shows whenever its colour is not fully transparent, while UI Text and
            // GUIText must be enabled instead.
            TextMesh mesh = t.GetComponent<TextMesh>();
            if (mesh != null && mesh.color.a > 0f) Text(t, mesh.text, b);
            UnityEngine.UI.Text ui = t.GetComponent<UnityEngine.UI.Text>();
            if (ui != null && ui.enabled) Text(t, ui.text, b);
            GUIText gui = t.GetComponent<GUIText>();
            if (gui != null && gui.enabled) Text(t, gui.text, b);
            // Children follow in transform order, depth first.
            foreach (Transform child in t) Print(child, b);
        }

        private static void Text(Transform t, string text, StringBuilder b)
        {
            if (!string.IsNullOrEmpty(text)) b.AppendLine("text " + t.name + ": " + text.Replace("\n", "\\n"));
        }
    }
}
