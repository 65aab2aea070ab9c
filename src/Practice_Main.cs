/*
 * Runs the character practice screen, where each attribute type of a character is levelled up by
 * spending the item under CONST.SOUL_MINE_ITME_KEY. In() fetches the player's practice levels and
 * loads the art, then picks a character and calls ChangeChar. ChangeChar labels the state buttons
 * from master data and selects the first one. Each state button's GameObject name is rewritten to
 * its practice type key, and every method given an empty key reads that name back from the
 * selected button. The practice button checks the level cap and the item count and calls the
 * server; on success it updates the cached level and item count and redraws the text.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using UnityEngine.UI;

public class Practice_Main : GamePanel
{
    //************************UI連結相關************************
    public GameObject[] stateBtnObjArray;
    public GameObject practiceBtnObj, infoBtnObj;
    public GameObject selectEffectObj;
    public Text messageText;
    public Text practiceBtnText;
    public Text practiceLvText;
    public Text practiceValueText;
    public Text soulMineHaveText;
    public Text soulMineCostText;
    public Text maxPracticeLvText;
    public CharacterFrame characterFrameScript;
    public RawImage characterRawImage;
    public RawImage characterNameRawImage;
    public RawImage background_RawImage;
    public Text stateTitleText;
    //************************其他功能********************
    private string targetCharId;
    private GameObject targetStateObjSelected;
    /// <summary>
    /// Anchored position the character image is reset to each time ChangeChar shows a character.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-425f, -99f);
    /// <summary>
    /// Level cap read from game settings in In(); a practice type whose level is at or above it
    /// counts as maxed.
    /// </summary>
    private int maxPracticeLv;
    //************************常數********************
    private const string FIGHTING_ICON_DEFAULT_NAME = "member_icon_fightingValue_";
    /// <summary>
    /// Prefix of the localization key for an attribute name; GetCharAttributeStr appends the
    /// two-digit type number.
    /// </summary>
    private const string CHARACTER_ATTRIBUTES_HEAD_STR = "0370000";
    //
    Dictionary<string, int> playerUnitPracticeDataDic;
    
    /*─────────────────────────────────────────*/

    void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// All buttons share OnClickFunction, which tells them apart by the clicked object.
    /// </summary>
    void RegisterBtnEvent()
    {
        foreach(GameObject button in stateBtnObjArray)
        {
            EventListener.Get(button).onClick = OnClickFunction;
        }
        EventListener.Get(practiceBtnObj).onClick = OnClickFunction;
        EventListener.Get(infoBtnObj).onClick = OnClickFunction;
    }

    void SetUILocalizationLabel()
    {
        messageText.text = Localization.GetString("028000003");
        maxPracticeLvText.text = Localization.GetString("028000007");
        practiceBtnText.text = Localization.GetString("028000008");
    }

    void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");

        // State buttons are recognised by a parent named "State", so this test comes before the
        // identity checks against the info and practice buttons.
        if (clickedObj.transform.parent.name == "State")
        {
            //切換屬性
            SelectState(clickedObj);
        }
        else if (clickedObj == infoBtnObj)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "028000005");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (clickedObj == practiceBtnObj)
        {
            if (PracticeLvIsMax())
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("028000006"), 1f);
                return;
            }

            // The selected button's name is its practice type key, set in SetStateArray.
            string practiceTypeKey = targetStateObjSelected.name;
            APIClass.Master_Data_Char.Practice_Data.Value_Type targetValueTypeData = GameAPI.Instance.GetMaster_Data_Char().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey);
            // Cost grows with the next level: at level 4 with a lingling_consumption of 50, the
            // next step costs (4 + 1) * 50 = 250.
            int cost = (GameAPI.Instance.GetPlayer_Practice_Query().practice_data[targetCharId][practiceTypeKey] + 1) * targetValueTypeData.lingling_consumption;
            int nowItemNum = DataManager.Instance.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY);
            // With too few items, the item-source popup opens and the server is not called.
            if (nowItemNum < cost)
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, CONST.SOUL_MINE_ITME_KEY, false);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                return;
            }

            // cost and practiceTypeKey are locals captured by the callback, so the reply applies
            // to the key and the amount checked here. On failure nothing is changed.
            GameAPI.Instance.Player_Practice_Lv_Up(
                Utility.LoadInt(targetCharId),
                Utility.LoadInt(practiceTypeKey),
                (isSuccess, errorCode, userData) => 
                {
                    if (isSuccess)
                    {
                        /* For Power Refresh */
                        CharacterStatManager.Instance.ShouldCheckPower(targetCharId);

                        //刷新暫時資料
                        GameAPI.Instance.GetPlayer_Practice_Query().practice_data[targetCharId][practiceTypeKey]++;
                        // The level and the item count are updated in local caches instead of
                        // being queried again, and the panel then redraws from them.
                        DataManager.Instance.DeductPlayerItem(CONST.SOUL_MINE_ITME_KEY, cost);

                        PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Equip).RefreshAllCharsRedPoint();

                        RefreshAllValueText();
                    }
                }
            );
        }
    }

    override public void In()
    {
        //取得編隊角色
        string charId = GameManager.Instance.GetFirstCharIdInUseParty();
        maxPracticeLv = (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.practice_level_max;

        // Everything after this waits for a successful practice query, because ChangeChar reads
        // the queried practice_data; on failure base.In() is not called.
        GameAPI.Instance.Player_Practice_Query(
            (isSuccess, errorCode, userData) => 
            {
                if (isSuccess)
                {
                    AssetBundleManager.Instance.LoadBackground(
                        "practice_bg",
                        background_RawImage,
                        showLoadingUI: true
                   );
                    AssetBundleManager.Instance.Preload(
                        () =>
                        {
                            // A character set earlier, for example through SetInfo, takes
                            // precedence over the first party member.
                            if (Utility.StringCheck(targetCharId))
                                charId = targetCharId;

                            ChangeChar(charId);

                            base.In();
                        },
                        true, false, 0d
                   );
                }
            }
        );
    }

    override public void SetInfo(params object[] _data)
    {
        // The character id is expected as the first argument; ChangeChar ignores it if it is
        // empty.
        string charId = Utility.LoadString(_data[0]);
        ChangeChar(charId);
    }

    void ChangeChar(string charId)
    {
        // An empty id leaves the current character and all UI unchanged.
        if (Utility.StringCheck(charId) == false)
            return;

        targetCharId = charId;
        // This holds the levels for this character, keyed by practice type key, and is read by
        // every refresh method.
        playerUnitPracticeDataDic = GameAPI.Instance.GetPlayer_Practice_Query().practice_data[targetCharId];

        AssetBundleManager.Instance.LoadCharacter(targetCharId, characterRawImage);
        AssetBundleManager.Instance.LoadCharacterName(targetCharId, characterNameRawImage,
             () =>
             {
                 //圖片比例還原
                 characterNameRawImage.SetNativeSize();
             }
        );

        //重設位置
        characterRawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;

        //--------Set Character
        GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.wide, targetCharId, characterRawImage);
        characterFrameScript.SetInfo(targetCharId);
        //--------Set Practice State List
        targetStateObjSelected = stateBtnObjArray[0];
        SetStateArray();
        //--------Ues First State to Init
        SelectState(stateBtnObjArray[0]);
    }

    void SetStateArray()
    {
        int index = 0;

        // Buttons are filled in the key order of the master data dictionary. The array needs at
        // least as many buttons as keys, and any extra buttons keep their old names and labels.
        foreach (string key in GameAPI.Instance.GetMaster_Data_Char().practice_data.GetData(targetCharId).value_type.data_Dict.Keys)
        {
            // Renaming the button stores its practice type key for OnClickFunction and for the
            // empty-key fallbacks.
            stateBtnObjArray[index].name = key;
            Utility.GetComponent<Text>(stateBtnObjArray[index], "Title_Text").text = GetCharAttributeStr(key);
            Utility.GetComponent<Image>(stateBtnObjArray[index], "Image").sprite = SpriteManager.Instance.LoadSprite(FIGHTING_ICON_DEFAULT_NAME + Utility.LoadInt(key));

            RefreshNextLvPlusAttributeText(stateBtnObjArray[index], key);

            index++;
        }
    }

    void RefreshAllValueText(string _practiceTypeKey = "")
    {
        // An empty key falls back to the selected button's name; the same fallback is repeated in
        // PracticeLvIsMax and RefreshNextLvPlusAttributeText.
        string practiceTypeKey = _practiceTypeKey == string.Empty ? targetStateObjSelected.name : _practiceTypeKey;
        bool isMax = playerUnitPracticeDataDic[practiceTypeKey] >= maxPracticeLv;

        soulMineHaveText.gameObject.SetActive(!isMax);
        maxPracticeLvText.gameObject.SetActive(isMax);
        soulMineCostText.gameObject.SetActive(!isMax);

        // At the cap, the cost labels are hidden and the max-level label is shown instead.
        if(!isMax)
        {
            soulMineHaveText.text = "/ " + DataManager.Instance.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY);
            soulMineCostText.text = ((playerUnitPracticeDataDic[practiceTypeKey] + 1) * GameAPI.Instance.GetMaster_Data_Char().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey).lingling_consumption).ToString();
        }

        stateTitleText.text = GetCharAttributeStr(practiceTypeKey);
        RefreshNextLvPlusAttributeText(targetStateObjSelected, _practiceTypeKey);
        practiceLvText.text = string.Format(Localization.GetString("028000004"), playerUnitPracticeDataDic[practiceTypeKey] + " / " + maxPracticeLv);

        // These run whatever isMax is, so they give both labels their final text: the held count,
        // then " / " and the next cost.
        soulMineHaveText.text = DataManager.Instance.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY).ToString();
        soulMineCostText.text = " / " + ((playerUnitPracticeDataDic[practiceTypeKey] + 1) * GameAPI.Instance.GetMaster_Data_Char().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey).lingling_consumption);
    }

    /// <summary>
    /// The check is true once the level reaches the cap: with a cap of 10, level 10 is maxed and
    /// level 9 is not.
    /// </summary>
    bool PracticeLvIsMax(string _practiceTypeKey = "")
    {
        string practiceTypeKey = _practiceTypeKey == string.Empty ? targetStateObjSelected.name : _practiceTypeKey;
        bool isMax = playerUnitPracticeDataDic[practiceTypeKey] >= maxPracticeLv;

        return isMax;
    }

    void RefreshNextLvPlusAttributeText(GameObject stateObj, string _practiceTypeKey = "")
    {
        string practiceTypeKey = _practiceTypeKey == string.Empty ? targetStateObjSelected.name : _practiceTypeKey;
        // The value shown is level * lv_value_addition, for example 3 * 5 = 15. Unless the level
        // is maxed, a green "+" with one level's addition follows, formatted by DataManager for
        // this type.
        APIClass.Master_Data_Char.Practice_Data.Value_Type targetValueTypeData = GameAPI.Instance.GetMaster_Data_Char().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey);

        //判斷是否最大
        bool valueIsMax = playerUnitPracticeDataDic[practiceTypeKey] >= maxPracticeLv;

        //顯示目前屬性值
        string nowValueText = (playerUnitPracticeDataDic[practiceTypeKey] * targetValueTypeData.lv_value_addition).ToString();

        //增加值String
        string nextValueAddText = valueIsMax ?
                                    string.Empty :
                                    "<color=#91ff5d> +" + DataManager.Instance.GetValueString(Utility.LoadInt(practiceTypeKey), targetValueTypeData.lv_value_addition) + "</color>";

        // The result is written to the single practiceValueText label, whichever stateObj is
        // passed.
        practiceValueText.text = string.Format(Localization.GetString("028000009"), nowValueText + nextValueAddText);
    }

    string GetCharAttributeStr(object type)
    {
        string head = CHARACTER_ATTRIBUTES_HEAD_STR;
        // The type is read as an integer and padded to two digits, so type 3 gives "03" and type
        // 12 gives "12".
        string index = Utility.LoadInt(type).ToString("00");

        return Localization.GetString(head + index);
    }

    void SelectState(GameObject stateObjselected)
    {
        string name = stateObjselected.name;
        targetStateObjSelected = stateObjselected;

        // Effect: Select
        selectEffectObj.transform.localPosition = new Vector3(0, stateObjselected.transform.localPosition.y, 0);

        RefreshAllValueText();
    }

    
}
