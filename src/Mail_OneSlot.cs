/*
 * Drives one row of the mail list. SetInfo stores the mail id, renames the GameObject to that id
 * and calls RefreshMailUI. RefreshMailUI looks the mail up in the GameAPI mail list cache and
 * redraws the status icon, unread dot, creation time and sender title, and it can be called again
 * later to pick up state changed elsewhere. A click on the checkbox toggles its tick and hands
 * this row to Mail_Main. A click on the detail button opens the MailDetail popup with the numeric
 * id and this GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Mail_OneSlot : MonoBehaviour {

    public Image redPointImage;
    public Image statusImage;
    public Text titleText;
    public Text createTimeText;

    public Text alreadyReceiveText;

    public GameObject checkBoxObj;
    public GameObject mailDetailBtn;
    public GameObject checkBoxTickObj;

    [HideInInspector] public APIClass.Mail_List.Mail_List_Data mailListData;

    private const string MAIL_TIME_LIMIT_ICON_NAME = "Mail_icon_time";
    private const string MAIL_HAS_ATTACHMENT_ICON_NAME = "Mail_icon_mail";

    private string mailId;

    void Awake() {

        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }


    private void SetUILocalizationLabel() {

        alreadyReceiveText.text = Localization.GetString("005000042");
    }


    private void RegisterBtnsEvent() {

        EventListenerScroll.Get(checkBoxObj).onClick = OnClick;
        EventListenerScroll.Get(mailDetailBtn).onClick = OnClick;
    }


    private void OnClick(GameObject go) {

        if ( go == checkBoxObj ) {

            // The tick toggles locally first, then Mail_Main receives this row's GameObject, whose
            // name is the mail id set in SetInfo.
            checkBoxTickObj.SetActive(!checkBoxTickObj.activeSelf);

            PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main)
                         .tickMailCheckBox(gameObject);

        }
        else if ( go == mailDetailBtn ) {

            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The popup receives the id as an int, so mailId must be a numeric string or int.Parse
            // throws FormatException. The row's GameObject is passed so the popup can refresh this
            // row.
            PanelManager.Instance.SetPopPanelInfo( ENUM.PopPanelType.MailDetail, int.Parse(mailId), gameObject );
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.MailDetail);
        }

    }


    public void SetInfo(string _mailId) {

        // A reused row starts unticked whenever it is given a new mail.
        checkBoxTickObj.SetActive(false);

        mailId = _mailId;
        name = mailId;

        RefreshMailUI();
    }


    public void RefreshMailUI() {

        // SetInfo must run first so mailId is set, because the cache lookup is keyed by the string
        // id.
        mailListData = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.GetData(mailId);

        SetStatusIcon();
        SetRedPointIcon();
        SetMailCreateTime();
        SetTitlteText();
    }


    private void SetTitlteText() {

        // Mail Type SYSTEM
        titleText.color = mailListData.mail_type == (int)ENUM.MailType.SYSTEM ? new Color(0.98823529f, 0.50588235f, 0.30196078f, 1f) : new Color(0.56078431f, 0.85882353f, 0.32941176f, 1f);
        titleText.text = Localization.GetString(mailListData.sender);
    }


    private void SetMailCreateTime() {

        createTimeText.text = Utility.ReturnTimestamp(mailListData.created_at).ToString("yyyy/MM/dd HH:mm");
    }


    private void SetRedPointIcon() {

        // Mail state WAIT_READ
        redPointImage.gameObject.SetActive(mailListData.state == (int)ENUM.MailState.WAIT_READ);
    }


    private void SetStatusIcon() {

        statusImage.gameObject.gameObject.SetActive(true);
        alreadyReceiveText.gameObject.SetActive(false);

        statusImage.color = Color.white;
        // A nonzero expiry takes priority over the attachment icon, so a mail with both shows only
        // the time-limit icon. A mail with neither hides the icon.
        if ( mailListData.expired_at != 0 ) {
            statusImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(MAIL_TIME_LIMIT_ICON_NAME);
        }
        else {

            if ( mailListData.is_attach )
                statusImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(MAIL_HAS_ATTACHMENT_ICON_NAME);
            else
                statusImage.gameObject.gameObject.SetActive(false);
        }

        // Mail state RECEIVED
        if ( mailListData.state == (int)ENUM.MailState.RECEIVED ) {

            // Received mails are greyed and labelled. This runs after the icon choice, so the
            // label appears even when the icon was hidden.
            statusImage.color = Color.gray;
            alreadyReceiveText.gameObject.SetActive(true);
        }
    }


    public void ClearTicked() {

        checkBoxTickObj.SetActive(false);
    }
}
