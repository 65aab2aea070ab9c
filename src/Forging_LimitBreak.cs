/*
 * Runs the limit-break (quality up) page for the character whose id is in main.char_id. SetInfo
 * reads the quality table row for the character's next quality level and builds materials_name
 * from that row's material keys plus "breath". It then fills the material slots, the level tip,
 * the gold cost and the button tint from that row. Pressing the limit-break button checks level,
 * gold and materials; if they all pass, it sends the quality-up request, and its callback applies
 * the result locally and opens a success popup. OnLimitbreakShowEnd shows the character art again
 * and reruns SetInfo, so the page then reflects the new level.
 */
using Facebook.Unity;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Forging_LimitBreak : MonoBehaviour {
    public Forging_Main main;

    public Text gold_text;
    public Text tip_text;
    public GameObject[] materials_btn;
    public GameObject limitBreak_btn;

    public GameObject mat_grid;
    public GameObject can_obj;
    public GameObject cannot_obj;

    /// <summary>
    /// Entries match materials_btn by index, and index 3 is always read as the breath slot. With
    /// three material keys A, B and C the list is [A, B, C, breath], which puts breath at index 3.
    /// </summary>
    List<string> materials_name = new List<string>();


    /// <summary>
    /// Every button gets the same handler, and OnClickFunction tells them apart by comparing the
    /// clicked object by reference.
    /// </summary>
    void Start() {
        for (int i = 0; i < materials_btn.Length; ++i)
            EventListener.Get( materials_btn[ i ] ).onClick += OnClickFunction;
        EventListener.Get(limitBreak_btn).onClick += OnClickFunction;
        Utility.GetComponent<Text>(limitBreak_btn, "Btn_Text").text = Localization.GetString("036000049");
    }

    public void SetInfo()
    {
        // The row key is the next quality level as a string, so it holds the costs of the coming
        // step. For example, quality_lv 2 reads row "3".
        APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());
        // SetInfo runs again after each successful limit break, so the list is cleared first to
        // avoid stacking the old entries on top of the new ones.
        materials_name.Clear();

        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(main.char_id);

        foreach (string mat in quality_data.material.Keys)
            materials_name.Add(mat);
        materials_name.Add("breath");

        // Each button index reads materials_name, so the list must hold at least
        // materials_btn.Length entries.
        for (int i = 0; i < materials_btn.Length; ++i)
            SetMaterialInfo(i);
        SetTipInfo();

        gold_text.text = quality_data.gold_cost.ToString();
        SetLimitBtn();
    }

    void SetMaterialInfo(int index)
    {
        APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());
        string mat_id = materials_name[ index ];
        int amount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(mat_id);
        int cost_amount = 0;
        // Slot 3 takes its cost from breath_cost, and the other slots look up their cost by item
        // id in the row's material dictionary.
        if (index != 3)
            cost_amount = quality_data.material[ mat_id ];
        else
            cost_amount = quality_data.breath_cost;
        // Each slot shows the amount owned next to the amount needed.
        materials_btn[ index ].GetComponent<Item_OneSlot2>().SetInfo(mat_id, amount, cost_amount).EnableLongPressShowItemDetail();
        return;
    }

    void SetTipInfo()
    {
        APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());
        
        // Below the row's lv_limit, the tip shows the required level and the cannot indicator is
        // shown; otherwise only the can indicator is active.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv < quality_data.lv_limit)
        {
            tip_text.text = Localization.GetString("015000025", quality_data.lv_limit);
            can_obj.SetActive(false);
            cannot_obj.SetActive(true);
        }
        else
        {
            can_obj.SetActive(true);
            cannot_obj.SetActive(false);
        }
    }

    /// <summary>
    /// Only flag has any effect here: it shows or hides the tip label.
    /// </summary>
    void UpdateTipLabel(string text, float y, bool flag)
    {
        tip_text.gameObject.SetActive(flag);

    }

    void SetLimitBtn()
    {
        // The button is tinted grey once quality_lv reaches the configured maximum. It stays
        // clickable, and LimitBreak repeats the same check.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_quality_max)
            Utility.SetColor(limitBreak_btn.transform, Color.grey);
        else
            Utility.SetColor(limitBreak_btn.transform, Color.white);
    }

    //突破
    void LimitBreak()
    {
        // At max quality the request is not sent, and the tip text changes instead.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_quality_max)
        {
            tip_text.text = Localization.GetString("015000024");
            return;
        }

        // The request maps the character id, as a string, to 1.
        Dictionary<string, int> a = new Dictionary<string, int>();
        a.Add(main.char_id.ToString(), 1);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Quality_Up(a, OnPlayerUnitQualityUp);
    }

    //確認素材數量足夠
    bool CheckAmount()
    {
        APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());

        // The result is true only if every slot has owned >= cost, and it returns false at the
        // first shortfall. For example, owning 5 with a cost of 5 passes, and owning 4 fails. With
        // no buttons the loop never runs and false is returned.
        bool result = false;
        for (int i = 0; i < materials_btn.Length; ++i)
        {
            string mat_id = materials_name[i];
            if (i != 3)
                result = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(mat_id) < quality_data.material[mat_id] ? false : true;
            else
                result = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(mat_id) < quality_data.breath_cost ? false : true;
            if (result == false)
                return result;
        }
        
        return result;
    }

    //確認角色與升限材料是否足夠
    bool CheckQualityUp()
    {
        APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());

        // The || short-circuits, so CheckAmount runs only after the level and gold checks pass.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv < quality_data.lv_limit ||
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < quality_data.gold_cost ||
            CheckAmount() == false)
            return false;
        return true;
    }


    void ShowErrorMessage()
    {
        APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());

        // Only the first failing condition is reported, in the same order as CheckQualityUp:
        // level, then gold, then materials.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv < quality_data.lv_limit)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000025", quality_data.lv_limit));
        }
        else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < quality_data.gold_cost)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("810000001"));
        }
        else if (CheckAmount() == false)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000056"));
        }
    }

    void OnClickFunction( GameObject btn )
    {
        if ( btn == limitBreak_btn )
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // On failure the tip is refreshed before the toast, so the can/cannot indicators match
            // the current level.
            if (CheckQualityUp())
                LimitBreak();
            else
            {
                SetTipInfo();
                ShowErrorMessage();
            }
        }
        else
        {
            for (int i = 0; i < materials_btn.Length; ++i)
            {
                // A material button opens the item-source popup only when its id is a key in the
                // daily item table.
                if (btn == materials_btn[ i ] && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.ContainsKey(materials_name[i]))
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay,materials_name[ i ]);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                }
            }
        }
    }
    /// <summary>
    /// Only the success branch does anything. On failure, the unit data, items and popups are left
    /// unchanged.
    /// </summary>
    void OnPlayerUnitQualityUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess == true)
        {
            // The row is read before quality_lv is incremented, so it is the row for the level
            // just paid for. Reading it after the increment would deduct the next level's costs.
            APIClass.Master_Data_Seldom.Char_Quality_Data quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv + 1).ToString());
            APIClass.Player_Unit.Unit_Data unit_data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id);

            // The local unit data is updated here without a reload, so the following SetInfo reads
            // the new level.
            unit_data.quality_lv++;
            for (int i = 0; i < materials_name.Count; ++i)
            {
                string mat_id = materials_name[i];
                // Deduction happens only for ids present in the player's item data. Otherwise each
                // of the player's item entries is written to the error log.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data.ContainsKey(mat_id))
                {
                    if (i != 3)
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(mat_id, quality_data.material[mat_id]);
                    else
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem("breath", quality_data.breath_cost);
                }
                else
                {
                    foreach (string a in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data.Keys)
                    {
                        Debug.LogError(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data[a]);
                    }
                }
            }

            // The character art is hidden while the success popup shows, and OnLimitbreakShowEnd
            // activates it again.
            if (main.isRawImage)
            {
                main.char_rawImage.gameObject.SetActive(false);
            }
            else
            {
                main.spine_Skeleton.gameObject.SetActive(false);
            }
            // The character's power is flagged for rechecking, since the quality level has
            // changed.
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(main.char_id);
            // The popup receives the character id as a string, along with the image type from
            // main.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LimitBreakSuccess , main.char_id.ToString(),main.GetUnitImageType());
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LimitBreakSuccess);
        }
    }

    /// <summary>
    /// Restores the art hidden by OnPlayerUnitQualityUp, refreshes the bottom panel's unit data and
    /// the character info, and reopens the limit-break page. SetInfo then reads the row for the new
    /// quality_lv + 1.
    /// </summary>
    public void OnLimitbreakShowEnd()
    {
        if (main.isRawImage)
        {
            main.char_rawImage.gameObject.SetActive(true);
        }
        else
        {
            main.spine_Skeleton.gameObject.SetActive(true);
        }
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
        main.charInfo.SetCharInfo();
        main.SetPageType( Forging_Main.pageType.limitBreak );
        // nowPage is set directly as well as through SetPageType.
        main.nowPage = Forging_Main.pageType.limitBreak;
        SetInfo();
    }
}
