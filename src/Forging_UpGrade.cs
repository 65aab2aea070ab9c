/*
 * Lets the player feed six experience materials to the character chosen in main: one per tap, one
 * per frame while a slot is held, or as many as fit through the one-key button. Each use deducts
 * the item and adds its experience to the cached unit data at once. Surplus experience rolls over
 * into levels while the unit is below both the player level and the character level cap. Taps and
 * holds record used items in item_list and send them with the strengthen request, per tap or when
 * a hold ends, and a successful reply refreshes the view through SetInfo. One-key use collects
 * into oneKeyItem_list and hands before and after values to a popup; SetInfo must run before any
 * button is used, since it fills materials_name and max_lv.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;
using ENUM;
using APIClass;
using DG.Tweening;

public class Forging_UpGrade : MonoBehaviour {

    /// <summary>
    /// Supplies char_id, GetCharNextExp, charInfo and isShow, which every experience and level step
    /// below reads.
    /// </summary>
    public Forging_Main     main;
    public Animation        forging_animation;
    public Text             tip_text;
    public GameObject[]     item_Btn;
    public GameObject       levelUp_Btn;
    public GameObject       matGrid;

    /// <summary>
    /// Character level cap from game settings, loaded in SetInfo; it stays zero until SetInfo first
    /// runs.
    /// </summary>
    private int max_lv;
    /// <summary>
    /// isPress, press_time and pressIndex drive the hold in Update: while a button is held,
    /// press_time grows each frame, and pressIndex names the slot that the hold consumes.
    /// </summary>
    private bool isPress;
    private float press_time;
    private int pressIndex;
    
    /// <summary>
    /// Number of the six materials the player holds at least one of, not the total item count; zero
    /// greys out the one-key button and blocks its use.
    /// </summary>
    private int materialsCount;

    /// <summary>
    /// Items used by taps and holds that have not yet been sent, keyed by material name with use
    /// counts; it is copied and cleared each time a request goes out.
    /// </summary>
    public Dictionary<string, int> item_list = new Dictionary<string, int>();
    /// <summary>
    /// Items consumed by the latest one-key run, cleared at the start of each run and passed to the
    /// popup.
    /// </summary>
    public Dictionary<string, int> oneKeyItem_list = new Dictionary<string, int>();
    /// <summary>
    /// Six material names, filled in SetInfo; index i here matches item_Btn[i].
    /// </summary>
    private string[] materials_name = new string[6];
    private int amount = 1;
    /// <summary>
    /// Seconds a button must be held before Update starts consuming items.
    /// </summary>
    private float press_startTime = 1;

    public Text expValue_Text;

    /// <summary>
    /// Set while CheckLevel's recursion gains levels, so the character info is rebuilt only once,
    /// when the chain ends.
    /// </summary>
    private bool isLevelUp;

    void Start()
    {
        forging_animation.enabled = true;
    }

    void Awake()
    {
        tip_text.text = Localization.GetString("036000048");
        item_list.Clear();

        // Item buttons add their listeners, but the level-up button's click handler is assigned,
        // replacing any earlier one; both routes share OnClickFunction, which tells them apart by
        // the button passed in.
        for (int i = 0; i <item_Btn.Length; i++)
        {
            EventListener.Get(item_Btn[i]).onClick += OnClickFunction;
            EventListener.Get(item_Btn[i]).onPress += OnPressFunction;
        }

        EventListener.Get(levelUp_Btn).onClick = OnClickFunction;

    }

    void Update()
    {
        if (isPress)
        {
            press_time += Time.deltaTime;
        }

        // Once a hold passes press_startTime, this block runs every frame, so one item is consumed
        // per frame until release; the highlight is reapplied each frame and the slot is held at
        // full size.
        if (press_time > press_startTime)
        {
            expValue_Text.color = new Color(166f/ 255f, 1,100f / 255f);
            item_Btn[pressIndex].GetComponent<Item_OneSlot2>().expText.color = new Color(166f / 255f, 1, 100f / 255f);
            item_Btn[pressIndex].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(36f / 255f, 100f / 255f, 50f / 255f);
            item_Btn[pressIndex].transform.localScale = new Vector3(1, 1, 1);

            Unit_Strengthen(pressIndex);
        }
    }

    public void SetInfo()
    {
        max_lv = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max;

        // The loop writes item_Btn[i] for each of the six names, so item_Btn needs at least six
        // entries.
        materialsCount = 0;
        for (int i = 0; i < materials_name.Length; i++)
        {
            materials_name[i] = "exp_water_0" + (i + 1);
            item_Btn[i].GetComponent<Item_OneSlot2>().SetInfo(materials_name[i], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]), null);

            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]) > 0) { materialsCount++; }
        }

        // The lock image hides once one-key is unlocked, and the button turns white only if at
        // least one material kind is also held.
        if (CheckOneKeyIsOpen()) { Utility.GetGameObject(levelUp_Btn, "Lock_Image").SetActive(false); }
        else { Utility.GetGameObject(levelUp_Btn, "Lock_Image").SetActive(true); }


        if (CheckOneKeyIsOpen() && materialsCount > 0)
        {
            Utility.GetComponent<Image>(levelUp_Btn, "Btn_Image").color = Color.white;
            Utility.GetComponent<Text>(levelUp_Btn, "Text").color = Color.white;
        }
        else
        {
            Utility.GetComponent<Image>(levelUp_Btn, "Btn_Image").color = Color.gray;
            Utility.GetComponent<Text>(levelUp_Btn, "Text").color = Color.gray;
            Utility.GetComponent<Image>(levelUp_Btn, "Lock_Image").color = Color.gray;
        }

        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(GamePanelType.Forging, PanelType.Main).SetCharactertInfo(main.char_id);
    }

    //是否開啟一鍵升級
    private bool CheckOneKeyIsOpen()
    {
        // Unlocked by the flag on the VIP row for the player's VIP level, or by the player's level
        // reaching the level set in game settings.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).char_lv_btn ||
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_lv_btn)
        {
            return true;
        }

        return false;
    }
    
    //取得一鍵升級開启等級條件
    private string GetOneKeyOpenLv()
    {
        // Returns the key of the first VIP row, in index order, whose one-key flag is set; the
        // locked toast uses it, and with no such row the literal "2" is returned.
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.Count; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetDataByIndex(i).char_lv_btn)
            {
                return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetKeyByIndex(i);
            }
        }

        return "2";
    }

    void OnClickFunction(GameObject btn)
    {

        if (btn == levelUp_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (CheckOneKeyIsOpen())
            {
                // The one-key run changes the cached unit level and experience in place, so lv and
                // exp are read first as the before values the popup shows.
                oneKeyItem_list.Clear();
                var lv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv;
                var exp = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp;
                
                // Example: level 30 with player level 30 gives 31 > 30, so nothing is used and the
                // cap message shows.
                if (lv + 1 > max_lv || lv + 1 > MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level) { ShowErrorMessage(); }
                else if (materialsCount == 0)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000043"), 1);
                }
                else
                {
                    // Materials are spent from the last index down to the first, one unit at a
                    // time; mCount is read once, and the inner check stops spending once the stock
                    // is gone. OneKeySetLevel returns without spending when the unit is capped and
                    // the item would reach the next level's experience, so the loop can end with
                    // stock left.
                    for (int i = materials_name.Length - 1; i >= 0; i--)
                    {
                        var mCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]);
                        for (int m = 0; m < mCount; m++)
                        {
                            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]) > 0)
                            {
                                OneKeySetLevel(i);
                            }
                        }
                    }

                    // The popup shows only if at least one item was spent; it receives the before
                    // values, the now updated level and experience, the experience needed for the
                    // next level and the spent items.
                    if (oneKeyItem_list.Count > 0)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.OneKeyLevelUp, new object[]
                        {
                            main.char_id,
                            lv,
                            (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv,//new exp needs new lv,
                            exp,
                            (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp,//new exp
                            main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id)),
                            oneKeyItem_list,
                        });
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.OneKeyLevelUp);
                    }
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000118", new object[] { GetOneKeyOpenLv() }), 1);
            }
        }
        else
        {
            for (int i = 0; i < item_Btn.Length; i++)
            {
                if (item_Btn[i] == btn)
                {
                    // The tween callbacks capture tempIndex rather than i, because the for loop
                    // shares a single i that keeps changing after the callbacks are created.
                    var tempIndex = i;
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su01");

                    // The slot grows to full size over 0.3 s and shrinks back to 0.75 over the
                    // next 0.3 s; at 0.45 s, during the shrink, the exp text turns green, and at
                    // the end it returns to yellow with a black outline.
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.Append(item_Btn[tempIndex].transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack));
                    mySequence.InsertCallback(0.3f + 0.15f, () =>
                    {
                        item_Btn[tempIndex].GetComponent<Item_OneSlot2>().expText.color = new Color(166f / 255f, 1, 100f / 255f);
                        item_Btn[tempIndex].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(36f / 255f, 100f / 255f, 50f / 255f);
                    });

                    mySequence.Append(item_Btn[i].transform.DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.3f).SetEase(Ease.OutBack));
                    mySequence.AppendCallback(() =>
                    {
                        item_Btn[tempIndex].GetComponent<Item_OneSlot2>().expText.color = new Color(1, 1, 0);
                        item_Btn[tempIndex].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(0, 0, 0);
                    });



                    // With none of this material in stock, the ways to obtain it are shown instead
                    // of using one.
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[i]) <= 0)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.ItemGetWay,new object[] { materials_name[i] });
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ItemGetWay);
                    }
                    else
                    {
                        // At the level cap, a use is refused if it would push experience past the
                        // next level's amount; reaching it exactly is allowed. Example: exp 90,
                        // item 20, next 100 gives 110 > 100, so it is refused. The return also
                        // skips setting pressIndex.
                        if (!CheckUnitLevel() && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(materials_name[i]).exp > main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id)))
                        {
                            ShowErrorMessage();
                            return;
                        }
                        
                        // Unit_Strengthen adds exactly one use to item_list, which is then sent on
                        // its own below.
                        Unit_Strengthen(i);
                        UpgradeShow();
                        // Each tap sends its own request with the items used since the last
                        // request. The list is cleared as soon as it is sent.
                        var sendList = new Dictionary<string, int>(item_list);
                        item_list.Clear();
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Strengthen(Utility.LoadInt(main.char_id), sendList, OnPlayer_Unit_Strengthen);
                    }
                    pressIndex = i;
                }
            }
        }
    }

    void OnPressFunction(GameObject btn, bool state)
    {
        // Press events report both the start of a hold and the release; a normal tap also passes
        // through here, but its press_time stays under press_startTime, so no batch is sent.
        isPress = state;
        for (int i = 0; i < item_Btn.Length; i++)
        {
            if (item_Btn[i] == btn)
            {
                pressIndex = i;
            }
        }

        if (!state)
        {
            // Sends everything consumed during a long hold as one request; it is skipped when the
            // hold consumed nothing.
            if (press_time > press_startTime && item_list.Count != 0)
            {
                var sendList = new Dictionary<string, int>(item_list);
                item_list.Clear();
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Strengthen(Utility.LoadInt(main.char_id), sendList, OnPlayer_Unit_Strengthen);
            }

            for (int i = 0; i < item_Btn.Length; i++)
            {
                if (item_Btn[i] == btn)
                {
                    expValue_Text.color = Color.white;
                    item_Btn[i].GetComponent<Item_OneSlot2>().expText.color = new Color(1, 1, 0);
                    item_Btn[i].GetComponent<Item_OneSlot2>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(0, 0, 0);

                    item_Btn[i].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                }
            }

            // Resetting press_time stops Update from consuming more items until the next hold
            // passes the threshold.
            press_time = 0;
            amount = 1;
        }
    }

    void OnPlayer_Unit_Strengthen(bool isSuccess, int errorCode, object userData)
    {
        // Only a success refreshes the view; a failed reply changes nothing here.
        if (isSuccess)
        {
            SetInfo();
            // item_list was already cleared when the batch was sent, so it now holds only items
            // used since then, which must be kept for the next request.
        }
    }

    //檢查等級
    bool CheckUnitLevel()
    {
        // True only while the unit's level is below both the player's level and max_lv, meaning it
        // may still gain a level; false at either cap.
        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level ||
             (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= max_lv)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 升級
    /// </summary>
    void Unit_Strengthen(int index)
    {
        // Reaching max_lv only shows a toast; the item is still offered to SetLevel below, which
        // applies its own cap guard.
        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= max_lv)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000027"), 1);
        }

        // During a hold this runs every frame, so once stock runs out the no-item toast is
        // requested every frame until release.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name[index]) > 0)
        {
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(main.char_id);
            SetLevel(index);
            SetInfo();

            main.charInfo.SetExp();

        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("016000048"), 1);
        }

    }

    /// <summary>
    /// One-key counterpart of SetLevel: it spends one unit, records it in oneKeyItem_list and adds
    /// its experience to the cached unit data, taking item experience from DataManager. At the cap
    /// it refuses once experience would reach the next level's amount, stopping one step earlier
    /// than SetLevel's strict comparison.
    /// </summary>
    void OneKeySetLevel(int index)
    {
        //檢查等級
        if (!CheckUnitLevel() && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp + MonoBehaviourSingleton<DataManager>.Instance.GetItemData(materials_name[index]).exp >= main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id)))
        {
            return;
        }
        
        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(materials_name[index], 1);

        if (!oneKeyItem_list.ContainsKey(materials_name[index]))
        {
            oneKeyItem_list.Add(materials_name[index], 1);
        }
        else
        {
            oneKeyItem_list[materials_name[index]] += 1;
        }

        // Experience is changed on the cached unit data directly; the popup reads the result
        // afterwards.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp += MonoBehaviourSingleton<DataManager>.Instance.GetItemData(materials_name[index]).exp;

        if (CheckUnitLevel())
        {
            OneKeyCheckLevel();
        }
    }

    /// <summary>
    /// Converts surplus experience into levels by recursion, without UI. Example: exp 250 with next
    /// 100 gives 150 and one level, then 50 and another level, then stops. It also stops at either
    /// cap, because CheckUnitLevel is rechecked at each step.
    /// </summary>
    void OneKeyCheckLevel()
    {
        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp >= main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id)) && CheckUnitLevel())
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp -= main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id));
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv += 1;
            OneKeyCheckLevel();
        }
    }

    /// <summary>
    /// Spends one unit of the material at index, counts it in item_list and adds its experience,
    /// then rolls over levels; item experience here comes from the daily master item table.
    /// </summary>
    void SetLevel(int index)
    {
        //檢查等級
        if (!CheckUnitLevel() && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(materials_name[index]).exp > main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id)))
        {
            ShowErrorMessage();
            return;
        }

        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(materials_name[index], 1);

        if (!item_list.ContainsKey(materials_name[index]))
        {
            item_list.Add(materials_name[index],1);
        }
        else
        {
            item_list[materials_name[index]]+=1;
        }

        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp += MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(materials_name[index]).exp;

        if (CheckUnitLevel())
        {
            CheckLevel();
        }
    }

    /// <summary>
    /// Each pass spends the next level's experience, adds a level, refreshes the bottom panel's
    /// unit data, shows the level-up display when main is not already showing it, and then
    /// recurses. Example: exp 130 with next 100 gives exp 30 and one level; the next pass finds 30
    /// &lt; 100 and, because isLevelUp is set, rebuilds the character info once and clears the
    /// flag.
    /// </summary>
    void CheckLevel()
    {
        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp >= main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id)) && CheckUnitLevel())
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp -= main.GetCharNextExp(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id));
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv += 1;

            isLevelUp = true;

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Forging, PanelType.Bottom).ResetUnitData(main.char_id);

            if (!main.isShow)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(GamePanelType.Forging, PanelType.Main).ShowLevelUp();
            }
            CheckLevel();
        }
        else if(isLevelUp)
        {
            main.charInfo.SetCharInfo();
            isLevelUp = false;
        }
    }

    void ShowErrorMessage()
    {
        // The player-level cap message takes priority; if neither cap is reached, nothing is
        // shown.
        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1403"), 1);
        }
        else if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv >= max_lv)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1402"), 1);
        }
    }

    /// <summary>
    /// 動畫特效
    /// </summary>
    public void UpgradeShow()
    {
        // Pulses the experience text: it turns green and scales to 1.2 over 0.3 s, then returns to
        // normal size over 0.3 s and turns white at the end.
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(expValue_Text.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f).SetEase(Ease.OutBack));
        mySequence.InsertCallback(0.00f, () =>
        {
            expValue_Text.color = new Color(166f / 255f, 1, 100f / 255f);
        });

        mySequence.Append(expValue_Text.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack));
        mySequence.AppendCallback(() =>
        {
            expValue_Text.color = Color.white;
        });
    }
}
