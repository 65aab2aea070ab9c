/*
 * Drives the guild screen: on entry it shows a loading overlay, reads the player's cached guild
 * name and queries the server to decide between the joined view and the not-joined list. Each
 * request hands its result to the next callback: user info, then the self query, then either the
 * member query or the full guild list. Every path ends in an asset Preload whose callback hides
 * the overlay and calls base.In(), so the panel opens only after data is in. Child views report
 * create, join, exit and edit results back through the public methods, which rerun the matching
 * query or push new values into the joined view. The isJoined flag, the cached guild name and
 * pageType carry state between these callbacks and the help button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using ENUM;


public class Guild_Main : GamePanel
{
    public GameObject help_btn;
    public GameObject loading_obj;
    public RawImage background_rawImage;
    public Guild_NotJoinView noJoinView_obj=null;
    public Guild_JoinedView joinedView_obj=null;
    public Guild_View guild_view = null;
    
    /// <summary>
    /// Guild type and minimum level from the last SetSetting call; both are pushed to the joined
    /// view together by UpdateGuildSetting.
    /// </summary>
    public GuildSetting newGuildType = GuildSetting.Free;
    private int newLimitLevel = 0;

    public string guildIconID = "1";
    private string newGuildName =  string.Empty;
    private bool isJoined = false;
    /// <summary>
    /// Selects the help text shown by OnClickFunction. Values 1 to 7 map to a label, and 5 is set
    /// when the member list loads.
    /// </summary>
    private int pageType = 1;

    void Start()
    {
        EventListener.Get(help_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", background_rawImage);

        // The loading overlay stays visible until a Preload callback hides it; if the user-info
        // request fails, OnPlayer_User_Info falls back to the full list as not joined.
        loading_obj.SetActive(true);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid, OnPlayer_User_Info);
    }
    public override void Out(UnityAction action = null)
    {
        // Both views are reset before base.Out so the next In() starts from an empty state.
        noJoinView_obj.Init();
        joinedView_obj.Init();
        guild_view.gameObject.SetActive(false);

        base.Out(action);
    }
    #region 動作函式
    /// <summary>
    /// _data[0] chooses the action. SelectIcon expects the icon id in _data[1]; SetSetting expects
    /// a GuildSetting in _data[1] and a level in _data[2], which becomes 0 if it can't be read. Any
    /// other first value does nothing.
    /// </summary>
    public override void SetInfo(params object[] _data) {
        if ((GuildSetting)_data[0] == GuildSetting.SelectIcon) {
            guildIconID = Utility.LoadString(_data[1],string.Empty);
            SelectIcon();
        }
        else if ((GuildSetting)_data[0] == GuildSetting.SetSetting)
        {
            newGuildType = (GuildSetting)_data[1];
            newLimitLevel = Utility.LoadInt(_data[2], 0);
            UpdateGuildSetting();
        }
    }
    public void CreateGuildSuccess(string guildName) {//Function:建立和加入公會透過此接口回傳狀態
        noJoinView_obj.Init();
        newGuildName = guildName;
        // The new guild's name goes in as the second query argument, and the result enters the
        // same OnSystem_Corps_Query path used at startup.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(SearchType.SELF.ToString(), newGuildName, OnSystem_Corps_Query);      
    }
    public void ExitGuildSuccess() 
    {//Function:離開公會
        joinedView_obj.Init();
        // Clearing the cached name keeps OnPlayer_User_Info treating the player as not joined on
        // later entries.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = string.Empty;
        isJoined = false;
        SetALLGuildList();        
    }
    public void JoinSuccess() 
    {//Function:入會申請取消後
        noJoinView_obj.Init();
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(SearchType.SELF.ToString(), SearchType.SELF.ToString(), OnSystem_Corps_Query);
    }
    public void UpdateIcon(string iconID) 
    {//Function:修改公會，更新Icon
        guildIconID = iconID;
        joinedView_obj.UpdateIcon(guildIconID);
    }
    #endregion


    #region 外部呼叫函式
    public void SetPageType(int type_id) {
        pageType = type_id;
    }
    void SelectIcon() 
    {               
            noJoinView_obj.GetComponent<Guild_NotJoinView>().SelectIcon();                
    }
    public void ChangeGuildName(string newName) 
    {
        newGuildName = newName;
        joinedView_obj.UpdateName(newGuildName);               
    }
    void UpdateGuildSetting() {
        joinedView_obj.UpdateSetting(newGuildType,newLimitLevel);
    }             
    #endregion

    void SetALLGuildList() { //設定No/Joined Page
        joinedView_obj.gameObject.SetActive(isJoined);
        noJoinView_obj.gameObject.SetActive(!isJoined);

        // Making the overlay the last child of the visible view draws it above that view's other
        // children.
        loading_obj.transform.SetParent(noJoinView_obj.transform);
        loading_obj.transform.SetAsLastSibling();
        guild_view.gameObject.SetActive(false);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(SearchType.ALL.ToString(), SearchType.ALL.ToString(), OnSystemCorpsQueryALL);      
    }


    #region 接收資訊API函式
    void OnSystem_Corps_Query(bool isSuccess, int errorCode, object userData) 
    {//Function: 請求公會身分(是否加入) Request: Param1=Access_Token Param2="self" Param3="self" - Get: corps_query[List](有加入公會=SUCCESS 無加入公會=CORPS_NOT_JOINED)                            
        // A successful self query means the player is in a guild. A failure, such as not joined,
        // leads to the full list.
        isJoined = isSuccess;
        joinedView_obj.gameObject.SetActive(isJoined);
        noJoinView_obj.gameObject.SetActive(!isJoined);
        
		if (isJoined){  
            // Reads index 0, so a successful query is taken to return at least one entry. Its name
            // refreshes the cached guild name.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0).corps_name;
            loading_obj.transform.SetParent(joinedView_obj.transform);
            loading_obj.transform.SetAsLastSibling();
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member);
        }
		else{

            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = string.Empty;
            
            loading_obj.transform.SetParent(noJoinView_obj.transform);
            loading_obj.transform.SetAsLastSibling();
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(SearchType.ALL.ToString(), SearchType.ALL.ToString(), OnSystemCorpsQueryALL);   
        }				          
    }

    void OnSystemCorpsQueryALL(bool isSuccess, int errorCode, object userData) { //Function: 公會列表
        // Fills the list view whatever isSuccess is, so a failed list request still opens the
        // panel.
        noJoinView_obj.SetNotJoinViewInfo();

        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            loading_obj.SetActive(false);
            base.In();
        });               
    }

    void OnSystem_Corps_Query_Member(bool isSuccess, int errorCode, object userData)//Function:已加入的公會資訊
    {//Function: 已加入 - 公會成員list
        if (isSuccess)
        {
            // Help shows the joined text.
            pageType = 5;
            joinedView_obj.SetJoinedViewInfo();
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                loading_obj.SetActive(false);
                base.In();
            });
        }
        else {
            // On failure, help falls back to the not-joined text, and the not-joined view is
            // filled instead.
            pageType = 1;
            noJoinView_obj.SetNotJoinViewInfo();
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                loading_obj.SetActive(false);
                base.In();
            });
        }
    }

    void OnPlayer_User_Info(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess) {
            // An empty cached name skips the self query and goes straight to the full list. Any
            // other name is checked against the server first.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name == string.Empty) {
                // Inside this branch the name is empty, so isJoined is always set to false here.
                isJoined = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name == string.Empty ? false : true;
                SetALLGuildList();
            }
            else {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(SearchType.SELF.ToString(), SearchType.SELF.ToString(), OnSystem_Corps_Query);
            }
        }
        else {
            // Without user info the player is treated as not joined.
            isJoined = false;
            SetALLGuildList();
        }
    }
    #endregion
    void OnClickFunction(GameObject btn)
    {
        if (btn == help_btn)
        {			
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // If pageType is outside 1 to 7, labelID stays empty and the Information popup is
            // still shown with it.
            string labelID = string.Empty;
            if (pageType == 1) {//NoJoined
                labelID = "024000031";
            }
            else if (pageType == 2) {
                labelID = "024000032";
            }
            else if (pageType == 3) {
                labelID = "024000033";
            }
            else if (pageType == 4) {
                labelID = "024000034";
            }
            else if (pageType == 5) {//Joined
                labelID = "024000045";
            }
            else if (pageType == 6) {
                labelID = "024000046";
            }
            else if (pageType == 7)
            {
                labelID = "024000047";
            }

            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, labelID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }
}
