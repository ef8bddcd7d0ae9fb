// The player's commands: what a person does on a device, turned into the calls Unity would make.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GamePlayer
{
    public class Session
    {
        public const float FrameTime = 1f / 30f;
        readonly TextWriter output;
        readonly bool realTime;

        /// <summary>realTime: frames are paced by the clock, as on a device; else they run at once.</summary>
        public Session(TextWriter output, bool realTime)
        {
            this.output = output;
            this.realTime = realTime;
        }

        /// <summary>Starts the game afresh at the given scene, every scene registered.</summary>
        public static void Boot(string firstScene)
        {
            Host.Reset();
            Scenes.Register();
            SceneManager.LoadScene(firstScene);
            Host.Frame(0f);
        }

        /// <summary>Runs frames for the given number of seconds.</summary>
        public void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
            {
                Host.Frame(FrameTime);
                if (realTime) Thread.Sleep((int)(FrameTime * 1000));
            }
        }

        /// <summary>Runs one command line; false once the game should end.</summary>
        public bool Execute(string line)
        {
            var words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            var rest = words.Length > 1 ? words[1] : "";
            var args = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "show": Show(); break;
                    case "call": Call(args[0], args[1], args.Length > 2 ? string.Join(" ", args.Skip(2)) : null); break;
                    case "type": Find(args[0]).GetComponent<InputField>().text = rest.Substring(args[0].Length).Trim(); break;
                    case "tap": Tap(Find(args[0]).transform.position); break;
                    case "drag": Drag(Find(args[0]), new Vector2(Number(args[1]), Number(args[2])), null); break;
                    case "drop":
                        var target = Find(args[1]);
                        Drag(Find(args[0]), target.transform.position, target);
                        break;
                    case "scratch": Scratch(new Vector2(Number(args[0]), Number(args[1])), new Vector2(Number(args[2]), Number(args[3]))); break;
                    case "press": Press(args[0]); break;
                    case "back":
                        Input.PressKey(KeyCode.Escape);
                        Run(FrameTime);
                        break;
                    case "pause": Host.Broadcast("OnApplicationPause", true); break;
                    case "resume": Host.Broadcast("OnApplicationPause", false); break;
                    case "gate": ParentalGateBinding.Answer(rest); break;
                    case "wait": Run(Number(args[0])); break;
                    case "quit": return false;
                    default: output.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException)
            {
                output.WriteLine("cannot " + line.Trim() + ": " + e.Message);
            }
            catch (Exception e)
            {
                Host.Report(e);
            }
            Run(FrameTime);
            return !Host.QuitRequested;
        }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Every active object of each loaded scene by its path, with what it shows: texts,
        /// input, sprite and fill, a colour that is not white, and a Renderer that is off.</summary>
        public void Show()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                foreach (var root in scene.GetRootGameObjects()) Show(root.transform, scene.name);
            }
        }

        void Show(Transform t, string parentPath)
        {
            if (!t.gameObject.activeSelf) return;
            var path = parentPath + "/" + t.name;
            var parts = new List<string>();
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled) parts.Add("text=\"" + text.text + "\"");
            var field = t.GetComponent<InputField>();
            if (field != null) parts.Add("input=\"" + field.text + "\"");
            var image = t.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) parts.Add("sprite=" + image.sprite.name);
            if (image != null && image.enabled && image.fillAmount < 1f) parts.Add("fill=" + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            var graphic = t.GetComponent<Graphic>();
            if (graphic != null && graphic.color != Color.white) parts.Add("color=" + graphic.color);
            var renderer = t.GetComponent<Renderer>();
            if (renderer != null && !renderer.enabled) parts.Add("renderer=off");
            output.WriteLine(parts.Count == 0 ? path : path + "  " + string.Join(" ", parts));
            foreach (Transform c in t) Show(c, path);
        }

        /// <summary>An object by its path: scene name first, or the path inside any loaded scene.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Trim('/').Split('/');
            var found = Roots(names[0]).SelectMany(r => Walk(r.transform, names, 1))
                .Concat(AllRoots().SelectMany(r => Walk(r.transform, names, 0)))
                .FirstOrDefault();
            if (found == null) throw new ArgumentException("no active object at " + path);
            return found.gameObject;
        }

        static IEnumerable<GameObject> Roots(string sceneName)
        {
            var scene = SceneManager.GetSceneByName(sceneName);
            return scene.isLoaded ? scene.GetRootGameObjects() : Enumerable.Empty<GameObject>();
        }

        static IEnumerable<GameObject> AllRoots()
        {
            var roots = new List<GameObject>();
            for (int i = 0; i < SceneManager.sceneCount; i++) roots.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());
            roots.AddRange(UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct());
            return roots;
        }

        /// <summary>A name may end in #k: the k-th of the siblings so named (copies share a name).</summary>
        static IEnumerable<Transform> Walk(Transform t, string[] names, int index)
        {
            if (index >= names.Length || t.name != names[index].Split('#')[0] || !t.gameObject.activeInHierarchy) yield break;
            if (index == names.Length - 1) yield return t;
            if (index + 1 >= names.Length) yield break;
            var next = names[index + 1].Split('#');
            var children = t.Cast<Transform>().Where(c => c.name == next[0] && c.gameObject.activeInHierarchy);
            if (next.Length > 1) children = children.Skip(int.Parse(next[1]) - 1).Take(1);
            foreach (var c in children.ToList())
                foreach (var x in Walk(c, names, index + 1)) yield return x;
        }

        /// <summary>Calls a public method of a component there, as a button bound to it would.</summary>
        void Call(string path, string method, string arg)
        {
            var go = Find(path);
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                    .Where(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1))
                    .OrderBy(x => x.GetParameters().Select(p => p.ParameterType == typeof(string) ? 1 : 0).Sum())
                    .FirstOrDefault(x => arg == null || Convert(arg, x.GetParameters()[0].ParameterType, out _));
                if (m == null) continue;
                object value = null;
                if (arg != null) Convert(arg, m.GetParameters()[0].ParameterType, out value);
                try { m.Invoke(m.IsStatic ? null : c, value == null && arg == null ? null : new[] { value }); }
                catch (TargetInvocationException e) { Host.Report(e); }
                return;
            }
            throw new ArgumentException("no public method " + method + " on " + path);
        }

        /// <summary>Clicks the Button at path through its onClick, as a finger on it would.</summary>
        static void Press(string path)
        {
            // Unity's Button also ignores a click when its component is disabled or a parent
            // CanvasGroup blocks interaction; here only the interactable flag decides, and Find
            // has already required the object to be active in the hierarchy.
            var button = Find(path).GetComponent<Button>();
            if (button == null) throw new ArgumentException("no button at " + path);
            // As in Unity, a button that is not interactable does not fire onClick.
            if (button.interactable) button.onClick.Invoke();
        }

        static bool Convert(string arg, Type type, out object value)
        {
            value = null;
            double d;
            bool number = double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            if (type == typeof(string)) value = arg;
            else if (type == typeof(int) && number) value = (int)d;
            else if (type == typeof(float) && number) value = (float)d;
            else if (type == typeof(bool) && bool.TryParse(arg, out var b)) value = b;
            else if (type.IsEnum && Enum.GetNames(type).Concat(number ? new[] { arg } : new string[0]).Contains(arg)) value = Enum.Parse(type, arg);
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                GameObject go;
                try { go = Find(arg); }
                catch (ArgumentException) { return false; }
                value = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
            }
            return value != null;
        }

        /// <summary>A short touch at a screen point: pressed for one frame, then released.</summary>
        void Tap(Vector2 point)
        {
            Input.SetPointer(point, true);
            Run(FrameTime);
            Input.SetPointer(point, false);
        }

        /// <summary>Drags a UI piece through its drag handlers to a point, dropping it on target if given.</summary>
        void Drag(GameObject piece, Vector2 to, GameObject target)
        {
            // Unity's EventSystem finds each drag handler by walking up from the pressed object,
            // sends OnInitializePotentialDrag first, and fills pointerDrag, delta and the press
            // position. Here only the piece's own handlers are called, and each event carries just
            // a position.
            var from = (Vector2)piece.transform.position;
            var ev = new PointerEventData(EventSystem.current) { position = from };
            foreach (var h in piece.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(ev);
            Run(FrameTime);
            ev = new PointerEventData(EventSystem.current) { position = to };
            foreach (var h in piece.GetComponents<IDragHandler>()) h.OnDrag(ev);
            Run(FrameTime);
            if (target != null)
                foreach (var h in target.GetComponents<IDropHandler>()) h.OnDrop(ev);
            if (piece != null)
                foreach (var h in piece.GetComponents<IEndDragHandler>()) h.OnEndDrag(ev);
        }

        /// <summary>Drags the mouse across the screen, pressed, a step a frame.</summary>
        void Scratch(Vector2 from, Vector2 to)
        {
            int steps = Math.Max(1, (int)(Vector2.Distance(from, to) / 16f));
            Input.SetPointer(from, false);
            Run(FrameTime);
            for (int i = 0; i <= steps; i++)
            {
                Input.SetPointer(from + (to - from) * ((float)i / steps), true);
                Run(FrameTime);
            }
            Input.SetPointer(to, false);
        }
    }
}
