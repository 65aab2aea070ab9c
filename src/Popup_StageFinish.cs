/*
 * Shows the results popup after a stage is cleared. SetInfo supplies the clear time and the
 * per-condition reached flags, and In then builds every section through RefreshUI before
 * registering the back handler and deferring base.In until assets are preloaded. OnIn starts a
 * chain that reveals the earned stars one by one and then animates the experience bar, recursing
 * through each level gained. The chain ends either by opening the level-up popup or by enabling
 * continue, skip and back. Continue, skip and back all load the Menu scene and close this popup.
 * OnOut returns the pooled clones and clears the images.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using Spine.Unity;
using UnityEngine.UI.Extensions;

public class Popup_StageFinish : GamePanel
{
	public RawImage guardRawImage;
	public SkeletonGraphic charSpine;
	public GameObject continueObj;
	public Text continueText;
	public Text goldText;
	public Text clearStageTimeText;
	public Text playerLvText;
	public Text playerExpText;
	public Image expBarImage;
	public Text addExpText;
	public GameObject sssRewardItemObj;
	public GameObject[] starRoots_obj;
	public ScrollSnap itemSnap;
	public GameObject itemObj;
	public GameObject itemLayoutObj;
	public GameObject conditionObj;
	public GameObject leftArrowObj;
	public GameObject rightArrowObj;
	public GameObject skipObj;
	public GameObject star_obj;
	public GameObject rank_obj;
	/// <summary>
	/// Pool tags, each paired with one of the lists below, so that OnOut returns every clone under
	/// the tag it was spawned with.
	/// </summary>
	readonly string ITEM_LAYOUT_OBJ_TAG = "StageFinish_ITEM_LAYOUT_OBJ_TAG";
	readonly string ITEM_OBJ_TAG = "StageFinish_ITEM_OBJ_TAG";
	readonly string CONDITION_OBJ_TAG = "StageFinish_CONDITION_OBJ_TAG";
	readonly string CLEARSTAR_ITEM_TAG = "CLEARSTAR_ITEM_TAG";
	readonly string RANK_ITEM_TAG = "RANK_ITEM_TAG";
	/// <summary>
	/// Drops are grouped into layouts of this many. For example, 12 drops start layouts at indices
	/// 0, 5 and 10, which gives groups of 5, 5 and 2.
	/// </summary>
	readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;


	List<GameObject> m_ItemLayoutObjList= new List<GameObject>();
	List<GameObject> m_ItemObjList = new List<GameObject>();
	List<GameObject> m_ConditionObjList = new List<GameObject>();
	List<GameObject> starList = new List<GameObject>();
	List<GameObject> rankList = new List<GameObject>();
	/// <summary>
	/// One flag per star condition, where 1 means the condition was reached. SetInfo replaces the
	/// whole array, and rank, condition colours and the star animation all read it.
	/// </summary>
	int[] threeStarConditionReachedArray = new int[3];
	int clearStageTime;
	/// <summary>
	/// Gates OnBack. In sets it false, and OnFocus or the end of the exp animation without a
	/// level-up sets it true.
	/// </summary>
	bool canClickBack;

    void Awake()
    {
		RegisterBtnsEvent();
		SetUILocalizationLabel();
    }

	void RegisterBtnsEvent()
	{
		EventListener.Get(skipObj).onClick = OnClickFunction;
		EventListener.Get(continueObj).onClick = OnClickFunction;
		itemSnap.onPageChange += OnPageChange;

	}
	public override void SetInfo(params object[] _data)
	{
		// _data[0] is the clear time, and _data[1] has to be an int[] or the cast throws.
		clearStageTime = _data[0].LoadInt(0);
		threeStarConditionReachedArray = (int[])_data[1];
	}

	void OnPageChange (int page)
	{
		// The left arrow hides on the first page and the right arrow on the last page, which is
		// MaxPage - 1.
		leftArrowObj.SetActive (!(page == 0));
		rightArrowObj.SetActive (!(page == itemSnap.MaxPage - 1));
	}

	void SetUILocalizationLabel()
	{
		continueText.text = Localization.GetString("009000028");
		// The title Text sits on the parent of sssRewardItemObj, the same parent that SetSSSReward
		// shows or hides.
		sssRewardItemObj.transform.parent.gameObject.GetComponent<Text>("Title_Text").text = Localization.GetString("010000053");
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == skipObj || clickedObj == continueObj)
		{
			StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.StageFinish);
		}
	}

	public override void In()
	{
		// Continue, skip and back stay disabled while the results animate.
		canClickBack = false;
		continueObj.SetActive(false);
		skipObj.SetActive(false);
		RefreshUI();
		MonoBehaviourSingleton<GameManager>.Instance.onBack = OnBack;
		// base.In runs only inside Preload's callback, so the panel's entry waits for the preload
		// to finish.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => { base.In(); });
	}

	protected override void OnIn()
	{
		// Begins the star chain at index 0 after a one-second delay.
		StarAnimation(0, 1f);
	}

	public override void OnFocus()
	{
		continueObj.SetActive(true);
		skipObj.SetActive(true);
		canClickBack = true;
	}

	protected override void OnOut()
	{
		// Resets the guardian alpha so the next showing fades in again only after its load
		// callback.
		guardRawImage.transform.SetAlpha(0);
		guardRawImage.texture = null;
		charSpine.skeletonDataAsset = null;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (CONDITION_OBJ_TAG, m_ConditionObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (ITEM_OBJ_TAG, m_ItemObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (CLEARSTAR_ITEM_TAG, starList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (RANK_ITEM_TAG, rankList);
		continueObj.SetActive(false);
		skipObj.SetActive(false);
	}

	void RefreshUI()
	{
		// SetRank and SetSSSReward read the values from SetInfo, and SetThreeStarCondition fills
		// the starList that StarAnimation indexes.
		SetExpAndLv ();
		SetClearStageTime ();
		SetRank ();
		SetCharSpine ();
		SetGuardRawImage ();
		SetGold ();
		SetSSSReward ();
		SetThreeStarCondition ();
		CreateAttachmentAndSetInfo();
	}

	void SetClearStageTime()
	{
		clearStageTimeText.text = string.Format (Localization.GetString ("009000025"), clearStageTime);
	}

	void SetCharSpine()
	{
		string partytxt = string.Empty;
		// Picks the first nonzero member of the party in use. partytxt stays empty if every member
		// is 0.
		int current_party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
		foreach (var party in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[current_party.ToString()])
		{
            if (party != 0)	
			{
				partytxt = party.ToString ();
				break;
			}
		}
        // Zero scale keeps the spine invisible until ShowSpine has set an animation.
        charSpine.transform.localScale = Vector3.zero;
		UnityAction loadOk = delegate 
		{ 
			StartCoroutine(ShowSpine()); 
		};

		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine (partytxt, charSpine, true, loadOk);
	}

	IEnumerator ShowSpine()
	{
		charSpine.Initialize(true);
		// Waits frame by frame until Initialize has produced an AnimationState, then loops idle
		// and scales the spine to 1.5.
		yield return new WaitUntil(()=>
		{
			return charSpine.AnimationState != null;
		});
		charSpine.AnimationState.SetAnimation (0, "idle", true);
        charSpine.transform.localScale = new Vector3(1.5f, 1.5f, 1);
	}

	void SetSSSReward()
	{
		var stageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
		// Same score and rank computation as SetRank.
		int stageScore = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(threeStarConditionReachedArray, clearStageTime);
		var stageRank = MonoBehaviourSingleton<DataManager>.Instance.CalculateRanKByStageScore(stageScore);

		// The reward slot appears only for rank sss when the reward has not been collected yet.
		if(stageInfo.sssRewardAlreadyGet || stageRank != ENUM.StageRank.sss)
		{
			sssRewardItemObj.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			sssRewardItemObj.transform.parent.gameObject.SetActive(true);
			sssRewardItemObj.GetComponent<Item_OneSlot2>().SetInfo(stageInfo.sssReward.id, stageInfo.sssReward.count, stageInfo.sssReward.type).EnableLongPressShowItemDetail().UsePreload();
		}
	}

	void SetThreeStarCondition ()
	{
		for(int i = 0; i < threeStarConditionReachedArray.Length; ++i)
		{
			// Each condition gets a text clone and a star clone. The star is parented to
			// starRoots_obj[i], so starRoots_obj needs at least as many entries as the flag array.
			var conditionObj_Clone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CONDITION_OBJ_TAG, conditionObj, m_ConditionObjList);
			conditionObj_Clone.SetActive (true);
			conditionObj_Clone.GetComponent<Text> ("Text").text = Localization.GetString (CONST.stageThreeStarConditionLocalizationKey[i]);
			// Reached conditions are shown in white and unreached ones in gray.
			conditionObj_Clone.GetComponent<Text> ("Text").color = threeStarConditionReachedArray[i] == 1 ? Color.white : Color.gray;
			var star_obj_clone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList (CLEARSTAR_ITEM_TAG, star_obj, starList);
			star_obj_clone.transform.SetParent (starRoots_obj[i].transform);
			star_obj_clone.transform.localPosition = Vector3.zero;
			// Stars start transparent, and StarAnimation fades in only the reached ones.
			star_obj_clone.transform.SetAlpha (0);
			star_obj_clone.SetActive (true);
		}
	}

	/// <summary>
	/// A reached star fades its alpha from 0 to 1 over 0.25 s while scaling to one, plays a sound,
	/// then moves on to the next index with no delay. An unreached star moves on immediately. After
	/// the last entry of starList, ExpAnimation starts from the old level and exp with the stage's
	/// gained exp.
	/// </summary>
	void StarAnimation(int index, float delayTime)
	{
		if (threeStarConditionReachedArray [index] == 1) {
			float alpha = 0f;
			Sequence sq = DOTween.Sequence ();
			sq.AppendInterval (delayTime)
				.Append (DOTween.To (() => alpha, x => alpha = x, 1, .25f)
					.OnUpdate (() => {
						starList [index].transform.SetAlpha (alpha);
					}))
				.Join (starList [index].transform.DOScale (Vector3.one, .25f).SetEase (Ease.InCirc))
				.AppendCallback (() => {
					MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_su01");
					if (index + 1 < starList.Count) {
						StarAnimation (index + 1, 0f);
					} else {
						ExpAnimation (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv,
											MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldExp, 
											MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().playerExp);
					}
				});
		} else {
			if (index + 1 < starList.Count) {
				StarAnimation (index + 1, 0f);
			} else {
				ExpAnimation (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv,
									MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldExp, 
									MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().playerExp);
			}
		}

	}

	void SetRank()
	{
		int stageScore = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(threeStarConditionReachedArray, clearStageTime);
		var stageRank = MonoBehaviourSingleton<DataManager>.Instance.CalculateRanKByStageScore(stageScore);
		// Clears earlier rank icons so repeated calls do not stack them.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (RANK_ITEM_TAG, rankList);
		// Ranks other than ss and sss show one icon, ss shows two and sss three. Every icon uses
		// the sprite named from the base name plus the rank.
		int rankAmount = 1;

		if(stageRank == ENUM.StageRank.ss)
		{
			rankAmount = 2;
		}
		else if(stageRank == ENUM.StageRank.sss)
		{
			rankAmount = 3;
		}

		for (int i = 0; i < rankAmount; i++) 
		{
			var rankObj_Clone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList (RANK_ITEM_TAG, rank_obj, rankList);
			rankObj_Clone.SetActive (true);
			rankObj_Clone.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME+stageRank);
		}
	}

	void SetExpAndLv()
	{
		int currentLv = MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv;
		// The bar's denominator is the exp listed under the next level, currentLv + 1.
		int oldLvNeedExp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData((currentLv+1).ToString()).exp;
		int currentExp = MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldExp;
		addExpText.text = "+EXP "+MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().playerExp;
        // Shows the pre-stage state, from which ExpAnimation later animates.
        expBarImage.fillAmount = (float)currentExp / (float)oldLvNeedExp;
        playerExpText.text = currentExp + "/" + oldLvNeedExp;
        playerLvText.text = "Lv."+MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv;
	}

	/// <summary>
	/// Animates from startExp and recurses once per level gained. For example, with start 80, need
	/// 100 and add 50, the bar fills to 100 and the level rises, then the call repeats with start 0
	/// and add 30. If the next level needs 150, it fills 0 to 30 and finishes.
	/// </summary>
	void ExpAnimation (int startLv, int startExp, int addExp) 
	{
		int LvUpNeedExp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData((startLv+1).ToString()).exp;
		int fillImageLength = startExp;
		Sequence sq = DOTween.Sequence ();
		expBarImage.fillAmount = (float)startExp / (float)LvUpNeedExp;
		playerExpText.text = startExp + "/" + LvUpNeedExp;
		// 若 current exp + add exp 大於 LvUp need exp ，跑到滿，後 Lv 加一 後  recall this function
		if (addExp + startExp >= LvUpNeedExp) {
			sq.Append (
				DOTween.To (() => fillImageLength, x => fillImageLength = x, LvUpNeedExp, .25f).SetEase (Ease.OutBack).OnUpdate (() => {
					playerExpText.text = fillImageLength + "/" + LvUpNeedExp;
					expBarImage.fillAmount = (float)fillImageLength / LvUpNeedExp;
				})
			)
				.AppendCallback (
					() => {
						playerLvText.text = "Lv."+(startLv + 1).ToString ();
						ExpAnimation (startLv + 1, 0, addExp - (LvUpNeedExp - startExp));
					}
				)
				;
		}
		else {
			sq.Append (
				DOTween.To (() => fillImageLength, x => fillImageLength = x, addExp + startExp, .5f).SetEase (Ease.InOutCubic).OnUpdate (() => {
					playerExpText.text = fillImageLength + "/" + LvUpNeedExp;
					expBarImage.fillAmount = (float)fillImageLength / LvUpNeedExp;
				})
			)
				.AppendCallback (
					() => {	
						// When a level-up is flagged, the level-up popup opens with the old level
						// and the user's current level. Continue, skip and back stay off on this
						// path.
						if (MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.needShowLvUpAnimation) {
							MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (ENUM.PopPanelType.PlayerLevelUp, MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.oldLv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level);
							MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (ENUM.PopPanelType.PlayerLevelUp);
						} else {
							canClickBack = true;
							continueObj.SetActive(true);
							skipObj.SetActive(true);
						}
					}
				)
				;
		}

	}

	void CreateAttachmentAndSetInfo()
	{
		// Assigned at i = 0 because 0 % 5 == 0, so it is set before any item is parented to it.
		GameObject itemLayout = default(GameObject);
		var stageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
		for (int i = 0; i < stageInfo.dropArray.Length; i++)
		{
			if(i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
			{
				itemLayout = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
				itemLayout.transform.SetParent(itemLayoutObj.transform.parent);
				itemLayout.SetActive(true);
			}
			var itemObj_Clone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
			itemObj_Clone.transform.SetParent(itemLayout.transform);
			// Item clones are scaled to 0.7.
			itemObj_Clone.transform.localScale = new Vector3(0.7f, 0.7f, 1);
			itemObj_Clone.GetComponent<Item_OneSlot2>().SetInfo(stageInfo.dropArray[i].id, stageInfo.dropArray[i].count, stageInfo.dropArray[i].type).EnableLongPressShowItemDetail().UsePreload();
			itemObj_Clone.SetActive(true);
		}
	}

	void SetGuardRawImage()
	{
		string key = string.Empty;
		bool hasGuardian = false;
		// Takes the first guardian with guardian_using == 1. If several are marked, the
		// dictionary's enumeration order decides.
		foreach (var guardKey in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
		{
			if(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardKey).guardian_using == 1)
			{
				key = guardKey;
				hasGuardian = true;
				break;
			}
		}

		if(hasGuardian)
		{
			guardRawImage.gameObject.SetActive(hasGuardian);
			// The guardian becomes visible only once its load callback raises alpha to 1.
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardian(key, guardRawImage, true, ()=>{guardRawImage.transform.SetAlpha(1);});
		}
		else
		{
			guardRawImage.gameObject.SetActive(hasGuardian);
		}

	}

	void SetGold()
	{
		goldText.text = "+"+MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().gold;
	}

	void OnBack()
	{
		// Back is ignored until the results animation has finished or the panel has gained focus.
		if(!canClickBack)
		{
			return;
		}
		StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
		MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.StageFinish);
	}

}
