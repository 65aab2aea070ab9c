/*
 * Popup that shows one mail's subject, sender, content, expiry countdown and attachments. SetInfo
 * must run first with the mail id as an int and the list row's GameObject. In then requests the
 * mail details, and only on success does it clear pooled items, mark an unread mail as read
 * locally, build the attachment pages and labels, and show the panel. Update drives the countdown
 * every frame, and when the countdown reaches zero the popup closes itself. The confirm button
 * either claims unclaimed attachments through Mail_Receive or simply closes. The close button and
 * the automatic close both refresh the originating row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ElneRo;

public class Popup_MailDetail : GamePanel {

    public GameObject subjectObj;
    public GameObject senderObj;
    public GameObject detailsObj;
    public GameObject attachmentObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject itemObj;
    public GameObject itemLayoutObj;
    public GameObject confirmBtn;
    public GameObject closeBtn;

    public Text reciprocalTimeText;
    public Text reciprocalTimeHintText;
    public Text mailContentText;

    public ScrollSnap itemSnap;

    /// <summary>
    /// This is the row that opened the popup. It is refreshed on close so its icons and unread dot
    /// match changes made here.
    /// </summary>
    private GameObject targetSlotObj;
    private APIClass.Mail_List.Mail_List_Data mailListData;
    private APIClass.Mail_Detail mailDetail;

    private int mailId;

    /// <summary>
    /// Seconds from expiry to now. The value is negative while time remains and is counted up
    /// toward zero by Update.
    /// </summary>
    private double reciprocalTime;
    private bool startCheckTime;
    /// <summary>
    /// Number of attachments per ScrollSnap page. Each group gets its own pooled layout object.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 7;

    private readonly string ITEM_LAYOUT_OBJ_TAG = "ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "ITEM_OBJ_TAG";

    /// <summary>
    /// These lists track spawned clones so Reset can return them to the pool by tag.
    /// </summary>
    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();


    void Awake() {

        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }


    void Update() {

        CheckReciprocalTime();
    }


    protected override void OnOut() {

        Reset();
    }


    private void SetUILocalizationLabel() {

        Utility.GetComponent<Text>(subjectObj, "Title_Text").text = Localization.GetString("005000035");
        Utility.GetComponent<Text>(senderObj, "Title_Text").text = Localization.GetString("005000036");

        reciprocalTimeHintText.text = Localization.GetString("005000039");
    }


    private void RegisterBtnsEvent() {

        EventListenerScroll.Get(closeBtn).onClick = OnClick;
        EventListenerScroll.Get(confirmBtn).onClick = OnClick;
        itemSnap.onPageChange += OnPageChange;
    }


    private void OnClick(GameObject go) {

        if ( go == closeBtn ) {

            AudioManager.Instance.PlayEffect("sys_ui_clo");

            // velocity refresh mail data UI
            targetSlotObj.GetComponent<Mail_OneSlot>().RefreshMailUI();
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MailDetail);
            // Reset stops the countdown and returns item clones to the pool. OnOut also calls it.
            Reset();
        }
        else if ( go == confirmBtn ) {

            AudioManager.Instance.PlayEffect("sys_ui_con02");

            CheckAttachmentReceiveStatus();
        }
    }


    public override void SetInfo( params object[] _data ) {

        // Both casts throw InvalidCastException for other types. Mail_OneSlot passes an int and
        // its own GameObject.
        mailId = (int)_data[0];
        targetSlotObj = (GameObject)_data[1];
        // The cache is keyed by string id, hence the ToString.
        mailListData = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.GetData( mailId.ToString() );
    }


    public override void In() {

        MonoBehaviourSingleton<GameAPI>.Instance.Mail_Detail(mailId,
            delegate( bool isSuccess, int errorCode, object userData ) {

                if ( isSuccess ) {

                    // Clones left from an earlier mail are cleared before new attachments are
                    // spawned.
                    Reset();
                    mailDetail = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Detail();

                    // Only the cached state changes here, and a mail already READ or RECEIVED
                    // keeps its state.
                    if ( mailListData.state == (int)ENUM.MailState.WAIT_READ )
                        mailListData.state = (int)ENUM.MailState.READ;

                    CheckAttachment();
                    SetTextLabel();
                    // base.In is skipped when the request fails, so no content is built without
                    // fresh details.
                    base.In();
                }

                return;

            });
    }


    private void Reset() {

        startCheckTime = false;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
    }


    private void OnPageChange( int page ) {

        // With a single page both arrows are hidden, because page 0 is also MaxPage - 1.
        leftArrowObj.SetActive(!(page == 0));
        rightArrowObj.SetActive(!(page == itemSnap.MaxPage - 1));
    }


    private void CheckReciprocalTime() {

        if ( startCheckTime ) {

            // Example: an expiry 2 hours ahead gives -7200, which shows green as 0 days, 2 hours
            // and 0 minutes. Under 300 seconds left turns the text red, and 300 to 3600 seconds
            // turns it yellow.
            if ( reciprocalTime < 0 ) {

                int totalSeconds = (int)Math.Abs(reciprocalTime);

                // red and yellow limit time
                if ( totalSeconds < 300 )
                    reciprocalTimeText.color = Color.red;
                else if ( totalSeconds <= 3600 )
                    reciprocalTimeText.color = Color.yellow;
                else
                    reciprocalTimeText.color = Color.green;

                // Example: 90061 seconds gives 1 day, the remaining 3661 gives 1 hour, and the
                // remaining 61 gives 1 minute. Leftover seconds are dropped.
                int days = totalSeconds / 86400;
                totalSeconds -= days * 60 * 60 * 24;

                int hours = totalSeconds / 60 / 60;
                totalSeconds -= hours * 60 * 60;

                int minutes = totalSeconds / 60;
                
                string timeLeft = string.Format( Localization.GetString("005000041"), days, hours, minutes );

                reciprocalTimeText.text = timeLeft;
                // Adding frame time moves the value toward zero without reading the clock again.
                reciprocalTime += Time.deltaTime;
            }

            else {

                //time is over
                reciprocalTimeText.color = Color.red;
                reciprocalTimeText.text = "0";
                // Clearing the flag stops further ticks before the popup closes.
                startCheckTime = false;

                CloseSelfPanelAndRefreshSlotUI();
            }
        }
    }


    private void SetReciprocalTime( int value ) {

        // An expired_at of 0 means no time limit. The countdown text and the hint's parent are
        // hidden, and the timer never starts.
        reciprocalTimeText.gameObject.SetActive(!(value == 0));
        reciprocalTimeHintText.transform.parent.gameObject.SetActive(!(value == 0));

        if ( value != 0 ) {

            startCheckTime = true;

            DateTime time = Utility.ReturnTimestamp(value);
            TimeSpan dateTimeSpan = DateTime.Now.Subtract(time);
            // Subtracting a future expiry from now gives a negative value, which matches the sign
            // CheckReciprocalTime expects.
            reciprocalTime = dateTimeSpan.TotalSeconds;
        }
    }


    private double GetTimeDifferencesInTimeSpanInSeconds( int value ) {

        DateTime time = Utility.ReturnTimestamp(value);
        TimeSpan dateTimeSpan = DateTime.Now.Subtract(time);
        return dateTimeSpan.TotalSeconds;
    }


    private string GetReciprocalTime() {

        // Example: 3725 seconds formats as 01:02:05. Hours are not wrapped into days.
        int totalSeconds = (int)Math.Abs(reciprocalTime);

        int hours = totalSeconds / 3600;
        totalSeconds -= hours * 60 * 60;

        int minutes = totalSeconds / 60;
        int seconds = totalSeconds % 60;

        return string.Format("{0:D2}", hours) + ":" + string.Format("{0:D2}", minutes) + ":" + string.Format("{0:D2}", seconds);
    }


    // receive mail attachment api
    private void CheckAttachmentReceiveStatus() {

        // A mail needs claiming only if it has attachments and is not yet RECEIVED; otherwise
        // confirm just closes the popup.
        bool isNotReceive = mailListData.is_attach && !(mailListData.state == (int)ENUM.MailState.RECEIVED);

        if ( isNotReceive ) {

            MonoBehaviourSingleton<GameAPI>.Instance.Mail_Receive(new int[] { mailId },
                    delegate( bool isSuccess, int errorCode, object userData ) {

                        if ( isSuccess ) {

                            // Marking RECEIVED on the cached entry makes the row grey and labelled
                            // once it is refreshed.
                            mailListData.state = (int)ENUM.MailState.RECEIVED;

                            // Save item data to player
                            foreach (APIClass.Mail_Receive.Receive_List item in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receive().receive_list) {

                                // Only rewards of the Item type are added to the player's item
                                // data, and other reward types are passed over in this loop.
                                switch ( (ENUM.ItemOneSlotType)item.reward_type ) {
                                    case ENUM.ItemOneSlotType.Item:
                                        MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(item.reward_id, item.quantity);
                                        break;
                                    default:
                                        break;
                                }
                            }

                            CloseSelfPanelAndRefreshSlotUI();
                            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000017"), MessageType.Confirm);

                        }
                        else {
                            // On failure the popup stays open and only the row is redrawn.
                            targetSlotObj.GetComponent<Mail_OneSlot>().RefreshMailUI();
                        }

                        return;
                    });
        }
        else {

            CloseSelfPanelAndRefreshSlotUI();
        }

        // Reset runs as soon as the request is issued, not inside its callback, so the countdown
        // stops and the clones are despawned right away.
        Reset();
    }


    private void CheckAttachment() {

        // This uses the same claimable test as the confirm handler to choose the button's label
        // and sprite.
        bool isNotReceive = mailListData.is_attach && !(mailListData.state == (int)ENUM.MailState.RECEIVED);

        attachmentObj.SetActive(mailListData.is_attach);
        Utility.GetComponent<Text>(confirmBtn, "Text").text = isNotReceive ? Localization.GetString("005000006") : Localization.GetString("005000037");
        Utility.GetComponent<Image>(confirmBtn, "Image").sprite = (isNotReceive ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_button_green1") : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_button_red1"));
        // The details area is made shorter when the mail has attachments.
        detailsObj.GetComponent<RectTransform>().sizeDelta = (mailListData.is_attach ? new Vector2(1044, 324) : new Vector2(1044, 550));

        if ( mailListData.is_attach )
            CreateAttachmentAndSetInfo();
    }


    private void CreateAttachmentAndSetInfo() {

        GameObject itemLayoutObjClone = null;

        for (int i = 0; i < mailDetail.attachment.Length ; i++ ) {

            // Every seventh attachment starts a new group. With 9 attachments, indices 0 and 7
            // spawn layouts holding 7 and 2 items.
            if ( i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0 ) {

                itemLayoutObjClone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                // Layout clones are parented beside the template, in the same container.
                itemLayoutObjClone.transform.SetParent(itemLayoutObj.transform.parent);
                itemLayoutObjClone.SetActive(true);
            }

            GameObject itemObjClone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            Item_OneSlot2 item_OneSlot = itemObjClone.GetComponent<Item_OneSlot2>();
            itemObjClone.transform.SetParent(itemLayoutObjClone.transform);
            itemObjClone.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

            if ( mailDetail.attachment[i].reward_type == (int)ENUM.ItemOneSlotType.Item ) {

                // Mystery boxes and skills use the overload that also takes reward_lv, while other
                // items omit it. Non-item rewards get no long-press detail.
                if ( MonoBehaviourSingleton<DataManager>.Instance.GetItemType(mailDetail.attachment[i].reward_id) == (int)ENUM.ItemType.MysteryBox
                    || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(mailDetail.attachment[i].reward_id) == (int)ENUM.ItemType.Skill ) {

                    item_OneSlot.SetInfo(mailDetail.attachment[i].reward_id,
                                         mailDetail.attachment[i].quantity,
                                         mailDetail.attachment[i].reward_lv,
                                         (ENUM.ItemOneSlotType)mailDetail.attachment[i].reward_type, null)
                                .EnableLongPressShowItemDetail();
                }
                else {

                    item_OneSlot.SetInfo(mailDetail.attachment[i].reward_id,
                                         mailDetail.attachment[i].quantity,
                                         (ENUM.ItemOneSlotType)mailDetail.attachment[i].reward_type, null)
                                .EnableLongPressShowItemDetail();
                }
            }
            else {

                item_OneSlot.SetInfo(mailDetail.attachment[i].reward_id,
                                     mailDetail.attachment[i].quantity,
                                     (ENUM.ItemOneSlotType)mailDetail.attachment[i].reward_type, null);
            }

            // The received overlay shows on every attachment once the mail is RECEIVED.
            itemObjClone.transform.Find("AlreadyReceive").gameObject.SetActive(mailListData.is_attach && mailListData.state == (int)ENUM.MailState.RECEIVED);

            Utility.GetComponent<Text>(itemObjClone, "AlreadyReceive/Text").text = Localization.GetString("005000042");

            itemObjClone.SetActive(true);
        }
    }


    private void SetTextLabel() {

        SetSubject();
        SetSender();
        SetDetails();

        SetReciprocalTime( mailListData.expired_at );
    }


    private void SetSubject() {

        Utility.GetComponent<Text>(subjectObj, "Value_Text").text = Localization.GetString( mailDetail.subject );
    }


    private void SetSender() {

        Utility.GetComponent<Text>(senderObj, "Value_Text").text = Localization.GetString( mailDetail.sender );
    }


    private void SetDetails() {

        // The creation time is appended on a new, space-padded line after the localized content.
        string createTime = "\n                               " + Utility.ReturnTimestamp(mailListData.created_at).ToString("yyyy/MM/dd HH:mm");

        string mailconMail = Localization.GetString(mailDetail.content); 

        // Mail content + created time
        mailContentText.text = mailconMail += createTime;
    }


    private void CloseSelfPanelAndRefreshSlotUI() {

        targetSlotObj.GetComponent<Mail_OneSlot>().RefreshMailUI();

        // Besides the row, Mail_Main's tab red point is refreshed, since reading or claiming
        // changes mail state.
        PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshRightMailTabRedPoint();
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MailDetail);
    }
}
