/*
 * Drives the soul selection popup, where the focused character's soul can be equipped, removed,
 * swapped or sent to combining. SetInfo and In load the main soul, and PopulateSoul rebuilds the
 * pooled soul list and the bonus rows and picks a button state. SetTargerSoul then compares a
 * tapped soul against the main soul and sets soulStatus to one of five codes. OnClickFunction
 * branches on that code into chains of Player_Soul_Equipped calls whose success callbacks update
 * the shared soul list and DataManager, refresh Soul_Main and call PopulateSoul again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Popup_SoulSelect : GamePanel
{
	/// <summary>
	/// Card for the soul the popup works on; SetTargerSoul hides it only when a target is chosen
	/// while no main soul exists.
	/// </summary>
	public GameObject mainSoul;
	public GameObject targetSoul;
	/// <summary>
	/// Shown together with targetSoul whenever a target card sits beside or replaces the main card.
	/// </summary>
	public GameObject arrow_Obj;
	public GameObject sort_Btn;
	public GameObject sortMask_Obj;
	/// <summary>
	/// Flipped by OnClickSort to pick the open or close animation; OnOut resets it to false and
	/// zeroes the list scale so the next opening starts closed.
	/// </summary>
	private bool isOpenSort = false;
	public GameObject sortlist_obj;
	
	public GameObject allSort_Btn;
	public GameObject starSort_Btn;
	public GameObject rareSort_Btn;
	
	public GameObject close_Btn;
	public GameObject equiporRemove_Btn;
	public GameObject combine_Btn;
	
	public GameObject soul_Obj;
	/// <summary>
	/// Pool key used for every spawn and despawn of soul list rows, so rows from earlier builds are
	/// reused.
	/// </summary>
	private const string SOULLISTOBJ = "mSoulListObj";
	/// <summary>
	/// Rows spawned for the soul list; each rebuild first despawns them through the pool under
	/// SOULLISTOBJ.
	/// </summary>
	private List<GameObject> mSoulList = new List<GameObject>();
	
	public Text title_Text;
	public Text totalValue_Text;
	
	/// <summary>
	/// Soul the popup was opened with, or the soul just equipped; null means no soul is selected,
	/// which gives status 4 and hides both buttons.
	/// </summary>
	public APIClass.Player_Get_Soul_List.Soul_Data mainSoulData;
	/// <summary>
	/// Soul last tapped in the list; PopulateSoul clears it, and the equip callbacks and confirm
	/// lambdas read this field when they run, not when they were created.
	/// </summary>
	public APIClass.Player_Get_Soul_List.Soul_Data TargetSoulData;
	
	/// <summary>
	/// Button and action state: 0 main only, 1 main tapped again, 2 main plus a different target, 3
	/// target with no main, 4 nothing selected.
	/// </summary>
	private int soulStatus;
	
	public GameObject plusValue_Obj;
	private const string PLUSVALUESELECTOBJ = "plusValueSelect_Obj";
	/// <summary>
	/// Bonus value rows, despawned before every rebuild in PopulateSoul and SetTargerSoul.
	/// </summary>
	private List<GameObject> plusValueList = new List<GameObject>();
	public ScrollRect mScorllRect;
	public HorizontalLayoutGroup mGrid;

	/// <summary>
	/// Hooks the three action buttons to one handler that tells them apart by reference, and gives
	/// the sort toggle and its mask the same toggle handler.
	/// </summary>
	private void Start()
	{
		EventListener.Get(close_Btn).onClick = OnClickFunction;
		EventListener.Get(equiporRemove_Btn).onClick = OnClickFunction;
		EventListener.Get(combine_Btn).onClick = OnClickFunction;
		
		EventListener.Get(sort_Btn).onClick = OnClickSort;
		EventListener.Get(sortMask_Obj).onClick = OnClickSort;
		EventListener.Get(allSort_Btn).onClick = OnClickSortBtn; 
		EventListener.Get(starSort_Btn).onClick = OnClickSortBtn; 
		EventListener.Get(rareSort_Btn).onClick = OnClickSortBtn; 
		
		Utility.GetComponent<Text>(allSort_Btn,"Btn_Text").text = Localization.GetString("036000045");
		Utility.GetComponent<Text>(starSort_Btn,"Btn_Text").text = Localization.GetString("036000046");
		Utility.GetComponent<Text>(rareSort_Btn,"Btn_Text").text = Localization.GetString("036000044");
	}
	
	private void Update ()
	{
	}

	/// <summary>
	/// Only _data[0] is read; a value that is not a Soul_Data makes the cast throw, and a null
	/// array clears the main soul and its card.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		if(_data != null)
		{
			mainSoulData = (APIClass.Player_Get_Soul_List.Soul_Data)_data[0];
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(mainSoulData,false);
		}
		else
		{
			mainSoulData = null;
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(null,false);
		}
	}
	
	/// <summary>
	/// Resets texts and hides the target card and arrow, then rebuilds everything from mainSoulData
	/// before base.In runs.
	/// </summary>
	public override void In ()
	{
		title_Text.text = Localization.GetString("030000029");
		totalValue_Text.text = Localization.GetString("030000001");
		targetSoul.SetActive(false);
		arrow_Obj.SetActive(false);
		PopulateSoul(mainSoulData);
		base.In ();
	}
	
	protected override void OnIn()
	{
		// In a ScrollRect a vertical normalized position of 1 is the top, so the list opens
		// scrolled to its first row.
		mScorllRect.verticalNormalizedPosition = 1;
	}
	
	/// <summary>
	/// Returns all pooled rows and closes the sort list so reopening starts from a clean state.
	/// </summary>
	protected override void OnOut ()
	{
		isOpenSort = false;
		sortlist_obj.transform.localScale = Vector3.zero;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULLISTOBJ,mSoulList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUESELECTOBJ,plusValueList);
		
		// The button backgrounds are cleared here and loaded again by SetButtonStatus on the next
		// build.
		Utility.GetComponent<Image>(equiporRemove_Btn,"Bg_Image").sprite = null;
		Utility.GetComponent<Image>(combine_Btn,"Bg_Image").sprite = null;
	}
	
	/// <summary>
	/// Makes MainSoulData the main soul, drops any target, and rebuilds the list, the bonus rows
	/// and the buttons; the callbacks call it after a change so the popup shows the new state.
	/// </summary>
	public void PopulateSoul(APIClass.Player_Get_Soul_List.Soul_Data MainSoulData = null)
	{
        mainSoulData = MainSoulData;
		TargetSoulData = null;
		targetSoul.SetActive(false);
		mainSoul.SetActive(true);
		// A main soul gives status 0 (remove and combine shown); none gives status 4 (both buttons
		// hidden).
		if(mainSoulData != null)
		{
			soulStatus = 0;
		}
		else
		{
			soulStatus = 4;
		}
		if(mainSoulData != null)
		{
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(mainSoulData,false);
		}
		else
		{
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(null,false);
		}
		
		// Ids already spawned, so the main soul, placed first, is not listed a second time.
		List<string> mIDList = new List<string>();
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULLISTOBJ,mSoulList);
		if(MainSoulData != null)
		{
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULLISTOBJ,soul_Obj,mSoulList);
			go.GetComponent<SoulListObj>().SetSoulInfo(MainSoulData,MainSoulData.unit_id != 0);
			go.SetActive(true);
            mIDList.Add(MainSoulData.id);
		}
        // The remaining souls follow in the key order of the shared soul dictionary; each row is
        // flagged as equipped when its unit_id is not 0.
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
		{
            if (!mIDList.Contains(key))
            {
                GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULLISTOBJ, soul_Obj, mSoulList);
                go.GetComponent<SoulListObj>().SetSoulInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).unit_id != 0);
                go.SetActive(true);
                mIDList.Add(key);
            }
		}
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUESELECTOBJ,plusValueList);
		if(MainSoulData != null)
		{
			// Each stat key in the main soul's star table becomes one row, and star is 1-based, so
			// a 3-star soul reads index 2 of each value list.
			foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value.Keys)
			{
				GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUESELECTOBJ,plusValue_Obj,plusValueList);
				go.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value[key][MainSoulData.star-1],0,true,false);
				go.SetActive(true);
			}
		}
		// Applies the status chosen above after the rows exist, then scrolls back to the top.
		SetButtonStatus(soulStatus);
		mScorllRect.verticalNormalizedPosition = 1;
	}
	
	/// <summary>
	/// Handles a tapped soul: shows the right cards, chooses status 1, 2 or 3, and rebuilds the
	/// bonus rows to show the tapped soul's values or how they compare with the main soul.
	/// </summary>
	public void SetTargerSoul(APIClass.Player_Get_Soul_List.Soul_Data mdata)
	{
        // Old bonus rows go back to the pool first, because each branch spawns a fresh set.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUESELECTOBJ,plusValueList);
		TargetSoulData = mdata;
		// With no main soul the tapped soul replaces the main card and status 3 offers equip and
		// combine on it.
		if(mainSoulData == null)
		{
			mainSoul.SetActive(false);
			targetSoul.SetActive(true);
			arrow_Obj.SetActive(true);
			
			targetSoul.GetComponent<SelectSoulControl>().SetInfo(mdata,true);
			soulStatus = 3;
			
			foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(TargetSoulData.item_id).star_value.Keys)
			{
				GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUESELECTOBJ,plusValue_Obj,plusValueList);
				go.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(TargetSoulData.item_id).star_value[key][TargetSoulData.star-1],0,true,true);
				go.SetActive(true);
			}
		}
		else if(mdata.id == mainSoulData.id)
		{
			// Tapping the main soul itself keeps a single card and gives status 1, which offers
			// the same remove and combine actions as status 0.
			mainSoul.SetActive(true);
			targetSoul.SetActive(false);
			arrow_Obj.SetActive(false);
			soulStatus = 1;
			
			foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value.Keys)
			{
				GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUESELECTOBJ,plusValue_Obj,plusValueList);
				go.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value[key][mainSoulData.star-1],0,true,true);
				go.SetActive(true);
			}
		}
		else
		{
			// A different soul while a main soul exists: both cards and the arrow are shown and
			// status 2 offers a swap with combine hidden.
			mainSoul.SetActive(true);
			targetSoul.SetActive(true);
			arrow_Obj.SetActive(true);
			
			targetSoul.GetComponent<SelectSoulControl>().SetInfo(mdata,true);
			soulStatus = 2;
			// Holds the stat keys both souls share; with main keys A and B and target keys B and
			// C, the rows are A (main value, 0), B (main value against target value) and C (target
			// value only).
			List<string> plusValueKey = new List<string>();
			foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value.Keys)
			{
				if(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(TargetSoulData.item_id).star_value.ContainsKey(key))
				{
					GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUESELECTOBJ,plusValue_Obj,plusValueList);
					go.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value[key][mainSoulData.star-1],MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(TargetSoulData.item_id).star_value[key][TargetSoulData.star-1],false,true);
					go.SetActive(true);
					plusValueKey.Add(key);
				}
				else
				{
					GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUESELECTOBJ,plusValue_Obj,plusValueList);
					go.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(mainSoulData.item_id).star_value[key][mainSoulData.star-1],0,false,true);
					go.SetActive(true);
				}
			}
			// Adds the stats only the target has, skipping keys already shown as shared rows.
			foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(TargetSoulData.item_id).star_value.Keys)
			{
				if(!plusValueKey.Contains(key))
				{
					GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUESELECTOBJ,plusValue_Obj,plusValueList);
					go.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(TargetSoulData.item_id).star_value[key][TargetSoulData.star-1],0,true,true);
					go.SetActive(true);
				}
			}
		}
		// Forces the horizontal layout to place the new rows this frame, not after the next layout
		// pass.
		LayoutRebuilder.ForceRebuildLayoutImmediate(mGrid.GetComponent<RectTransform>());
		SetButtonStatus(soulStatus);
		// Clears the frame on every list row.
		foreach(GameObject go in mSoulList)
		{
			go.GetComponent<SoulListObj>().SetFrame(false);
		}
	}
	
	/// <summary>
	/// Dispatches the three action buttons; equip and remove paths act for the character Soul_Main
	/// currently focuses.
	/// </summary>
	private void OnClickFunction(GameObject btn) 
	{
		if(btn == close_Btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SoulSelect);
		}
		else if(btn == equiporRemove_Btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// The character the popup acts for, read from the Soul_Main panel on each click.
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			// Statuses 0 and 1 both remove the main soul from its slot on the focused character;
			// OnRemoveSoulEquiped then clears local data and reopens with no soul.
			if(soulStatus == 0)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mFocus, mainSoulData.id, 2, mainSoulData.space,OnRemoveSoulEquiped,true,mFocus);
				MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocus.ToString());
			}
			else if(soulStatus == 1)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mFocus, mainSoulData.id, 2, mainSoulData.space,OnRemoveSoulEquiped,true,mFocus);
				MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocus.ToString());
			}
			else if(soulStatus == 2)
			{
				// Refuses the swap when CheckSameSoul reports a conflict for the target's item id
				// in the main soul's slot, and shows a toast instead.
				if(MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(mFocus,TargetSoulData.item_id,mainSoulData.space))
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"),1);
				}
				else if(TargetSoulData.unit_id != 0)
				{
					// When the target is worn by another unit the player must confirm; accepting
					// starts the chain OnRemoveTargetMainEquip, then OnRemoveMainEquip, then
					// OnSetEquip, which places the target on the focused character.
					MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"),
					                                                                Localization.GetString("030000028",Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(TargetSoulData.unit_id.ToString()).name.ToString()), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(TargetSoulData.item_id)),
					                                                                () =>
												                                	{
													                                	// Removes the target from its current owner first;
													                                	// the callback later removes the main soul and then
													                                	// equips the target.
													                                	MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(TargetSoulData.unit_id, TargetSoulData.id, 2, TargetSoulData.space, OnRemoveTargetMainEquip,true,TargetSoulData.unit_id);
                                                                                        MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(TargetSoulData.unit_id.ToString());
												                                	},
												                                	() =>
												                                	{
													                                	MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
												                                	});
				}
				else
				{
					// The target is free, so only the main soul is removed from its owner;
					// OnRemoveEquip then equips the target if a slot is empty.
					MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mainSoulData.unit_id, mainSoulData.id, 2, mainSoulData.space,OnRemoveEquip,true,mainSoulData.unit_id);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mainSoulData.unit_id.ToString());
				}
			}
			else if(soulStatus == 3)
			{
				// Status 3 has no slot of its own, so the same check is made against slot 0.
				if(MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(mFocus,TargetSoulData.item_id,0))
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"),1);
				}
				else if(TargetSoulData.unit_id != 0)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"),
					                                                                Localization.GetString("030000028",Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(TargetSoulData.unit_id.ToString()).name.ToString()), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(TargetSoulData.item_id)),
					                                                                () =>
												                                	{
													                                	// Confirming removes the target from its current
													                                	// owner; OnRemoveTargetEquip then equips it on the
													                                	// focused character.
													                                	MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(TargetSoulData.unit_id, TargetSoulData.id, 2, TargetSoulData.space, OnRemoveTargetEquip, true, TargetSoulData.unit_id);
                                                                                        MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(TargetSoulData.unit_id.ToString());
												                                	},
												                                	() =>
												                                	{
													                                	MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
												                                	});
				}
				else
				{
					// A free target goes straight into the focused character's first empty slot,
					// as reported by GetSoulEmptySpace.
					MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mFocus, TargetSoulData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mFocus), OnPlayerSoulEquiped);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocus.ToString());
				}
			}
		}
		else if(btn == combine_Btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// Combines the target when no main soul exists, otherwise the main soul; a soul
			// already at soul_elc_lv_max stars gets a toast instead of the combine popup.
			if(mainSoulData == null)
			{
				if(TargetSoulData.star < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_elc_lv_max)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulCombine,TargetSoulData);
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SoulCombine);
				}
				else
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("030000103"),1);
				}
			}
			else
			{
				if(mainSoulData.star < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_elc_lv_max)
				{
					MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulCombine,mainSoulData);
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SoulCombine);
				}
				else
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("030000103"),1);
				}
			}
		}
	}
	
	/// <summary>
	/// Maps a status code to visible buttons, their labels and their background sprites; a code
	/// outside 0 to 4 changes nothing.
	/// </summary>
	public void SetButtonStatus(int status)
	{
		switch(status)
		{
			// Cases 0 and 1 set the same remove-and-combine layout.
			case 0:
				equiporRemove_Btn.SetActive(true);
				Utility.GetComponent<Text>(equiporRemove_Btn,"Title_Text").text = Localization.GetString("030000007");
				Utility.GetComponent<Image>(equiporRemove_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
				combine_Btn.SetActive(true);
				Utility.GetComponent<Text>(combine_Btn,"Title_Text").text = Localization.GetString("030000009");
				Utility.GetComponent<Image>(combine_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
				break;
			case 1:
				equiporRemove_Btn.SetActive(true);
				Utility.GetComponent<Text>(equiporRemove_Btn,"Title_Text").text = Localization.GetString("030000007");
				Utility.GetComponent<Image>(equiporRemove_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
				combine_Btn.SetActive(true);
				Utility.GetComponent<Text>(combine_Btn,"Title_Text").text = Localization.GetString("030000009");
				Utility.GetComponent<Image>(combine_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
				break;
			// Swap layout: one yellow action button, combine hidden.
			case 2:
				equiporRemove_Btn.SetActive(true);
				Utility.GetComponent<Text>(equiporRemove_Btn,"Title_Text").text = Localization.GetString("030000026");
				Utility.GetComponent<Image>(equiporRemove_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
				combine_Btn.SetActive(false);
				break;
			case 3:
				equiporRemove_Btn.SetActive(true);
				Utility.GetComponent<Text>(equiporRemove_Btn,"Title_Text").text = Localization.GetString("030000006");
				Utility.GetComponent<Image>(equiporRemove_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
				combine_Btn.SetActive(true);
				Utility.GetComponent<Text>(combine_Btn,"Title_Text").text = Localization.GetString("030000009");
				Utility.GetComponent<Image>(combine_Btn,"Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
				break;
			// Nothing selected, so both buttons are hidden.
			case 4:
				equiporRemove_Btn.SetActive(false);
				combine_Btn.SetActive(false);
				break;
		}
	}
	
	/// <summary>
	/// Runs after the target is equipped on the focused character; it records the slot and owner in
	/// the shared list, updates DataManager and Soul_Main, and reopens with the target as the main
	/// soul.
	/// </summary>
	private void OnPlayerSoulEquiped(bool isSuccess, int errorCode,object mobj)
	{
		if (isSuccess)
		{
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
            // The slot is read from GetSoulEmptySpace before SetUnitSoulData fills it, which
            // matches the slot that was sent with the equip call.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mFocus);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).unit_id = mFocus;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(mFocus,MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id),MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).space);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).SetMainCharacterInfo(mFocus);
			// Reopening with the target makes it the main soul, so the buttons return to status 0.
			PopulateSoul(TargetSoulData);
		}
	}
	
	/// <summary>
	/// Runs after the main soul is removed; it frees the slot, marks the soul as unowned and
	/// reopens with no soul (status 4).
	/// </summary>
	private void OnRemoveSoulEquiped(bool isSuccess, int errorCode,object mobj)
	{
		if (isSuccess)
		{
			// The unit comes from mobj; every call that uses this callback passes that unit as its
			// last argument.
			int focus = Utility.LoadInt(mobj);
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(focus,null,mainSoulData.space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mainSoulData.id).unit_id = 0;
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).SetMainCharacterInfo(mFocus);
			PopulateSoul(null);
		}
	}
	
	/// <summary>
	/// Second step of the plain swap: frees the main soul's slot on its owner, then equips the
	/// target only if the focused character has an empty slot; otherwise the chain stops without
	/// rebuilding the popup.
	/// </summary>
	private void OnRemoveEquip(bool isSuccess, int errorCode,object mobj)
	{
		if (isSuccess)
		{
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			// Reads mainSoulData.unit_id for the slot owner before the list entry's unit_id is set
			// to 0.
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(mainSoulData.unit_id,null,mainSoulData.space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mainSoulData.id).unit_id = 0;
			if(MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(mFocus))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mFocus, TargetSoulData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mFocus), OnSetEquip);
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocus.ToString());
			}
		}
	}
	
	/// <summary>
	/// After the target leaves its old owner, frees that slot locally and equips the target on the
	/// focused character if a slot is empty, finishing in OnPlayerSoulEquiped.
	/// </summary>
	private void OnRemoveTargetEquip(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int focus = Utility.LoadInt(mobj);
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(focus,null,TargetSoulData.space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).unit_id = 0;
			if(MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(mFocus))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mFocus, TargetSoulData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mFocus), OnPlayerSoulEquiped);
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocus.ToString());
			}
		}
	}
	
	/// <summary>
	/// Middle step of the confirmed swap: frees the target's old slot, then removes the main soul
	/// from its owner with OnRemoveMainEquip as the next step.
	/// </summary>
	private void OnRemoveTargetMainEquip(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int focus = Utility.LoadInt(mobj);
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(focus,null,TargetSoulData.space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).unit_id = 0;
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mainSoulData.unit_id, mainSoulData.id, 2, mainSoulData.space,OnRemoveMainEquip,true,mainSoulData.unit_id);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mainSoulData.unit_id.ToString());
		}
	}
	
	/// <summary>
	/// Frees the main soul's slot and, if the focused character now has an empty slot, equips the
	/// target and ends in OnSetEquip.
	/// </summary>
	private void OnRemoveMainEquip(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int focus = Utility.LoadInt(mobj);
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(focus,null,mainSoulData.space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mainSoulData.id).unit_id = 0;
			if(MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(mFocus))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mFocus, TargetSoulData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mFocus), OnSetEquip);
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocus.ToString());
			}
		}
	}
	
	/// <summary>
	/// Last step of both swap chains; it does the same bookkeeping as OnPlayerSoulEquiped and also
	/// closes the confirmation message, which stays open through the chain.
	/// </summary>
	private void OnSetEquip(bool isSuccess, int errorCode,object mobj)
	{
		if (isSuccess)
		{
			int mFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).nowFocusCharacter;
			// Closing CommonMessage here dismisses the confirm dialog shown for swaps with an
			// owned target.
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mFocus);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).unit_id = mFocus;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(mFocus,MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id),MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(TargetSoulData.id).space);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul,ENUM.PanelType.Main).SetMainCharacterInfo(mFocus);
			PopulateSoul(TargetSoulData);
		}
	}
	
	/// <summary>
	/// The sort button and its mask both toggle the list, so tapping outside it also closes an open
	/// list.
	/// </summary>
	private void OnClickSort(GameObject btn)
	{
		isOpenSort = !isOpenSort;
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		if(isOpenSort)
		{
			sortlist_obj.GetComponent<Animation>().Play("CommonIn");
		}
		else
		{
			sortlist_obj.GetComponent<Animation>().Play("CommonOut");
		}
	}
	
	/// <summary>
	/// Rebuilds the soul list in the order DataManager returns for the chosen sort, keeping the
	/// main soul first; the bonus rows and buttons stay unchanged.
	/// </summary>
	private void OnClickSortBtn(GameObject btn)
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULLISTOBJ,mSoulList);
		// 1, 2 and 3 stand for the all, star and rare buttons; any other sender leaves 0.
		int sortType = 0;
		if(btn == allSort_Btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			sortType = 1;
		}
		else if(btn == starSort_Btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			sortType = 2;
		}
		else if(btn == rareSort_Btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			sortType = 3;
		}
		List<string> mIDList = new List<string>();
		// The main soul is spawned first and its id recorded so the sorted pass skips it.
		if(mainSoulData != null)
		{
			GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULLISTOBJ,soul_Obj,mSoulList);
			go.GetComponent<SoulListObj>().SetSoulInfo(mainSoulData,mainSoulData.unit_id != 0);
			go.SetActive(true);
            mIDList.Add(mainSoulData.id);
		}
		// Each id from the sorted sequence is spawned once, in that order, with its equipped flag
		// taken from unit_id.
		foreach (string key in MonoBehaviourSingleton<DataManager>.Instance.SortSoulByType(sortType))
		{
			if (!mIDList.Contains(key))
			{
				GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULLISTOBJ, soul_Obj, mSoulList);
				go.GetComponent<SoulListObj>().SetSoulInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).unit_id != 0);
				go.SetActive(true);
				mIDList.Add(key);
			}
		}
	}
}
