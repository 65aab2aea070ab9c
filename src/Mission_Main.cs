/*
 * Runs the mission panel. It has two tabs, keyed "1" and "2" in the mission list's refresh_type
 * data, each listing pooled MissionObj rows, plus a claim-all button and a slider kept in step
 * with the scroll view. In() loads the background and tab labels, then requests the mission list
 * with the tag "BaseIn". The reply sets the tab red points; for that tag it continues the base
 * panel entry, and for any other tag it redraws the open tab. ChangeTab stores the open tab in
 * nowType, rebuilds the rows from GameAPI's cached list and restyles the tabs, so CheckRedPoint
 * has to run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CLASS;
using ElneRo;

public class Mission_Main : GamePanel {

    private const string SHOWTABSPRITENAME = "common_tab_horizontal02";

    private const string HIDETABSPRITENAME = "common_tab_horizontal01";

    /// <summary>
    /// These keys select a group inside refresh_type and also serve as the values of nowType.
    /// </summary>
    public const string DAILYKEY = "1";
    public const string ACHEKEY = "2";
    public ScrollRect missionScrollRect;
    public Slider slider;

    public GameObject mission_obj;
    public const string MISSIONOBJ = "MissionObj";

    public GameObject Daily_Btn, Ache_Btn;

    public GameObject oneKeyGetMission_Btn;

    /// <summary>
    /// Rows currently spawned; ChangeTab and OnOut both return all of them to the MISSIONOBJ pool.
    /// </summary>
    public List<GameObject> missionobj_list;

    /// <summary>
    /// offColor is for the unselected tab's label and onColor for the selected one; each channel is
    /// a 0–255 value divided by 255.
    /// </summary>
    private Color
        offColor = new Color( 216f / 255f, 171f / 255f, 147f / 255f ),
        onColor = new Color( 250f / 255f, 248f / 255f, 217f / 255f );

    public RawImage background_rawImage;

    /// <summary>
    /// Key of the open tab. It is public because MissionObj passes it back to ChangeTab after a
    /// single claim.
    /// </summary>
    public string nowType;


	// Use this for initialization
	void Awake () {
        // The scroll view and the slider run in opposite directions: verticalNormalizedPosition 1
        // is the top, which matches slider 0. For example, a scroll position of 0.25 gives a
        // slider value of 0.75, and the slider's handler then writes 1 - 0.75 = 0.25 back, the
        // same value it started from.
        missionScrollRect.onValueChanged.AddListener( ( Vector2 a ) => { ChangeScrollPos(); } );
        slider.onValueChanged.AddListener( ( float a ) => { ChangeSliderPos(); } );

        EventListener.Get( Daily_Btn ).onClick = OnClick;
        EventListener.Get( Ache_Btn ).onClick = OnClick;
        EventListener.Get( oneKeyGetMission_Btn ).onClick = OnClick;
    }

    public void ChangeScrollPos()
    {
        slider.value = 1f - missionScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        missionScrollRect.verticalNormalizedPosition = 1f - slider.value;
    }

    protected override void OnOut()
    {
        // Rows go back to the pool, and tab sprites are cleared when the panel is left; OnIn shows
        // the tabs again and ChangeTab reloads their sprites.
        PoolManager.Instance.DespawnList( MISSIONOBJ , missionobj_list );

        
        Daily_Btn.GetComponent<Image>( "Bg_Image" ).sprite = null;
        Ache_Btn.GetComponent<Image>( "Bg_Image" ).sprite = null;
        
        Daily_Btn.SetActive( false );
        Ache_Btn.SetActive( false );
    }

    override public void In()
    {
        AssetBundleManager.Instance.LoadBackground( "lobby_bg" , background_rawImage );

        Daily_Btn.GetComponent<Text>( "Tab_Text" ).text = Localization.GetString( "019000049" );
        Ache_Btn.GetComponent<Text>( "Tab_Text" ).text = Localization.GetString( "019000050" );

        // The list request waits until Preload calls back, and the "BaseIn" tag tells
        // OnMissionList that this is the first load.
        AssetBundleManager.Instance.Preload( delegate () {
            GameAPI.Instance.Mission_List( OnMissionList , true , "BaseIn" );
        } , true );
    }

    void OnMissionList( bool isSuccess , int errorCode , object mobj )
    {
        if ( isSuccess )
        {
            CheckRedPoint();

            // Only the first load continues into base.In(). The claim-all callbacks pass other
            // tags, so they land in the redraw branch.
            if ( mobj.LoadString() == "BaseIn" )
            {
                base.In();
            }
            else
            {
                ChangeTab( nowType );
            }
        }
    }
    

    protected override void OnIn()
    {
        // Entering always opens the daily tab at the top, whichever tab was open before.
        ChangeTab( DAILYKEY );

        missionScrollRect.verticalNormalizedPosition = 1f;

        ChangeScrollPos();

        Daily_Btn.SetActive( true );
        Ache_Btn.SetActive( true );
    }

    void OnClick( GameObject btn )
    {
        if ( btn == Ache_Btn )
        {
            AudioManager.Instance.PlayEffect( GameManager.AudioEffects.sys_ui_bo );

            ChangeTab( ACHEKEY );

        }
        else if ( btn == Daily_Btn )
        {
            AudioManager.Instance.PlayEffect( GameManager.AudioEffects.sys_ui_bo );

            ChangeTab( DAILYKEY );
        }
        else if ( btn == oneKeyGetMission_Btn )
        {
            AudioManager.Instance.PlayEffect( GameManager.AudioEffects.sys_ui_con02 );

            switch ( nowType )
            {
                case DAILYKEY:

                    // A lit red point means CheckRedPoint found a status-1 mission in this group,
                    // so the claim request is sent only when there is something to claim;
                    // otherwise the click only plays the sound.
                    if ( Daily_Btn.transform.Find( "RedPoint" ).gameObject.activeSelf )
                    {
                        GameAPI.Instance.Mission_Daily_Claim_All( OnMission_Daily_Claim_All );
                    }

                    break;

                case ACHEKEY:

                    if ( Ache_Btn.transform.Find( "RedPoint" ).gameObject.activeSelf )
                    {
                        GameAPI.Instance.Mission_Achievement_Claim_All( OnMission_Achievement_Claim_All );
                    }

                    break;
            }
        }
    }

    public void ChangeTab( string type )
    {
        // nowType is stored first; OnMissionList and MissionObj read it later to redraw the same
        // tab.
        this.nowType = type;

        PoolManager.Instance.DespawnList( MISSIONOBJ , missionobj_list );

        int count = 0;

        // One row is built for each mission key in the chosen group, in the order the keys are
        // enumerated. Rows are named 0, 1, 2 and so on in that order, and each MissionInfo is
        // built from just the key and the group.
        foreach ( string key in GameAPI.Instance.GetMission_List().refresh_type.GetData( type ).mission_data.data_Dict.Keys )
        {
            GameObject tObj = PoolManager.Instance.SpawnInList( MISSIONOBJ , mission_obj , missionobj_list );

            MissionInfo tInfo = new MissionInfo( key , type );

            tObj.name = count.ToString();

            tObj.SetActive( true );

            tObj.GetComponent<MissionObj>().SetInfo( tInfo );

            count++;
        }

        // A type other than the two keys still rebuilds the rows, but it leaves the tab styling
        // and the claim-all tint unchanged.
        switch ( type )
        {
            case DAILYKEY:

                Ache_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( HIDETABSPRITENAME );
                Ache_Btn.GetComponent<Text>( "Tab_Text" ).color = offColor;

                Daily_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( SHOWTABSPRITENAME );
                Daily_Btn.GetComponent<Text>( "Tab_Text" ).color = onColor;

                // The selected tab gets sibling index 2 and the other gets 0, so the selected one
                // is drawn later and appears over the other.
                Daily_Btn.transform.SetSiblingIndex( 2 );
                Ache_Btn.transform.SetSiblingIndex( 0 );

                // Claim-all is white when this tab's red point is on and gray when it is off. It
                // only reflects points that are already set, so CheckRedPoint must have run first.
                Utility.SetColor( oneKeyGetMission_Btn.transform , Daily_Btn.transform.Find( "RedPoint" ).gameObject.activeSelf ? Color.white : Color.gray );

                break;

            case ACHEKEY:

                Ache_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( SHOWTABSPRITENAME );
                Ache_Btn.GetComponent<Text>( "Tab_Text" ).color = onColor;

                Daily_Btn.GetComponent<Image>( "Bg_Image" ).sprite = SpriteManager.Instance.LoadSprite( HIDETABSPRITENAME );
                Daily_Btn.GetComponent<Text>( "Tab_Text" ).color = offColor;

                Daily_Btn.transform.SetSiblingIndex( 0 );
                Ache_Btn.transform.SetSiblingIndex( 2 );

                Utility.SetColor( oneKeyGetMission_Btn.transform , Ache_Btn.transform.Find( "RedPoint" ).gameObject.activeSelf ? Color.white : Color.gray );

                break;
        }

        // Every tab change returns the list to the top and then syncs the slider to match.
        missionScrollRect.verticalNormalizedPosition = 1f;

        ChangeScrollPos();
    }

    /// <summary>
    /// 檢查是否要顯示小紅圈
    /// </summary>
    public void CheckRedPoint()
    {
        // Both points are cleared first, so a group with no status-1 mission ends up with its
        // point off.
        Daily_Btn.transform.Find( "RedPoint" ).gameObject.SetActive( false );
        Ache_Btn.transform.Find( "RedPoint" ).gameObject.SetActive( false );

        foreach ( string dailykey in GameAPI.Instance.GetMission_List().refresh_type.data_Dict.Keys )
        {
            foreach ( string mkey in GameAPI.Instance.GetMission_List().refresh_type.GetData( dailykey ).mission_data.data_Dict.Keys )
            {
                // Status 1 is the same state in which MissionObj lights its own red point and
                // sends a completion request on click.
                if ( GameAPI.Instance.GetMission_List().refresh_type.GetData( dailykey ).mission_data.GetData( mkey ).status == 1 )
                {
                    if ( dailykey == DAILYKEY )
                    {
                        Daily_Btn.transform.Find( "RedPoint" ).gameObject.SetActive( true );
                    }
                    else if ( dailykey == ACHEKEY )
                    {
                        Ache_Btn.transform.Find( "RedPoint" ).gameObject.SetActive( true );
                    }

                    // break leaves only the inner loop: one status-1 mission is enough for a
                    // group, so the scan moves on to the next group. Groups other than "1" and "2"
                    // are scanned but light nothing.
                    break;
                }
            }
        }
    }
    
    void OnMission_Daily_Claim_All( bool isSuccess , int errorCode , object userData )
    {
        if ( isSuccess )
        {
            API.EventLog( "Mission" , new string[] { "1" , "1" } );

            // The tag only needs to differ from "BaseIn" so that the reply redraws nowType. The
            // rewards below come from GameAPI's stored claim reply.
            GameAPI.Instance.Mission_List( OnMissionList , true , "OneKey_Daily_Claim_All" );

            APIClass.Mission_Daily_Claim_All.Receive_List[] rTempReceive_List = GameAPI.Instance.GetMission_Daily_Claim_All().receive_list;

            ItemInfo[] rItemInfoArray = new CLASS.ItemInfo[rTempReceive_List.Length];

            for ( int i = 0 ; i < rTempReceive_List.Length ; i++ )
            {
                // reward_type is cast to ENUM.ItemOneSlotType without a check, and entries keep
                // their reply order in the popup.
                rItemInfoArray[i] = new ItemInfo( rTempReceive_List[i].reward_id , ( ENUM.ItemOneSlotType )rTempReceive_List[i].reward_type , rTempReceive_List[i].quantity , rTempReceive_List[i].reward_lv );
            }


            GameManager.Instance.ShowCommonObtain( rItemInfoArray );
        }
    }

    void OnMission_Achievement_Claim_All( bool isSuccess , int errorCode , object userData )
    {
        if ( isSuccess )
        {
            API.EventLog( "Mission" , new string[] { "1" , "1" } );

            // Same flow as the daily claim, but it uses the achievement reply and its own tag.
            GameAPI.Instance.Mission_List( OnMissionList , true , "OneKey_Achievement_Claim_All" );

            APIClass.Mission_Achievement_Claim_All.Receive_List[] rTempReceive_List = GameAPI.Instance.GetMission_Achievement_Claim_All().receive_list;

            ItemInfo[] rItemInfoArray = new CLASS.ItemInfo[rTempReceive_List.Length];

            for ( int i = 0 ; i < rTempReceive_List.Length ; i++ )
            {
                rItemInfoArray[i] = new ItemInfo( rTempReceive_List[i].reward_id , ( ENUM.ItemOneSlotType )rTempReceive_List[i].reward_type , rTempReceive_List[i].quantity , rTempReceive_List[i].reward_lv );
            }


            GameManager.Instance.ShowCommonObtain( rItemInfoArray );
        }
    }
}
