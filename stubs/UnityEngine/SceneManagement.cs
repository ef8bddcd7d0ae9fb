// Stand-in for UnityEngine.SceneManagement: scenes are filled by builders the host registers under
// their names, in place of scene files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool isLoaded;
        public SceneData(string name, bool loaded) { this.name = name; isLoaded = loaded; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public GameObject[] GetRootGameObjects() { return data.roots.Where(g => !g.destroyed).ToArray(); }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<Tuple<AsyncOperation, Action>> pending = new List<Tuple<AsyncOperation, Action>>();
        static SceneData active, building;

        internal static Scene constructionScene
        {
            get
            {
                if (building != null) return new Scene(building);
                if (active == null)
                {
                    active = new SceneData("Untitled", true);
                    loaded.Add(active);
                }
                return new Scene(active);
            }
        }

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
            active = building = null;
        }

        public static int sceneCount { get { return loaded.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
        /// <summary>
        /// This gives the scene being built while a builder runs, and creates an "Untitled" scene
        /// when none is active, where Unity gives only the active scene.
        /// </summary>
        public static Scene GetActiveScene() { return constructionScene; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            active = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.FirstOrDefault(s => s.name == name));
        }

        /// <summary>As in Unity, the scene loads at the end of this frame, not at once.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            Action build;
            if (!builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToList()) Unload(s);
            var data = new SceneData(sceneName, true);
            loaded.Add(data);
            var outer = building;
            building = data;
            try { Host.Construct(build); }
            finally { building = outer; }
            if (mode == LoadSceneMode.Single || active == null || !active.isLoaded) active = data;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // An operation comes back even for a scene with no builder, and it is marked done
            // after the error is logged, where Unity returns null for such a name.
            var op = new AsyncOperation();
            pending.Add(Tuple.Create(op, (Action)(() => LoadNow(sceneName, mode))));
            return op;
        }

        /// <summary>As in Unity, the last loaded scene is not unloaded: the call returns false.</summary>
        public static bool UnloadScene(string sceneName)
        {
            var s = loaded.FirstOrDefault(x => x.name == sceneName);
            if (s == null) return false;
            if (loaded.Count == 1)
            {
                Debug.LogWarning("Unloading the last loaded scene " + sceneName + " is not supported");
                return false;
            }
            Unload(s);
            return true;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) { go.MoveToScene(scene); }

        static void Unload(SceneData s)
        {
            foreach (var go in s.roots.ToArray()) Object.DestroyImmediate(go);
            s.isLoaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.FirstOrDefault();
        }

        /// <summary>Async loads finish at the end of the frame they were asked in.</summary>
        internal static void FinishLoads()
        {
            foreach (var p in pending.ToList())
            {
                pending.Remove(p);
                p.Item2();
                p.Item1.progress = 1f;
                p.Item1.isDone = true;
            }
        }
    }
}
