/*
 * Shows the friends available to support a stage and then enters that stage. SetInfo must supply
 * the stage ID before In runs. In requests support data from GameAPI, and the panel only appears
 * through base.In after that request succeeds and an asset preload finishes. Friend slots are
 * taken from a pool and grouped into layout pages of five that a ScrollSnap pages through. Confirm
 * enters the stage with the current party and loads the Gameplay scene. OnOut returns every pooled
 * slot and layout to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ENUM;
using ElneRo;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI.Extensions;

public class Popup_SelectedFriendSupport : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;

	/// <summary>
	/// The title, point label and template slot labels are localized once, in Awake, on these
	/// inspector-assigned objects.
	/// </summary>
	public Text titleText;

    public Text getFriendPointText;

    /// <summary>
    /// Template for one friend slot; SpawnInList is given this object for each support entry.
    /// </summary>
    public GameObject friendCharObj;
    public GameObject friendCharLayoutObj;

    public ScrollSnap snapScript;

    public GameObject leftArrowObj;
    public GameObject rightArrowObj;

    private const int MAX_FRIEND_POINT_OF_SUPPORT_GET_ONE_DAY = 200;

    private string stageId;

    /// <summary>
    /// Each pool tag is used both to spawn and to despawn its own list, so a tag and its list must
    /// stay paired.
    /// </summary>
    private readonly string FRIEND_CHAR_LAYOUT_OBJ_TAG = "SelectedFriendSupport_FRIEND_CHAR_LAYOUT_OBJ_TAG";
    private readonly string FRIEND_CHAR_OBJ_TAG = "SelectedFriendSupport_FRIEND_CHAR_OBJ_TAG";

    private List<GameObject> m_FriendCharLayOutObjList = new List<GameObject>();
    private List<GameObject> m_FriendCharObjList = new List<GameObject>();

    /// <summary>
    /// Number of friend slots per layout page; for example, 12 support entries start pages at
    /// counts 0, 5 and 10, making 3 layouts.
    /// </summary>
    private int MAX_AMOUNT_IN_ONE_GROUP = 5;

    void Awake()
    {
        SetUILocalizationLabel();

        RegisterBtnsEvent();
    }
    
    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("010000064");

        getFriendPointText.text = Localization.GetString("010000065");

        Utility.GetComponent<Text>(friendCharObj, "Power/Title_Text").text = Localization.GetString("010000062");
        Utility.GetComponent<Text>(friendCharObj, "OutOfTimes/Value_Text").text = Localization.GetString("010000063");


        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("015000086");
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;

        snapScript.onPageChange += OnPageChange;
    }
    private void OnPageChange(int page)
    {
        // The left arrow is hidden on page 0 and the right arrow on the last page; with MaxPage 3,
        // page 2 hides the right arrow.
        leftArrowObj.SetActive(page != 0);
        rightArrowObj.SetActive(page != snapScript.MaxPage - 1);
    }

    public override void SetInfo(params object[] _data)
	{
        // The stage ID is the first argument, with an empty string as the fallback.
        stageId = Utility.LoadString(_data[0], string.Empty);
	}

	public override void In()
	{
		// Showing the panel is deferred to OnPlayerStageSupport; if the request fails, base.In is
		// never called.
		GameAPI.Instance.Player_Stage_Support(OnPlayerStageSupport, true);
    }

    protected override void OnOut( )
    {
        PoolManager.Instance.DespawnList( FRIEND_CHAR_OBJ_TAG,  m_FriendCharObjList );
        PoolManager.Instance.DespawnList( FRIEND_CHAR_LAYOUT_OBJ_TAG,  m_FriendCharLayOutObjList );
    }
    private void OnPlayerStageSupport(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            CreateFriendCharsAndSetInfo();

            // The same localized key that Awake set as plain text is reused here as a format
            // string, filled with the friend point value from the response.
            getFriendPointText.text = string.Format(Localization.GetString("010000065"), GameAPI.Instance.GetPlayer_Stage_Support().support_friend_point);

            // base.In runs only after the preload callback, so the panel appears with its assets
            // ready.
            AssetBundleManager.Instance.Preload( delegate {base.In();} );
        }
    }

    private void CreateFriendCharsAndSetInfo( )
    {  
        APIClass.Player_Stage_Support data = GameAPI.Instance.GetPlayer_Stage_Support();
        // When there is no data or the dictionary is empty, a toast is shown instead, yet the
        // caller still preloads and opens the panel with no slots.
        if( data != null && data.support_data.data_Dict.Count > 0 )
        {
            int count = 0;

            GameObject friendCharLayout = null;

            foreach(var z in data.support_data.data_Dict.Keys)
            {
                // Count 0 always starts a layout, so friendCharLayout is set before the first slot
                // is parented to it.
                if( count % MAX_AMOUNT_IN_ONE_GROUP == 0 )
                {
                    friendCharLayout = PoolManager.Instance.SpawnInList( FRIEND_CHAR_LAYOUT_OBJ_TAG, friendCharLayoutObj,  m_FriendCharLayOutObjList );

                    friendCharLayout.transform.SetParent(friendCharLayoutObj.transform.parent);
                    friendCharLayout.SetActive(true);
                }

                GameObject friendChar = PoolManager.Instance.SpawnInList( FRIEND_CHAR_OBJ_TAG, friendCharObj,  m_FriendCharObjList );

                friendChar.transform.SetParent(friendCharLayout.transform);
                friendChar.transform.localScale = Vector3.one;

                friendChar.SetActive(true);
                // Each slot is named by its zero-based position in the dictionary's key order.
                friendChar.name = count.ToString();

                friendChar.GetComponent<SelectedFriend_OneSlot>().SetInfo(z, stageId);

                count++; 
            }
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000052"), 1f);
        }
    }

    public void OnClickFunction(GameObject clickedObj )
	{
		AudioManager.Instance.PlayEffect("sys_ui_clo");

		// The close sound plays before the branch, so it plays for both buttons.
		if(clickedObj == closeBtnObj)
		{
            PanelManager.Instance.ClosePopPanel(PopPanelType.SelectedFriendSupport);

        }
        else if (clickedObj == confirmBtnObj )
        {
            // The stage is entered with the party's use_party value; OnPlayer_Enter_Stage handles
            // the result.
            GameAPI.Instance.Player_Enter_Stage(stageId,GameAPI.Instance.GetPlayer_Party().use_party, "0", OnPlayer_Enter_Stage, true);
        }
	}

    private void OnPlayer_Enter_Stage(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Stores the current star count of the area that owns stageId in oldAreaStarDic under
            // that area's key, before the stage ID and last-entered info are set.
            DataManager.Instance.oldAreaStarDic[GameAPI.Instance.GetMaster_Data_Month().area_data.area_of_stage[stageId]] = DataManager.Instance.GetAreaStarCount(GameAPI.Instance.GetMaster_Data_Month().area_data.area_of_stage[stageId]);
            DataManager.Instance.SetStageID(stageId);
            DataManager.Instance.SetLastEnteredStageInfo(stageId, StageType.Main);

            // Event stages open the EventStage panel type and all others open Stage; both paths
            // then load the Gameplay scene.
            if (GameManager.Instance.IsEventStage(stageId))
            {
                GameManager.Instance.SetSceneAction(null, GamePanelType.EventStage);
            }
            else
            {
                GameManager.Instance.SetSceneAction(null, GamePanelType.Stage);
            }

            GameManager.Instance.LoadScenes("Gameplay");
        }
    }
}
