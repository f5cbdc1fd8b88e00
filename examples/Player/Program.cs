// Stands in for the Unity player: starts the game on its first scene, runs the frames in real time
// and turns typed commands (click, type, set, show, wait, quit) into taps and keystrokes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BrunoMikoski.TextJuicer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Runs the game without an editor: Main sets the paths, registers the scene builders, loads
    /// the first scene and hands control to Run, which alternates frames with commands read from
    /// standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Options come as flag and value pairs, and i skips the value. Any other argument prints
        /// the usage to standard error and exits with code 2 before anything is configured or
        /// loaded. With no arguments the defaults below apply.
        /// </summary>
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:5080", data = Path.Combine(Path.GetTempPath(), "bramevex-player");
            for (int i = 0; i < args.Length; i++)
            {
                // At the last argument there is no value, so next is null and null becomes the
                // option's value.
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--server": server = next; i++; break;
                    case "--data": data = next; i++; break;
                    case "--version": Host.Version = next; i++; break;
                    default:
                        Console.Error.WriteLine("usage: Player [--server URL] [--data DIR] [--version V]");
                        return 2;
                }
            }
            // The order matters. The paths are set before any scene code reads them, and MainMenu
            // is registered before LoadScene names it. Run then blocks until quit or the end of
            // input.
            Configure(server, data);
            RegisterScenes();
            SceneManager.LoadScene("MainMenu");
            Run(Console.In);
            return 0;
        }

        /// <summary>Points the game at the server stand-in and keeps its files in data.</summary>
        public static void Configure(string server, string data)
        {
            var uri = new Uri(server.TrimEnd('/') + "/");
            Bramevex.Conf.route = uri.ToString();
            Bramevex.Conf.notif_root = uri.ToString();
            Bramevex.Conf.ws_route = (uri.Scheme == "https" ? "wss" : "ws") + "://" + uri.Authority + "/web";
            // Creates the folder and any missing parents; an existing folder is left as it is.
            Directory.CreateDirectory(data);
            Host.PersistentDataPath = data;
        }

        /// <summary>
        /// These names are the ones LoadScene uses; each builder makes that scene's objects in
        /// code.
        /// </summary>
        public static void RegisterScenes()
        {
            Host.RegisterScene("MainMenu", MenuScene.Build);
            Host.RegisterScene("Game", GameScene.Build);
            Host.RegisterScene("Sport", SportScene.Build);
        }

        /// <summary>Runs frames at about 50 per second; executes one queued command between frames.</summary>
        public static void Run(TextReader input)
        {
            // The queue is the only state shared with the reader thread; ended tells the loop that
            // no more lines will come.
            var queue = new ConcurrentQueue<string>();
            var ended = new ManualResetEventSlim();
            // A separate thread reads so that a blocking ReadLine never stalls the frames. As a
            // background thread it does not keep the process alive once Run returns.
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) queue.Enqueue(line);
                ended.Set();
            }) { IsBackground = true };
            reader.Start();

            // The first scene loads at the end of frame 1 and starts in frame 2: no tap comes before.
            Frame(0.02f);
            Frame(0.02f);
            // Real time is measured from here, after the two fixed frames, so the first timed
            // frame gets about 1 ms.
            var clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            // The loop also ends when the game sets QuitRequested, or once input is closed, the
            // queue is empty and the last wait has passed.
            while (!Host.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                // dt is the time since the previous frame, at least 1 ms; with the 20 ms sleep
                // plus the frame's own work it is usually a little over 0.02.
                Frame((float)Math.Max(now - last, 0.001));
                last = now;
                // At most one command runs per frame and none before waitUntil, so a click's 0.15
                // s or a wait's seconds pass as real frames before the next command.
                if (now >= waitUntil && queue.TryDequeue(out string cmd))
                {
                    // Execute returns true only for quit, which ends the loop at once even with
                    // lines still queued.
                    if (Execute(cmd.Trim(), out double wait)) break;
                    waitUntil = clock.Elapsed.TotalSeconds + wait;
                }
                else if (ended.IsSet && queue.IsEmpty && now >= waitUntil) break;
                // Sleeping 20 ms per pass is what limits the rate to about 50 frames a second.
                Thread.Sleep(20);
            }
        }

        public static void Frame(float dt)
        {
            // An exception in one frame is printed to standard error and the loop goes on with the
            // next frame.
            try { Host.Frame(dt); }
            catch (Exception e) { Console.Error.WriteLine("frame: " + e); }
        }

        /// <summary>Runs one command; returns true on quit. wait gets the seconds to keep running.</summary>
        public static bool Execute(string line, out double wait)
        {
            wait = 0;
            // Blank lines and lines starting with # are skipped without echo, so a script can
            // carry notes.
            if (line.Length == 0 || line.StartsWith("#")) return false;
            Console.WriteLine("> " + line);
            // At most three parts, and the third keeps its inner spaces: "type chat/input hello
            // world" gives verb type, name chat/input and rest "hello world".
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0], name = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : "";
            try
            {
                switch (verb)
                {
                    case "quit": return true;
                    case "show": Show(); return false;
                    case "wait":
                        // Seconds default to 1. Parsing uses the invariant culture, so "0.5" works
                        // in any locale; a bad number leaves wait at 0 and ends up in the error
                        // line below.
                        wait = double.Parse(name ?? "1", CultureInfo.InvariantCulture);
                        return false;
                    case "click":
                        // A tap lasts a moment: what it starts (a closing message box) ends first.
                        Click(Need(name));
                        wait = 0.15;
                        return false;
                    case "type":
                        var field = Need(name).GetComponent<InputField>();
                        if (!field) throw new Exception(name + " is not an input field");
                        // The text setter fires onValueChanged when the text changes, as in Unity.
                        if (field.text == rest) field.onValueChanged.Invoke(rest);
                        else field.text = rest;
                        // onEndEdit fires in both cases, as after the user leaves the field, with
                        // the text the field now holds.
                        field.onEndEdit.Invoke(field.text);
                        return false;
                    case "set":
                        var go = Need(name);
                        // A slider takes a float such as 0.75; a dropdown takes the option index,
                        // so 2 picks the third option.
                        if (go.GetComponent<Slider>()) go.GetComponent<Slider>().value = float.Parse(rest, CultureInfo.InvariantCulture);
                        else if (go.GetComponent<Dropdown>()) go.GetComponent<Dropdown>().value = int.Parse(rest);
                        else throw new Exception(name + " is neither a slider nor a dropdown");
                        return false;
                    default:
                        Console.WriteLine("error: unknown command " + verb + " (click, type, set, show, wait, quit)");
                        return false;
                }
            }
            catch (Exception e)
            {
                // Every failure, including a missing object or a bad number, prints one error line
                // and the run carries on with the next command.
                Console.WriteLine("error: " + e.Message);
                return false;
            }
        }

        static GameObject Need(string name)
        {
            // Both a missing name and an unmatched path throw, and Execute turns either into an
            // error line.
            if (string.IsNullOrEmpty(name)) throw new Exception("a name is needed");
            return Find(name) ?? throw new Exception("no active object " + name);
        }

        /// <summary>The active object named c under b under a (any depth), the first in hierarchy order or the
        /// n-th with a/b/c#n.</summary>
        public static GameObject Find(string path)
        {
            // A trailing #n picks the n-th match: "Canvas/btnBack#2" gives n 2 and path
            // "Canvas/btnBack". A # at the start, or one followed by a non-number, stays part of
            // the name.
            int n = 1, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int k)) { n = k; path = path.Substring(0, hash); }
            string[] names = path.Split('/');
            var found = new List<GameObject>();
            // The roots are copied with ToList first, then searched depth-first in hierarchy
            // order; the walk stops adding once n matches are found.
            foreach (var root in Host.Roots.ToList()) Find(root.transform, names, found, n);
            return found.Count >= n ? found[n - 1] : null;
        }

        static void Find(Transform t, string[] names, List<GameObject> found, int n)
        {
            // An inactive or destroyed object ends the walk for its whole subtree, so every match
            // has only active objects above it in the walk.
            if (found.Count >= n || !t || !t.gameObject.activeSelf) return;
            if (Matches(t, names)) found.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Find(t.GetChild(i), names, found, n);
        }

        /// <summary>t is named like the last part; the other parts name ancestors, in order.</summary>
        static bool Matches(Transform t, string[] names)
        {
            // Ancestors are matched from the nearest upward, and unnamed levels between them are
            // skipped. For "Canvas/btnBack", a btnBack whose grandparent is Canvas matches, but
            // the parts must appear in path order.
            if (t.name != names[names.Length - 1]) return false;
            int i = names.Length - 2;
            for (t = t.parent; t && i >= 0; t = t.parent)
                if (t.name == names[i]) i--;
            return i < 0;
        }

        public static void Click(GameObject go)
        {
            // A tap: Button and Toggle answer the pointer click themselves, EventTrigger entries too.
            var e = new PointerEventData(null);
            // The event has no event system. Handlers get down, up, then click, in the order a
            // real tap delivers them.
            foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
            foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
            foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
            // Scripts that listen for the mouse message instead of the UI events get it too; an
            // object without such a script raises no error.
            go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        }

        // ---- show ----

        public static void Show()
        {
            // The whole listing is built first and written with one call.
            var sb = new StringBuilder();
            foreach (var root in Host.Roots.ToList())
                foreach (var line in Lines(root.transform)) sb.Append(line).Append('\n');
            Console.Write(sb.ToString());
        }

        /// <summary>The lines of t and its visible descendants; a plain object only heads its
        /// children (joined as a/b when it has one line).</summary>
        static List<string> Lines(Transform t)
        {
            var lines = new List<string>();
            // Inactive and destroyed objects are left out together with their subtrees.
            if (!t || !t.gameObject.activeSelf) return lines;
            string own = Describe(t.gameObject);
            var children = new List<string>();
            // Buttons, input fields and toggles are leaves. Their child texts appear in their own
            // line through Caption or the field text, not as separate lines.
            bool leaf = t.GetComponent<Button>() || t.GetComponent<InputField>() || t.GetComponent<Toggle>();
            if (!leaf)
                for (int i = 0; i < t.childCount; i++) children.AddRange(Lines(t.GetChild(i)));
            children = Collapse(children);
            // A plain object with one line below becomes one path, such as Canvas/Button btnBack
            // "Retour". A plain object with no children prints nothing.
            if (own == null && children.Count == 1) lines.Add(t.name + "/" + children[0]);
            else if (own != null || children.Count > 0)
            {
                // Otherwise the object's own description, or just its name, heads its children,
                // which are indented by two spaces.
                lines.Add(own ?? t.name);
                lines.AddRange(children.Select(l => "  " + l));
            }
            return lines;
        }

        /// <summary>Many sibling sprites of one colour (a board's squares) make one line.</summary>
        static List<string> Collapse(List<string> lines)
        {
            // The colour is the fourth word of "Sprite name (x,y) #RRGGBB".
            string Colour(string l) => l.Split(' ')[3];
            // Only groups of more than 8 collapse: 8 same-coloured sprites stay as 8 lines and 9
            // become one. Indented lines from deeper levels never start with "Sprite ", so they
            // are untouched.
            var groups = lines.Where(l => l.StartsWith("Sprite ")).GroupBy(Colour).Where(g => g.Count() > 8).ToList();
            foreach (var g in groups)
            {
                string first = g.First();
                // No line of this group comes before first, so removing the group leaves its index
                // valid. The summary takes the first sprite's place, for example "Sprite x64
                // #FFFFFF (a1 ... h8)".
                int at = lines.IndexOf(first);
                lines.RemoveAll(l => l.StartsWith("Sprite ") && Colour(l) == g.Key);
                lines.Insert(at, "Sprite x" + g.Count() + " " + g.Key + " (" + first.Split(' ')[1] + " ... " + g.Last().Split(' ')[1] + ")");
            }
            return lines;
        }

        static string Describe(GameObject go)
        {
            var parts = new List<string>();
            var button = go.GetComponent<Button>();
            var input = go.GetComponent<InputField>();
            var toggle = go.GetComponent<Toggle>();
            var text = go.GetComponent<Text>();
            var image = go.GetComponent<Image>();
            // Only the first match among input, toggle, button, text and image describes the
            // object. A password field shows one * per character, and a colour is added only when
            // it is not white.
            if (input) parts.Add("Input " + go.name + " " + Quote(input.contentType == InputField.ContentType.Password ? new string('*', input.text.Length) : input.text) + (image && image.color != Color.white ? " " + Hex(image.color) : ""));
            else if (toggle) parts.Add("Toggle " + go.name + (toggle.isOn ? " [x]" : " [ ]") + Caption(go));
            else if (button) parts.Add("Button " + go.name + Caption(go) + (image && image.color != Color.white ? " " + Hex(image.color) : ""));
            else if (text && !string.IsNullOrEmpty(text.text)) parts.Add((go.name == "Text" ? "" : go.name + " ") + Quote(text.text));
            else if (image && (image.color != Color.white || image.fillAmount < 1))
                parts.Add("Image " + go.name + " " + Hex(image.color) + (image.fillAmount < 1 ? " fill " + F(image.fillAmount) : ""));
            // The parts from here on add to the line rather than replace it, so one object can
            // show both a button and a sprite.
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite) parts.Add("Sprite " + go.name + " " + V(go.transform.position) + " " + Hex(sprite.color));
            var line = go.GetComponent<LineRenderer>();
            if (line)
            {
                var pts = new Vector3[line.positionCount];
                line.GetPositions(pts);
                parts.Add("Line " + go.name + " " + string.Join(" ", pts.Select(V)) + " " + Hex(line.startColor) + ">" + Hex(line.endColor));
            }
            var camera = go.GetComponent<Camera>();
            if (camera) parts.Add("Camera " + go.name + " " + V(go.transform.position) + " size " + F(camera.orthographicSize));
            var juiced = go.GetComponent<JuicedText>();
            if (juiced) parts.Add("progress " + F(juiced.Progress));
            var graphic = go.GetComponent<Graphic>();
            // Up to four distinct vertex colours are listed, and only when a mesh effect is
            // present and vertices have been rendered.
            if (graphic && go.GetComponent<BaseMeshEffect>() && graphic.renderedVertices != null && graphic.renderedVertices.Length > 0)
                parts.Add("vertices " + string.Join(" ", graphic.renderedVertices.Select(v => Hex(v.color)).Distinct().Take(4)));
            // What the effects change: scale, rotation, the image's sprite, the material's colour.
            int own = parts.Count;
            Transform t = go.transform;
            if (t.localScale != Vector3.one) parts.Add("scale " + V3(t.localScale));
            if (t.localEulerAngles != Vector3.zero) parts.Add("rotation " + V3(t.localEulerAngles));
            if (image && image.sprite) parts.Add("sprite " + image.sprite.name);
            if (graphic && graphic.material) parts.Add("material " + Hex(graphic.material.color));
            // When only effect parts were found, the name goes first so the line says which object
            // they belong to. A null result means nothing to show and makes Lines treat the object
            // as plain.
            if (own == 0 && parts.Count > 0) parts.Insert(0, go.name);
            return parts.Count == 0 ? null : string.Join(" ", parts);
        }

        static string Caption(GameObject go)
        {
            // GetComponentsInChildren includes the object itself; every non-empty text found is
            // quoted and joined with " | ".
            var texts = go.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => Quote(t.text)).ToList();
            return texts.Count == 0 ? "" : " " + string.Join(" | ", texts);
        }

        static string Quote(string s)
        {
            // Colour, italic, bold and size rich-text tags are removed and line breaks flattened,
            // so each object stays on one line.
            s = Regex.Replace(s ?? "", "</?(color|i|b|size)[^>]*>", "").Replace("\r", "").Replace("\n", " ");
            // Longer texts are cut to 157 characters plus "...", 160 characters in all.
            return "\"" + (s.Length > 160 ? s.Substring(0, 157) + "..." : s) + "\"";
        }

        /// <summary>
        /// At most two decimals, in the invariant culture: 1.239 gives "1.24" and 2 gives "2".
        /// </summary>
        static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
        /// <summary>
        /// V prints only x and y; V3 adds z.
        /// </summary>
        static string V(Vector3 v) => "(" + F(v.x) + "," + F(v.y) + ")";
        static string V3(Vector3 v) => "(" + F(v.x) + "," + F(v.y) + "," + F(v.z) + ")";

        static string Hex(Color c)
        {
            Color32 k = c;
            // Alpha is written only when the colour is not opaque: opaque red is "#FF0000" and
            // fully transparent red is "#FF000000".
            return "#" + k.r.ToString("X2") + k.g.ToString("X2") + k.b.ToString("X2") + (k.a == 255 ? "" : k.a.ToString("X2"));
        }
    }
}
