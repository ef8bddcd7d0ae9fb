// The player's scene-building helpers: what a scene file would hold, made in code.
using System;
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    public static class Kit
    {
        /// <summary>A new object under parent (or a scene root), active unless told.</summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A new object holding one component of type T.</summary>
        public static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Obj(name, parent, active).AddComponent<T>();
        }

        public static T Make<T>(string name, Component parent, bool active = true) where T : Component
        {
            return Make<T>(name, parent.transform, active);
        }

        public static GameObject Obj(string name, Component parent, bool active = true)
        {
            return Obj(name, parent.transform, active);
        }

        public static Text Label(string name, Component parent, string text = "")
        {
            var t = Make<Text>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>A text whose string is the key's in the current language.</summary>
        public static LocalizedText LocalLabel(string name, Component parent, string key)
        {
            var t = Make<LocalizedText>(name, parent);
            t.key = key;
            return t;
        }

        public static Image Picture(string name, Component parent, bool active = true)
        {
            return Make<Image>(name, parent, active);
        }

        /// <summary>A button with its click sound, whose click runs the given action, as one bound in a scene would.</summary>
        public static Button Press(string name, Component parent, Action onClick = null)
        {
            var b = Make<Button>(name, parent);
            b.gameObject.AddComponent<Image>();
            b.onClick.AddListener(b.gameObject.AddComponent<ButtonSound>().Click);
            if (onClick != null) b.onClick.AddListener(() => onClick());
            return b;
        }

        public static T[] Many<T>(int count, Func<int, T> make)
        {
            var r = new T[count];
            for (int i = 0; i < count; i++) r[i] = make(i);
            return r;
        }
    }
}
