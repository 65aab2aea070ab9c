/*
 * Runs a menu panel with three buttons that open the practice, soul weapon and soul panels. In
 * asks GameAPI for the spot list, fills the button labels, registers OnClick for each button,
 * loads the background, and calls base.In only once Preload reports back. The spot list callback
 * sets two red-point markers, and OnOut hides them again. OnClick tells buttons apart by object
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using DG.Tweening;

public class PracticeMenu_Main : GamePanel
{
    public GameObject practice_btn;
    public GameObject practice_red_point_obj;
    public GameObject soul_weapon_btn;
    public GameObject soul_btn;
    public GameObject soul_red_point_obj;
    public RawImage bg_RawImage;
    void OnSystem_Spot_List(bool isSuccess, int errorCode, object userData)
    {
        if(isSuccess)
        {
            // A marker shows only when its spot flag and its UIAchieveActiveLv check are both
            // true; on failure both markers keep their current state.
            practice_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.practice && GameManager.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Practice));
            soul_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.soul && GameManager.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Soul));
        }
    }
    override protected void OnOut()
    {
        // Hiding the markers on exit means a re-entered panel starts with them off until the new
        // spot list response sets them.
        DisableAllRedPoints();
    }
    void DisableAllRedPoints()
    {
        practice_red_point_obj.SetActive(false);
        soul_red_point_obj.SetActive(false);
    }
    override public void In()
    {
        GameAPI.Instance.System_Spot_List(OnSystem_Spot_List);
        TempSetBtnText();
        SetButtonStatus();
        AssetBundleManager.Instance.LoadBackground( "practice_bg", bg_RawImage );
        
        AssetBundleManager.Instance.Preload( delegate()
        {
            // Base entry waits on the preload callback, so it runs after the calls above have been
            // issued.
            base.In();
        } );
    }
    
    void SetButtonStatus()
    {
        // All three buttons share one handler and the same string key.
        GameManager.Instance.CheckUIActive( practice_btn, OnClick, UI_ACTIVE_TYPE.Practice, "016000076" );
        GameManager.Instance.CheckUIActive( soul_btn, OnClick, UI_ACTIVE_TYPE.Soul, "016000076" );
        GameManager.Instance.CheckUIActive( soul_weapon_btn, OnClick, UI_ACTIVE_TYPE.Soul_Weapon, "016000076" );
    }
    void TempSetBtnText()
    {
        Utility.GetComponent<Text>( practice_btn, "main/Btn_Text" ).text = Localization.GetString( "028000001");
        Utility.GetComponent<Text>( practice_btn, "BtnTip_Text" ).text = Localization.GetString( "028000002");
        Utility.GetComponent<Text>( soul_weapon_btn, "main/Btn_Text" ).text = Localization.GetString( "030000099");
        Utility.GetComponent<Text>( soul_weapon_btn, "BtnTip_Text" ).text = Localization.GetString( "030000101");
        Utility.GetComponent<Text>( soul_btn, "main/Btn_Text" ).text = Localization.GetString( "030000098");
        Utility.GetComponent<Text>( soul_btn, "BtnTip_Text" ).text = Localization.GetString( "030000100");
    }
    void OnClick( GameObject btn )
    {
        if( btn == practice_btn )
        {
            AudioManager.Instance.PlayEffect( "sys_ui_con02" );
            PanelManager.Instance.ShowPanel( GamePanelType.Practice );
        }
        else if( btn == soul_weapon_btn )
        {
            AudioManager.Instance.PlayEffect( "sys_ui_con02" );
            // The soul weapon and soul panels both get the first member of party "1" as their only
            // argument, so that party key must exist and hold at least one entry.
            PanelManager.Instance.SetPanelInfo(GamePanelType.SoulWeapon, PanelType.Main, new object[]{GameAPI.Instance.GetPlayer_Party().party_data["1"][0]});
            PanelManager.Instance.ShowPanel( GamePanelType.SoulWeapon );
        }
        else if( btn == soul_btn )
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(GamePanelType.Soul, PanelType.Main, new object[]{GameAPI.Instance.GetPlayer_Party().party_data["1"][0]});
            PanelManager.Instance.ShowPanel(GamePanelType.Soul);
        }
    }
}
