/*
 * Shows one reward row of a one-time-purchase event. SetInfo stores the event type, event id, row
 * key and parent script, then fills the title, spawns pooled reward item slots and styles the
 * confirm button. Every read of the row goes through oneTimesPurchaseRewardData, which looks the
 * row up again by activityKey in GameAPI's cached cost-reward list, so SetInfo must run before any
 * click or refresh. A click either claims the row through the server or opens the IAP panel,
 * depending on the row's integer receiving_status. Reset clears the button sprite and returns the
 * spawned reward objects to the pool.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using System.Collections.Generic;

public class Event_OneTimesPurchase_OneSlot : MonoBehaviour, IReset
{
	public GameObject     confirmBtnObj;
	public GameObject[]   canReceiveEffectObjArray;
	public Text           titleText;
	public GameObject     eventOneTimesPurchaseRewardObj;

	private readonly string       EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG";
	private ENUM.EVENT_TYPE       eventType;
	private string                eventId;
	private string                activityKey;
	private Event_OneTimesPurchase eventOneTimesPurchaseScript;
	private List<GameObject>      m_EventOneTimesPurchaseRewardList = new List<GameObject>();

	/// <summary>
	/// Values match the integer receiving_status in the row data. A status outside 1–3 matches no
	/// case, so a click does nothing and the button text keeps its last value.
	/// </summary>
	private enum BUTTON_RECEVIE_STATUS
	{
		WAIT_FOR_RECEIVE = 1,
		GOTO_PURCHASE    = 2,
		RECEIVED         = 3,
	}

	/// <summary>
	/// Re-fetched on every access rather than cached. Because assigning receiving_status through it
	/// compiles, the row is a reference type, so writes change the shared cached list.
	/// </summary>
	public APIClass.Event_Get_Cost_Reward_List.Single_Cost_Activity_Data.Activity_Reward_List oneTimesPurchaseRewardData
	{get{return GameAPI.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list.GetData(activityKey);}}

	void Awake()
	{
		RegisterBtnsEvent();
	}

	private void RegisterBtnsEvent()
	{
		// Assigns rather than adds, so this replaces any click handler already set on that
		// listener.
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == confirmBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// RECEIVED has no case here, so clicking a claimed row only plays the sound.
			switch((BUTTON_RECEVIE_STATUS)oneTimesPurchaseRewardData.receiving_status)
			{
				case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
					// The callback does nothing unless the server reports success. Only then does it
					// mark the row received and show the obtain popup.
					GameAPI.Instance.Event_Single_Cost_Receive(eventId, activityKey, delegate(bool isSuccess, int errorCode, object userData)
					{
						if (!isSuccess)
							return;
						// Sized from the server's receive_list before the loop below fills one
						// entry per reward.
						CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Single_Cost_Receive().receive_list.Length];
						// Changes the cached status locally, so the button redraw and resort below
						// see RECEIVED without fetching the list again.
						oneTimesPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
						PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
						RefreshButtonStatusAndEffect();
						// Runs after the status change, so the parent's resort sees this row as
						// received.
						eventOneTimesPurchaseScript.ReSortOneSlot();
						for (var i = 0;i < GameAPI.Instance.GetEvent_Single_Cost_Receive().receive_list.Length;i++)
						{
							var data = GameAPI.Instance.GetEvent_Single_Cost_Receive().receive_list[i];
							itemInfoArray[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
						}
						GameManager.Instance.ShowCommonObtain(itemInfoArray);
					});
				break;
				case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
					// Panel info is set before ShowPanel so the IAP panel opens with the IAP type
					// already chosen.
					PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
					PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
				break;
			}
		}
	}

	public void Reset()
	{
		Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;
		// Returns the reward objects spawned by CreateRewardItemAndSetInfo to the pool under the
		// same tag.
		PoolManager.Instance.DespawnList(EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventOneTimesPurchaseRewardList);
	}

	#region function
	public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_OneTimesPurchase _eventOneTimesPurchaseScript)
	{
		eventType  = _eventType;
		eventId    = _eventId;
		activityKey = _activityKey;
		eventOneTimesPurchaseScript = _eventOneTimesPurchaseScript;

		RefreshUI();
	}
	#endregion

	#region UI function
	private void RefreshUI()
	{
		titleText.text = oneTimesPurchaseRewardData.name;
		CreateRewardItemAndSetInfo();
		RefreshButtonStatusAndEffect();
	}

	private void RefreshButtonStatusAndEffect()
	{
		// Only GOTO_PURCHASE gets the yellow sprite. Claimable and claimed rows both use red, and
		// the gray text set below marks the claimed one; for example, status 3 gives a red sprite
		// with gray text.
		var spriteName = (oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE) ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
		var textColor = (oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED) ? Color.gray : Color.white;
		Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(spriteName);
		// The red point and the glow effects show only while the reward waits to be claimed.
		confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
		Utility.SetColor(confirmBtnObj.transform, textColor);
		OpenCanReceiveEffect(oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
		switch((BUTTON_RECEVIE_STATUS)oneTimesPurchaseRewardData.receiving_status)
		{
			case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
				Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
			break;
			case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
				Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("003000004");
			break;
			case BUTTON_RECEVIE_STATUS.RECEIVED:
				Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
			break;
		}
	}

	private void CreateRewardItemAndSetInfo()
	{
		// Clears earlier spawns first, so a repeated SetInfo on a reused row does not stack old
		// reward icons.
		PoolManager.Instance.DespawnList(EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventOneTimesPurchaseRewardList);
		foreach(var rewardData in oneTimesPurchaseRewardData.reward_list)
		{
			var eventOneTimesPurchaseRewardObj = PoolManager.Instance.SpawnInList(EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG, this.eventOneTimesPurchaseRewardObj, m_EventOneTimesPurchaseRewardList);
			var itemOneSlotScript = eventOneTimesPurchaseRewardObj.GetComponentInChildren<Item_OneSlot2>(true);
			// Only Item-type rewards get long-press details. Memory and Partner items also pass
			// reward_lv, and other reward types use the plain overload with no long press.
			if (rewardData.reward_type == (int)ENUM.ItemOneSlotType.Item)
			{
				if (DataManager.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Memory || DataManager.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Partner)
				{
					itemOneSlotScript.SetInfo(rewardData.reward_id, rewardData.quantity, rewardData.reward_lv, (ENUM.ItemOneSlotType)rewardData.reward_type, null).EnableLongPressShowItemDetail();
				}
				else
				{
					itemOneSlotScript.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type, null).EnableLongPressShowItemDetail();
				}
			}
			else
			{
				itemOneSlotScript.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type, null);
			}
			eventOneTimesPurchaseRewardObj.SetActive(true);
		}
	}

	/// <summary>
	/// Toggles every object in the array together. An empty array does nothing.
	/// </summary>
	void OpenCanReceiveEffect(bool open)
    {
    	foreach(var obj in canReceiveEffectObjArray)
        {
        	obj.SetActive(open);
        }
    }
	#endregion
}
