/*
 * Fills the accumulated-purchase event page: its banner, the total spent amount, a countdown, and
 * one Event_AccumulationPurchase_OneSlot row per activity key in the Grand_Total_Cost reward-list
 * response. The owning panel passes the event type and id to Initial. Initial clears the previous
 * rows, stores the response data, starts the banner download and spawns the rows from the pool.
 * Each row calls ReSortOneSlot after a successful claim, which reorders both the pooled list and
 * the rows' sibling order. Update checks the activity end time every frame and hands control back
 * to Event_Main once it has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using ElneRo;

public class Event_AccumulationPurchase : MonoBehaviour, IReset, IInitial {

	public GameObject eventAccumulationPurchaseOneSlotObj;
	public GameObject gotoPurchaseBtnObj;
	public GameObject helpBtnObj;

	public Image bannerImage;
	public Text titleText;
	public Text hintText;
	public Text totalAccumulationQuartzText;
	public Text gotoPurchaseText;
	public Text remainingTimeText;

	private APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data accumulationPurchaseData;
	private ENUM.EVENT_TYPE eventType;
	private string eventId;

	/// <summary>
	/// Rows spawned from the pool. ReSortOneSlot sorts this list in place and Reset despawns it.
	/// </summary>
	private List<GameObject> m_EventAccumulationPurchaseObjList = new List<GameObject>();
	private readonly string EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG";

	private void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get (gotoPurchaseBtnObj).onClick = OnClickFunction;
		EventListener.Get (helpBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == gotoPurchaseBtnObj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new System.Object[]{IAP_Main.Type.IAP});
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);

		}else if(clickedObj == helpBtnObj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// Uses the help text from the data Initial loaded, so Initial must have run before the
			// help button is used.
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, accumulationPurchaseData.help);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
	}

	public void Reset()
	{
		bannerImage.sprite = null;
		// The banner stays transparent until the downloaded sprite arrives; the callback in
		// SetBanner restores full alpha.
		bannerImage.transform.SetAlpha(0f);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG, m_EventAccumulationPurchaseObjList);
	}

	public void Initial(params System.Object[] data)
	{
		// Reset runs first so rows and the banner from a previous call are cleared before the new
		// data is read and new rows are spawned.
		Reset();
		CalculateData(data);
		SetBanner ();
		CreateOneSlotObjsAndSetInfo ();
	}

	// 產生Purchase的One Slot物件
	private void CreateOneSlotObjsAndSetInfo()
	{
		foreach(string activityKey in accumulationPurchaseData.activity_reward_list.data_Dict.Keys) {
			GameObject newAccumulationPurchaseOneSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG, eventAccumulationPurchaseOneSlotObj, m_EventAccumulationPurchaseObjList);
			// Every row gets this panel's component so it can call ReSortOneSlot after a claim.
			newAccumulationPurchaseOneSlotObj.GetComponent<Event_AccumulationPurchase_OneSlot>().SetInfo(eventType, eventId, activityKey,base.gameObject.GetComponent<Event_AccumulationPurchase>() );
			newAccumulationPurchaseOneSlotObj.SetActive(true);
		}
	}

	private void CalculateData(params System.Object[] data)
	{
		// Expects data[0] to be an EVENT_TYPE and data[1] the event id.
		eventType = (ENUM.EVENT_TYPE)data[0];
		eventId = data[1].LoadString (string.Empty);
		accumulationPurchaseData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data;
	}

	private void SetBanner()
	{
		titleText.text = Localization.GetString(accumulationPurchaseData.banner_title);
		totalAccumulationQuartzText.text = accumulationPurchaseData.sum_cost_quantity.ToString();
		MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(accumulationPurchaseData.activity_img_url, bannerImage, () => {
			bannerImage.transform.SetAlpha(1f);
		});
	}

	private void SetUILocalizationLabel()
	{
		hintText.text = Localization.GetString("041000018");
		gotoPurchaseText.text = Localization.GetString("041000014");
	}


	private void Update()
	{
		// Runs every frame while active, so the countdown text and the timeout check need no
		// separate timer.
		CheckTimeLeft ();
	}

	// 可領取>未到條件>已領取
	public void ReSortOneSlot()
	{
		m_EventAccumulationPurchaseObjList.Sort((GameObject frontObj, GameObject secondObj) => {
			// The key is receiving_status * 10000000 + amount, so status decides first and amount
			// breaks ties in ascending order. For example, a claimable row (1) at amount 3000
			// gives 10003000 and an unreached row (2) at amount 500 gives 20000500, so the
			// claimable row comes first. This holds only while amount stays below 10000000.
			int frontObjValue = ((Event_AccumulationPurchase_OneSlot)frontObj.GetComponent<Event_AccumulationPurchase_OneSlot>()).accumulationPurchaseRewardData.receiving_status * 10000000 + ((Event_AccumulationPurchase_OneSlot)frontObj.GetComponent<Event_AccumulationPurchase_OneSlot>()).accumulationPurchaseRewardData.amount;
			int secondObjValue = ((Event_AccumulationPurchase_OneSlot)secondObj.GetComponent<Event_AccumulationPurchase_OneSlot>()).accumulationPurchaseRewardData.receiving_status * 10000000 + ((Event_AccumulationPurchase_OneSlot)secondObj.GetComponent<Event_AccumulationPurchase_OneSlot>()).accumulationPurchaseRewardData.amount;
			return frontObjValue.CompareTo(secondObjValue);
		});
		int i = 0;
		foreach(GameObject eachAccumulationPurchaseOneSlotObj in m_EventAccumulationPurchaseObjList)
		{
			// Writing the list order into sibling indices makes the on-screen order follow the
			// sorted list.
			eachAccumulationPurchaseOneSlotObj.transform.SetSiblingIndex(i);
			i++;
		}
	}

	private void CheckTimeLeft()
	{
		// An end time of 0 skips both the countdown and the timeout check.
		if (accumulationPurchaseData != null && accumulationPurchaseData.activity_end_at != 0) {
			CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft (accumulationPurchaseData.activity_end_at, true);
			if (timeLeftInfo.timeOut) {
				// 標籤未到達時間會被Reset
				Event_Main eventMainScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main> (ENUM.GamePanelType.Event, ENUM.PanelType.Main);
				string eventId = this.eventId;
				eventMainScript.ResetTabs (false, eventId);
			} else {
				// Fills the localized template with the remaining-time string from GameManager.
				remainingTimeText.text = string.Format (Localization.GetString ("041000001"), timeLeftInfo.displayString);
			}
		}
	}


}
