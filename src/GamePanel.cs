using UnityEngine;
using UnityEngine.Events;
using ENUM;

/// <summary>
/// Base of every screen part and popup that PanelManager shows. A subclass prepares itself in In()
/// (often after a server call or an asset preload) and then calls base.In(), which marks the panel
/// as shown and calls OnIn(). Out(action) calls OnOut(), hides the panel and then runs action.
/// </summary>
public class GamePanel : MonoBehaviour
{
    /// <summary>
    /// The layer this part belongs to (Main, Top, Bottom...). PanelManager keys a screen's parts by
    /// it and sets it when it loads the part.
    /// </summary>
    public PanelType type;

    /// <summary>
    /// Optional animation on the panel that subclasses play by clip name.
    /// </summary>
    public Animation panelAnimation;

    private bool m_IsIn;

    /// <summary>
    /// True from base.In() until Out().
    /// </summary>
    public bool IsIn { get { return m_IsIn; } }

    /// <summary>
    /// Data handed over before the panel is shown; each subclass reads its own layout.
    /// </summary>
    public virtual void SetInfo(params object[] data)
    {
    }

    /// <summary>
    /// Call in SetIn of class GamePanel: subclasses call base.In() once they are ready to be seen.
    /// </summary>
    public virtual void In()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        m_IsIn = true;
        OnIn();
    }

    /// <summary>
    /// Hides the panel; action runs after the panel is off (PanelManager continues the transition
    /// from it).
    /// </summary>
    public virtual void Out(UnityAction action = null)
    {
        m_IsIn = false;
        OnOut();
        gameObject.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    protected virtual void OnIn()
    {
    }

    protected virtual void OnOut()
    {
    }

    /// <summary>
    /// The panel is on top again: a popup above it was closed.
    /// </summary>
    public virtual void OnFocus()
    {
    }

    /// <summary>
    /// Called on a part shared by two screens (such as the top bar) when the current screen changes
    /// and the part stays shown.
    /// </summary>
    public virtual void OnUpdated()
    {
    }
}
