/*
 * Drives one row of an accumulated-consumption reward list: the row's title, its pooled reward
 * items and a single confirm button whose look and action depend on the row's receiving_status. A
 * parent Event_AccumulationConsumption spawns the row and calls SetInfo with the event type, event
 * id, activity key and itself. From then on the row keeps only the key and reads its data through
 * accumulationConsumptionRewardData on every access. A click either claims the reward through
 * GameAPI or opens the IAP panel. After a successful claim the row marks itself received, restyles
 * its button, calls the parent's ReSortOneSlot and shows the obtained items.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ElneRo;

public class Event_AccumulationConsumption_OneSlot : MonoBehaviour, IReset {

	public GameObject confirmBtnObj;
	/// <summary>
	/// Effect objects switched on or off together; they are on only while the reward is waiting to
	/// be claimed.
	/// </summary>
	public GameObject[] canReceiveEffectObjArray;
	public Text titleText;
	public GameObject eventAccumulationConsumptionRewardObj;

	private ENUM.EVENT_TYPE eventType;
	private string eventId;
	private string activityKey;

	private Event_AccumulationConsumption eventAccumulationConsumptionScript;

	/// <summary>
	/// Pooled reward item objects spawned by CreateRewardItemAndSetInfo, kept here so they can be
	/// despawned as one group under the tag below, both before a rebuild and on Reset.
	/// </summary>
	private List<GameObject> m_EventAccumulationConsumptionRewardList = new List<GameObject>();
	private readonly string EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG = "EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG";

	// ------------------------------------------------------
	// Getter

	public APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data.Activity_Reward_List accumulationConsumptionRewardData {
		// Nothing is cached: each read fetches the current reward-list response from GameAPI and
		// looks up activityKey. Any use therefore needs SetInfo to have set the key and the
		// response to be loaded.
		get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list.GetData(activityKey); }
	}


	private void Awake()
	{
		// Awake runs once per instance, so the click handler is attached once even when SetInfo is
		// called again on a reused row.
		RegisterBtnsEvent();
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get (confirmBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == confirmBtnObj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// Only statuses 1 and 2 act. A RECEIVED row (3), or any other value, only plays the
			// click sound.
			switch (accumulationConsumptionRewardData.receiving_status) {
			case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
				MonoBehaviourSingleton<GameAPI>.Instance.Event_Grand_Total_Comsume_Receive(eventId, activityKey, (_isSuccess, _errorCode, _userData) => {
					// On a failed claim nothing changes: the status, the button and the list order
					// stay as they were.
					if (!_isSuccess) {
						return;
					}
					// The array is sized from the receive response's receive_list, and the loop
					// below fills one ItemInfo per entry. The status is written back before the
					// refresh and re-sort calls because both read receiving_status through the
					// getter.
					CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list.Length];
					// 接收獎品成功將此行為改成已被接收
					accumulationConsumptionRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
					// this收獎後要刷新是否要跳出新事件紅點
					MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event,ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
					// 刷新Button狀態&特效
					RefreshButtonStatusAndEffect();
					// 改變自己位置
					eventAccumulationConsumptionScript.ReSortOneSlot();
					// Each entry's id, type, quantity and level are copied, with the type cast
					// straight to ItemOneSlotType for the obtain display.
					for (int i = 0 ; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list.Length ; ++i ) {
						APIClass.Event_Grand_Total_Comsume_Receive.Receive_List receiveListData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list[i];
						itemInfoArray[i] = new CLASS.ItemInfo(receiveListData.reward_id, (ENUM.ItemOneSlotType)receiveListData.reward_type, receiveListData.quantity, receiveListData.reward_lv);
					}
					// 收獎顯示獎勵
					MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray, true);
				});
				break;
			// Opens the main IAP panel on its IAP tab; no server call is made for this status.
			case (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
				MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new System.Object[]{IAP_Main.Type.IAP});
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
				break;
			}
		}

	}

	public void Reset()
	{
		((Image)Utility.GetComponent<Image>(confirmBtnObj, "Image")).sprite = null;
		// Returns every spawned reward item to the pool and clears the button sprite. The next
		// SetInfo sets the sprite again through RefreshButtonStatusAndEffect.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationConsumptionRewardList);
	}

	/// <summary>
	/// Must run before any click or refresh, since every data read needs activityKey. Each call
	/// rebuilds the title, the items and the button.
	/// </summary>
	public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_AccumulationConsumption _eventAccumulationConsumptionScript)
	{
		this.eventType = _eventType;
		this.eventId = _eventId;
		this.activityKey = _activityKey;
		this.eventAccumulationConsumptionScript = _eventAccumulationConsumptionScript;
		RefreshUI ();
	}

	private void RefreshUI()
	{
		titleText.text = accumulationConsumptionRewardData.name;
		CreateRewardItemAndSetInfo ();
		RefreshButtonStatusAndEffect ();
	}

	private void RefreshButtonStatusAndEffect()
	{
		// Sprite is yellow for GOTO_PURCHASE and green otherwise; the tint is gray only for
		// RECEIVED. For example, status 1 gives a white green button with the red point and
		// effects on, while status 3 gives a gray green button with both off.
		string btnType = accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_GREEN_TYPE_ONE;
		Color btnColor = accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
		((Image)Utility.GetComponent<Image>(confirmBtnObj, "Image")).sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnType);
		confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive( accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE );
		Utility.SetColor(confirmBtnObj.transform, btnColor);

		OpenCanReceiveEffect( accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE );

		// A status outside 1 to 3 leaves the label text as it was.
		switch (accumulationConsumptionRewardData.receiving_status) {
		case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
			((Text)Utility.GetComponent<Text>(confirmBtnObj, "Text")).text = Localization.GetString("005000026"); break;
		case (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
			((Text)Utility.GetComponent<Text>(confirmBtnObj, "Text")).text = Localization.GetString("003000004"); break;
		case (int)BUTTON_RECEVIE_STATUS.RECEIVED:
			((Text)Utility.GetComponent<Text>(confirmBtnObj, "Text")).text = Localization.GetString("005000042"); break;
		}


	}

	private void CreateRewardItemAndSetInfo()
	{
		// Clearing first keeps a repeated SetInfo from stacking a second set of items under the
		// row.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationConsumptionRewardList);

		foreach (APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data.Activity_Reward_List.Reward_List rewardData in accumulationConsumptionRewardData.reward_list) {
			GameObject newRewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, eventAccumulationConsumptionRewardObj, m_EventAccumulationConsumptionRewardList);
			Item_OneSlot2 rewardItemScript = newRewardObj.GetComponentInChildren<Item_OneSlot2>(true);
			// Only EQUIP rewards get long-press details. Among them, weapons and armor also pass
			// reward_lv, while other equip items use the overload without a level.
			if(rewardData.reward_type == (int)ENUM.ItemOneSlotType.EQUIP)
			{
				if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ITEM_TYPE.WEAPON
					|| MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ITEM_TYPE.ARMOR)
				{
					rewardItemScript.SetInfo(rewardData.reward_id, rewardData.quantity, rewardData.reward_lv, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
				}
				else
				{
					rewardItemScript.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
				}
			}
			else
			{
				rewardItemScript.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type);
			}
			newRewardObj.SetActive(true);
		}
	}

	private void OpenCanReceiveEffect(bool open)
	{
		// Every object in the array gets the same active state.
		foreach(GameObject eachEffectObj in canReceiveEffectObjArray) {
			eachEffectObj.SetActive( open );
		}
	}

	/// <summary>
	/// Compared against the integer receiving_status from the response, so the values must stay 1,
	/// 2 and 3.
	/// </summary>
	private enum BUTTON_RECEVIE_STATUS {
		WAIT_FOR_RECEIVE = 1,
		GOTO_PURCHASE = 2,
		RECEIVED = 3,
	}
}
