/*
 * Shows an item exchange event: a downloaded banner, a help button, a countdown, and a pooled list
 * with one Event_ItemExchange_OneSlot per key in activity_reward_list. CalculateData stores the
 * exchange data in a field during Initial, and help, countdown and row creation all read that
 * field. Awake writes localized labels onto the row template object. RefreshOneSlotUI lets the
 * rows be redrawn without running Initial again.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using CLASS;
using APIClass;
using UnityEngine.UI;
using ENUM;

public class Event_ItemExchange : MonoBehaviour,IReset,IInitial
{
    public GameObject eventItemExchangeOneSlotObj;
    public Image bannerImage;

    public GameObject helpBtnObj;

    public Text remainingTimeText;

    /// <summary>
    /// Set in CalculateData; null until the first Initial, which CheckTimeLeft guards against.
    /// </summary>
    Event_Get_Exchange_List.Exchange_Activity_Data exchangeActivityData;

    EVENT_TYPE eventType;
    string eventId;

    List<GameObject> m_eventItemExchangeObjList = new List<GameObject>();
    string EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG = "EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG";

    #region UnityMsg
    void Awake()
    {
        SetUILocalizationLabel();


        // Only the help button is registered here; the exchange buttons are on the row template.
        EventListener.Get(helpBtnObj).onClick = ClickHelp;
    }
    #endregion

    #region Button
    public void ClickHelp(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            AudioManager.GetInstance.PlayEffect("sys_ui_con02");

            PanelManager.GetInstance.SetPopPanelInfo(PopPanelType.Information, exchangeActivityData.help);
            PanelManager.GetInstance.ShowPopPanel(PopPanelType.Information);
        }
    }

    #endregion

    #region Override Function
    public void Reset()
    {
        bannerImage.sprite = null;
        bannerImage.transform.SetAlpha(0);

        PoolManager.GetInstance.DespawnList(EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG, m_eventItemExchangeObjList);
    }

    /// <summary>
    /// Same order as the other event panels: clear, store data, banner, rows.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();

        CalculateData(data);

        SetBanner();

        CreateOneSlotObjsAndSetInfo();
    }
    #endregion

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (string key in exchangeActivityData.activity_reward_list.data_Dict.Keys)
        {
            GameObject oneSlotObj = PoolManager.GetInstance.SpawnInList(EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG, eventItemExchangeOneSlotObj, m_eventItemExchangeObjList);
            oneSlotObj.GetComponent<Event_ItemExchange_OneSlot>().SetInfo(eventType, eventId, key, gameObject.GetComponent<Event_ItemExchange>());
            oneSlotObj.SetActive(true);
        }
    }

    void CalculateData(params object[] data)
    {
        eventType = (EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1]);

        // The exchange data is fetched again on each Initial.
        exchangeActivityData = GameAPI.GetInstance.GetEvent_Get_Exchange_List().exchange_activity_data;
    }

    void SetBanner()
    {
        DownloadManager.GetInstance.DownloadPictureAsSpriteFromUrl(exchangeActivityData.activity_img_url, bannerImage, () =>
        {
            bannerImage.transform.SetAlpha(1);
        });
    }

    void SetUILocalizationLabel()
    {
        eventItemExchangeOneSlotObj.GetComponent<Text>("Exchange/ExchangeCompleted/Text").text = Localization.GetString("018000003");
        // Same localized format with counts 1 and 10 for the two exchange buttons.
        eventItemExchangeOneSlotObj.GetComponent<Text>("Exchange/OneTimeBtn/Text").text = string.Format(Localization.GetString("018000002"), 1);
        eventItemExchangeOneSlotObj.GetComponent<Text>("Exchange/TenTimeBtn/Text").text = string.Format(Localization.GetString("018000002"), 10);
    }

    #region Time Left
    void Update()
    {
        CheckTimeLeft();
    }
    void CheckTimeLeft()
    {
        // Skips frames before the first Initial, when no data is stored yet.
        if(exchangeActivityData != null)
        {
            if (exchangeActivityData.activity_end_at != 0)
            {
                CLASS.TimeLeftInfo tli = GameManager.GetInstance.CheckTimeLeft(exchangeActivityData.activity_end_at);

                if (tli.timeOut)
                {
                    Event_Main script = PanelManager.GetInstance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main);
                    string id = eventId;
                    script.ResetTabs(false, id);
                }
                else
                {
                    remainingTimeText.text = string.Format(Localization.GetString("041000001"), tli.displayString);
                }
            }
        }
    }
    #endregion

    #region OneSlot
    /// <summary>
    /// Calls RefreshUI(true) on every row currently spawned by this panel.
    /// </summary>
    public void RefreshOneSlotUI()
    {
        foreach (GameObject oneSlot in m_eventItemExchangeObjList)
        {
            oneSlot.GetComponent<Event_ItemExchange_OneSlot>().RefreshUI(true);
        }
    }
    #endregion
}
