/*
 * Shows one star treasure box. SetInfo stores the area, box key, base sprite name and an optional
 * event-stage slot, then refreshes. RefreshStarBoxUI gets the box's open state from DataManager,
 * picks the sprite and red point from it, writes the star cost from monthly master data, and has
 * any event slot check all its boxes. CheckPlayAnimation reuses the cached state to play the star
 * particle once per box and toggle the waiting particle, and clicking opens the TreasureBoxConfirm
 * popup.
 */
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StarBox_OneSlot : MonoBehaviourExtend, IReset
{
	public Image boxImage;
	public Image redPointImage;
	public Text conditionsStarText;
	/// <summary>
	/// Cached by SetStarBoxSprite and reused by RefreshStarBoxUI and CheckPlayAnimation, so it is
	/// only as fresh as the last lookup.
	/// </summary>
	private BoxOpenType boxOpenType;
	private AreaType areaType;

	//有星星要領取時的Particle
	public ParticleSystem star_particle;

	//有星星要領取時的Particle
	public GameObject waitForReceiveParticleObj;

	private string starBoxKey;
	private string boxBaseSpriteName;
	//星塔挑戰相關
	private ChoiceEventStage_OneSlot eventStageOneSlotScript;

	/// <summary>
	/// Drops the event-slot link so a pooled box no longer reports to it, and hides the waiting
	/// particle.
	/// </summary>
	public void Reset()
	{
		eventStageOneSlotScript = null;
		boxImage.sprite = null;
		if (waitForReceiveParticleObj != null)
			waitForReceiveParticleObj.SetActive(false);
	}

	private void Awake()
	{
		EventListener.Get(this.gameObject).onClick = (GameObject go)=>
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// Passes the current sprite's name, so SetInfo must have assigned a sprite before the
			// box is clicked.
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.TreasureBoxConfirm, starBoxKey, areaType, boxImage.sprite.name , null , this.gameObject.GetComponent<StarBox_OneSlot>());
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.TreasureBoxConfirm);
		};
	}

	//======================================
	//設定相關資訊
	//======================================
	public void SetInfo(AreaType _areaType, string _starBoxKey, string _boxBaseSpriteName , ChoiceEventStage_OneSlot _eventStageOneSlotScript = null)
	{
		areaType = _areaType;
		starBoxKey = _starBoxKey;
		this.gameObject.name = _starBoxKey;
		boxBaseSpriteName = _boxBaseSpriteName;
		eventStageOneSlotScript = _eventStageOneSlotScript;
		RefreshStarBoxUI();
	}

	//======================================
	//星星更新覺面
	//======================================
	public void RefreshStarBoxUI()
	{
		// Must run first because the check below reads the boxOpenType it stores; this method only
		// hides the waiting particle, and CheckPlayAnimation turns it on.
		SetStarBoxSprite();
		SetConditionStarLabel();

		//設定是否在第二個內容物之外而有領取按鈕出現
		if (boxOpenType != BoxOpenType.CanOpen)
		{
			if(waitForReceiveParticleObj != null && waitForReceiveParticleObj.activeSelf)
				waitForReceiveParticleObj.SetActive(false);
		}
		//Event事件處理
		if (eventStageOneSlotScript != null)
		{
			eventStageOneSlotScript.CheckAllStarBoxReceived();
		}
	}

	//設定條件星星數量
	private void SetConditionStarLabel()
	{
		int star_cost = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().star_box_data.GetData(starBoxKey).star_cost;
		conditionsStarText.text = star_cost.ToString();
	}

	//設定Box圖片
	private void SetStarBoxSprite()
	{
		boxOpenType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(starBoxKey);

		//設定是否在第一個內容物之外而有領取按鈕出現
		if (redPointImage != null)
		{
			redPointImage.gameObject.SetActive(boxOpenType == BoxOpenType.CanOpen);
		}
		// Without an event slot, a box that can be opened still uses the off sprite and relies on
		// the red point; event boxes use the on sprite for CanOpen.
		if (eventStageOneSlotScript == null)
		{
			boxImage.sprite = boxOpenType == BoxOpenType.Opened
				? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(boxBaseSpriteName + "over")
				: MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(boxBaseSpriteName + "off");
		}
		else
		{
			switch (boxOpenType)
			{
				case BoxOpenType.CanNotOpen:
					boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(boxBaseSpriteName + "off");
					break;
				case BoxOpenType.CanOpen:
					boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(boxBaseSpriteName + "on");
					break;
				case BoxOpenType.Opened:
					boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(boxBaseSpriteName + "over");
					break;
			}
		}
	}

	/// <summary>
	/// Pass true to re-read the open state if it may have changed since the last refresh. The prefs
	/// key is stored before the particle plays, so each box's star burst shows once per player.
	/// </summary>
	public void CheckPlayAnimation(bool reCheckBoxOpenType = false)
	{
		if (reCheckBoxOpenType) {
			boxOpenType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(starBoxKey);
		}
		//有獎盒的顯示，沒有播過動畫的部分
		if ( boxOpenType == BoxOpenType.CanOpen)
		{
			if (!MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Star_Box_Show_Ids + CONST.Player_Uid, starBoxKey))
			{
				MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Star_Box_Show_Ids + CONST.Player_Uid, starBoxKey);
				star_particle.Play();
			}
		}

		if (waitForReceiveParticleObj != null)
		{
			//設定是否在第二個內容物之外而有領取按鈕出現
			waitForReceiveParticleObj.SetActive(boxOpenType == BoxOpenType.CanOpen);
		}
	}
}
