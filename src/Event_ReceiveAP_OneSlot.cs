/*
 * Controls one AP reward slot with four states: not yet open, claimable, claimable late for quartz
 * (patch) and received. Status is read from the cached AP list by activityKey on every access.
 * While a slot is not yet open or claimable, Update compares the current timestamp with the row's
 * start_at and end_at and moves the status forward locally. The confirm button claims for free and
 * the patch button asks for quartz first; both paths end in ReceiveAp, which on success marks the
 * row received, refreshes the parent's red point and this slot, and shows the AP gained.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using System;

public class Event_ReceiveAP_OneSlot : MonoBehaviour, IReset
{
	private enum BUTTON_RECEVIE_STATUS
	{
		CAN_NOT_RECEIVE  = 0,
		WAIT_FOR_RECEIVE = 1,
		PATCH_RECEIVE    = 2,
		RECEIVED         = 3,
	}
	public GameObject    sushiObj;
	public GameObject    diskObj;
	public GameObject    confirmBtnObj;
	public GameObject    patchBtnObj;
	public Text          prepareText;
	public Text          receiveTimeText;
	private ENUM.EVENT_TYPE eventType;
	private string       eventId;
	private string       activityKey;
	private bool         startCheckTime;
	private APIClass.Event_Get_Ap_List.Reward_List eventApRewardListData
	{get{return GameAPI.Instance.GetEvent_Get_Ap_List().reward_list.GetData(activityKey);}}
	/// <summary>
	/// Reads the same row as eventApRewardListData and casts its integer status, so any status
	/// write shows up on the next read.
	/// </summary>
	private BUTTON_RECEVIE_STATUS buttonReceiveStatus
	{get{return (BUTTON_RECEVIE_STATUS)GameAPI.Instance.GetEvent_Get_Ap_List().reward_list.GetData(activityKey).status;}}

	void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
		EventListener.Get(patchBtnObj).onClick = OnClickFunction;
	}

	private void SetUILocalizationLabel()
	{
		prepareText.text = Localization.GetString("041000076");
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == confirmBtnObj)
		{
			// The confirm button stays visible after claiming, so this check makes clicks on a
			// received slot do nothing.
			if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
			{
				ReceiveAp();
			}
		}
		else if (clickedObj == patchBtnObj)
		{
			// The price is the reclaim_quartz entry at the current reclaim_count. For example,
			// with reclaim_quartz {50, 100} and reclaim_count 1, the cost is 100.
			int patchQuartzCost = GameAPI.Instance.GetEvent_Get_Ap_List().reclaim_quartz[GameAPI.Instance.GetEvent_Get_Ap_List().reclaim_count];
			// The balance is captured when the patch button is clicked and compared later, when
			// Yes is pressed.
			int playerQuartz = DataManager.Instance.GetPlayerTotalQuartz();
			var messages = string.Format(Localization.GetString("041000063"), "<color=#60fdfbff>" + patchQuartzCost + "</color>");
			UnityAction no = delegate()
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
			};
			UnityAction yes =  delegate()
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				if (playerQuartz >= patchQuartzCost)
				{
					ReceiveAp();
				}
				else
				{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
				}
			};
			// Nothing is sent to the server until the player presses Yes in this dialog.
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("015000081"), messages, yes, no);
		}
	}

	private void ReceiveAp()
	{
		GameAPI.Instance.Event_Ap_Receive(eventId, activityKey, delegate(bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				// Only a paid make-up bumps reclaim_count, so the next paid claim costs the next
				// array entry. Sibling slots only show the new price once they are refreshed.
				if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.PATCH_RECEIVE)
					GameAPI.Instance.GetEvent_Get_Ap_List().reclaim_count += 1;
				eventApRewardListData.status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
				PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
				RefreshButtonUIByStatus();
				CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[1];
				itemInfoArray[0] = new CLASS.ItemInfo(string.Empty, ENUM.ItemOneSlotType.Ap, GameAPI.Instance.GetEvent_Ap_Receive().ap, 0);
				GameManager.Instance.ShowCommonObtain(itemInfoArray, false);
			}
		});
	}

	void Update()
	{
		if (startCheckTime)
		{
			// Polling is gated by startCheckTime, which RefreshButtonUIByStatus sets only for
			// states that time can change.
			var currentTimestamp = Utility.GetTimestamp(DateTime.Now);
			switch(buttonReceiveStatus)
			{
				case BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE:
					// The lower bound is inclusive. With start_at 1000, the slot becomes claimable
					// at timestamp 1000.
					if (currentTimestamp >= eventApRewardListData.start_at)
        			{
        				GameAPI.Instance.GetEvent_Get_Ap_List().reward_list.GetData(activityKey).status = (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE;
						PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
						RefreshButtonUIByStatus();
        			}
				break;
				case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
					// The upper bound is exclusive. With end_at 2000, the slot is still free at
					// 2000 and switches to patch at 2001.
					if (currentTimestamp > eventApRewardListData.end_at)
        			{
        				GameAPI.Instance.GetEvent_Get_Ap_List().reward_list.GetData(activityKey).status = (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE;
        				PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
						RefreshButtonUIByStatus();
        			}
				break;
			}
		}
	}

	public void Reset()
	{
		// Stops polling and hides the slot; SetInfo shows it again.
		startCheckTime = false;
		gameObject.SetActive(false);
	}

	#region function
	public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey)
	{
		eventType  = _eventType;
		eventId    = _eventId;
		activityKey = _activityKey;
		receiveTimeText.text = Localization.GetString(eventApRewardListData.text);
		RefreshButtonUIByStatus();
		// The slot is activated only after its key, text and button state are set.
		gameObject.SetActive(true);
	}
	#endregion

	#region UI function

	private void RefreshButtonUIByStatus()
	{
		// Only the not-open and claimable states can change with time, so polling stops once the
		// slot is patch or received.
		startCheckTime = (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE || buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
		var textColor = (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE) ? Color.gray : Color.white;
		var confirmBtnTextColor = (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.RECEIVED) ? Color.gray : Color.white;
		patchBtnObj.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.PATCH_RECEIVE);
        confirmBtnObj.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.RECEIVED || buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        prepareText.gameObject.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE);
        sushiObj.SetActive(buttonReceiveStatus != BUTTON_RECEVIE_STATUS.RECEIVED);
        // The whole slot is tinted first, then the confirm button is re-tinted and the time text
        // is forced white. In the not-open state, everything is gray except the time text.
        Utility.SetColor(gameObject.transform, textColor);
        Utility.SetColor(confirmBtnObj.transform, confirmBtnTextColor);
        Utility.SetColor(gameObject.transform.Find("ReceiveTime_Text"), Color.white);
		gameObject.transform.Find("ConfirmButton/RedPoint_Image").gameObject.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        // The patch price label is rewritten on every refresh, whatever the status, using the same
        // reclaim_count lookup as the patch click.
        Utility.GetComponent<Text>(patchBtnObj, "Text").text = GameAPI.Instance.GetEvent_Get_Ap_List().reclaim_quartz[GameAPI.Instance.GetEvent_Get_Ap_List().reclaim_count] + " " + Localization.GetString("041000005");
        // PATCH_RECEIVE and CAN_NOT_RECEIVE leave the confirm text unchanged, because the confirm
        // button is hidden in both states.
        if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.RECEIVED)
		{
			Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000060");
		}
		else if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
		{
			Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000061");
		}
	}
	#endregion
}
