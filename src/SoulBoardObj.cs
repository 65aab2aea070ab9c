/*
 * One slot of a character's soul board, shown in one of three states: a filled item, an open empty
 * slot with a plus sign, or a locked slot with its unlock level. Tapping an empty slot opens the
 * soul selection popup, and tapping a locked slot offers a paid expansion. Tapping a filled slot
 * opens the selection popup, or, while the Soul main panel is in replace mode, starts a chain of
 * server calls. That chain runs OnRemoveMyselfEquip, then OnRemoveEquip if needed, then
 * OnSetEquip. Each step starts only from the previous request's success callback and updates local
 * soul data before making its own request.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using UnityEngine.Events;

public class SoulBoardObj : MonoBehaviour 
{
	
	public GameObject item_Obj;
	public GameObject emptyorLock_Obj;
	public Text     lvOpen_Text;

    /// <summary>
    /// Soul in this slot. It is assigned only when SetInfo receives an open slot with data, so
    /// otherwise it keeps its earlier value.
    /// </summary>
    APIClass.Player_Get_Soul_List.Soul_Data soul_Data;
	/// <summary>
	/// Whether the slot is unlocked; OnClickEmpty uses it to choose between selection and
	/// expansion.
	/// </summary>
	private bool    isOpenSpace = false;
    /// <summary>
    /// Board position of this slot, sent with the removal request and used afterwards to clear the
    /// local entry.
    /// </summary>
    private int     mSpace = 0;

	void Start()
	{
		EventListener.Get(emptyorLock_Obj).onClick = OnClickEmpty;
	}

	public void SetInfo(bool isOpen, APIClass.Player_Get_Soul_List.Soul_Data itemdata, int openLV, int space)
	{
		isOpenSpace = isOpen;
        mSpace = space;

		// The plus image is switched back on first because only the locked branch hides it.
		// Without this, a reused slot that was locked before would keep the image hidden after
		// unlocking.
		emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(true);
		
		if(isOpen && itemdata != null)
		{
            soul_Data = itemdata;

			item_Obj.SetActive(true);
			emptyorLock_Obj.SetActive(false);

			// Passes count 0 and the soul's star value; tapping the item goes to OnClickSoulBord.
			item_Obj.GetComponent<Item_OneSlot2>().SetInfo(itemdata.item_id,  0, itemdata.star, ENUM.ItemOneSlotType.Item, OnClickSoulBord);
		}else
		{
			item_Obj.SetActive(false);
			emptyorLock_Obj.SetActive(true);

			if(isOpen){
				lvOpen_Text.gameObject.SetActive(false);
			}else{
				lvOpen_Text.gameObject.SetActive(true);
				// Locked slots show the required level from openLV and hide the plus image.
				lvOpen_Text.text = Localization.GetString("030000003", openLV);

				emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// 點到空的或鎖定
	/// </summary>
	void OnClickEmpty(GameObject btn)
	{
		if(isOpenSpace)
		{
            // Passes null instead of a soul, whereas OnClickSoulBord passes the slot's soul to the
            // same popup.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulSelect, null);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SoulSelect);
		}else
        {
            // The next expansion tier is looked up with soul_number + 1 as a string key, and its
            // user_lv and paid_quartz fill the message; with 3 slots owned, the entry for key 4 is
            // shown. Confirming requests that same tier, and cancelling only closes the message.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000027"), Localization.GetString("030000035", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_number_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number + 1).ToString()).user_lv, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_number_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number + 1).ToString()).paid_quartz)
                , () => {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Expansion(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number + 1, OnSoulSpaceExpansion, true, null);
                }
                , () => {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                });
		}
	}

	/// <summary>
	/// 点到已鑲嵌的靈擊
	/// </summary>
	void OnClickSoulBord()
	{
        // StatusReplace on the Soul main panel means another soul, change_soul_id, is waiting to
        // take this slot's place.
        if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).StatusReplace)
        {
            int orgCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            string tryItemId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id).item_id;

            // CheckSameSoul is given the focused character, the incoming item and this slot's
            // space. When it returns true, only a toast is shown and no request is made.
            if (!MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(orgCharacter, tryItemId, soul_Data.space))
            {
                // The first request removes this slot's soul with action 2, as every removal here
                // does; equipping uses 1. The character id is passed as the value handed back to
                // OnRemoveMyselfEquip.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(orgCharacter, soul_Data.id, 2, mSpace, OnRemoveMyselfEquip, true, orgCharacter);
                // The power check is flagged at once, before the removal answer arrives.
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(orgCharacter.ToString());
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"), 1.0f);
            }
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulSelect, soul_Data);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SoulSelect);
        }
	}

    //移除自己裝備的
    private void OnRemoveMyselfEquip(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            // mobj carries the character id passed with the removal request.
            int unitId = Utility.LoadInt(mobj);
            APIClass.Player_Get_Soul_List.Soul_Data replaceSoulData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id);

            //先取代本地資料
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(unitId, null, mSpace);
            // Local records are updated directly instead of fetching again: the unit loses the
            // soul at mSpace, and the soul is marked unequipped.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(this.soul_Data.id).unit_id = 0;
            // If the replacement soul is already worn by a unit (unit_id not 0), it is first
            // removed from that unit through OnRemoveEquip. Otherwise it goes straight into the
            // space GetSoulEmptySpace returns for the focused character, through OnSetEquip.
            if (replaceSoulData.unit_id != 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(replaceSoulData.unit_id , replaceSoulData.id, 2, replaceSoulData.space, OnRemoveEquip, true, replaceSoulData.unit_id);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowFocusCharacter, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowFocusCharacter), OnSetEquip, true);
            }

            //通知角色戰力檢查
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
        }
    }
    //移除原先別人的裝備的
    private void OnRemoveEquip(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            APIClass.Player_Get_Soul_List.Soul_Data replaceSoulData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id);
            int unitId = Utility.LoadInt(mobj);
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;

            //移除原先別人的裝備成功後,則直接設定本地資料
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(unitId, null, replaceSoulData.space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(replaceSoulData.id).unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowFocusCharacter, replaceSoulData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowFocusCharacter) , OnSetEquip, true);

            //通知角色戰力檢查
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
        }
    }
    //靈擊鑲嵌功能
    private void OnSetEquip(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {

            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;

            // The replacement soul's local record gets the space and the focused character as
            // owner. The unit's slot data is then pointed at that record, and the main panel is
            // redrawn.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowFocusCharacter);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id).unit_id = nowFocusCharacter;


            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(nowFocusCharacter, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id), MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowFocusCharacter));
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowFocusCharacter);
        }
    }


    /// <summary>
    /// 靈魂空間擴充
    /// </summary>
    void OnSoulSpaceExpansion(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;

            // 擴充成功，增加靈擊空位數值
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number ++;

            // 更新該角色使用中的靈魂介面
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowFocusCharacter);

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }
}
