/*
 * Fills and drives one row of the mission list. SetInfo draws the title, the progress and pooled
 * reward icons, and picks the button's look from the mission's status; a click on that button then
 * acts on the same status. A click on a status-1 row sends a completion request. On success, the
 * reply's rewards are shown and a fresh mission list is requested, after which Mission_Main
 * redraws its open tab and rebuilds every row, this one included. Reward icons are taken from and
 * returned to the pool under MISSIONREWARD.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using CLASS;
using ElneRo;

public class MissionObj : MonoBehaviour , IReset {
    
    public const string BUTTONGO = "patron_saint_button_yellow";
    public const string BUTTONRECIVE = "patron_saint_button_red";

    public const string MISSIONREWARD = "MissionReward";

    public Text title_Text , progress_Text;

    public GameObject reward_Obj;

    public GameObject confirm_Btn;
    public Text confirm_Text;

    public Image progress_Filled , progress_Bar;

    public GameObject red_Point;

    /// <summary>
    /// mission_id, nowStatus and linkto are kept from the last SetInfo so that OnClick can act
    /// without holding on to the MissionInfo.
    /// </summary>
    private string mission_id;

    private int nowStatus;

    private string linkto;

    /// <summary>
    /// Reward icons spawned for this row; SetInfo and Reset both hand all of them back to the pool
    /// before doing anything else.
    /// </summary>
    List<GameObject> rewardlist = new List<GameObject>();

    // Use this for initialization
    void Start () {
        
    }

    void Awake()
    {
        // Awake runs once per instance, so a pooled row keeps this binding when it is reused.
        EventListener.Get( confirm_Btn ).onClick = OnClick;
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void Reset()
    {
        PoolManager.Instance.DespawnList( MISSIONREWARD , rewardlist );
        
        // The sprite is cleared so that a reused row shows no old button art until SetButtonStatus
        // loads new art.
        confirm_Btn.GetComponent<Image>( "Bg_Image" ).sprite = null;
    }

    public void SetInfo( MissionInfo mInfo )
    {
        // Despawning first keeps icons from piling up when the same row is filled again.
        PoolManager.Instance.DespawnList( MISSIONREWARD , rewardlist );

        title_Text.text = mInfo.title;

        progress_Text.text = Localization.GetString( "019000052" ) + mInfo.nowprogress + "/" + mInfo.maxprogress;
        // Example: nowprogress 3 and maxprogress 5 give the text suffix "3/5" and a fill of 0.6.
        // Both values are converted before the division, so integer division cannot round the
        // result down to 0.
        progress_Filled.fillAmount = mInfo.nowprogress.LoadFloat() / mInfo.maxprogress.LoadFloat();
        // The status must be stored before SetButtonStatus runs, because that method reads
        // nowStatus.
        this.nowStatus = mInfo.status;
        SetButtonStatus();

        this.linkto = mInfo.link_to;
        this.mission_id = mInfo.id;

        foreach ( ItemInfo tItem in mInfo.itemarray )
        {
            GameObject tRewardObj = PoolManager.Instance.SpawnInList( MISSIONREWARD , reward_Obj , rewardlist );
            Item_OneSlot2 rItem = tRewardObj.GetComponent<Item_OneSlot2>();

            rItem.SetInfo( tItem.id , tItem.count , tItem.type );
            tRewardObj.SetActive( true );
        }
    }

    void SetButtonStatus()
    {
        // The point is turned off first, so only status 1 lights it. A status other than 1, 2 or 3
        // leaves the button as it was, with the point off.
        red_Point.SetActive( false );

        switch ( nowStatus )
        {
            case 1:
                
                confirm_Btn.SetActive( true );
                confirm_Text.text = Localization.GetString( "005000026" );
                confirm_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( BUTTONGO );

                red_Point.SetActive( true );

                break;

            case 2:

                confirm_Text.text = Localization.GetString( "016000008" );
                confirm_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( BUTTONGO );
                confirm_Btn.SetActive( false );

                break;

            case 3:

                confirm_Btn.SetActive( true );
                confirm_Text.text = Localization.GetString( "019000053" );
                confirm_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( BUTTONRECIVE );

                break;
        }
    }

    void OnClick( GameObject mbtn )
    {
        switch ( nowStatus )
        {
            case 1:
                
                AudioManager.Instance.PlayEffect( GameManager.AudioEffects.sys_ui_su02 );

                // The red point is hidden as soon as the request is sent, before the reply
                // arrives, and nothing here turns it back on if the request fails.
                GameAPI.Instance.Mission_Complete( mission_id , OnMission_Complete );

                red_Point.SetActive( false );
                
                break;

            case 2:
                
                AudioManager.Instance.PlayEffect( GameManager.AudioEffects.sys_ui_con02 );

                PanelManager.Instance.ShowToastMessage( "前往 ＝＝>（之後做）" + linkto );

                break;

            case 3:
                
                break;
        }
    }

    void OnMission_Complete( bool isSuccess , int errorCode , object obj )
    {
        if ( isSuccess )
        {
            API.EventLog( "Mission" , new string[] { "1" , "1" } );
            
            // The refreshed list is requested first. The rewards below are read from GameAPI's
            // stored completion reply, not from obj.
            GameAPI.Instance.Mission_List( OnMission_List , true );


            APIClass.Mission_Complete.Receive_List[] rTempReceive_List = GameAPI.Instance.GetMission_Complete().receive_list;

            CLASS.ItemInfo[] rItemInfoArray = new CLASS.ItemInfo[GameAPI.Instance.GetMission_Complete().receive_list.Length];
            
            for ( int i = 0 ; i < GameAPI.Instance.GetMission_Complete().receive_list.Length ; i++ )
            {
                // reward_type is cast to ENUM.ItemOneSlotType with no range check, so the reply's
                // number must match a value of that enum.
                rItemInfoArray[i] = new ItemInfo( rTempReceive_List[i].reward_id , ( ENUM.ItemOneSlotType )rTempReceive_List[i].reward_type , rTempReceive_List[i].quantity , rTempReceive_List[i].reward_lv );
            }


            GameManager.Instance.ShowCommonObtain( rItemInfoArray );
        }
    }

    void OnMission_List( bool isSuccess , int errorCode , object obj )
    {
        if ( isSuccess )
        {
            PanelManager.Instance.GetPanelScript<Mission_Main>( ENUM.GamePanelType.Mission , ENUM.PanelType.Main ).CheckRedPoint();
            // ChangeTab(nowType) despawns and respawns every row, so during this call this object
            // may be refilled with a different mission.
            PanelManager.Instance.GetPanelScript<Mission_Main>( ENUM.GamePanelType.Mission , ENUM.PanelType.Main ).ChangeTab( PanelManager.Instance.GetPanelScript<Mission_Main>( ENUM.GamePanelType.Mission , ENUM.PanelType.Main ).nowType );
        }
    }

}
