// Stand-in for Unity's engine core: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Written from how the game's scripts use them; the lifecycle follows the Host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] static int nextId;
        [NonSerialized] internal int instanceId = ++nextId;
        [NonSerialized] string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return instanceId; }
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Host.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(Host.dontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original); }

        public static T[] FindObjectsOfType<T>() where T : Object { return Host.AllComponents<T>(false).ToArray(); }
        public static T FindObjectOfType<T>() where T : Object { return Host.AllComponents<T>(false).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return Host.AllComponents<Component>(false).Where(c => type.IsInstanceOfType(c)).ToArray(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool _active = true;
        [NonSerialized] internal SceneManagement.Scene _scene;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            _scene = SceneManagement.SceneManager.constructionScene;
            _scene.data.roots.Add(this);
            // Each new object gets a RectTransform here, where Unity gives a plain Transform, so a
            // cast to RectTransform succeeds on any object.
            _transform = new RectTransform();
            Attach(_transform);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && _active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }
        public SceneManagement.Scene scene { get { return _transform.root.gameObject._scene; } }

        public void SetActive(bool value)
        {
            if (_active == value || destroyed) return;
            bool before = activeInHierarchy;
            _active = value;
            bool after = activeInHierarchy;
            if (before != after) Host.ActivationChanged(this, after);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            components.Add(c);
            Host.Register(c);
        }

        internal void MoveToScene(SceneManagement.Scene s)
        {
            if (_transform.parent != null) _transform.SetParent(null);
            _scene.data.roots.Remove(this);
            _scene = s;
            s.data.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return _transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (activeInHierarchy) Host.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public void SendMessage(string methodName)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) Host.Call(c, methodName, null);
        }
        public void BroadcastMessage(string methodName)
        {
            foreach (var t in _transform.SelfAndDescendants().ToArray())
                if (t.gameObject.activeInHierarchy) t.gameObject.SendMessage(methodName);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool awakened;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject._transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awakened && gameObject.activeInHierarchy && this is MonoBehaviour mb)
                {
                    if (value) Host.Call(mb, "OnEnable", null);
                    else Host.Call(mb, "OnDisable", null);
                }
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.Runs(routine)).ToArray()) co.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }
    }
}
