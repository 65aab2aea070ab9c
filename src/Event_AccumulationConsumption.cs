/*
 * Shows an accumulated-consumption event panel. Initial takes an event type and id, clears earlier
 * content, loads the reward data from GameAPI, fills the banner, and spawns one pooled slot per
 * reward key. Each slot is handed this component, and ReSortOneSlot reorders the slots in the list
 * and in the hierarchy. Update checks the end time every frame: it refreshes the countdown text,
 * or asks the event main panel to reset its tabs once time is out.
 */
using APIClass;
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_AccumulationConsumption : MonoBehaviour, IReset, IInitial
{
    public GameObject eventAccumulationConsumptionOneSlotObj;

    public GameObject gotoPurchaseBtnObj;
    public GameObject helpBtnObj;

    public Image bannerImage;

    public Text titleText;
    public Text accumulateQuartzCostTitleText;
    public Text accumulateQuartzCostValueText;
    public Text gotoPurchaseText;
    public Text remainingTimeText;

    /// <summary>
    /// Pool key shared by Reset and CreateOneSlotObjsAndSetInfo, so despawned slots can be reused
    /// by the next Initial.
    /// </summary>
    readonly string EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG = "EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG";

    private Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data accumulationConsumptionData;
    private ENUM.EVENT_TYPE eventType;
    private string eventId;

    /// <summary>
    /// Holds every slot spawned for this panel; Reset despawns this list and ReSortOneSlot orders
    /// it.
    /// </summary>
    List<GameObject> m_EventAccumulationConsumptionObjList = new List<GameObject>();

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == gotoPurchaseBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
        else if (clickedObj == helpBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // Reads help text from the data loaded in Initial, so the help button expects Initial
            // to have run.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { accumulationConsumptionData.help });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }


    #region InterfaceImplementation

    public void Reset()
    {
        bannerImage.sprite = null;
        // The banner stays invisible until the download callback in SetBanner sets alpha back to
        // 1.
        bannerImage.transform.SetAlpha(0);

        PoolManager.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG, m_EventAccumulationConsumptionObjList);
    }

    public void Initial(params object[] data)
    {
        // Reset runs first so slots from an earlier event are despawned before new ones join the
        // same list.
        Reset();

        // CalculateData must come before SetBanner and slot creation, because both read the data
        // it loads.
        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    #endregion


    #region PrivateMethod

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (string key in accumulationConsumptionData.activity_reward_list.data_Dict.Keys)
        {
            GameObject eventAccumulationConsumptionOneSlotObj = PoolManager.Instance.SpawnInList(EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG, this.eventAccumulationConsumptionOneSlotObj, m_EventAccumulationConsumptionObjList);
            eventAccumulationConsumptionOneSlotObj.GetComponent<Event_AccumulationConsumption_OneSlot>().SetInfo(eventType, eventId, key, gameObject.GetComponent<Event_AccumulationConsumption>());
            eventAccumulationConsumptionOneSlotObj.SetActive(true);
        }
    }

    void CalculateData(params object[] data)
    {
        // data[0] must be the event type and data[1] the event id.
        eventType = (ENUM.EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1]);
        accumulationConsumptionData = GameAPI.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data;
    }

    void SetBanner()
    {
        titleText.text = Localization.GetString(accumulationConsumptionData.banner_title);
        accumulateQuartzCostValueText.text = accumulationConsumptionData.sum_comsume_quantity.ToString();

        DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(accumulationConsumptionData.activity_img_url, bannerImage, () => bannerImage.transform.SetAlpha(1));
    }

    void SetUILocalizationLabel()
    {
        accumulateQuartzCostTitleText.text = Localization.GetString("041000013");
        gotoPurchaseText.text = Localization.GetString("041000014");
    }

    void Update()
    {
        CheckTimeLeft();
    }

    #endregion


    #region PublicMethod

    public void ReSortOneSlot()
    {
        // The sort key is receiving_status times 10,000,000 plus amount, so status outranks amount
        // while amounts stay below that multiplier. Status 0 with amount 3000 gives 3000 and sorts
        // before status 1 with amount 500, which gives 10000500. Within one status, smaller
        // amounts come first.
        m_EventAccumulationConsumptionObjList.Sort((frontObj, secondObj) => ((frontObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.amount).CompareTo((secondObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.amount))));
 
        int index = 0;
        // Makes each slot's sibling index match its list position, so the scene shows the sorted
        // order.
        foreach (GameObject obj in m_EventAccumulationConsumptionObjList)
        {
            obj.transform.SetSiblingIndex(index);
            index++;
        }
    }

    #endregion


    #region CheckTimeLeft

    private void CheckTimeLeft()
    {
        if (accumulationConsumptionData == null) return;
        // An end time of 0 skips both the countdown and the timeout check.
        if (accumulationConsumptionData.activity_end_at == 0) return;

        var timeInfo = GameManager.Instance.CheckTimeLeft(accumulationConsumptionData.activity_end_at, true);
        // While time is out, the event main panel's tabs are reset on every Update call; otherwise
        // the localized format receives the remaining-time string.
        if (timeInfo.timeOut)
        {
            Event_Main eventMain_script = PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
            eventMain_script.ResetTabs(false, eventId);
        }
        else
            remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeInfo.displayString);
    }

    #endregion
}
