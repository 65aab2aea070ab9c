/*
 * Builds an event panel with one tab per purchase grade and one row per day under the selected
 * grade, all read from the continuous-trade list that GameAPI holds. Initial needs the event type
 * in data[0] and the event id in data[1]. It returns pooled tabs and rows, swaps in the event's
 * own title, spawns the tabs and selects the first grade key. Tab clicks and the help button share
 * OnClickFunction; ChangeTab restyles the old and new tab and respawns the day rows. Each row
 * calls RefreshTabRedPoint after a claim so the tab's red dot can be hidden.
 */
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public partial class Event_ContinuousPurchase : MonoBehaviour, ElneRo.IReset, ElneRo.IInitial
{
    public GameObject eventMainTitleNodeObj;

    public GameObject titleNodeObj;
    public Text titleText;

    public GameObject eventContinuousPurchaseOneSlotObj;
    private List<GameObject> m_EventContinuousPurchaseObjList = new List<GameObject>();
    private readonly string EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG";

    public GameObject eventContinuousPurchaseTabObj;
    private List<GameObject> m_EventContinuousPurchaseTabObjList = new List<GameObject>();
    private readonly string EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG = "EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG";

    public GameObject helpBtnObj;

    /// <summary>
    /// eventType and eventId are only passed on to each day row.
    /// </summary>
    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    /// <summary>
    /// Empty means no tab is selected yet, so the first ChangeTab after Reset always restyles and
    /// respawns.
    /// </summary>
    private string lastClickedTabName = string.Empty;

    /// <summary>
    /// Read through GameAPI on every access, so flags changed on the shared data, such as spot, are
    /// seen at once.
    /// </summary>
    private APIClass.Event_Get_Continuous_Trade_List continuousPurchaseData => GameAPI.Instance.GetEvent_Get_Continuous_Trade_List();


    private void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        // Only the help button is wired here; each tab gets the same handler when it is spawned.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    #region OnClick 事件
    public void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");

        // A click is treated as a tab click when the object's parent is named "Tabs", and the
        // tab's name is its grade key; this test runs before the help-button check.
        if (clickedObj.transform.parent.name == "Tabs")
        {
            ChangeTab(clickedObj.name);
        }
        else if (clickedObj == helpBtnObj)
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, continuousPurchaseData.help);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
    #endregion

    #region Reset/Initial
    public void Reset()
    {
        lastClickedTabName = string.Empty;
        eventMainTitleNodeObj.SetActive(true);

        titleNodeObj.SetActive(false);

        // Returns tabs and rows to the pool, so a second Initial starts from empty lists.
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG, m_EventContinuousPurchaseTabObjList);
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG, m_EventContinuousPurchaseObjList);
    }

    public void Initial(params object[] data)
    {
        Reset();

        CalculateData(data);

        SetTitle();

        CreateTabObjsAndSetInfo();

        // Tabs must exist before this call so ChangeTab can style one; LINQ First throws if the
        // list has no grade keys.
        ChangeTab(continuousPurchaseData.list.data_Dict.Keys.First());
    }

    private void ChangeTab(string purchaseGradeKey)
    {
        // Clicking the tab that is already selected keeps the current rows instead of respawning
        // them.
        if (lastClickedTabName == purchaseGradeKey)
            return;

        // One pass restores the previous tab to the unselected look that CreateTabObjsAndSetInfo
        // gives new tabs, and gives the chosen tab the selected look.
        foreach (GameObject tab in m_EventContinuousPurchaseTabObjList)
        {
            if (tab.name == lastClickedTabName)
            {
                tab.GetComponent<Text>("Text").color = Utility.HexToColor("#d8ab93");
                tab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite("common_tab_vertical01");
            }

            if (tab.name == purchaseGradeKey)
            {
                tab.GetComponent<Text>("Text").color = Utility.HexToColor("#faf8d9");
                tab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite("common_tab_vertical02");
            }
        }

        CreateOneSlotObjsAndSetInfo(purchaseGradeKey);
        // Stored only after the rows are rebuilt; the next call uses it to find the tab to
        // restore.
        lastClickedTabName = purchaseGradeKey;
    }
    private void CreateTabObjsAndSetInfo()
    {
        foreach (string purchaseGradeKey in continuousPurchaseData.list.data_Dict.Keys)
        {
            GameObject tabObj = PoolManager.Instance.SpawnInList(EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG, eventContinuousPurchaseTabObj, m_EventContinuousPurchaseTabObjList);

            EventListener.Get(tabObj).onClick = OnClickFunction;

            // The grade key as name is what ChangeTab, OnClickFunction and RefreshTabRedPoint
            // match on.
            tabObj.name = purchaseGradeKey;

            // The red dot follows the grade's spot flag from the server data.
            tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(continuousPurchaseData.list.GetData(purchaseGradeKey).spot);
            tabObj.GetComponent<Text>("Text").text = string.Format(Localization.GetString("041000065"), purchaseGradeKey);
            tabObj.GetComponent<Text>("Text").color = Utility.HexToColor("#d8ab93");
            tabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite("common_tab_vertical01");
            tabObj.SetActive(true);
        }
    }

    private void SetTitle()
    {
        eventMainTitleNodeObj.SetActive(false);
        titleNodeObj.SetActive(true);

        SetUILocalizationLabel();
    }

    private void CreateOneSlotObjsAndSetInfo(string purchaseGradeKey)
    {
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG, m_EventContinuousPurchaseObjList);

        // dayIndex is the 0-based position in the day keys' order; the third key gets 2, which the
        // row uses to index amount and to compare with the open-day count.
        int dayIndex = 0;
        foreach (string activityKey in continuousPurchaseData.list.GetData(purchaseGradeKey).day.data_Dict.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG, eventContinuousPurchaseOneSlotObj, m_EventContinuousPurchaseObjList);
            obj.GetComponent<Event_ContinuousPurchase_OneSlot>().SetInfo(eventType, eventId, activityKey, this.gameObject.GetComponent<Event_ContinuousPurchase>(), dayIndex, purchaseGradeKey);
            obj.SetActive(true);

            dayIndex++;
        }
    }

    private void CalculateData(params object[] data)
    {
        // data[0] must cast to EVENT_TYPE; data[1] goes through LoadString with an empty fallback.
        eventType = (ENUM.EVENT_TYPE)data[0];

        eventId = Utility.LoadString(data[1], string.Empty);
    }
    #endregion

    #region UI操作
    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString(continuousPurchaseData.title);
    }
    #endregion

    #region 功能方法
    public void RefreshTabRedPoint()
    {
        foreach (var tab in m_EventContinuousPurchaseTabObjList)
        {
            // Only dots that are shown are checked; this method can hide a dot but never turns one
            // back on.
            if (tab.transform.Find("RedPoint_Image").gameObject.activeSelf == false)
                continue;

            bool hasreceiveCanReceive = false;
            foreach (string dayKey in continuousPurchaseData.list.GetData(tab.name).day.data_Dict.Keys)
            {
                // Status 1 marks a claimable day, so one such day keeps the dot shown.
                if (continuousPurchaseData.list.GetData(tab.name).day.GetData(dayKey).receiving_status == 1)
                {
                    hasreceiveCanReceive = true;
                    break;
                }
            }
            if (hasreceiveCanReceive == false)
            {
                // Clearing spot on the shared data keeps the dot hidden when the tabs are rebuilt
                // later.
                continuousPurchaseData.list.GetData(tab.name).spot = false;
                tab.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
        }
    }
    #endregion
}
