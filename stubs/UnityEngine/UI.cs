// Stand-in for Unity UI (UnityEngine.UI), UnityEngine.Events and UnityEngine.EventSystems. Nothing
// is drawn: each element keeps the state the game sets so it can be read back; pointer events
// come from the host calling the handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// Use does nothing here, unlike Unity, which marks the event as used.
        /// </summary>
        public void Use() { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current { get { return systems.Count > 0 ? systems[systems.Count - 1] : null; } }

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        /// <summary>No UI element takes a pointer here: the host sends UI events to handlers itself.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public void SetAllDirty() { }
        public void SetVerticesDirty() { }
        public void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public FontStyle fontStyle;
        /// <summary>
        /// A new generator is made on every read, where Unity keeps one cached per Text.
        /// </summary>
        public TextGenerator cachedTextGenerator { get { return new TextGenerator(); } }
    }

    public class TextGenerator
    {
        public void Invalidate() { }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
        public Graphic placeholder;
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// These checks always run and throw, where Unity's are compiled only in builds with assertions
    /// enabled.
    /// </summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException(message); }
        public static void IsNotNull(object value, string message = null) { if (value == null) throw new AssertionException(message); }
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) { }
    }
}
