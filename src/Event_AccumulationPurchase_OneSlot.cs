/*
 * Drives one reward row of the accumulated-purchase event: its title, pooled reward items and a
 * confirm button styled by the row's receiving_status. Event_AccumulationPurchase spawns the row
 * and calls SetInfo with the event type, event id, activity key and itself. The row keeps only the
 * key and re-reads its data from GameAPI's Grand_Total_Cost reward-list response on every access.
 * A click either claims the reward through Event_Grand_Total_Cost_Receive or opens the IAP panel.
 * A successful claim sets the status to RECEIVED, refreshes Event_Main's tab red point and this
 * button, calls the parent's ReSortOneSlot and then shows the received items.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ElneRo;

public class Event_AccumulationPurchase_OneSlot : MonoBehaviour, IReset {
	public GameObject confirmBtnObj;
	/// <summary>
	/// Effect objects shown together only while the reward is claimable.
	/// </summary>
	public GameObject[] canReceiveEffectObjArray;
	public Text titleText;

	public GameObject eventAccumulationPurchaseRewardObj;


	private ENUM.EVENT_TYPE eventType;
	private string eventId;
	private string activityKey;

	private Event_AccumulationPurchase eventAccumulationPurchaseScript;

	/// <summary>
	/// Reward item objects taken from the pool under the tag below; they are despawned as a group
	/// before each rebuild and on Reset.
	/// </summary>
	private List<GameObject> m_EventAccumulationPurchaseRewardList = new List<GameObject>();
	private readonly string EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG";

	// ------------------------------------------------------
	// Getter

	public APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List accumulationPurchaseRewardData {
		// Looked up afresh on every read by activityKey, so SetInfo must have run and the cost
		// reward-list response must be loaded. Event_AccumulationPurchase.ReSortOneSlot also reads
		// this getter on every row.
		get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list.GetData(activityKey); }
	}
		
	private void Awake()
	{
		// Awake runs once per instance, so the handler is attached once even if the pool reuses
		// this row.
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
			// A RECEIVED row (3), or any unknown status, falls through with only the click sound.
			switch (accumulationPurchaseRewardData.receiving_status) {
			case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
				MonoBehaviourSingleton<GameAPI>.Instance.Event_Grand_Total_Cost_Receive(eventId, activityKey, (_isSuccess, _errorCode, _userData) => {
					// A failed claim leaves the status, button and order untouched.
					if (!_isSuccess) {
						return;
					}
					// The status must be RECEIVED before ReSortOneSlot runs, because the parent's
					// sort key multiplies receiving_status by 10000000. Setting it to 3 moves this
					// row behind every row with status 1 or 2.
					CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list.Length];
					// 接收獎品成功將此行為改成已被接收
					accumulationPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
					// this收獎後要刷新是否要跳出新事件紅點
					MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event,ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
					// 刷新Button狀態&特效
					RefreshButtonStatusAndEffect();
					// 改變自己位置
					eventAccumulationPurchaseScript.ReSortOneSlot();
					// Builds one ItemInfo per received entry from the receive response, in the
					// response's order.
					for (int i = 0 ; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list.Length ; ++i ) {
						APIClass.Event_Grand_Total_Cost_Receive.Receive_List receiveListData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list[i];
						itemInfoArray[i] = new CLASS.ItemInfo(receiveListData.reward_id, (ENUM.ItemOneSlotType)receiveListData.reward_type, receiveListData.quantity, receiveListData.reward_lv);
					}
					// 收獎顯示獎勵
					MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray, true);
				});
				break;
			// Sends the player to the main IAP panel on its IAP tab without calling the server.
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
		// Clears the button sprite and returns the reward items to the pool; a later SetInfo
		// restores both.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationPurchaseRewardList);
	}

	/// <summary>
	/// Every call redraws the whole row, so the parent can call it on a reused pooled row.
	/// </summary>
	public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_AccumulationPurchase _eventAccumulationPurchaseScript)
	{
		this.eventType = _eventType;
		this.eventId = _eventId;
		this.activityKey = _activityKey;
		this.eventAccumulationPurchaseScript = _eventAccumulationPurchaseScript;
		RefreshUI ();
	}

	private void RefreshUI()
	{
		titleText.text = accumulationPurchaseRewardData.name;
		CreateRewardItemAndSetInfo ();
		RefreshButtonStatusAndEffect ();
	}

	private void RefreshButtonStatusAndEffect()
	{
		// Yellow sprite for GOTO_PURCHASE, red for any other status; the tint is gray only for
		// RECEIVED. For example, status 2 gives a white yellow button with no red point, showing
		// the purchase label.
		string btnType = accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
		Color btnColor = accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
		((Image)Utility.GetComponent<Image>(confirmBtnObj, "Image")).sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnType);
		confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive( accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE );
		Utility.SetColor(confirmBtnObj.transform, btnColor);

		OpenCanReceiveEffect( accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE );

		// Statuses outside 1 to 3 keep whatever label was set before.
		switch (accumulationPurchaseRewardData.receiving_status) {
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
		// Despawning first prevents a second SetInfo from adding items on top of the old ones.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationPurchaseRewardList);

		foreach (APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List.Reward_List rewardData in accumulationPurchaseRewardData.reward_list) {
			GameObject newRewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, eventAccumulationPurchaseRewardObj, m_EventAccumulationPurchaseRewardList);
			Item_OneSlot2 rewardItemScript = newRewardObj.GetComponentInChildren<Item_OneSlot2>(true);
			// Long-press details are enabled only for EQUIP rewards. Weapons and armor among them
			// also show reward_lv, while other equip items are set without a level.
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
			// Activated after SetInfo so the item appears already filled in.
			newRewardObj.SetActive(true);
		}
	}

	// 開啟可領獎勵特效
	private void OpenCanReceiveEffect(bool open)
	{
		foreach(GameObject eachEffectObj in canReceiveEffectObjArray) {
			eachEffectObj.SetActive( open );
		}
	}

	/// <summary>
	/// Values must match the integer receiving_status in the response; the parent's sort ranks rows
	/// in this same 1, 2, 3 order.
	/// </summary>
	private enum BUTTON_RECEVIE_STATUS {
		WAIT_FOR_RECEIVE = 1,
		GOTO_PURCHASE = 2,
		RECEIVED = 3,
	}
}
