/*
 * Shows the results of sweeping a stage, with one slot per entry in the stage_loot array returned
 * by GameAPI. A coroutine reveals the slots one at a time: it fills the title, gold and exp,
 * waits, spawns the drop items, then scrolls the content up by one slot height. A completion
 * banner with an endlessly rotating light comes last. The close, confirm and re-sweep buttons are
 * detached while the reveal runs and reattached when it ends, or in OnFocus when a level-up popup
 * is shown first. Tapping the scroll area sets both delays to zero, so the remaining slots appear
 * without waiting. Reset returns pooled objects to the pool and restores the delays; it runs on
 * In, on Out and before each re-sweep repopulates the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ENUM;
using ElneRo;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class Popup_StageSweepResult : GamePanel
{
	public GameObject closeBtnObj;
    public GameObject confirmBtnObj;
    /// <summary>
    /// Requests another sweep of the same stage and then rebuilds the list in place, keeping the
    /// panel open.
    /// </summary>
    public GameObject reSweepBtnObj;

    public RectTransform contentRectTransform;

    public GameObject sweepOneSlotObj;

    public GameObject sweepCompleteObj;

    public Text titleText;

    public ScrollRect sweepScrollRect;
    public Slider slider;

    /// <summary>
    /// The current looping light tween; it is killed with completion in Reset and before each
    /// restart in ShowLightAnimation.
    /// </summary>
    private Sequence lightSequence;

    private readonly string SWEEP_ONE_SLOT_OBJ_TAG = "SWEEP_ONE_SLOT_OBJ_TAG";

    private readonly string SWEEP_DROP_ITEM_OBJ_TAG = "SWEEP_DROP_ITEM_OBJ_TAG";

    private readonly string SWEEP_COMPLETE_TAG = "SWEEP_COMPLETE_TAG";

    private string stageId;

    private int tryToSweepCount;

    /// <summary>
    /// The outer index is one sweep run (one slot), and the inner array holds that run's drop
    /// rewards.
    /// </summary>
    private APIClass.Player_Stage_Sweep.Stage_Loot[][] playerStageSweep;

    private bool ignoreBtnClick;

    private List<GameObject> m_SweepObjList = new List<GameObject>();
    private List<GameObject> m_DropItemObjList = new List<GameObject>();
    private List<GameObject> m_SweepCompleteObjList = new List<GameObject>();

    /// <summary>
    /// Content position captured on the first population; Vector3.zero means nothing has been
    /// captured yet.
    /// </summary>
    private Vector3 defalutContentPos = Vector3.zero;

    /// <summary>
    /// Seconds between showing a slot's title and spawning its drops; Reset sets it to 0.25 and a
    /// tap sets it to 0.
    /// </summary>
    private float timeGapOfSweepTitleAndSweepDropItem;
    /// <summary>
    /// Duration of each scroll-up move between slots; Reset sets it to 0.5 and a tap sets it to 0.
    /// </summary>
    private float timeOfSlotMoveDelay;

    /// <summary>
    /// Buttons that CloseBtn detaches and OpenBtn reattaches; the scroll rect is left out, so
    /// tap-to-skip keeps working during the reveal.
    /// </summary>
    private List<GameObject> btnObjList = new List<GameObject>();
	
    private int stageSweepRemainingTimes
    {
        get
        {
            // Normal areas return the stage's max sweep count as it is; other areas subtract
            // sweeps already used, for example max 3 with 1 used gives 2.
            int stageSweepRemainingTimes = DataManager.Instance.GetStageAreaType(stageId) == AreaType.Normal ? DataManager.Instance.GetStageMaxSweepCount(stageId) : DataManager.Instance.GetStageMaxSweepCount(stageId) - DataManager.Instance.GetStageAreadySweepTimes(stageId);

            return stageSweepRemainingTimes;
        }
    }
	
	void Awake()
	{
        SetUILocalizationLabel();

        RegisterBtnsEvent();
	}

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("010000041");
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        // The scroll rect is also a click target, and clicking it speeds up the reveal.
        EventListener.Get(sweepScrollRect.gameObject).onClick = OnClickFunction;

        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(reSweepBtnObj).onClick = OnClickFunction;

        btnObjList.Add( closeBtnObj );
        btnObjList.Add( confirmBtnObj );
        btnObjList.Add( reSweepBtnObj );

        // Slider and scroll position are inverted mirrors of each other: a scroll at the top (1)
        // puts the slider at 0.
        sweepScrollRect.onValueChanged.AddListener(a => ChangeScrollPos());
        slider.onValueChanged.AddListener(a => ChangeSliderPos());
    }

    public void ChangeScrollPos()
    {
        slider.value = 1 - sweepScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        sweepScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    public override void SetInfo(params object[] _data)
	{
        stageId = Utility.LoadString(_data[0], string.Empty);
        // The requested sweep count is the second argument, defaulting to 0, and is reused for
        // each re-sweep.
        tryToSweepCount = Utility.LoadInt(_data[1], 0);
	}

	public override void In()
	{
        // Clears leftovers from any earlier showing before the base panel opens; the list is built
        // later, in OnIn.
        Reset();
		base.In();
	}
    
    protected override void OnIn()
    {
        PopulateSatgeSweepResult();

        base.OnIn();
    }

    protected override void OnOut()
    {
        Reset();
    }

    /// <summary>
    /// Restores the same end state as the non-level-up branch of the completion callback: slider
    /// visible, buttons active and the travel shop hint check.
    /// </summary>
    public override void OnFocus()
    {
        slider.gameObject.SetActive(true);
        OpenBtn();
        DataManager.Instance.CheckShowTravelShopHint();
    }

    public void OnClickFunction(GameObject clickedObj )
	{
		if(clickedObj == closeBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_clo");

            PanelManager.Instance.ClosePopPanel(PopPanelType.StageSweepResult);

            // Tells the EnterStageConfirm popup to refresh its sweep UI once this popup closes.
            PanelManager.Instance.GetPopPanelScript<Popup_EnterStageConfirm>( PopPanelType.EnterStageConfirm ).RefreshSweepUI();
        }
        else if (clickedObj == sweepScrollRect.gameObject)
        {
            // The coroutine reads these fields on every iteration, so zeroing them affects only
            // the slots not yet shown.
            timeGapOfSweepTitleAndSweepDropItem = 0f;
            timeOfSlotMoveDelay = 0f;
        }
        else if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            PanelManager.Instance.ClosePopPanel(PopPanelType.StageSweepResult);

            PanelManager.Instance.GetPopPanelScript<Popup_EnterStageConfirm>( PopPanelType.EnterStageConfirm ).RefreshSweepUI();
        }
        else if (clickedObj == reSweepBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // A result of -1 closes the EnterStageConfirm popup and skips the sweep request.
            int remainingSweepTimes = DataManager.Instance.GetPlayerCouldSweepCount( stageId, tryToSweepCount );

            if ( remainingSweepTimes == -1 )
            {
                PanelManager.Instance.ClosePopPanel( PopPanelType.EnterStageConfirm );
                return;
            }


            // On success the same stage and count are stored again, the pooled objects are cleared
            // and the list is rebuilt from the new response.
            GameManager.Instance.Player_Stage_sweep(stageId, remainingSweepTimes, delegate 
            {
                SetInfo(stageId,tryToSweepCount);
                Reset();
                PopulateSatgeSweepResult();
            }); 
        }
	}

    private void Reset()
    {
        PoolManager.Instance.DespawnList( SWEEP_ONE_SLOT_OBJ_TAG,  m_SweepObjList );
        PoolManager.Instance.DespawnList( SWEEP_DROP_ITEM_OBJ_TAG,  m_DropItemObjList );
        PoolManager.Instance.DespawnList( SWEEP_COMPLETE_TAG,  m_SweepCompleteObjList );

        timeGapOfSweepTitleAndSweepDropItem = 0.25f;
        timeOfSlotMoveDelay = 0.5f;

        ignoreBtnClick = false;

        lightSequence.Kill(true);
    }

    private void PopulateSatgeSweepResult()
    {
        // Reads the sweep result already held by GameAPI, without making a new request.
        playerStageSweep = GameAPI.Instance.GetPlayer_Stage_Sweep().stage_loot;

        // The slider stays hidden while slots are being revealed.
        slider.gameObject.SetActive(false);

        StartCoroutine(PopulateSweepObj(
            delegate 
            {
                // When a level-up animation is pending, the level-up popup opens and the slider
                // and buttons stay off; otherwise they are enabled right away.
                if ( GameManager.Instance.playerExpLvData.needShowLvUpAnimation )
                {
                    PanelManager.Instance.SetPopPanelInfo(PopPanelType.PlayerLevelUp, GameManager.Instance.playerExpLvData.oldLv, GameAPI.Instance.GetPlayer_Me().user_data.level);

                    PanelManager.Instance.ShowPopPanel(PopPanelType.PlayerLevelUp);
                }
                else
                {
                    slider.gameObject.SetActive(true);
                    OpenBtn();
                    DataManager.Instance.CheckShowTravelShopHint();
                }
            } 
        ));
    }

    private void CloseBtn()
    {
        for (int i = 0; i < btnObjList.Count; i++)
        {    
            EventListener.Get( btnObjList[i] ).onClick = null;
        }
    }

    private void OpenBtn()
    {
        for (int i = 0; i < btnObjList.Count; i++)
        {    
            EventListener.Get( btnObjList[i] ).onClick = OnClickFunction;
        }
    }

    IEnumerator PopulateSweepObj( UnityAction completeAction = null )
    {
        var sweepOneSlotCount = playerStageSweep.Length;
        var sweepOneSlotHeight = sweepOneSlotObj.GetComponent<RectTransform>().sizeDelta.y;

        // 重置初始化坐标点
        contentRectTransform.localPosition = defalutContentPos == Vector3.zero ? contentRectTransform.localPosition : defalutContentPos;

        defalutContentPos = contentRectTransform.localPosition;

        // The height leaves room for one extra slot plus the banner; for example, 3 slots of 200
        // and a banner of 100 give 4×200+100 = 900.
        contentRectTransform.sizeDelta = new Vector2( 0, ( sweepOneSlotCount + 1 ) * sweepOneSlotHeight + sweepCompleteObj.GetComponent<RectTransform>().sizeDelta.y );



        CloseBtn();

        for (int index = 0; index < sweepOneSlotCount; index++)
        {
            GameObject sweepObj = PoolManager.Instance.SpawnInList( SWEEP_ONE_SLOT_OBJ_TAG, sweepOneSlotObj,  m_SweepObjList );

            // Title
            Utility.GetComponent<Text>(sweepObj, "Title/Text").text = string.Format(Localization.GetString("010000066"),(index+1));

            // Gold Exp
            Utility.GetComponent<Text>(sweepObj, "Gold/Text").text = GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).gold.ToString();
            Utility.GetComponent<Text>(sweepObj, "Exp/Text").text = GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).exp.ToString();

            GameObject dropItemObj = sweepObj.transform.Find("ScrollView/Content/Item_Obj").gameObject;

            sweepObj.SetActive(true);

            // Waits between a slot's title and its drops; this takes no time once a tap has set
            // the delay to 0.
            yield return new WaitForSeconds(timeGapOfSweepTitleAndSweepDropItem);

            for (int dropIndex = 0; dropIndex < playerStageSweep[index].Length; dropIndex++)
            {
                GameObject dropObj = PoolManager.Instance.SpawnInList( SWEEP_DROP_ITEM_OBJ_TAG, dropItemObj,  m_DropItemObjList );

                dropObj.GetComponent<Item_OneSlot2>().SetInfo(playerStageSweep[index][dropIndex].reward_id,playerStageSweep[index][dropIndex].quantity,(ItemOneSlotType)playerStageSweep[index][dropIndex].reward_type);

                dropObj.SetActive(true);
            }

            // The first slot does not scroll; each later slot moves the content up by one slot
            // height and waits for the tween's onComplete before continuing.
            if( index > 0 )
            {
                bool moveUpDone = false;

                contentRectTransform.DOLocalMoveY(contentRectTransform.transform.localPosition.y + sweepOneSlotHeight, timeOfSlotMoveDelay).onComplete = ( delegate 
                {
                    moveUpDone = true;
                } );
                yield return new WaitUntil(() => moveUpDone == true ); 
            }
        }
        
        GameObject sweepCompleteObjTmp = PoolManager.Instance.SpawnInList( SWEEP_COMPLETE_TAG, sweepCompleteObj,  m_SweepCompleteObjList );

        // Stops any tween left running on the pooled banner's transform before it is shown again.
        DOTween.Kill(sweepCompleteObjTmp.transform);

        sweepCompleteObjTmp.SetActive(true);

        ShowLightAnimation(sweepCompleteObjTmp);

        // Runs only after every slot and the banner have been shown.
        if(completeAction!=null)
            completeAction();
    }

    /// <summary>
    /// Builds a sequence that resets the Light child's rotation, turns it 360 degrees on Z over 3
    /// seconds at linear speed, then calls this method again, so the loop lasts until lightSequence
    /// is killed.
    /// </summary>
    void ShowLightAnimation(GameObject sweepCompleteObjTmp)
    {
        lightSequence.Kill(true);

        lightSequence = DOTween.Sequence();

        lightSequence.PrependCallback(() => 
        {
            sweepCompleteObjTmp.transform.Find("Light").transform.localRotation = new Quaternion(0,0,0,0);
        })
        .Append(sweepCompleteObjTmp.transform.Find("Light").DOLocalRotate(new Vector3(0,0,360), 3,RotateMode.FastBeyond360).SetEase(Ease.Linear))
        .AppendCallback(()=>
        {
            ShowLightAnimation(sweepCompleteObjTmp);
        });
        
    }

    /// <summary>
    /// Waits one second, then spawns and fills one drop item slot for each loot entry; the
    /// parameter hides the field of the same name.
    /// </summary>
    IEnumerator PopulateDropItem(GameObject dropItemObj, APIClass.Player_Stage_Sweep.Stage_Loot[] playerStageSweep)
    {
        yield return new WaitForSeconds(1.0f);

        for (int i = 0; i < playerStageSweep.Length; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList( SWEEP_DROP_ITEM_OBJ_TAG, dropItemObj,  m_DropItemObjList );

            obj.GetComponent<Item_OneSlot2>().SetInfo(playerStageSweep[i].reward_id,playerStageSweep[i].quantity,(ItemOneSlotType)playerStageSweep[i].reward_type);

            obj.SetActive(true);
        }
    }
}
