/*
 * A Unity panel for a quartz top-up shop and a paged VIP level view, which also runs the whole
 * purchase flow. In() resets the panel and loads art, then queries the VIP pack. Its callback
 * reads the cached purchase list and shows the panel. It then initialises the store on iOS, or
 * queries product info directly on other platforms, and fills pooled slots on success. A purchase
 * confirms with the player and creates a server order, then calls the platform store and polls the
 * server for the result every two seconds. The fields pageType, nowPage, tempkeepkey,
 * currentProductID and isLevelUp carry state between these asynchronous steps.
 */
using System;
using UnityEngine;
using ElneRo;
using System.Collections.Generic;
using DG.Tweening;

public class IAP_Main : GamePanel
{

	public GameObject iap_Obj;
	public GameObject vip_Obj;
	public GameObject vipContent_Obj;
	public GameObject iapLayout_Obj;
	public GameObject iapContent_Obj;
	public GameObject dialog_Obj;
	public GameObject iapRightArrow_Obj;
	public GameObject iapLeftArrow_Obj;
	public GameObject vipRightArrow_Obj;
	public GameObject vipLeftArrow_Obj;

	public GameObject typeButton_Obj;
	public GameObject recharge_Obj;
	public GameObject upgrade_Obj;
	public GameObject pigs_Obj;

	public GameObject vipArrow_Obj;
	public GameObject iapArrow_Obj;

	public UnityEngine.UI.Text vipLevel_Text;
	public UnityEngine.UI.Text exp_Text;

	public UnityEngine.UI.Image expFill_Image;

	public UnityEngine.UI.RawImage char_RawImage;
	public UnityEngine.UI.RawImage background_RawImage;
	public UnityEngine.UI.Extensions.ScrollSnap iap_Snap;
	public UnityEngine.UI.Extensions.ScrollSnap vip_Snap;

	public Animation pigs_Animation;

	/// <summary>
	/// Which tab is visible. It is set from SetInfo's first argument, toggled by the type button
	/// and forced to Vip by ChangePage.
	/// </summary>
	Type pageType;

	public enum Product
	{
		Normal = 1,
		Discount = 2,
		Subscription = 3,
	}

	public enum Type
	{
		IAP = 0,
		Vip,
	}

	/// <summary>
	/// Picks the message CheckDialog shows on its next cycle; CheckDialog puts it back to Normal
	/// after each cycle, so a special message appears once.
	/// </summary>
	public enum State
	{
		Normal = 0,
		BuyIAPSuccess,
		VipLevelUp,
		BuyVipSuccess,
	}

	public State buyingState;
	/// <summary>
	/// m_Sequence is the count-up tween built by SetExp, and m_DialogSequence is the endless dialog
	/// loop from CheckDialog; OnOut kills both.
	/// </summary>
	Sequence m_Sequence;
	Sequence m_DialogSequence;
	/// <summary>
	/// Last page index reported by either scroll snap, read by SetTopInfo when the VIP tab is open.
	/// </summary>
	int nowPage;
	/// <summary>
	/// Advanced before it is read in CheckDialog, so after a reset to 0 the first idle line shown
	/// is the one at index 1.
	/// </summary>
	int talkIndex;
	/// <summary>
	/// Set by ResultCheck from a prediction on cached data, then consumed and cleared by
	/// PaySuccessAction.
	/// </summary>
	bool isLevelUp;

	/// <summary>
	/// Pool keys, each paired with the list below that tracks its spawned objects, so Reset can
	/// despawn by the same key.
	/// </summary>
	private readonly string VIP_OBJ_NAME = "IAP_MAIN_VIP_OBJ";
	private readonly string IAP_OBJ_NAME = "IAP_MAIN_IAP_OBJ";
	private readonly string IAPLAYOUT_OBJ_NAME = "IAP_MAIN_IAPLAYOUT_OBJ";

	private List<GameObject> m_VipObjList = new List<GameObject>();
	private List<GameObject> m_IapObjList = new List<GameObject>();
	private List<GameObject> m_IapLayoutObjList = new List<GameObject>();

	string[] normalTalk = new string[3];

	/// <summary>
	/// data[0] must hold the tab to open; an empty array throws. The three idle dialog lines are
	/// loaded here.
	/// </summary>
	public override void SetInfo( params object[] data )
	{
		pageType = (Type)data[ 0 ];
		normalTalk[0] = Localization.GetString ("001000048");
		normalTalk[1] = Localization.GetString ("001000049");
		normalTalk[2] = Localization.GetString ("001000050");
	}

	/// <summary>
	/// Reset returns last showing's pooled slots before anything is repopulated. base.In is not
	/// called here; it is deferred to OnPlayer_Buy_Quartz_List, so the panel opens only after the
	/// server data arrives.
	/// </summary>
	public override void In()
	{
		Reset();
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter("156", char_RawImage, true);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", background_RawImage, true);

		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>{
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Vip_Pack(new GameAPI.OnCallback(OnPlayer_Buy_Quartz_List), true);
		});
	}

	/// <summary>
	/// Collapses the dialog bubble and restarts the idle rotation, so the next opening starts with
	/// the bubble hidden.
	/// </summary>
	public override void Out(UnityEngine.Events.UnityAction action = null)
	{
		RectTransform rectTransform = dialog_Obj.GetComponent<RectTransform> ();
		rectTransform.localScale = Vector3.zero;
		talkIndex = 0;
		base.Out(action);
	}

	/// <summary>
	/// Both snaps share one page handler, and the type button and VIP arrows share OnClick; the IAP
	/// arrows get no click handler here.
	/// </summary>
	void Awake()
	{
		iap_Snap.onPageChange += OnPageChange;
		vip_Snap.onPageChange += OnPageChange;
		EventListener.Get(typeButton_Obj).onClick = OnClick;
		EventListener.Get(vipLeftArrow_Obj).onClick = OnClick;
		EventListener.Get(vipRightArrow_Obj).onClick = OnClick;

	}

	protected override void OnOut()
	{
		// Kill(false) stops the sequences without completing them, so their pending callbacks,
		// including the recursive CheckDialog, do not run.
		m_Sequence.Kill(false);
		m_DialogSequence.Kill(false);
		Reset();
	}

	/// <summary>
	/// Fills the recharge cost, next-level label and exp bar. On the IAP tab, or on a VIP page at
	/// or below the player's level, the target is the next level capped at the maximum. On a higher
	/// VIP page it is that page's level. Example: level 3, max 10, Vip tab on page 5 gives target
	/// next_exp of level 5, label 05, and cost that exp minus current exp.
	/// </summary>
	void SetTopInfo()
	{
		int myLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
		int myExp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_exp;

		exp_Text.text = string.Empty;
		expFill_Image.fillAmount = 0;
		vipLevel_Text.text = Localization.GetString("001000026") + " " + myLevel.ToString("00");

		// The highest VIP level is taken by parsing the last key of vip_data as an integer.
		string keyString = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetKeyByIndex(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.Count - 1);
		int maxLevel = (int)Utility.LoadInt(keyString);

		int exp = 0;
		int num = 0;

		if (pageType == Type.IAP || (pageType == Type.Vip && nowPage <= myLevel))
		{
			// Top Info
			exp = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(myLevel).next_exp;
			// Below the maximum, the bar aims at the next level's next_exp; at the maximum it
			// keeps the current level's value from the line above.
			if (myLevel < maxLevel)
			{
				exp = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(myLevel + 1).next_exp;
			}
			num = (myLevel + 1) >= maxLevel ? maxLevel : myLevel + 1;
		}
		else
		{
			// Bot Info
			exp = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(nowPage).next_exp;
			num = nowPage;
		}

		// Cost is shown as computed, so it can be zero or negative when current exp already meets
		// the target.
		int cost = exp - myExp;

		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(recharge_Obj, Localization.GetString("001000014"), cost.ToString());
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(upgrade_Obj, Localization.GetString("001000015"), Localization.GetString("001000025") + " " + num.ToString("00"));

		exp_Text.text = string.Format("{0}  /  {1}", myExp, exp);
		// Float division, so an exp of zero yields infinity or NaN rather than throwing.
		expFill_Image.fillAmount = (float)myExp / (float)exp;
	}

	/// <summary>
	/// Counts an integer from 0 up to current over 0.5 seconds, redrawing the text and bar against
	/// max. The final callback stops the pig animation, pops the VipUp panel with the cached level,
	/// and then invokes action. Example: current 1500, max 1000 fills at 1000, bumps the level, and
	/// restarts counting from 0 toward 1500 against the next level's exp.
	/// </summary>
	public void SetExp(int current, int max, UnityEngine.Events.UnityAction action = null)
	{
		int delta = 0;
		pigs_Animation.Play ();

		// A new sequence replaces the field without killing any previous one.
		m_Sequence = DOTween.Sequence ();
		m_Sequence.Append (
			DOTween.To(()=> delta,x=> delta = x, current,0.5f)
			.OnUpdate(()=> 
				{
					exp_Text.text = string.Format("{0}  /  {1}", delta, max);
					expFill_Image.fillAmount = (float)delta / (float)max;

					if (expFill_Image.fillAmount >= 1.0f)
					{
						// Reaching a full bar raises the cached vip_level by one locally, then
						// restarts the count-up toward the same target against the next level's
						// next_exp. Each level crossed adds one recursive SetExp call.
						int level = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level += 1;
						CharTalk(State.VipLevelUp);
						// Kill() does not complete the sequence, so this pass's end callback never
						// runs. Only the last pass, the one that never fills the bar, pops the
						// panel and invokes action.
						m_Sequence.Kill();
						SetExp(current,MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(level).next_exp, action);
					}
				})
		).AppendCallback(() =>
			{
				// stop
				pigs_Animation.Stop();
				// levelup
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.VipUp, new object[]{MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level});
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.VipUp);
				if (action != null)
				{
					action.Invoke();
				}
			});
	}

	/// <summary>
	/// Restarts the dialog at once, cutting short whatever cycle is running.
	/// </summary>
	public void CharTalk(State _state)
	{
		buyingState = _state;
		CheckDialog ();
	}

	/// <summary>
	/// One dialog cycle: scale the bubble up in 0.25s, set the message, hold 3s, scale down, wait
	/// 3s, hide the text, return to Normal, and call itself again. It loops until a sequence is
	/// killed without completing.
	/// </summary>
	void CheckDialog()
	{
		if (m_DialogSequence != null)
		{
			m_DialogSequence.Kill (false);
		}
		m_DialogSequence = DOTween.Sequence ();
		m_DialogSequence.Append (dialog_Obj.GetComponent<RectTransform> ().DOScale (new Vector3 (1f, 1f, 1f), 0.25f).SetEase (Ease.OutBack))
			.AppendCallback(()=>
				{
					string message = string.Empty;
					switch (buyingState)
					{
						case State.Normal:
							// With three lines the index goes 0→1, 1→2, 2→0.
							talkIndex = talkIndex + 1 >= normalTalk.Length ? 0 : talkIndex + 1;
							message = normalTalk[talkIndex];
							break;
						case State.VipLevelUp:
							message = Localization.GetString ("001000052");
							break;
						case State.BuyIAPSuccess:
							message = Localization.GetString ("001000051");
							break;
						case State.BuyVipSuccess:
							message = Localization.GetString("001000053");
							break;
					}
					Utility.GetComponent<UnityEngine.UI.Text> (dialog_Obj, "Message_Text").text = message;
					Utility.GetGameObject (dialog_Obj, "Message_Text").SetActive (true);
				})
			.AppendInterval (3)
			.Append (dialog_Obj.GetComponent<RectTransform> ().DOScale (new Vector3 (0f, 0f, 0f), 0.25f).SetEase (Ease.InBack))
				.AppendInterval(3)
				.AppendCallback(()=>
					{
						Utility.GetGameObject (dialog_Obj, "Message_Text").SetActive (false);
						buyingState = State.Normal;
						CheckDialog ();
					});
	}

	/// <summary>
	/// Public entry that switches straight to the VIP tab and refreshes it.
	/// </summary>
	public void ChangePage()
	{
		pageType = Type.Vip;
		SetTabInfo();
		SetTopInfo();
	}

	/// <summary>
	/// Shows only the current tab's content and arrow. It swaps the type button's label and sprite
	/// by tab, then snaps the visible tab to its first page.
	/// </summary>
	void SetTabInfo()
	{
		vip_Obj.SetActive(pageType == Type.Vip);
		iap_Obj.SetActive(pageType == Type.IAP);
		vipArrow_Obj.SetActive(pageType == Type.Vip);
		iapArrow_Obj.SetActive(pageType == Type.IAP);

		string text = pageType == Type.IAP ? Localization.GetString("001000025") : Localization.GetString("001000016");
		string bg = pageType == Type.Vip ? "vip_button02" : "vip_button01";
		Utility.GetComponent<UnityEngine.UI.Text>(typeButton_Obj, "Button_Text").text = text;
		Utility.GetComponent<UnityEngine.UI.Image>(typeButton_Obj, "Background_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(bg);

		// activeSelf reflects the SetActive calls just above, so exactly one snap is reset.
		if (vip_Obj.activeSelf)
		{
			vip_Snap.ChangePage(0);
		}

		if (iap_Obj.activeSelf)
		{
			iap_Snap.ChangePage(0);
		}
	}

	void PopulateInfo()
	{
		// Slots are spawned before SetTabInfo, so the snap reset runs with its content in place.
		PopulateIAP();
		PopulateVIP();
		SetTabInfo();
	}

	/// <summary>
	/// Lays out offers whose end time is still in the future, six per layout row. Each layout is
	/// spawned only when the first slot needs it. After the sixth slot the reference is cleared so
	/// the next slot starts a new row. Expired offers are skipped and do not count toward a row.
	/// Example: eight live offers give two rows of six and two.
	/// </summary>
	void PopulateIAP()
	{
		APIClass.Player_Buy_Quartz_List obj = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List();
		int row = 0;
		GameObject m_SlotLayout = null;

		for (int i = 0;i < obj.buy_quartz_list.Count; i++)
		{
			string keyString = obj.buy_quartz_list.GetKeyByIndex(i);

			if (m_SlotLayout == null)
			{
				m_SlotLayout = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(IAPLAYOUT_OBJ_NAME, iapLayout_Obj, m_IapLayoutObjList);
				m_SlotLayout.transform.SetParent(iapLayout_Obj.transform.parent);
				m_SlotLayout.SetActive(true);
			}

			DateTime endTime = Utility.ReturnTimestamp(obj.buy_quartz_list.GetData(keyString).end_time);

			// Compare > 0 means the end time is strictly after the local current time.
			if (DateTime.Compare(endTime, DateTime.Now) > 0)
			{
				GameObject obj2 = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(IAP_OBJ_NAME, 
					iapContent_Obj, 
					m_IapObjList);
				obj2.transform.SetParent(m_SlotLayout.transform);
				// The slot is named after its store product id, and the click handler is
				// registered through the scroll-aware listener.
				obj2.name = obj.buy_quartz_list.GetData(keyString).product_id;
				EventListenerScroll.Get(obj2).onClick = OnClick;
				IAP_OneSlot xobj = obj2.GetComponent<IAP_OneSlot>();
				// i is the position in the full list, expired entries included.
				xobj.SetInfo(keyString,i,obj.buy_quartz_list.GetData(keyString));
				obj2.SetActive(true);
				row++;
				if (row == 6)
				{
					m_SlotLayout = null;
					row = 0;
				}
			}
		}
	}

	/// <summary>
	/// Spawns one VIP slot per vip_data entry, names it by index, and hands it its level index and
	/// this panel.
	/// </summary>
	void PopulateVIP()
	{
		int row = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.Count;
		for (int i = 0; i < row; i++)
		{
			GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(VIP_OBJ_NAME, vipContent_Obj, m_VipObjList);
			obj.transform.SetParent(vipContent_Obj.transform.parent);
			obj.name = Utility.LoadString (i);
			VIP_OneSlot xobj = obj.GetComponent<VIP_OneSlot>();
			xobj.SetInfo(i,this.GetComponent<IAP_Main>());
			obj.SetActive(true);
		}
	}

	/// <summary>
	/// Hides both tabs, clears the character texture, and despawns every pooled slot and layout
	/// through their tracking lists.
	/// </summary>
	void Reset()
	{
		iap_Obj.SetActive(false);
		vip_Obj.SetActive(false);
		vipArrow_Obj.SetActive(false);
		iapArrow_Obj.SetActive(false);
		char_RawImage.texture = null;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(VIP_OBJ_NAME, m_VipObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(IAP_OBJ_NAME, m_IapObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(IAPLAYOUT_OBJ_NAME, m_IapLayoutObjList);
	}

	#region IAP MAIN CALLBACKS

	/// <summary>
	/// Linear search of the store's product array by id; returns null when no product matches.
	/// </summary>
	API.Product GetProductByID(string id)
	{
		for (int i = 0;i < MonoBehaviourSingleton<API>.Instance.GetProductInfo().products.Length;i++)
		{
			if (MonoBehaviourSingleton<API>.Instance.GetProductInfo().products[i].id == id)
			{
				return MonoBehaviourSingleton<API>.Instance.GetProductInfo().products[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Key and product id of the last clicked slot, stored so ResultCheck can read them once the
	/// asynchronous purchase returns.
	/// </summary>
	string tempkeepkey;
	private string currentProductID;

	/// <summary>
	/// Asks the server for the result of the current order. On success it logs events, predicts a
	/// level-up, refreshes the player, unlocks buttons, shows the success message and reloads the
	/// offer list. Only error code 2202 schedules another attempt through CheckOrder.
	/// </summary>
	void ResultCheck(int retry)
	{
		string gameorder = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
		MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_Result(gameorder, (isSuccess, errorCode, userData) =>
			{
				if (isSuccess)
				{
					API.Product product = GetProductByID(currentProductID);
					if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Result().is_first_topup)
					{
						API.EventLog("FIRST_PAY", new string[]{
							MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list.GetData(tempkeepkey).quartz.ToString(),
							product.currencyCode,
							Utility.LoadFloat(product.price).ToString()
						});
					}

					string keystring = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetKeyByIndex(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.Count - 1);
					int maxLevel = (int)Utility.LoadInt(keystring);
					int myLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
					int myExp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_exp;
					int level = 0;
					// The target level is the next one, capped at the maximum. isLevelUp holds
					// when exp plus the bought quartz reaches that level's next_exp. Example: exp
					// 800 plus quartz 300 against next_exp 1000 gives 1100, so true. These are
					// cached values read before the Player_Me refresh below.
					level = (myLevel + 1) >= maxLevel ? maxLevel : myLevel + 1;

					myExp += MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list.GetData(tempkeepkey).quartz;
					isLevelUp = myExp >= MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(level).next_exp ? true : false;
					String platformID = string.Empty;
					// Android reports "1"; other platforms send an empty id.
					switch (Application.platform)
					{
						case RuntimePlatform.Android:
							platformID = "1";
							break;
						case RuntimePlatform.IPhonePlayer:
							break;
					}

					API.EventLog("STORE_COIN",new string[]{platformID,
						MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List().buy_quartz_list.GetData(tempkeepkey).quartz.ToString(),
						product.currencyCode,
						Utility.LoadFloat(product.price).ToString()
					});

					// SetTopInfo runs as the refresh callback, so the top bar uses the updated
					// player exp.
					MonoBehaviourSingleton<GameManager>.Instance.Player_Me(SetTopInfo);
					MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
					CharTalk(State.BuyIAPSuccess);
					MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000063"), new UnityEngine.Events.UnityAction[]{
						PaySuccessAction});
					// Reloading the list makes OnPlayerBuyQuartzList rebuild the offer grid from
					// fresh data.
					MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_List(OnPlayerBuyQuartzList,true);
				}
				else
				{
					if (errorCode == 2202)
					{
						retry = retry + 1;
						CheckOrder(retry);
					}
				}
			}, true);
	}

	/// <summary>
	/// Despawns only the IAP slots and layouts before rebuilding them; VIP slots stay.
	/// </summary>
	private void OnPlayerBuyQuartzList(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess) 
		{
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(IAP_OBJ_NAME, m_IapObjList);
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(IAPLAYOUT_OBJ_NAME, m_IapLayoutObjList);
			PopulateIAP();
		}
	}

	/// <summary>
	/// Runs when the success message is confirmed. It closes the FirstPurchase panel and, if a
	/// level-up was predicted, re-sets every VIP slot and pops the VipUp panel.
	/// </summary>
	void PaySuccessAction()
	{
		// remove popup
		MonoBehaviourSingleton<PanelManager>.Instance.RemovePastPanel(ENUM.GamePanelType.FirstPurchase);

		// levelup
		if (isLevelUp)
		{
			for (int i = 0; i < m_VipObjList.Count; i++)
			{
				m_VipObjList[i].GetComponent<VIP_OneSlot>().SetInfo(i, this.GetComponent<IAP_Main>());
			}
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.VipUp, new object[]{MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level});
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.VipUp);
			isLevelUp = false;
		}
	}

	/// <summary>
	/// Waits two seconds before each further query while retry is below 15. ResultCheck(0) fails
	/// with 2202 → CheckOrder(1) → … → ResultCheck(14) fails → CheckOrder(15). That gives fifteen
	/// queries before it unlocks buttons and shows the error.
	/// </summary>
	void CheckOrder(int retry)
	{
		if (retry < 15)
		{
			Sequence mySequence = DOTween.Sequence ();
			mySequence
				.AppendInterval(2f)
				.AppendCallback(()=>
					{
						ResultCheck(retry);
					});

		}
		else
		{
			MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
		}
	}

	/// <summary>
	/// Records the page and sets both tabs' arrows from the active tab's page count. Example with 3
	/// pages: page 0 hides left and shows right, and page 2 shows left and hides right. With one
	/// page or none, all arrows are hidden.
	/// </summary>
	void OnPageChange(int page)
	{
		int max = 0;
		nowPage = page;
		switch (pageType)
		{
			case Type.IAP:
				max = iap_Snap.MaxPage;
				break;
			case Type.Vip:
				max = vip_Snap.MaxPage;
				break;
		}

		if (max <= 1)
		{
			iapLeftArrow_Obj.SetActive(false);
			iapRightArrow_Obj.SetActive(false);
			vipLeftArrow_Obj.SetActive(false);
			vipRightArrow_Obj.SetActive(false);
		}
		else
		{
			iapLeftArrow_Obj.SetActive(page != 0);
			iapRightArrow_Obj.SetActive(page < max - 1);
			vipLeftArrow_Obj.SetActive(page != 0);
			vipRightArrow_Obj.SetActive(page < max- 1);
		}
	}


	/// <summary>
	/// Callback for the VIP pack query, which reads the cached purchase list. It collects product
	/// ids in list order, fills the top bar, starts the dialog loop and opens the panel. It then
	/// starts the store lookup. On failure nothing happens and the panel stays closed.
	/// </summary>
	void OnPlayer_Buy_Quartz_List(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			APIClass.Player_Buy_Quartz_List obj = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_List();
			string[] idArr = new string[obj.buy_quartz_list.Count];
			for (int i = 0;i < obj.buy_quartz_list.Count;i++)
			{
				idArr[i] = obj.buy_quartz_list.GetData(obj.buy_quartz_list.GetKeyByIndex(i)).product_id;
			}
			SetTopInfo ();
			CheckDialog ();
			base.In();
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				MonoBehaviourSingleton<API>.Instance.iOSIAPInit(idArr,new API.OnCallback(OniOSInit),idArr);
			}
			else
			{
				MonoBehaviourSingleton<API>.Instance.QueryProductInfo(idArr, MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY ,new API.OnCallback(OnQueryProductInfo));
			}
		}
	}

	void OniOSInit(bool isSuccess, object userData)
	{
		// isSuccess is not checked; the id array comes back through userData and the product query
		// goes ahead.
		String[] idArr = (String[])userData;
		MonoBehaviourSingleton<API>.Instance.QueryProductInfo(idArr, MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY ,new API.OnCallback(OnQueryProductInfo));
	}

	void OnQueryProductInfo(bool isSuccess, object userData)
	{
		if (isSuccess)
		{
			PopulateInfo();
		}
		else
		{
			// Without product info the panel cannot be filled, so the message is shown with the
			// BackPanel type.
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.BackPanel);
		}
	}

	/// <summary>
	/// The type button toggles the tab; the VIP arrows refresh the top bar using nowPage from the
	/// snap event. A shop slot stores its ids and asks for confirmation. Confirming locks buttons
	/// and creates a server order. The platform purchase is called only when the returned order's
	/// product id matches the clicked one.
	/// </summary>
	void OnClick(GameObject go)
	{
		if (go == typeButton_Obj)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			pageType = pageType == Type.IAP ? Type.Vip : Type.IAP;
			SetTabInfo();
			SetTopInfo();
		}
		else if (go == vipLeftArrow_Obj || go == vipRightArrow_Obj)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			SetTopInfo();
		}
		else if (go.GetComponent<IAP_OneSlot>() != null)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			IAP_OneSlot oneSlot = go.GetComponent<IAP_OneSlot>();
			// Locals captured by the closures keep this click's ids even if the fields change
			// later.
			string id = oneSlot.ID;
			string product_id = oneSlot.ProductID;
			currentProductID = oneSlot.ProductID;
			tempkeepkey = oneSlot.ID;
			UnityEngine.Events.UnityAction action = () =>
				{
					
					MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
					MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_Order(id, (isSuccess, errorCode, userData) =>
						{
						if (isSuccess)
						{
							if (product_id == MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.product_id)
							{
								string serverNum = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.server_number;
								string gameorder = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
								MonoBehaviourSingleton<API>.Instance.Purchase(product_id, gameorder, serverNum, MonoBehaviourSingleton<GameAPI>.Instance.PlatformID ,MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY, OnPurchase);
							}
						}
						else
						{
							MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
							MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
						}    
					}, true);
				};
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000029"),
				new UnityEngine.Events.UnityAction[] {action, null});
		}
	}

	/// <summary>
	/// Success starts result polling at attempt 0; failure shows a message and unlocks buttons.
	/// </summary>
	void OnPurchase(bool isSuccess, object userData)
	{
		if (isSuccess)
		{
			ResultCheck(0);
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000074"), MessageType.Confirm);
			MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
		}
	}
	#endregion
}
