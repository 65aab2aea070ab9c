/*
 * Fills the web-login sub-menu with localized labels and with the account and login code from
 * API.Instance.GetWebLoginInfo. Each value can be copied to the clipboard, and a toast confirms
 * the copy. Popup_Setting.SetInfo calls SetLoginInfo each time that sub-menu is shown.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 瀏覽器卡登入
/// </summary>
public class WebLogin : MonoBehaviour
{
    public GameObject accountCopy_btn;  //帳號複製按鈕
    public GameObject loginCodeCopy_btn;    //登入碼複製按鈕
    public InputField account_input;    //帳號輸入框
    public InputField loginCode_input;  //登入碼輸入框
    public Text account_text;   //帳號文字
    public Text loginCode_text; //登入碼文字
    public Text msg_text;   //訊息文字

    // Use this for initialization
    void Start()
    {
        EventListener.Get(accountCopy_btn).onClick = OnClickFunction;
        EventListener.Get(loginCodeCopy_btn).onClick = OnClickFunction;
    }

    //設定瀏覽器卡登入資訊
    public void SetLoginInfo()
    {
        account_text.text = Localization.GetString("032000014");    //帳號
        loginCode_text.text = Localization.GetString("032000015");  //登入碼
        msg_text.text = Localization.GetString("016000065");    //登入碼最後一次登出才會更新

        account_input.text = API.Instance.GetWebLoginInfo().account;    //取登入帳號
        loginCode_input.text = API.Instance.GetWebLoginInfo().password; //取登入碼
    }

    //點擊實作方法
    void OnClickFunction(GameObject btn)
    {
        if (btn == accountCopy_btn) //帳號複製
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Copies the input field's current text rather than fetching the value again, so the
            // clipboard gets whatever the field shows.
            API.Instance.CopyTextToClipboard(account_input.text);   //複製帳號
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000058"), 1f);  //已複製
        }
        else if (btn == loginCodeCopy_btn)  //複製登入碼
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            API.Instance.CopyTextToClipboard(loginCode_input.text); //複製登入碼
            // Both buttons play the same sound and show the same localized toast with a 1f
            // duration argument.
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000058"), 1f);  //已複製
        }
    }
}
