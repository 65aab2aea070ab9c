/*
 * Shows a time-limited shop event page: a downloaded banner, a title, a help popup, a live
 * countdown and one pooled purchase slot for each entry in the shop's reward list. Initial resets
 * the page, reads the event type and id from its arguments and takes the shop data from GameAPI's
 * sale-list response, then builds the banner and the slots in that order. Update checks the end
 * time every frame and asks the main event panel to reset its tabs once that time is reached.
 */
using APIClass;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CLASS;
using ENUM;

public class Event_TimeLimitShop : MonoBehaviour, IReset, IInitial
{
    public GameObject eventTimeLimitShopOneSlotObj;
    public GameObject helpBtnObj;
    public Image bannerImage;
    public Text titleText;
    public Text remainingTimeText;

    APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data timeLimitShopData;

    EVENT_TYPE eventType;
    string eventId;

    List<GameObject> m_EventTimeLimitShopObjList = new List<GameObject>();

    private readonly string EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG";

    #region UI Control

    private void Awake()
    {
        RegisterBtnsEvent();
    }

    #region 按鈕註冊
    void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }
    #endregion

    #region 按扭的事件
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, timeLimitShopData.help);
            PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }
    #endregion
    
    #endregion
    public void Reset()
    {
        // The banner is hidden at alpha 0 until the next download finishes, so a previous event's
        // picture is not shown in the meantime.
        bannerImage.sprite = null;
        bannerImage.transform.SetAlpha(0);
        PoolManager.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG, m_EventTimeLimitShopObjList);
    }

    /// <summary>
    /// data[0] must be an EVENT_TYPE and data[1] the event id.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();
        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach(var data in timeLimitShopData.activity_reward_list.data_Dict)
        {
            GameObject spawnObject = PoolManager.Instance.SpawnInList(EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG, eventTimeLimitShopOneSlotObj, m_EventTimeLimitShopObjList);
            // A pooled slot may keep its lowered sold-out button position, so the template's
            // position is restored before SetInfo records it as the slot's base position.
            spawnObject.transform.Find("ConfirmButton").localPosition = eventTimeLimitShopOneSlotObj.transform.Find("ConfirmButton").localPosition;
            spawnObject.GetComponent<Event_TimeLimitShop_OneSlot>().SetInfo(eventType, eventId, data.Key);
            spawnObject.SetActive(true);
        }
    }

    void CalculateData(params object[] data)
    {
        eventType = (EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1], string.Empty);
        timeLimitShopData = GameAPI.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data;
    }

    void SetBanner()
    {
        titleText.text = Localization.GetString(timeLimitShopData.banner_title);
        DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(timeLimitShopData.activity_img_url, bannerImage, () =>
        {
            bannerImage.transform.SetAlpha(1);
        });
    }

    private void Update()
    {
        CheckTimeLeft();
    }
    void CheckTimeLeft()
    {
        // Missing data or an end time of 0 skips the countdown.
        if (timeLimitShopData != null && timeLimitShopData.activity_end_at != 0)
        {
            TimeLeftInfo timeLeftInfo = GameManager.Instance.CheckTimeLeft(timeLimitShopData.activity_end_at);
            if (timeLeftInfo.timeOut)
            {
                // Once time runs out, the main event panel rebuilds its tabs for this event
                // instead of showing a countdown.
                PanelManager.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).ResetTabs(false, eventId);
            }
            else
            {
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
            }
        }
    }
}
