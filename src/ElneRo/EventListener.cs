using UnityEngine;
using UnityEngine.EventSystems;

namespace ElneRo
{
    /// <summary>
    /// Pointer events of one UI object as plain delegates: Get(go).onClick = handler. Clicks are
    /// dropped while GameManager reports the buttons locked (a server call with lockButton, a panel
    /// transition, or a lock set by hand).
    /// </summary>
    public class EventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public delegate void VoidDelegate(GameObject go);

        public delegate void BoolDelegate(GameObject go, bool state);

        public delegate void VectorDelegate(GameObject go, Vector2 delta);

        public VoidDelegate onClick;

        /// <summary>
        /// true on pointer down, false on pointer up.
        /// </summary>
        public BoolDelegate onPress;

        public VectorDelegate onDrag;

        public VoidDelegate onDragBegin;

        public VoidDelegate onDragEnd;

        /// <summary>
        /// The listener of go, added when go has none.
        /// </summary>
        public static EventListener Get(GameObject go)
        {
            return go.GetOrAddComponent<EventListener>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null && !IsLocked())
            {
                onClick(gameObject);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onPress != null)
            {
                onPress(gameObject, true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onPress != null)
            {
                onPress(gameObject, false);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (onDragBegin != null)
            {
                onDragBegin(gameObject);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
            {
                onDrag(gameObject, eventData.delta);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (onDragEnd != null)
            {
                onDragEnd(gameObject);
            }
        }

        /// <summary>
        /// GameManager.IsButtonLocked, when a GameManager is running.
        /// </summary>
        public static bool IsLocked()
        {
            GameManager manager = FindObjectOfType(typeof(GameManager)) as GameManager;
            return manager != null && manager.IsButtonLocked;
        }
    }
}
