// The stand-in's own host API (Unity has none for this): runs frames, dispatches the lifecycle
// messages, copies objects for Instantiate and keeps scene builders. Used by the player and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static Scene dontDestroyScene = new Scene(new SceneData("DontDestroyOnLoad", true));
        internal static int constructing;

        /// <summary>Exceptions the game's messages and coroutines threw, logged as Unity would.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static int frameCount { get; private set; }
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Registers what a scene holds: the builder makes its objects when it loads.</summary>
        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }

        /// <summary>Makes objects as a scene file would: their fields are set before Awake runs.</summary>
        public static void Construct(Action build)
        {
            var before = new HashSet<Component>(components);
            constructing++;
            try { build(); }
            finally { constructing--; }
            if (constructing == 0) AwakenAll(components.Where(c => !before.Contains(c)).ToList());
        }

        /// <summary>Runs one frame: Start, Update, coroutines, then end-of-frame work.</summary>
        public static void Frame(float deltaTime)
        {
            // Unlike Unity's player loop, a frame here has no FixedUpdate, physics step, OnGUI or
            // rendering stage. Only Start, Update, coroutine steps and LateUpdate run, and then
            // loads, pending destroys and input are finished.
            frameCount++;
            Time.Advance(deltaTime);
            foreach (var mb in Behaviours())
                if (!mb.started && mb.awakened && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Call(mb, "Start", null) is IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update", null);
            foreach (var mb in Behaviours())
                foreach (var co in mb.coroutines.ToArray()) co.Step();
            foreach (var mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) Call(mb, "LateUpdate", null);
            SceneManager.FinishLoads();
            foreach (var o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Runs frames of the given length until that much game time has passed.</summary>
        public static void Run(float seconds, float step = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step) Frame(step);
        }

        /// <summary>Sends a message to every live behaviour, as the engine does for application events.</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (var mb in Behaviours()) Call(mb, message, arg);
        }

        /// <summary>Unloads every scene and object, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var c in components.ToArray()) c.destroyed = true;
            foreach (var c in components) c.gameObject.destroyed = true;
            components.Clear();
            pendingDestroy.Clear();
            Exceptions.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            SceneManager.Reset();
            dontDestroyScene = new Scene(new SceneData("DontDestroyOnLoad", true));
            Input.Reset();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return components.OfType<MonoBehaviour>().Where(c => !c.destroyed).ToList();
        }

        internal static void Register(Component c) { components.Add(c); }

        public static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static MethodInfo Find(Type type, string name)
        {
            var key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message method by name, private or inherited, as the engine does.</summary>
        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        internal static void Awaken(Component c)
        {
            if (constructing > 0 || c.awakened || c.destroyed) return;
            c.awakened = true;
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            Call(mb, "Awake", null);
            if (!mb.destroyed && mb._enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
        }

        static void AwakenAll(List<Component> list)
        {
            foreach (var c in list)
                if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (constructing > 0) return;
            foreach (var t in Affected(go.transform, go).ToList())
                foreach (var c in t.gameObject.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (active)
                    {
                        if (!c.awakened) Awaken(c);
                        else if (mb != null && mb._enabled) Call(mb, "OnEnable", null);
                    }
                    else if (mb != null && mb.awakened)
                    {
                        mb.StopAllCoroutines();
                        if (mb._enabled) Call(mb, "OnDisable", null);
                    }
                }
        }

        static IEnumerable<Transform> Affected(Transform t, GameObject start)
        {
            if (t.gameObject != start && !t.gameObject._active) yield break;
            yield return t;
            foreach (var c in t.children.ToArray())
                foreach (var d in Affected(c, start)) yield return d;
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                bool active = go.activeInHierarchy;
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList())
                    foreach (var c in t.gameObject.components.ToArray()) DestroyComponent(c, active);
                foreach (var t in go.transform.SelfAndDescendants().ToList()) t.gameObject.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else go._scene.data.roots.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                if (mb.awakened && active && mb._enabled) Call(mb, "OnDisable", null);
                if (mb.awakened) Call(mb, "OnDestroy", null);
            }
            c.destroyed = true;
            components.Remove(c);
        }

        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
        {
            return SceneManager.loaded.Concat(new[] { dontDestroyScene.data }).SelectMany(s => s.roots.ToArray())
                .SelectMany(g => g.transform.SelfAndDescendants()).Select(t => t.gameObject)
                .Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy));
        }

        internal static IEnumerable<T> AllComponents<T>(bool includeInactive)
        {
            return AllGameObjects(includeInactive).SelectMany(g => g.components.Where(c => !c.destroyed).OfType<T>());
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.instanceId = new Object().instanceId;
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject result = null;
            Construct(() =>
            {
                result = CopyTree(srcGo.transform, null, map);
                result.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                result.transform.localPosition = srcGo.transform.position;
            });
            return (Object)map[original];
        }

        static GameObject CopyTree(Transform src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go._active = src.gameObject._active;
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            map[src.gameObject] = go;
            map[src] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.gameObject.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (var child in src.children) CopyTree(child, go.transform, map);
            return go;
        }

        static readonly Assembly engine = typeof(Host).Assembly;

        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Serialized(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // Structs are returned as they stand, so an Object reference held inside a struct
            // field still points into the original tree. Unity's Instantiate would redirect such a
            // reference to the matching copy, as this code does for plain Object fields.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return map.TryGetValue(v, out var mapped) ? mapped : v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) list.Add(CopyValue(x, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, n, map);
                return n;
            }
            // Any other reference is handed back unchanged, so original and copy share the same
            // instance. This covers a Dictionary, a delegate, or an instance of a class without
            // [Serializable]. Unity's Instantiate does not serialize such fields, so its copy
            // keeps whatever its own constructor set.
            return v;
        }
    }
}
