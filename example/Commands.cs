// The user's hand: one typed command a line (Program.cs reads them from stdin or a file).
//   frames N | wait S | waitfor <object> [S] | click <object> | toggle <object> on|off | type <object> <text>
//   down|up|tap <object> | scroll <object> | touch X Y | drag X1 Y1 X2 Y2 [frames]
//   twist [degrees] [frames] | pinch [pixels] [frames] | lift [pixels] [frames] | key <KeyCode>
//   plane X Y Z | tree [object] | quit
// <object> is the name of an active object or the end of its path (a/b/c). Screen points are pixels
// from the bottom left, as Input.touches gives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WeldadexExample
{
    /// <summary>A command that can't be done (no such object, not a button...).</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    public static partial class Player
    {
        public const string Help = "commands: frames N | wait S | waitfor <object> [S] | click <object> | toggle <object> on|off | type <object> <text> | "
            + "down|up|tap <object> | scroll <object> | touch X Y | drag X1 Y1 X2 Y2 [frames] | twist [deg] [frames] | pinch [px] [frames] | "
            + "lift [px] [frames] | key <KeyCode> | plane X Y Z | tree [object] | ray X Y | quit";

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        static int I(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs one command line; false when the run is over (quit, or the app finished).</summary>
        public static bool Command(string line)
        {
            line = (line ?? string.Empty).Trim();
            if (line.Length == 0 || line.StartsWith("#")) return !Finished;
            Log.Break();
            Out.WriteLine("> " + line);
            string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Length > a[0].Length ? line.Substring(a[0].Length).Trim() : string.Empty;
            try
            {
                switch (a[0].ToLowerInvariant())
                {
                    case "frames": Frames(a.Length > 1 ? I(a[1]) : 1); break;
                    case "wait": Wait(a.Length > 1 ? double.Parse(a[1], CultureInfo.InvariantCulture) : 1); break;
                    case "waitfor":
                        {
                            string spec = a[1];
                            double s = a.Length > 2 ? double.Parse(a[2], CultureInfo.InvariantCulture) : 30;
                            // then one frame more: what woke with it has had its Start
                            if (RunUntil(() => Find(spec) != null, s)) Frames(1);
                            else Out.WriteLine("(no '" + spec + "' after " + s + " s)");
                            break;
                        }
                    case "click": Click(Need(rest)); Frames(1); break;
                    case "toggle":
                        {
                            int cut = rest.LastIndexOf(' ');
                            GameObject go = Need(rest.Substring(0, cut));
                            Toggle t = go.GetComponent<Toggle>() ?? throw new CommandException(go.name + " is no Toggle");
                            t.isOn = rest.Substring(cut + 1).Trim().ToLowerInvariant() == "on";
                            Frames(1);
                            break;
                        }
                    case "type":
                        {
                            GameObject go = null;
                            string text = string.Empty;
                            // the longest leading words that name an object; the rest is the text
                            for (int n = a.Length - 1; n >= 2 && go == null; n--)
                            {
                                go = Find(string.Join(" ", a, 1, n - 1));
                                if (go != null) text = string.Join(" ", a, n, a.Length - n);
                            }
                            if (go == null) go = Need(a[1]);
                            InputField f = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>() ?? throw new CommandException(go.name + " is no InputField");
                            f.EnterText(text);
                            Frames(1);
                            break;
                        }
                    case "down": Pointer(Need(rest), true, false, false); Frames(1); break;
                    case "up": Pointer(Need(rest), false, true, false); Frames(1); break;
                    case "tap": Pointer(Need(rest), true, true, true); Frames(1); break;
                    case "scroll":
                        {
                            // scroll <object> [position]: to that normalised position (0 bottom/left .. 1 top/right),
                            // by default to the end of the list (the bottom), where MScrollView asks for the next page
                            float pos = 0f;
                            string spec = rest;
                            int cut = rest.LastIndexOf(' ');
                            if (cut > 0 && float.TryParse(rest.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float p)) { pos = p; spec = rest.Substring(0, cut); }
                            GameObject go = Need(spec);
                            Scroll(go.GetComponent<ScrollRect>() ?? go.GetComponentInParent<ScrollRect>() ?? throw new CommandException(go.name + " is no ScrollRect"), pos);
                            break;
                        }
                    case "touch": Touch1(new Vector2(F(a[1]), F(a[2]))); break;
                    case "drag": Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Length > 5 ? I(a[5]) : 10); break;
                    case "twist": TwoFingers(a.Length > 1 ? F(a[1]) : 45f, 0f, 0f, a.Length > 2 ? I(a[2]) : 10); break;
                    case "pinch": TwoFingers(0f, a.Length > 1 ? F(a[1]) : 200f, 0f, a.Length > 2 ? I(a[2]) : 10); break;
                    case "lift": TwoFingers(0f, 0f, a.Length > 1 ? F(a[1]) : 200f, a.Length > 2 ? I(a[2]) : 10); break;
                    case "key":
                        if (!Enum.TryParse(a[1], true, out KeyCode key)) throw new CommandException("no KeyCode '" + a[1] + "'");
                        Input.PressKey(key);
                        Frames(1);
                        break;
                    case "plane":
                        Hooks.AddPlane(new Vector3(F(a[1]), F(a[2]), F(a[3])));
                        Frames(2);
                        break;
                    case "tree": Out.Write(Tree(rest.Length > 0 ? Need(rest) : null)); break;
                    case "ray":
                        {
                            // what a touch there would hit: the UI under it, then the first 3D collider
                            Vector2 p = new Vector2(F(a[1]), F(a[2]));
                            Ray ray = Camera.main.ScreenPointToRay(p);
                            Out.WriteLine(Physics.Raycast(ray, out RaycastHit hit, 1000f)
                                ? "hit " + PathOf(hit.transform) + " (" + LayerMask.LayerToName(hit.transform.gameObject.layer) + ") at " + V(hit.point) + " normal " + V(hit.normal)
                                : "no hit; ray from " + V(ray.origin) + " along " + V(ray.direction));
                            break;
                        }
                    case "help": Out.WriteLine(Help); break;
                    case "quit": Quit(); return false;
                    default: Out.WriteLine("unknown command '" + a[0] + "'; " + Help); break;
                }
            }
            catch (CommandException ex) { Out.WriteLine("error: " + ex.Message); }
            catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException)
            {
                Out.WriteLine("error: " + ex.Message + " (" + Help + ")");
            }
            catch (Exception ex)
            {
                // what the app's handler threw: logged and the player goes on, as Unity's event system does
                Debug.LogException(ex);
            }
            Log.Flush();
            return !Finished;
        }

        /// <summary>Ends the run: OnApplicationQuit, every object destroyed.</summary>
        public static void Quit()
        {
            if (!Finished) EngineHost.Quit();
            Finished = true;
        }

        // ---------- the hand on the UI ----------
        /// <summary>The object's click handlers (a Button's, a Toggle's), as the EventSystem calls them.</summary>
        static void Click(GameObject go)
        {
            // a label is clicked through the button (or toggle) it sits on
            GameObject target = null;
            int level = 0;
            for (Transform up = go.transform; up != null && target == null; up = up.parent, level++)
            {
                if (Clickable(up)) target = up.gameObject;
                // a label beside its toggle or button (a swatch: 0 Toggle, 1 Text)
                else if (level > 0 && level <= 2)
                    for (int i = 0; i < up.childCount && target == null; i++)
                        if (up.GetChild(i).gameObject.activeInHierarchy && Clickable(up.GetChild(i))) target = up.GetChild(i).gameObject;
            }
            if (target != null) go = target;
            if (!Pointer(go, false, false, true)) throw new CommandException(go.name + " has nothing to click");
        }

        static bool Clickable(Transform t)
        {
            return t.GetComponent<Button>() != null || t.GetComponent<Toggle>() != null || t.GetComponent<IPointerClickHandler>() != null;
        }

        static PointerEventData EventAt(GameObject go)
        {
            PointerEventData e = new PointerEventData(EventSystem.current);
            Vector2 p = ScreenPoint(go);
            e.position = p;
            e.pressPosition = p;
            return e;
        }
        /// <summary>Calls the object's pointer handlers (the EventSystem would, on a finger over it).</summary>
        static bool Pointer(GameObject go, bool down, bool up, bool click)
        {
            PointerEventData e = EventAt(go);
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (down && c is IPointerDownHandler d) { d.OnPointerDown(e); any = true; }
            }
            if (down && up) Frames(1);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (up && c is IPointerUpHandler u) { u.OnPointerUp(e); any = true; }
                if (click && c is IPointerClickHandler k) { k.OnPointerClick(e); any = true; }
            }
            if (!any && (down || up) && !click) throw new CommandException(go.name + " has no pointer handler");
            return any;
        }

        /// <summary>Scrolls the view there: the ScrollRect reports the move in LateUpdate; a list that cannot
        /// move (all of it in view) still reports the swipe that reached its end.</summary>
        static void Scroll(ScrollRect sr, float pos)
        {
            Vector2 before = sr.content != null ? sr.content.anchoredPosition : Vector2.zero;
            Vector2 target = new Vector2(sr.horizontal ? pos : sr.horizontalNormalizedPosition, sr.vertical ? pos : sr.verticalNormalizedPosition);
            sr.normalizedPosition = target;
            bool moved = sr.content != null && sr.content.anchoredPosition != before;
            if (!moved) sr.onValueChanged.Invoke(target);
            Frames(1);
        }

        // ---------- touches ----------
        static Touch T(int finger, Vector2 p, Vector2 delta, TouchPhase phase)
        {
            return new Touch { fingerId = finger, position = p, deltaPosition = delta, phase = phase, deltaTime = FrameTime, tapCount = 1 };
        }
        static void Touch1(Vector2 p)
        {
            Input.SetTouches(T(0, p, Vector2.zero, TouchPhase.Began));
            Frames(1);
            Input.SetTouches(T(0, p, Vector2.zero, TouchPhase.Ended));
            Frames(1);
            Frames(1);
        }
        static void Drag(Vector2 from, Vector2 to, int steps)
        {
            steps = Math.Max(1, steps);
            Input.SetTouches(T(0, from, Vector2.zero, TouchPhase.Began));
            Frames(1);
            Vector2 last = from;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
                Input.SetTouches(T(0, p, p - last, TouchPhase.Moved));
                Frames(1);
                last = p;
            }
            Input.SetTouches(T(0, to, Vector2.zero, TouchPhase.Ended));
            Frames(1);
            Frames(1);
        }
        /// <summary>Two fingers about the screen's centre: turned by degrees, spread by pixels, moved up together by lift.</summary>
        static void TwoFingers(float degrees, float spread, float lift, int steps)
        {
            steps = Math.Max(1, steps);
            Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector2 P(int finger, float k)
            {
                float r = 150f + spread * k / 2f;
                float ang = (degrees * k) * Mathf.Deg2Rad;
                Vector2 dir = new Vector2(Mathf.Cos(ang), Mathf.Sin(ang)) * (finger == 0 ? -1f : 1f);
                return c + dir * r + new Vector2(0, lift * k);
            }
            Input.SetTouches(T(0, P(0, 0), Vector2.zero, TouchPhase.Began), T(1, P(1, 0), Vector2.zero, TouchPhase.Began));
            Frames(1);
            for (int i = 1; i <= steps; i++)
            {
                float k = i / (float)steps, k0 = (i - 1) / (float)steps;
                Input.SetTouches(T(0, P(0, k), P(0, k) - P(0, k0), TouchPhase.Moved), T(1, P(1, k), P(1, k) - P(1, k0), TouchPhase.Moved));
                Frames(1);
            }
            Input.SetTouches(T(0, P(0, 1), Vector2.zero, TouchPhase.Ended), T(1, P(1, 1), Vector2.zero, TouchPhase.Ended));
            Frames(1);
            Frames(1);
        }

        // ---------- the screen ----------
        /// <summary>The active hierarchy (or one object's), with what the screen shows: texts, pictures,
        /// toggle states, inputs, sliders; cameras and 3D objects with their place; meshes with their size.</summary>
        public static string Tree(GameObject from = null)
        {
            StringBuilder sb = new StringBuilder();
            if (from != null) Node(sb, from.transform, 0);
            else
            {
                UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                sb.AppendLine("scene " + scene.buildIndex + " " + scene.name + ", frame " + Time.frameCount);
                foreach (GameObject root in scene.GetRootGameObjects()) if (root.activeInHierarchy) Node(sb, root.transform, 0);
            }
            return sb.ToString();
        }

        static string V(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z); }

        static void Node(StringBuilder sb, Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(t.name);
            List<string> notes = new List<string>();
            GameObject go = t.gameObject;
            if (!(t is RectTransform) && (t.localPosition != Vector3.zero || depth == 0) && go.GetComponent<Canvas>() == null)
                notes.Add("at " + V(t.position));
            Camera cam = go.GetComponent<Camera>();
            if (cam != null) notes.Add(string.Format(CultureInfo.InvariantCulture, "camera{0} rot {1} fov {2:0.#}", go.CompareTag("MainCamera") ? " (main)" : string.Empty, V(t.eulerAngles), cam.fieldOfView));
            Text text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text) && text.color.a > 0.01f) notes.Add("\"" + text.text.Replace("\n", " ") + "\"");
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
                notes.Add("picture " + (string.IsNullOrEmpty(image.sprite.name) ? string.Empty : image.sprite.name + " ") + image.sprite.texture.width + "x" + image.sprite.texture.height);
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) notes.Add(toggle.isOn ? "[on]" : "[off]");
            MToggle mt = go.GetComponent<MToggle>();
            if (mt != null) notes.Add(mt.Disable ? "[disabled]" : mt.On ? "[on]" : "[off]");
            if (go.GetComponent<Button>() != null && mt == null) notes.Add("[button]");
            InputField input = go.GetComponent<InputField>();
            if (input != null) notes.Add("input \"" + input.text + "\"");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) notes.Add(string.Format(CultureInfo.InvariantCulture, "slider {0:0.#}", slider.value));
            MeshFilter mf = go.GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null)
            {
                MeshRenderer mr = go.GetComponent<MeshRenderer>();
                notes.Add("mesh " + mf.sharedMesh.vertices.Length + " vertices" + (mr != null && !mr.enabled ? " (hidden)" : string.Empty));
            }
            ProductsInfo info = go.GetComponent<ProductsInfo>();
            if (info != null && info.productItemData != null) notes.Add("product " + info.productItemData.type + " " + info.productItemData.id + " \"" + info.productItemData.name + "\"");
            if (notes.Count > 0) sb.Append("  ").Append(string.Join("  ", notes));
            sb.AppendLine();
            for (int i = 0; i < t.childCount; i++) Node(sb, t.GetChild(i), depth + 1);
        }
    }
}
