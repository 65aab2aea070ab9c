using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;
using CLASS;
using ENUM;

/// <summary>
/// Owns every screen and popup of the UI.
/// A screen (GamePanelType) is made of the parts CONST.PanelInfoDict lists, "_Main" first; each part
/// is one prefab under Resources/Prefabs/Panel/ and one instance, so a part listed by several screens
/// (Equip_Top, Member_Bot, SPStage_Bottom) is shared by them. Popups are one prefab each under
/// Resources/Prefabs/Popup/, named by PopupPrefabNames. Everything hangs under MainCamera/Canvas,
/// one child per PanelType layer.
/// </summary>
public class PanelManager : MonoBehaviourSingleton<PanelManager>
{
    private const string PANEL_PATH = "Prefabs/Panel/";

    private const string POPUP_PATH = "Prefabs/Popup/";

    /// <summary>
    /// Upper bound, in seconds, for holding InTransition while the new screen's parts prepare
    /// themselves, so a part that never calls base.In() does not lock the buttons for good.
    /// </summary>
    private const float TRANSITION_LIMIT = 3f;

    private const float DEFAULT_TOAST_DURATION = 1f;

    /// <summary>
    /// Popup prefabs whose name is not "Popup_" + the PopPanelType name.
    /// </summary>
    private static readonly Dictionary<PopPanelType, string> PopupPrefabNames = new Dictionary<PopPanelType, string>
    {
        { PopPanelType.ItemGetWay, "Popup_ItemGetWayList" },
        { PopPanelType.ItemExchange, "Popup_UniversalFragment" },
        { PopPanelType.TurntableReward, "Popup_GetTurntableList" },
        { PopPanelType.ExchangeSoulConfirm, "Popup_SoulExchangeConfirm" },
        { PopPanelType.RelationshipTest, "Popup_Relationship2" },
        { PopPanelType.RelationshipGradeUp_ByTest, "Popup_RelationshipGradeUp_Test" },
    };

    /// <summary>
    /// Layers from back to front; the order of the layer objects under the canvas.
    /// </summary>
    private static readonly PanelType[] LayerOrder =
    {
        PanelType.Background, PanelType.Main, PanelType.Sub, PanelType.Bottom, PanelType.Top, PanelType.Popup, PanelType.Toast,
    };

    private Transform m_Canvas;

    private Dictionary<PanelType, Transform> m_Layers = new Dictionary<PanelType, Transform>();

    /// <summary>
    /// Part instances by prefab name.
    /// </summary>
    private Dictionary<string, GamePanel> m_Parts = new Dictionary<string, GamePanel>();

    private Dictionary<GamePanelType, GamePanelInfo> m_Panels = new Dictionary<GamePanelType, GamePanelInfo>();

    private Dictionary<PopPanelType, GamePanel> m_Pops = new Dictionary<PopPanelType, GamePanel>();

    /// <summary>
    /// Open popups, the last one on top. The toast is not kept here.
    /// </summary>
    private List<PopPanelType> m_PopStack = new List<PopPanelType>();

    /// <summary>
    /// Screens to go back to, the last one first.
    /// </summary>
    private List<GamePanelType> m_PastPanels = new List<GamePanelType>();

    private GamePanelInfo m_CurrentPanel;

    private bool m_InTransition;

    private int m_Transition;

    private bool m_IsExitPop;

    /// <summary>
    /// Screen parts already brought in once; a new part gets its In only after its Start has run.
    /// </summary>
    private HashSet<GamePanel> m_Started = new HashSet<GamePanel>();

    private int m_PreloadTotal;

    private int m_PreloadDone;

    #region Properties

    /// <summary>
    /// The screen shown last; a screen being shown becomes current once its parts come in, after
    /// the parts of the screen before it are out. Null before the first ShowPanel and after Clear.
    /// </summary>
    public GamePanelInfo CurrentPanel { get { return m_CurrentPanel; } }

    /// <summary>
    /// The popup on top, or None when no popup is open.
    /// </summary>
    public PopPanelType CurrentPopPanelType
    {
        get { return m_PopStack.Count > 0 ? m_PopStack[m_PopStack.Count - 1] : PopPanelType.None; }
    }

    /// <summary>
    /// True from ShowPanel until the new screen's parts are in.
    /// </summary>
    public bool InTransition { get { return m_InTransition; } }

    /// <summary>
    /// Set while the exit-game prompt of the back button is open.
    /// </summary>
    public bool IsExitPop { get { return m_IsExitPop; } }

    #endregion

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SetIsExitPop(bool isExitPop)
    {
        m_IsExitPop = isExitPop;
    }

    #region Screens

    /// <summary>
    /// Shows a screen: the parts of the current screen that the new one does not use go out, the
    /// current screen goes on the history, and the new screen's parts come in. Parts both screens
    /// use stay and get OnUpdated(). Showing the current screen again brings its parts out and in.
    /// </summary>
    public void ShowPanel(GamePanelType type, float delay = 0f)
    {
        if (delay > 0f)
        {
            m_InTransition = true;
            StartCoroutine(ShowPanelAfter(type, delay, ++m_Transition));
            return;
        }
        Switch(type, true);
    }

    private IEnumerator ShowPanelAfter(GamePanelType type, float delay, int transition)
    {
        yield return new WaitForSeconds(delay);
        if (transition == m_Transition)
        {
            Switch(type, true);
        }
    }

    /// <summary>
    /// Back to the last screen of the history (the Android back button and the back buttons of the
    /// screens). Does nothing when the history is empty.
    /// </summary>
    public void ShowPreviousPanel()
    {
        while (m_PastPanels.Count > 0)
        {
            GamePanelType type = m_PastPanels[m_PastPanels.Count - 1];
            m_PastPanels.RemoveAt(m_PastPanels.Count - 1);
            if (m_CurrentPanel == null || m_CurrentPanel.type != type)
            {
                Switch(type, false);
                return;
            }
        }
    }

    /// <summary>
    /// Puts a screen on the history without showing it, so going back leads there.
    /// </summary>
    public void AddPastPanel(GamePanelType type)
    {
        if (m_PastPanels.Count > 0 && m_PastPanels[m_PastPanels.Count - 1] == type)
        {
            return;
        }
        m_PastPanels.Add(type);
    }

    /// <summary>
    /// Takes every entry of the screen out of the history.
    /// </summary>
    public void RemovePastPanel(GamePanelType type)
    {
        m_PastPanels.RemoveAll(t => t == type);
    }

    /// <summary>
    /// Hands data to one part of a screen before (or while) it is shown; the part reads it in its
    /// SetInfo.
    /// </summary>
    public void SetPanelInfo(GamePanelType type, PanelType part, params object[] data)
    {
        GamePanelInfo info = LoadPanel(type);
        if (info == null || !info.panels.ContainsKey(part))
        {
            Debug.LogWarning("PanelManager.SetPanelInfo: " + type + " has no " + part + " part");
            return;
        }
        info.SetInfo(part, data);
    }

    /// <summary>
    /// The script of one part of a screen, loading the part when needed. When the part of that
    /// layer is not a T, the screen's other parts are searched for a T.
    /// </summary>
    public T GetPanelScript<T>(GamePanelType type, PanelType part = PanelType.Main) where T : GamePanel
    {
        string name = PartName(type, part);
        T script = (name != null) ? LoadPart(name) as T : null;
        if (script != null)
        {
            return script;
        }
        string[] names;
        if (CONST.PanelInfoDict.TryGetValue(type, out names))
        {
            foreach (string partName in names)
            {
                if (partName == name)
                {
                    continue;
                }
                script = LoadPart(partName) as T;
                if (script != null)
                {
                    return script;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True when the part of that layer of the screen is loaded (it is not loaded by asking).
    /// </summary>
    public bool ContainsPanel(GamePanelType type, PanelType part)
    {
        string name = PartName(type, part);
        GamePanel panel;
        return name != null && m_Parts.TryGetValue(name, out panel) && panel != null;
    }

    /// <summary>
    /// Destroys the screen's own parts (parts shared with other screens stay) and takes it out of
    /// the history. Title and Loading remove themselves once they are done.
    /// </summary>
    public void RemovePanel(GamePanelType type)
    {
        string[] names;
        if (CONST.PanelInfoDict.TryGetValue(type, out names))
        {
            foreach (string name in names)
            {
                if (IsShared(name))
                {
                    continue;
                }
                GamePanel panel;
                if (m_Parts.TryGetValue(name, out panel))
                {
                    m_Parts.Remove(name);
                    if (panel != null)
                    {
                        Destroy(panel.gameObject);
                    }
                }
            }
        }
        m_Panels.Remove(type);
        RemovePastPanel(type);
    }

    /// <summary>
    /// Loads, one per frame, every screen except the given ones (the screens that do not belong to
    /// the scene being loaded: Loading_Main passes Title, Loading and Gameplay in the Menu scene).
    /// PreloadProgress reports the share done.
    /// </summary>
    public IEnumerator PreloadPanel(GamePanelType[] except)
    {
        List<GamePanelType> types = new List<GamePanelType>();
        foreach (GamePanelType type in CONST.PanelInfoDict.Keys)
        {
            if (except == null || Array.IndexOf(except, type) < 0)
            {
                types.Add(type);
            }
        }
        m_PreloadTotal = types.Count;
        m_PreloadDone = 0;
        foreach (GamePanelType type in types)
        {
            try
            {
                LoadPanel(type);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            m_PreloadDone++;
            yield return null;
        }
    }

    /// <summary>
    /// From 0 to 1; 1 when nothing is being preloaded.
    /// </summary>
    public float PreloadProgress()
    {
        return m_PreloadTotal <= 0 ? 1f : Mathf.Clamp01((float)m_PreloadDone / m_PreloadTotal);
    }

    /// <summary>
    /// Drops every screen, popup and the history (on every scene change).
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        foreach (GamePanel panel in m_Parts.Values)
        {
            if (panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        foreach (GamePanel panel in m_Pops.Values)
        {
            if (panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        m_Parts.Clear();
        m_Panels.Clear();
        m_Pops.Clear();
        m_PopStack.Clear();
        m_PastPanels.Clear();
        m_CurrentPanel = null;
        m_InTransition = false;
        m_Transition++;
        m_IsExitPop = false;
        m_PreloadTotal = 0;
        m_PreloadDone = 0;
    }

    private void Switch(GamePanelType type, bool keepHistory)
    {
        GamePanelInfo target = LoadPanel(type);
        if (target == null)
        {
            Debug.LogError("PanelManager.ShowPanel: no panel for " + type);
            return;
        }

        int transition = ++m_Transition;
        m_InTransition = true;

        GamePanelInfo from = m_CurrentPanel;
        if (keepHistory && from != null && from.type != type)
        {
            AddPastPanel(from.type);
        }

        List<GamePanel> incoming = new List<GamePanel>();
        foreach (GamePanel panel in target.panels.Values)
        {
            if (panel != null)
            {
                incoming.Add(panel);
            }
        }

        List<GamePanel> outgoing = new List<GamePanel>();
        if (from != null)
        {
            foreach (GamePanel panel in from.panels.Values)
            {
                if (panel != null && panel.gameObject.activeSelf && (from == target || !incoming.Contains(panel)))
                {
                    outgoing.Add(panel);
                }
            }
        }

        int pending = outgoing.Count;
        UnityAction next = () =>
        {
            pending--;
            if (pending == 0 && transition == m_Transition)
            {
                BringIn(target, incoming, transition);
            }
        };
        if (pending == 0)
        {
            BringIn(target, incoming, transition);
            return;
        }
        foreach (GamePanel panel in outgoing)
        {
            panel.Out(next);
        }
    }

    private void BringIn(GamePanelInfo target, List<GamePanel> parts, int transition)
    {
        m_CurrentPanel = target;
        List<GamePanel> fresh = new List<GamePanel>();
        foreach (GamePanel panel in parts)
        {
            if (panel == null)
            {
                continue;
            }
            if (panel.IsIn && panel.gameObject.activeSelf)
            {
                panel.OnUpdated();
                continue;
            }
            panel.gameObject.SetActive(true);
            panel.transform.SetAsLastSibling();
            // The parts set up in Start what their In relies on (GameLobby_Main queues its popup
            // checks there), so a part shown for the first time comes in on the next frame.
            if (m_Started.Add(panel))
            {
                fresh.Add(panel);
                continue;
            }
            panel.In();
        }
        if (fresh.Count > 0)
        {
            StartCoroutine(InAfterStart(fresh, transition));
        }
        StartCoroutine(EndTransition(parts, transition));
    }

    private IEnumerator InAfterStart(List<GamePanel> parts, int transition)
    {
        yield return null;
        if (transition != m_Transition)
        {
            yield break;
        }
        foreach (GamePanel panel in parts)
        {
            if (panel != null)
            {
                panel.In();
            }
        }
    }

    private IEnumerator EndTransition(List<GamePanel> parts, int transition)
    {
        float start = Time.realtimeSinceStartup;
        while (transition == m_Transition && Time.realtimeSinceStartup - start < TRANSITION_LIMIT && !AllIn(parts))
        {
            yield return null;
        }
        if (transition == m_Transition)
        {
            m_InTransition = false;
        }
    }

    private static bool AllIn(List<GamePanel> parts)
    {
        foreach (GamePanel panel in parts)
        {
            if (panel != null && !panel.IsIn)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The record of a screen, loading its parts when needed.
    /// </summary>
    private GamePanelInfo LoadPanel(GamePanelType type)
    {
        GamePanelInfo info;
        if (m_Panels.TryGetValue(type, out info) && AllAlive(info))
        {
            return info;
        }
        string[] names;
        if (!CONST.PanelInfoDict.TryGetValue(type, out names))
        {
            return null;
        }
        List<GamePanel> parts = new List<GamePanel>();
        foreach (string name in names)
        {
            GamePanel panel = LoadPart(name);
            if (panel != null)
            {
                parts.Add(panel);
            }
        }
        info = new GamePanelInfo(type, parts.ToArray());
        m_Panels[type] = info;
        if (m_CurrentPanel != null && m_CurrentPanel.type == type)
        {
            m_CurrentPanel = info;
        }
        return info;
    }

    private static bool AllAlive(GamePanelInfo info)
    {
        foreach (GamePanel panel in info.panels.Values)
        {
            if (panel == null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The one instance of a part, made hidden from its prefab on first use.
    /// </summary>
    private GamePanel LoadPart(string name)
    {
        GamePanel panel;
        if (m_Parts.TryGetValue(name, out panel) && panel != null)
        {
            return panel;
        }
        PanelType layer = PartType(name);
        panel = Create(PANEL_PATH + name, name, layer);
        if (panel != null)
        {
            m_Parts[name] = panel;
        }
        return panel;
    }

    /// <summary>
    /// The name of the screen's part on that layer, or null.
    /// </summary>
    private static string PartName(GamePanelType type, PanelType part)
    {
        string[] names;
        if (!CONST.PanelInfoDict.TryGetValue(type, out names))
        {
            return null;
        }
        foreach (string name in names)
        {
            if (PartType(name) == part)
            {
                return name;
            }
        }
        return null;
    }

    /// <summary>
    /// The layer from the part name: "_Top", "_Bot"/"_Bottom", anything else is Main.
    /// </summary>
    private static PanelType PartType(string name)
    {
        if (name.EndsWith("_Top"))
        {
            return PanelType.Top;
        }
        if (name.EndsWith("_Bot") || name.EndsWith("_Bottom"))
        {
            return PanelType.Bottom;
        }
        return PanelType.Main;
    }

    private static bool IsShared(string name)
    {
        int count = 0;
        foreach (string[] names in CONST.PanelInfoDict.Values)
        {
            if (Array.IndexOf(names, name) >= 0)
            {
                count++;
            }
        }
        return count > 1;
    }

    #endregion

    #region Popups

    /// <summary>
    /// Opens a popup on top of the others (SetPopPanelInfo hands it its data first). Opening one
    /// that is already open brings it to the top and runs its In() again.
    /// </summary>
    public void ShowPopPanel(PopPanelType type)
    {
        GamePanel popup = LoadPopup(type);
        if (popup == null)
        {
            return;
        }
        if (type != PopPanelType.ToastMessage)
        {
            m_PopStack.Remove(type);
            m_PopStack.Add(type);
        }
        popup.gameObject.SetActive(true);
        popup.transform.SetAsLastSibling();
        popup.In();
    }

    /// <summary>
    /// Hands data to a popup; it reads them in its SetInfo.
    /// </summary>
    public void SetPopPanelInfo(PopPanelType type, params object[] data)
    {
        GamePanel popup = LoadPopup(type);
        if (popup != null)
        {
            popup.SetInfo(data);
        }
    }

    public T GetPopPanelScript<T>(PopPanelType type) where T : GamePanel
    {
        return LoadPopup(type) as T;
    }

    /// <summary>
    /// Closes a popup; the popup or screen under it gets OnFocus().
    /// </summary>
    public void ClosePopPanel(PopPanelType type)
    {
        GamePanel popup;
        if (!m_Pops.TryGetValue(type, out popup) || popup == null)
        {
            m_PopStack.Remove(type);
            return;
        }
        bool open = popup.gameObject.activeSelf || m_PopStack.Contains(type);
        m_PopStack.Remove(type);
        if (!open)
        {
            return;
        }
        popup.Out();
        if (type != PopPanelType.ToastMessage)
        {
            Focus();
        }
    }

    /// <summary>
    /// The older name of ClosePopPanel.
    /// </summary>
    public void ClosePopup(PopPanelType type)
    {
        ClosePopPanel(type);
    }

    /// <summary>
    /// Closes every open popup (the toast stays); the screen gets OnFocus().
    /// </summary>
    public void CloseAllPopPanel()
    {
        if (m_PopStack.Count == 0)
        {
            return;
        }
        List<PopPanelType> open = new List<PopPanelType>(m_PopStack);
        m_PopStack.Clear();
        for (int i = open.Count - 1; i >= 0; i--)
        {
            GamePanel popup;
            if (m_Pops.TryGetValue(open[i], out popup) && popup != null && popup.gameObject.activeSelf)
            {
                popup.Out();
            }
        }
        Focus();
    }

    /// <summary>
    /// Message popup with a preset button set (MessageType).
    /// </summary>
    public void ShowCommonMessage(string title, string msg, MessageType type)
    {
        SetPopPanelInfo(PopPanelType.CommonMessage, title, msg, type);
        ShowPopPanel(PopPanelType.CommonMessage);
    }

    /// <summary>
    /// Message popup with one to three buttons, actions given right to left: with two, the first
    /// is the right (OK) button and the second the left (cancel) one. No action: one OK button that
    /// closes.
    /// </summary>
    public void ShowCommonMessage(string title, string msg, params UnityAction[] actions)
    {
        if (actions == null || actions.Length == 0)
        {
            SetPopPanelInfo(PopPanelType.CommonMessage, title, msg);
        }
        else
        {
            SetPopPanelInfo(PopPanelType.CommonMessage, title, msg, actions);
        }
        ShowPopPanel(PopPanelType.CommonMessage);
    }

    /// <summary>
    /// The asset download prompt: left starts the download (the OK button), right declines (the
    /// cancel button).
    /// </summary>
    public void ShowAssetMessage(string title, string msg, UnityAction left, UnityAction right)
    {
        SetPopPanelInfo(PopPanelType.CommonMessage, title, msg, MessageType.AssetUpdate, new UnityAction[] { left, right });
        ShowPopPanel(PopPanelType.CommonMessage);
    }

    /// <summary>
    /// A message that closes itself after duration seconds.
    /// </summary>
    public void ShowToastMessage(string msg, float duration = DEFAULT_TOAST_DURATION)
    {
        SetPopPanelInfo(PopPanelType.ToastMessage, msg, duration);
        ShowPopPanel(PopPanelType.ToastMessage);
    }

    private void Focus()
    {
        if (m_PopStack.Count > 0)
        {
            GamePanel popup;
            if (m_Pops.TryGetValue(m_PopStack[m_PopStack.Count - 1], out popup) && popup != null)
            {
                popup.OnFocus();
            }
            return;
        }
        if (m_CurrentPanel == null)
        {
            return;
        }
        foreach (GamePanel panel in new List<GamePanel>(m_CurrentPanel.panels.Values))
        {
            if (panel != null && panel.IsIn)
            {
                panel.OnFocus();
            }
        }
    }

    private GamePanel LoadPopup(PopPanelType type)
    {
        GamePanel popup;
        if (m_Pops.TryGetValue(type, out popup) && popup != null)
        {
            return popup;
        }
        string name;
        if (!PopupPrefabNames.TryGetValue(type, out name))
        {
            name = "Popup_" + type;
        }
        popup = Create(POPUP_PATH + name, name, type == PopPanelType.ToastMessage ? PanelType.Toast : PanelType.Popup);
        if (popup != null)
        {
            m_Pops[type] = popup;
        }
        return popup;
    }

    #endregion

    #region Objects

    /// <summary>
    /// Instantiates a prefab under its layer, hidden, named after the prefab.
    /// </summary>
    private GamePanel Create(string path, string name, PanelType layer)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("PanelManager: no prefab at Resources/" + path);
            return null;
        }
        GameObject obj = Instantiate(prefab, Layer(layer), false);
        obj.name = name;
        GamePanel panel = obj.GetComponent<GamePanel>();
        if (panel == null)
        {
            Debug.LogError("PanelManager: prefab " + path + " has no GamePanel");
            Destroy(obj);
            return null;
        }
        panel.type = layer;
        obj.SetActive(false);
        return panel;
    }

    private Transform Layer(PanelType type)
    {
        Transform layer;
        if (m_Canvas == null || !m_Layers.TryGetValue(type, out layer) || layer == null)
        {
            BuildCanvas();
            layer = m_Layers[type];
        }
        return layer;
    }

    /// <summary>
    /// MainCamera/Canvas with one child per layer, back to front. An existing MainCamera of the
    /// scene is used when there is one.
    /// </summary>
    private void BuildCanvas()
    {
        GameObject camera = GameObject.Find("MainCamera");
        if (camera == null)
        {
            camera = new GameObject("MainCamera");
        }
        m_Canvas = Child(camera.transform, "Canvas");
        if (m_Canvas.GetComponents<Canvas>().Length == 0)
        {
            m_Canvas.gameObject.AddComponent<Canvas>();
        }
        m_Layers.Clear();
        foreach (PanelType type in LayerOrder)
        {
            Transform layer = Child(m_Canvas, type.ToString());
            layer.SetAsLastSibling();
            m_Layers[type] = layer;
        }
    }

    private static Transform Child(Transform parent, string name)
    {
        Transform child = parent.Find(name);
        if (child == null)
        {
            child = new GameObject(name).transform;
            child.SetParent(parent, false);
        }
        return child;
    }

    #endregion
}
