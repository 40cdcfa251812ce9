// Stand-in for the Unity engine's UI: UnityEvent, Button, Image, Text, InputField, ScrollRect and the event system.
// There is no layout and nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _calls = new List<UnityAction>();
        private readonly List<UnityAction> _persistent = new List<UnityAction>();

        /// <summary>Stand-in only: a listener wired in the scene, as the editor does; RemoveAllListeners keeps it.</summary>
        public void AddPersistentListener(UnityAction call) => _persistent.Add(call);

        public void AddListener(UnityAction call) => _calls.Add(call);

        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            foreach (var call in _persistent.Concat(_calls).ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A pointer click invokes onClick when the button is interactable.</summary>
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition;

        public float horizontalNormalizedPosition
        {
            get => normalizedPosition.x;
            set => normalizedPosition = new Vector2(value, normalizedPosition.y);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public bool dragging;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);

        /// <summary>Sends the event to the object's enabled handlers; false when it has none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = target.components.Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)).Cast<T>().ToList();
            handlers.ForEach(h => functor(h, eventData));
            return handlers.Count > 0;
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>One event system for the whole run; a plain object here, not a component.</summary>
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>With no layout, every active object that handles pointer events is under the pointer, the last drawn first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var go in Host.objects.Where(g => g.activeInHierarchy).Reverse())
            {
                if (go.components.Any(c => c is IEventSystemHandler && ((Behaviour)c).enabled)) raycastResults.Add(new RaycastResult { gameObject = go });
            }
        }
    }
}
