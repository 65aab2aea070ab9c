/*
 * Builds the options popup's menu of six buttons plus a close button, labels them from
 * localization keys, and hides most of them when the login's system_guard flag is set. One click
 * handler serves every button and picks an action by comparing the clicked object with each field.
 * Buttons 0 and 5 open the Setting popup by setting its info before showing it. Buttons 2, 3 and 4
 * start API calls whose callbacks report the result, and a successful web login then opens the
 * Setting popup on its WebLogin sub-menu.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Options : GamePanel
{
    /// <summary>
    /// Indices 0 to 5 are hard-wired in In and OnClickFunction, so the array needs at least six
    /// entries in that order.
    /// </summary>
    public GameObject[] buttons_obj;
    public GameObject close_obj;

    //設定 會員ID
    public Text uid_text;

    // Use this for initialization
    void Start()
    {
        EventListener.Get(close_obj).onClick = OnClickFunction;

        for (int i = 0; i < buttons_obj.Length; i++)
        {
            EventListener.Get(buttons_obj[i]).onClick = OnClickFunction;
        }
    }

    //打開面板
    public override void In()
    {
        //會員ID
        uid_text.text = "UID：" + GameAPI.Instance.GetLogin().uid;

        Utility.GetComponent<Text>(buttons_obj[0], "Btn_Text").text = Localization.GetString("032000001");
        Utility.GetComponent<Text>(buttons_obj[1], "Btn_Text").text = Localization.GetString("032000003");

        //根據是否防禦截圖隱藏部分按鈕
        buttons_obj[1].SetActive(!GameAPI.Instance.GetLogin().system_guard);
        // Button 0 is never hidden here, while buttons 1, 2, 4 and 5 are shown only while
        // system_guard is false.
        buttons_obj[2].SetActive(!GameAPI.Instance.GetLogin().system_guard);
        // Button 3 is hidden on the Windows player whatever the flag says; on other platforms it
        // follows system_guard like the others.
        buttons_obj[3].SetActive(Application.platform == RuntimePlatform.WindowsPlayer ? false : !GameAPI.Instance.GetLogin().system_guard);   //根據是否window平台和防截圖機制隱藏遊戲轉移按鈕
        buttons_obj[4].SetActive(!GameAPI.Instance.GetLogin().system_guard);
        buttons_obj[5].SetActive(!GameAPI.Instance.GetLogin().system_guard);   //根據防截圖機制隱藏兌換序號按鈕

        Utility.GetComponent<Text>(buttons_obj[2], "Btn_Text").text = Localization.GetString("032000004");
        Utility.GetComponent<Text>(buttons_obj[3], "Btn_Text").text = Localization.GetString("032000005");
        Utility.GetComponent<Text>(buttons_obj[4], "Btn_Text").text = Localization.GetString("032000006");
        Utility.GetComponent<Text>(buttons_obj[5], "Btn_Text").text = Localization.GetString("032000007");

        base.In();
    }

    //點擊外掛按鈕功能
    void OnClickFunction(GameObject btn)
    {
        if (btn == close_obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Options);
        }
        else if (btn == buttons_obj[0])
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The one-element array matches Popup_Setting.SetInfo, which casts _data[0] to
            // ENUM.Option to pick the sub-menu, and the info is set before the popup is shown.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Setting, new object[] { ENUM.Option.GameSetting });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Setting);
        }
        else if (btn == buttons_obj[1])
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            Application.OpenURL("https://member.gamehub.example/Customer/CustomerPro"); //打開 遊戲客服 網址
        }
        else if (btn == buttons_obj[2])
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Sends the login uid and the player's level as a string; OnTransferAccount then
            // receives the outcome along with the null user data.
            API.Instance.TransferAccount(GameAPI.Instance.GetLogin().uid, GameAPI.Instance.GetPlayer_Me().user_data.level.ToString(), OnTransferAccount, null);  //遊戲轉移
        }
        else if (btn == buttons_obj[3])
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            API.Instance.AccountSwitchAndBind(OnAccountSwitchAndBind, null);  //帳號轉移/綁定
        }
        else if (btn == buttons_obj[4])
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            API.Instance.WebLogin(OnWebLogin, null);  //開啟瀏覽器卡登入遊戲
        }
        else if (btn == buttons_obj[5])
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Setting, new object[] { ENUM.Option.ExchangeCode });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Setting);
        }
    }

    //遊戲轉移回傳
    void OnTransferAccount(bool isSuccess, object userData)
    {
        if (isSuccess)
        {
            // On success the message uses MessageType.RestartGame, while on failure it uses
            // MessageType.Confirm.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000046"), MessageType.RestartGame);    //跳出系統訊息
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000047"), MessageType.Confirm);    //跳出系統訊息
        }
    }

    //帳號轉移/綁定
    void OnAccountSwitchAndBind(bool isSuccess, object userData)
    {
        // The switch-and-bind info is read before the success check, and its type decides which
        // success text is shown.
        API.SwitchAndBindInfo info = API.Instance.GetSwitchAndBindInfo();
        if (isSuccess)
        {
            string _message = string.Empty;
            // Only "Switch" and "Binding" set a key; any other type leaves _message as
            // string.Empty.
            switch (info.type)
            {
                case "Switch":
                    _message = "015000048"; //帳號轉移 成功
                    break;

                case "Binding":
                    _message = "015000061"; //帳號綁定 成功
                    break;
            }
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(_message), MessageType.RestartGame);    //跳出系統訊息
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000049"), MessageType.Confirm);    //跳出系統訊息
        }
    }

    //瀏覽器卡登入回傳
    void OnWebLogin(bool isSuccess, object userData)
    {
        // A failed web login shows nothing; on success the Setting popup opens on its WebLogin
        // sub-menu, where WebLogin.SetLoginInfo reads the credentials from
        // API.Instance.GetWebLoginInfo.
        if (isSuccess)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Setting, new object[] { ENUM.Option.WebLogin });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Setting);
        }
    }
}
