/*
 * Shows the one-time-purchase event board. Event_Main calls Initial with the event type and id
 * after the cost reward list has come back. The board reads that cached list, downloads its banner
 * and spawns one pooled slot per reward, passing each slot this board. Each frame it updates the
 * countdown, and once time runs out it asks Event_Main to rebuild the tabs without this event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ElneRo;

public class Event_OneTimesPurchase : MonoBehaviour, IReset, IInitial {
    public GameObject eventOneTimesPurchaseOneSlotObj,
                      gotoPurchaseBtnObj,
                      helpBtnObj;
    public Image bannerImage;
    public Text titleText,
                hintText,
                gotoPurchaseText,
                remainingTimeText;

    /// <summary>
    /// Holds the slots spawned for the current data. Reset despawns them all, so Initial rebuilds
    /// from empty.
    /// </summary>
    private List<GameObject> m_EventOneTimesPurchaseObjList = new List<GameObject>();
    private readonly string EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Set by CalculateData. It stays null until the first Initial, which keeps CheckTimeLeft idle.
    /// </summary>
    private APIClass.Event_Get_Cost_Reward_List.Single_Cost_Activity_Data oneTimesPurchaseData;
    private ENUM.EVENT_TYPE eventType;
    private string eventId;

    private void Awake() {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent() {
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// The purchase button opens the IAP panel on its main IAP page. The help button shows this
    /// event's help text in an information popup.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj) {                                                                                    // 監聽到點擊按鈕的功能在這
        if (clickedObj == gotoPurchaseBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        } else if (clickedObj == helpBtnObj) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, oneTimesPurchaseData.help);                                // 設定一般訊息tip的文字在popup_info
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);                                                             // 並顯示該一般訊息
        }
    }

    public void Reset() {
        bannerImage.sprite = null;
        // The banner stays hidden until the next download completes and SetBanner's callback shows
        // it.
        Utility.SetAlpha(bannerImage.transform, 0f);
        PoolManager.Instance.DespawnList(EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG, m_EventOneTimesPurchaseObjList);
    }

    /// <summary>
    /// Reset runs first so slots from a previous event do not remain.
    /// </summary>
    public void Initial(params object[] data) {
        Reset();
        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    private void CreateOneSlotObjsAndSetInfo() {
        foreach (var rewardDataKey in oneTimesPurchaseData.activity_reward_list.data_Dict.Keys) {
            GameObject targetObj = PoolManager.Instance.SpawnInList(EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG, eventOneTimesPurchaseOneSlotObj, m_EventOneTimesPurchaseObjList);
            targetObj.GetComponent<Event_OneTimesPurchase_OneSlot>().SetInfo(eventType, eventId, rewardDataKey, gameObject.GetComponent<Event_OneTimesPurchase>());
            targetObj.SetActive(true);
        }
    }

    private void CalculateData(params object[] data) {
        // data[0] is the event type and data[1] the event id, the order Event_Main passes them in.
        eventType = (ENUM.EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1]);
        oneTimesPurchaseData = GameAPI.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data;
    }

    private void SetBanner() {
        titleText.text = Localization.GetString(oneTimesPurchaseData.banner_title);
        DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(oneTimesPurchaseData.activity_img_url, bannerImage, () => {
            Utility.SetAlpha(bannerImage.transform, 1f);
        });
    }
        
    private void SetUILocalizationLabel() {
        hintText.text = Localization.GetString("041000016");
        gotoPurchaseText.text = Localization.GetString("041000014");
    }

    private void Update() {
        CheckTimeLeft();
    }

    /// <summary>
    /// Orders slots by receiving_status first and amount second by folding both into one key. For
    /// example, status 1 with amount 500 gives 10000500, and status 0 with amount 9000 gives 9000,
    /// so the second comes first. Sibling indices are then set in list order so the layout follows
    /// the sort.
    /// </summary>
    public void ReSortOneSlot() {
        m_EventOneTimesPurchaseObjList.Sort((frontObj, secondObj) => (frontObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.amount)
                .CompareTo(secondObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.amount));
        int index = 0;
        foreach (var obj in m_EventOneTimesPurchaseObjList) {
            obj.transform.SetSiblingIndex(index);
            index++;
        }
    }

    private void CheckTimeLeft() {
        // An end time of 0 means no countdown is run.
        if (oneTimesPurchaseData != null && oneTimesPurchaseData.activity_end_at != 0) {
            CLASS.TimeLeftInfo info = GameManager.Instance.CheckTimeLeft(oneTimesPurchaseData.activity_end_at, true);
            // On timeout, the event id goes to ResetTabs with reGetData false. The tabs are then
            // rebuilt from the cached list, with this id removed if it passes StringCheck.
            if (info.timeOut) {
                Event_Main panelScript = PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
                var thisEventId = eventId;
                panelScript.ResetTabs(false, thisEventId);
            } else {
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), info.displayString);
            }
        }
    }
}
