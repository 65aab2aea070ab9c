using UnityEngine;
using UnityEngine.EventSystems;
using ElneRo;

/// <summary>
/// EventListener for items inside a scroll view: click and press as EventListener, while drags are
/// handed on to the ScrollRect above so the list still scrolls. A press that turned into a drag is
/// not a click.
/// </summary>
public class EventListenerScroll : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
    IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public EventListener.VoidDelegate onClick;

    public EventListener.BoolDelegate onPress;

    private bool m_Dragging;

    /// <summary>
    /// The listener of go, added when go has none.
    /// </summary>
    public static EventListenerScroll Get(GameObject go)
    {
        return go.GetOrAddComponent<EventListenerScroll>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!m_Dragging && onClick != null && !EventListener.IsLocked())
        {
            onClick(gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_Dragging = false;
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

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        IInitializePotentialDragHandler scroll = Scroll<IInitializePotentialDragHandler>();
        if (scroll != null)
        {
            scroll.OnInitializePotentialDrag(eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_Dragging = true;
        IBeginDragHandler scroll = Scroll<IBeginDragHandler>();
        if (scroll != null)
        {
            scroll.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        IDragHandler scroll = Scroll<IDragHandler>();
        if (scroll != null)
        {
            scroll.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IEndDragHandler scroll = Scroll<IEndDragHandler>();
        if (scroll != null)
        {
            scroll.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// The nearest component above this object that handles the drag event (the ScrollRect).
    /// </summary>
    private T Scroll<T>() where T : class
    {
        for (Transform t = transform.parent; t != null; t = t.parent)
        {
            foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
            {
                T handler = behaviour as T;
                if (handler != null)
                {
                    return handler;
                }
            }
        }
        return null;
    }
}
