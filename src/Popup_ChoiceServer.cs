/*
 * Shows the server-choice pop-up, with one pooled slot per entry in the server list data and a
 * fixed slot for the last-login server. In() first returns the old slots to the pool, then spawns
 * and fills new ones, fills the last-login slot and status labels, and only then calls base.In().
 * OnIn resets the scroll to the top and turns scrolling back on. OnOut returns every slot to the
 * pool. The close button plays a sound and closes this pop-up.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ChoiceServer : GamePanel
{
    public GameObject closeBtn;
    public Text titleText;
    public Text lastLoginText, recommandText;
    public GameObject lastServer;
    public GameObject server_obj;
    public Text serverStatusText_0, serverStatusText_1, serverStatusText_2;
    public ScrollRect scrollRect;

    /// <summary>
    /// The same tag is passed to every spawn and despawn call, so slots return to and come from one
    /// pool.
    /// </summary>
    readonly string SERVER_ONE_SLOT_OBJ_TAG = "SERVER_ONE_SLOT_OBJ_TAG";

    /// <summary>
    /// Holds the slots spawned by this panel so they can all be despawned together.
    /// </summary>
    List<GameObject> m_ServerObjList = new List<GameObject>();

    void Start()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    void RegisterBtnEvent()
    {
        EventListener.Get(closeBtn).onClick += onClickFunc;
    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("017000014");
        lastLoginText.text = Localization.GetString("017000015");
        recommandText.text = Localization.GetString("017000016");
    }

    public override void In()
    {
        // Scrolling stays off while slots are rebuilt; OnIn moves it to the top and turns it back
        // on.
        scrollRect.enabled = false;
        PopulateRecommandServerListAndSetInfo();
        SetLastLoginServerInfo();
        SetStatusText();
        base.In();
    }

    protected override void OnIn()
    {
        // A normalized vertical position of 1 is the top of the content.
        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.enabled = true;
    }

    protected override void OnOut()
    {
        // The slots go back to the pool on close, so the next In reuses them.
        PoolManager.Instance.DespawnList(SERVER_ONE_SLOT_OBJ_TAG, m_ServerObjList);
    }

    void SetStatusText()
    {
        string placeHolderTextKey = "017000006";
        serverStatusText_0.text = Localization.GetString(placeHolderTextKey);
        placeHolderTextKey = "017000007";
        serverStatusText_1.text = Localization.GetString(placeHolderTextKey);
        placeHolderTextKey = "017000008";
        serverStatusText_2.text = Localization.GetString(placeHolderTextKey);
    }

    void SetLastLoginServerInfo()
    {
        // If the last-login dictionary is empty, the loop never runs and SetInfo gets an empty
        // key.
        string serverKey = string.Empty;
        Dictionary<string, object>.KeyCollection i_serverLIst = GameAPI.Instance.GetServer_List().server_last_login.data_Dict.Keys;
        // Only the first key in enumeration order is used, then the loop breaks.
        foreach(string i_serverKey in i_serverLIst)
        {
            serverKey = i_serverKey;
            break;
        }
        lastServer.GetComponent<ServerControl>().SetInfo(serverKey);
    }

    void PopulateRecommandServerListAndSetInfo()
    {
        // Old slots are cleared first, so calling In again does not stack duplicate rows.
        PoolManager.Instance.DespawnList(SERVER_ONE_SLOT_OBJ_TAG, m_ServerObjList);

        Dictionary<string, object>.KeyCollection i_recommandServerList = GameAPI.Instance.GetServer_List().server_list_data.data_Dict.Keys;

        // One slot per key, so a list with three keys gives three slots.
        foreach(string i_serverKey in i_recommandServerList)
        {
            GameObject i_spawnGO = PoolManager.Instance.SpawnInList(SERVER_ONE_SLOT_OBJ_TAG, server_obj, m_ServerObjList);
            i_spawnGO.GetComponent<ServerControl>().SetInfo(i_serverKey);
            i_spawnGO.SetActive(true);
        }
    }

    void onClickFunc(GameObject btn)
    {
        if (btn == closeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceServer);
        }
    }
}
