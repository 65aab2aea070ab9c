/*
 * Shows a fund event gated by VIP level: a banner with a buy button, a help button, a countdown,
 * and a pooled list of one row per reward level. Initial first clears the previous state, then
 * stores the event type and id, fills the title and banner, and spawns an Event_GrowFunds_OneSlot
 * for each key in the data list. Each row gets a reference to this component so it can call back
 * into it. Event data is read through GameAPI on each access, so edits made in callbacks
 * (is_opened, receiving_status) show up in later reads here and in the rows. Buying goes through a
 * confirm dialog, a local quartz check and a server request, then updates statuses locally and
 * refreshes every row. Update polls the end time each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using CLASS;
using APIClass;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;

public class Event_GrowFunds : MonoBehaviour,IReset,IInitial
{
    /// <summary>
    /// Template passed to the pool when spawning each level row.
    /// </summary>
    public GameObject eventGrowFundsOneSlotObj;
    public GameObject bannerConfirmBtnObj;
    public GameObject helpBtnObj;
    public Image bannerImage;
    public Text titleText;

    public GameObject reachedVIPObj;
    public GameObject notReachVIPObj;

    public Text remainingTimeText;

    EVENT_TYPE eventType;
    string eventId;

    /// <summary>
    /// Rows spawned by CreateOneSlotObjsAndSetInfo, pooled under the tag below; Reset returns them
    /// all to the pool.
    /// </summary>
    List<GameObject> m_EventGrowFundsObjList = new List<GameObject>();
    string EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG = "EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG";

    #region Get Data

    /// <summary>
    /// Read from GameAPI on every access rather than kept in a field, so the banner, rows and
    /// countdown all see the same current object.
    /// </summary>
    Event_Get_Activity_Vip_Lv_List growFundsData
    {
        get
        {
            return GameAPI.GetInstance.GetEvent_Get_Activity_Vip_Lv_List();
        }
    }

    #endregion

    #region UnityMSG
    void Awake()
    {
        RegisterBtnsEvent();
    }

    #endregion

    #region Button
    void RegisterBtnsEvent()
    {
        //Button
        EventListener.Get(bannerConfirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// One handler serves both buttons and picks its branch by comparing the clicked object with
    /// the stored references.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == bannerConfirmBtnObj)
        {
            AudioManager.GetInstance.PlayEffect("sys_ui_con02");

            // VIP gate, for example vip_level 3 against viplv 5 gives false, so the else branch
            // opens the IAP main panel instead of the purchase dialog.
            bool reachedVip = GameAPI.GetInstance.GetPlayer_Me().user_data.vip_level >= growFundsData.viplv;

            if (reachedVip)
            {
                // When the fund is already opened, the click only plays the sound.
                if (!growFundsData.is_opened)
                {
                    // sum_payable is wrapped in a color tag and inserted into the localized
                    // confirm text.
                    string textContent = string.Format(Localization.GetString("041000100"), "<color=#60fdfbff>" + growFundsData.sum_payable + "</color>");

                    UnityAction cancelCallback = () =>
                    {
                        AudioManager.GetInstance.PlayEffect("sys_ui_clo");
                    };


                    UnityAction confirmCallback = () =>
                    {
                        AudioManager.GetInstance.PlayEffect("sys_ui_con02");

                        // Quartz is compared on the client before any request; with too little, a
                        // message of type GotoBuyQuartz is shown and no request is sent.
                        int playerQuartz = DataManager.GetInstance.GetPlayerTotalQuartz();
                        int costQuartz = growFundsData.sum_payable;

                        if (playerQuartz >= costQuartz)
                        {
                            GameAPI.GetInstance.Event_Check_Activity_Vip_Iap(eventId, (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    // Runs only when the request succeeds; is_opened is set
                                    // locally and SetBanner(false) repaints the button without
                                    // downloading the banner again.
                                    growFundsData.is_opened = true;

                                    SetBanner(false);

                                    foreach (string key in GameAPI.GetInstance.GetEvent_Get_Activity_Vip_Lv_List().list.data_Dict.Keys)
                                    {
                                        var notReceivedGrowFundsData = GameAPI.GetInstance.GetEvent_Get_Activity_Vip_Lv_List().list.GetData(key);

                                        // Levels with status 2 that the player's level already
                                        // reaches are moved to status 1, e.g. player level 30: a
                                        // row at lv 25 goes from 2 to 1, a row at lv 40 stays 2.
                                        if (notReceivedGrowFundsData.receiving_status == 2 && GameAPI.GetInstance.GetPlayer_Me().user_data.level >= notReceivedGrowFundsData.lv)
                                        {
                                            notReceivedGrowFundsData.receiving_status = 1;
                                        }
                                    }

                                    // Rows repaint their buttons from the updated data, so the
                                    // panel does not need a full Initial after buying.
                                    foreach (GameObject oneSlotObj in m_EventGrowFundsObjList)
                                    {
                                        oneSlotObj.GetComponent<Event_GrowFunds_OneSlot>().RefreshButtonStatusAndEffect();
                                    }
                                }
                            });
                        }
                        else
                        {
                            PanelManager.GetInstance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                        }
                    };

                    // The dialog shows the cost text; the callbacks above run only when the player
                    // confirms or cancels.
                    PanelManager.GetInstance.ShowCommonMessage(Localization.GetString("016000012"), textContent, confirmCallback, cancelCallback);
                }
            }
            else
            {
                PanelManager.GetInstance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
                PanelManager.GetInstance.ShowPanel(GamePanelType.IAP);
            }
        }
        else if (clickedObj == helpBtnObj)
        {
            AudioManager.GetInstance.PlayEffect("sys_ui_con02");

            PanelManager.GetInstance.SetPopPanelInfo(PopPanelType.Information, growFundsData.help);
            PanelManager.GetInstance.ShowPopPanel(PopPanelType.Information);
        }
    }

    #endregion

    #region Override Function
    /// <summary>
    /// The banner is hidden with alpha 0 until the next download finishes and sets it back to 1.
    /// </summary>
    public void Reset()
    {
        bannerImage.sprite = null;
        bannerImage.transform.SetAlpha(0);

        PoolManager.GetInstance.DespawnList(EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG, m_EventGrowFundsObjList);
    }

    /// <summary>
    /// Order matters: the rows need eventType and eventId from CalculateData, and Reset must first
    /// despawn the old rows so they are not listed twice.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();

        CalculateData(data);

        SetTitle();

        SetBanner(true);

        CreateOneSlotObjsAndSetInfo();
    }
    #endregion

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (string key in growFundsData.list.data_Dict.Keys)
        {
            GameObject oneSlotObj = PoolManager.GetInstance.SpawnInList(EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG, eventGrowFundsOneSlotObj, m_EventGrowFundsObjList);
            // Passes this component so the row can call CheckAllLvRewardReceived after a claim.
            oneSlotObj.GetComponent<Event_GrowFunds_OneSlot>().SetInfo(eventType, eventId, key, gameObject.GetComponent<Event_GrowFunds>());
            oneSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// Expects data[0] to be an EVENT_TYPE and data[1] the event id; an array with fewer than two
    /// elements throws IndexOutOfRangeException.
    /// </summary>
    void CalculateData(params object[] data)
    {
        eventType = (EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1]);
    }

    /// <summary>
    /// firstIn true also downloads the banner image; false only updates the VIP blocks and the
    /// button label and tint.
    /// </summary>
    void SetBanner(bool firstIn = true)
    {
        bool reachedVip = GameAPI.GetInstance.GetPlayer_Me().user_data.vip_level >= growFundsData.viplv;

        if (firstIn)
            DownloadManager.GetInstance.DownloadPictureAsSpriteFromUrl(growFundsData.img_url, bannerImage, () =>
            {
                bannerImage.transform.SetAlpha(1);
            });

        reachedVIPObj.SetActive(reachedVip);
        notReachVIPObj.SetActive(!reachedVip);

        if (reachedVip)
        {

            if (growFundsData.is_opened)
            {
                // Bought state: the label changes and the button is tinted gray.
                bannerConfirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("026000012");
                bannerConfirmBtnObj.transform.SetColor(Color.gray);
            }
            else
            {
                bannerConfirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("016000007");
                bannerConfirmBtnObj.transform.SetColor(Color.white);
            }

            reachedVIPObj.GetComponent<Text>("Title_Text").text = Localization.GetString("041000099");
            // viplv is padded to two digits, e.g. 5 becomes "05" and 12 stays "12".
            reachedVIPObj.GetComponent<Text>("Value_Text").text = Localization.GetString("001000025") + " " + growFundsData.viplv.ToString("00");
        }
        else
        {
            bannerConfirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000079");
            bannerConfirmBtnObj.transform.SetColor(Color.white);

            notReachVIPObj.GetComponent<Text>("Recharge/Title_Text").text = Localization.GetString("001000014");
            // The quartz value is shown as the string it arrives as.
            notReachVIPObj.GetComponent<Text>("Recharge/Value_Text").text = growFundsData.quartz;

            notReachVIPObj.GetComponent<Text>("Upgrade/Title_Text").text = Localization.GetString("001000015");
            notReachVIPObj.GetComponent<Text>("Upgrade/Value_Text").text = Localization.GetString("001000025") + " " + growFundsData.viplv.ToString("00");
        }
    }

    void SetTitle()
    {
        titleText.text = Localization.GetString(growFundsData.title);
    }

    #region Time Left
    void Update()
    {
        CheckTimeLeft();
    }
    void CheckTimeLeft()
    {
        if (growFundsData != null)
        {
            // An end_at of 0 means no countdown, and the remaining-time text is left unchanged.
            if (growFundsData.end_at != 0)
            {
                CLASS.TimeLeftInfo tli = GameManager.GetInstance.CheckTimeLeft(growFundsData.end_at);

                // When time is up, the Event_Main panel rebuilds its tabs with this event id
                // instead of updating the text.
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

    /// <summary>
    /// Returns false at the first level whose status is not 3; only when every level is 3, or the
    /// list is empty, does it rebuild the Event_Main tabs and return true.
    /// </summary>
    public bool CheckAllLvRewardReceived()
    {
        foreach (string key in growFundsData.list.data_Dict.Keys)
        {
            Event_Get_Activity_Vip_Lv_List.List singleLvData = growFundsData.list.GetData(key);

            if (singleLvData.receiving_status != 3)
            {
                return false;
            }
        }

        Event_Main script = PanelManager.GetInstance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main);
        string id = eventId;
        script.ResetTabs(false, id);

        return true;
    }
}
