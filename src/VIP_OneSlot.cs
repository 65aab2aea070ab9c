/*
 * Shows one VIP level's pack and handles buying it. SetInfo fills the title and prices, then
 * spawns pooled perk lines and reward slots for the level. SetButtonState enables Buy only for an
 * unbought pack at or below the player's VIP level. A Buy click checks quartz, asks for
 * confirmation and calls Player_Buy_Vip_Pack; on success the pack is marked bought locally and the
 * owning IAP_Main reacts. Reset returns every pooled object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using APIClass;
using ElneRo;

public class VIP_OneSlot : MonoBehaviour, IReset
{
	private IAP_Main main;
    public Text     title_Text;
    public GameObject content_Obj;
    public Text name_Text;
	public GameObject oldPrice_Obj;
	public GameObject nowPrice_Obj;
	public GameObject reward_Obj;
	public GameObject buy_Obj;
	public GameObject scrollRect_Obj;

    /// <summary>
    /// Pool keys under which perk lines and reward slots are spawned and despawned.
    /// </summary>
    private readonly string REWARD_OBJ_NAME  = "VIP_OneSlot_REWARD_OBJ";
	private readonly string CONTENT_OBJ_NAME = "VIP_OneSlot_CONTENT_OBJ";
    public  List<GameObject> m_RewardObjList = new List<GameObject>();
	private List<GameObject> m_ContentObjList = new List<GameObject>();
	
	/// <summary>
	/// m_Level and m_Price are cached by SetInfo for the purchase path. m_CanClick mirrors the Buy
	/// button's interactable state.
	/// </summary>
	private int		m_Level;
	private int		m_Price;
	private bool	m_CanClick;

	void Start()
	{
		EventListenerScroll.Get(buy_Obj).onClick = OnClick;
		// The scroll rect also routes to OnClick, but only clicks on buy_Obj act.
		EventListenerScroll.Get(scrollRect_Obj).onClick = OnClick;
	}
	
    public void SetInfo(int level, IAP_Main _main)
    {
		main = _main;

        // Reward slots from a previous SetInfo call go back to the pool before new ones are
        // spawned.
        PoolManager.Instance.DespawnList(REWARD_OBJ_NAME, m_RewardObjList);

        Master_Data_Seldom.Vip_Pack_Data pack_data = DataManager.Instance.GetVip_Pack_Data(level);
		Master_Data_Seldom.Vip_Data data = DataManager.Instance.GetVip_Data(level);

        // The "00" format pads to two digits, so 5 becomes "05" and 12 stays "12".
        title_Text.text = Localization.GetString("001000026") + " " + level.ToString("00");
        name_Text.text = Localization.GetString("001000025") + " " + level.ToString("00") + " " + Localization.GetString("001000022");

		m_Level = level;

		m_Price = pack_data.price;

		// "N0" adds group separators and drops decimals, so 12000 shows as "12,000" under an
		// English culture.
		ObjValueManager.Instance.SetText(oldPrice_Obj, Localization.GetString("001000018"), pack_data.o_price.ToString("N0"));
		ObjValueManager.Instance.SetText(nowPrice_Obj, Localization.GetString("001000019"), pack_data.price.ToString("N0"));

		// SetButtonState reads m_Level, so it must run after the assignment above.
		SetButtonState();

		for(int i = 0; i < pack_data.v_func_id.Length; i++)
		{
			GameObject content_Item = PoolManager.Instance.SpawnInList(CONTENT_OBJ_NAME, content_Obj, m_ContentObjList);
			string func_id = pack_data.v_func_id[i];
			Master_Data_Seldom.Vip_Info_Data info_data = DataManager.Instance.GetVip_Info_Data(func_id);
			string str = string.Empty;
			// These four param ids use their text unformatted. Every other id formats its text
			// with the int that Utility.GetValue reads from data for that param_id.
			if(info_data.param_id == "arena_skip_battle" ||
				info_data.param_id == "stage_raid_count" ||
				info_data.param_id == "elite_raid_count" ||
				info_data.param_id == "char_lv_btn")
			{
				str = Localization.GetString(info_data.text);
			}
			else
			{
				str = Localization.GetString(info_data.text, Utility.GetValue<int>(data, info_data.param_id));
			}

			Utility.GetComponent<Text>(content_Item, "Text").text = str;
			content_Item.SetActive(true);
		}

		for(int i = 0; i < pack_data.vip_pack.Length; i++)
		{
            GameObject obj = PoolManager.Instance.SpawnInList(REWARD_OBJ_NAME, reward_Obj, m_RewardObjList);
            Item_OneSlot2 script = obj.GetComponent<Item_OneSlot2>();

			// Type 2 entries are items and get long-press detail. Item types 4 and 6 use the
			// overload with an extra 0 argument. Other types are cast straight to ItemOneSlotType,
			// so their type values must match that enum.
			if(pack_data.vip_pack[i].type == 2)
			{
				if (DataManager.Instance.GetItemType(pack_data.vip_pack[i].id) == 4 || DataManager.Instance.GetItemType(pack_data.vip_pack[i].id) == 6)
					script.SetInfo(pack_data.vip_pack[i].id, pack_data.vip_pack[i].quantity, 0, ENUM.ItemOneSlotType.Item).DisableSetAlphaInAwake().EnableLongPressShowItemDetail();
				else
					script.SetInfo(pack_data.vip_pack[i].id, pack_data.vip_pack[i].quantity, ENUM.ItemOneSlotType.Item).DisableSetAlphaInAwake().EnableLongPressShowItemDetail();
			}
			else
				script.SetInfo(pack_data.vip_pack[i].id, pack_data.vip_pack[i].quantity, (ENUM.ItemOneSlotType)pack_data.vip_pack[i].type).DisableSetAlphaInAwake();

			obj.SetActive(true);
		}
    }

    public void Reset()
    {
		PoolManager.Instance.DespawnList(CONTENT_OBJ_NAME, m_ContentObjList);

        PoolManager.Instance.DespawnList(REWARD_OBJ_NAME, m_RewardObjList);
    }

	// button state
	void SetButtonState()
	{
		// The purchase record is keyed by the level passed through Utility.LoadString.
		bool has_purchased = GameAPI.Instance.GetPlayer_Query_Vip_Pack().query_vip_pack[Utility.LoadString(m_Level)];

		Utility.GetComponent<Text>(buy_Obj, "Buy_Text").text = has_purchased ? Localization.GetString("001000005") : Localization.GetString("001000017");

		Button btn = buy_Obj.GetComponent<Button>();
		// Enabled only when the level is within reach and not yet bought. For example, at player
		// VIP 3, level 5 is disabled, an unbought level 3 is enabled and a bought level 2 is
		// disabled.
		btn.interactable = m_Level > GameAPI.Instance.GetPlayer_Me().user_data.vip_level ? false : !has_purchased;
		m_CanClick = btn.interactable;
	}

	// button click
	void OnClick(GameObject go)
	{
		if(go == buy_Obj && m_CanClick)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			int price_value = DataManager.Instance.GetVip_Pack_Data(m_Level).price;

			// With enough quartz, the purchase request is sent only from the confirm callback;
			// otherwise only a notice is shown.
			if(DataManager.Instance.HasEnoughQuartz(m_Price))
			{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),
					string.Format(Localization.GetString("001000028"), price_value),
					delegate() {
						GameAPI.Instance.Player_Buy_Vip_Pack(m_Level, OnPlayer_Buy_Vip_Pack); },
					null);
			}
			else
			{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),
					Localization.GetString("001000030"),
					MessageType.Confirm);
			}
		}
	}

	void OnPlayer_Buy_Vip_Pack(bool isSuccess,int errorCode,object userData)
	{
		if(isSuccess)
		{
			// The local record is updated here so SetButtonState disables Buy without a fresh
			// query.
			GameAPI.Instance.GetPlayer_Query_Vip_Pack().query_vip_pack[Utility.LoadString(m_Level)] = true;

			SetButtonState();

			// main is set by SetInfo, so SetInfo must have run before a purchase completes.
			main.CharTalk(IAP_Main.State.BuyVipSuccess);

			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),
				Localization.GetString("015000053"),
				MessageType.Confirm);
		}
	}
}
