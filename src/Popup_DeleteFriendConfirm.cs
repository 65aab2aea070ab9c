/*
 * Confirmation popup for removing one friend. SetInfo must run before In and expects, in order,
 * the friend's uid, nickname, level text and last login text, all as strings. In loads the leader
 * character head only when the uid is in the cached friend list, and then shows the panel once
 * asset preloading finishes; otherwise the panel shows at once. Confirming calls Friend_Remove,
 * and on success the local friend cache is updated and the Mail_Main friend views are refreshed
 * before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_DeleteFriendConfirm : GamePanel {

    public GameObject closeBtn;
    public GameObject confirmBtn;
    public Text playerNickNameText;
    public GameObject playerLvObj;
    public GameObject lastLoginTimeObj;
    public Text deleteFriendConfirmText;
    public RawImage charHeadRawImage;

    private string uid;

    void Awake() {

        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }


    private void RegisterBtnsEvent() {

        EventListenerScroll.Get(closeBtn).onClick = OnClick;
        EventListenerScroll.Get(confirmBtn).onClick = OnClick;
    }


    private void SetUILocalizationLabel() {

        Utility.GetComponent<Text>(playerLvObj, "Title_Text").text = Localization.GetString("005000024");
        Utility.GetComponent<Text>(lastLoginTimeObj, "Title_Text").text = Localization.GetString("005000025");

        deleteFriendConfirmText.text = Localization.GetString("005000023");
        Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000005");
    }


    private void OnClick(GameObject go) {

        if ( go == closeBtn ) {

            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
        }
        else if ( go == confirmBtn ) {

            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // friend remove
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Remove(uid,
                delegate( bool isSuccess, int errorCode, object userData ) {

                    // The popup closes on both success and failure, but only success changes the
                    // cached friend list.
                    if ( isSuccess ) {

                        // remove uid from current friend list
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.Remove(uid);
                        // The dictionary entry and friend_count are updated locally instead of
                        // refetching the list, and then Mail_Main's friend list and title labels
                        // are redrawn.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count--;

                        PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main)
                                     .RefreshFriendList();

                        // refresh region title label
                        PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main)
                                     .RefreshFriendInfoTitleLabels();

                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
                    }
                    else {

                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
                    }

                    return;
                });
        }
    }


    public override void SetInfo( params object[] _data ) {

        // Each element is cast to string, so a non-string argument throws InvalidCastException,
        // and fewer than four arguments throw IndexOutOfRangeException.
        uid = (string)_data[0];
        playerNickNameText.text = (string)_data[1];
        Utility.GetComponent<Text>(playerLvObj, "Value_Text").text = (string)_data[2];
        Utility.GetComponent<Text>(lastLoginTimeObj, "Value_Text").text = (string)_data[3];
    }


    public override void In() {

        if ( MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(uid) ) {

            string leaderID = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.GetData( uid ).leader_unit;

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(leaderID, charHeadRawImage,
                true, delegate {
                    // The head becomes visible only after its texture loads. OnOut sets alpha back
                    // to 0, so the next opening stays hidden until its own load finishes.
                    Utility.SetAlpha(charHeadRawImage.transform, 1);
                });

            // base.In runs only inside the Preload callback, so the panel is shown after the asset
            // manager's preload completes.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate {

                base.In();
            });
        }
        else {
            base.In();
        }
    }


    protected override void OnOut() {

        Utility.SetAlpha(charHeadRawImage.transform, 0);
        charHeadRawImage.texture = null;
    }
}
