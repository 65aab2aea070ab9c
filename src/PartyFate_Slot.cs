/*
 * Fills one fate row of a character panel with the fate's name, bonus text and description,
 * coloring each link white when it is met and gray when it is not. SetInfo picks the data source:
 * for an owned character it uses the player's fate query (requesting it first when none is cached
 * and finishing in OnPlayer_Query_Fate); for an unowned one it builds an entry from master data
 * with every link set to 0. Either path ends in CheckFate, which needs data and fateData to be
 * filled and then hands the final strings to SetFate.
 */
using APIClass;

using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Collections.Generic;

/// <summary>
/// 魂絆面板-魂絆Slot
/// </summary>
public class PartyFate_Slot : MonoBehaviour
{
    #region Get Components

    public Text name_text;
    public Text value_text;
    public Text info_text;

    #endregion //Get Components

    #region UI

    /// <summary>
    /// Either the player's fate entry or one built from master data; fate_list maps each linked key
    /// to a value, and a value of 0 marks that link as not met.
    /// </summary>
    private APIClass.Player_Query_Fate.Fate_Data data; // 當前魂絆資料
    private APIClass.Master_Data_Char.Fate_Data fateData; // Master內魂絆資料
    private bool isHaveUnit; // 是否有該角色
    /// <summary>
    /// Active and inactive text colors as RGBA hex strings, turned into colors by
    /// Utility.HexToColor in SetFate and used in color tags in CheckFate.
    /// </summary>
    private string _whiteColor = "FFFFFFFF";
    private string _grayColor = "969696FF";

    private string unitID = string.Empty;
    private string fateKey = string.Empty;

    #endregion //UI

    #region Override Methods

    #endregion //Override Methods

    #region New Methods

    /// <summary>
    /// 設定魂絆資訊
    /// </summary>
    /// <param name="id">角色ID</param>
    /// <param name="index">魂絆索引</param>
    public void SetInfo(string id, int index)
    {
        unitID = id;

        // Ownership decides whether the row shows live player progress or only master data.
        isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID);

        if (isHaveUnit)
        {
            // With no cached fate query, request it and return at once; CheckFate cannot run yet
            // because data and fateData are still unset, so the callback runs SetFateData and
            // CheckFate instead.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate() == null)
            {
                // The slot index goes along as userData so OnPlayer_Query_Fate can read it back
                // and fill the right entry.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(int.Parse(unitID), OnPlayer_Query_Fate, true, index);
                return;
            }
            else
            {
                SetFateData(index);
            }
        }
        else // 未持有該角色則直接讀取Master資料
        {
            // Unowned path: copy type, property and bonus value from the master fate, so CheckFate
            // and SetFate can treat both paths the same way.
            data = new APIClass.Player_Query_Fate.Fate_Data();

            // index picks the index-th fate key of this character, and that key then selects the
            // master fate record.
            fateKey = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_fate_data.GetData(unitID).fates[index];
            fateData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateKey);

            data.type = fateData.type.ToString();
            data.property = fateData.property;
            data.prop_value = fateData.prop_value;
            data.fate_list = new Dictionary<string, int>();

            if (data.type == "1") // type1 - 角色魂絆
            {
                for (int i = 0; i < fateData.para_list.Length; i++)
                {
                    // Parameters of "0" are skipped, and each kept link starts at 0, so an unowned
                    // character's fate always shows as inactive.
                    if (fateData.para_list[i] != "0")
                    {
                        data.fate_list.Add(fateData.para_list[i], 0);
                    }
                }
            }
            else
            {
                // Types other than "1" keep only the first parameter, which CheckFate reads as the
                // single equipment link.
                data.fate_list.Add(fateData.para_list[0], 0);
            }
        }

        CheckFate();
    }

    /// <summary>
    /// 設定魂絆資料
    /// </summary>
    private void SetFateData(int index)
    {
        // The same index picks both the entry and its key from the cached query; the key is needed
        // to fetch the master fate, which holds the name and description.
        data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.GetDataByIndex(index);
        fateKey = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.GetKeyByIndex(index);
        fateData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateKey);
    }

    /// <summary>
    /// 取得魂絆數據
    /// </summary>
    private string GetValue(float value)
    {
        string str = "<{0} + {1}>";

        // If the type string is A and the formatted value is B, the result is "<A + B>".
        return string.Format(str, MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(data.property), MonoBehaviourSingleton<DataManager>.Instance.GetValueString(data.property, value, false));
    }

    /// <summary>
    /// 設定魂絆資料
    /// </summary>
    /// <param name="type">魂絆類型</param>
    /// <param name="isHaveFate">True激活代表有</param> 
    /// <param name="name">魂絆名稱</param>
    /// <param name="info">魂絆說明</param>
    private void SetFate(string type, bool isHaveFate, string name, string info)
    {
        float value = 0;

        value = data.prop_value;

        // The fate name is white only when every link is met.
        name_text.color = Utility.HexToColor(isHaveFate ? _whiteColor : _grayColor);
        // The value text is still filled for type "2", only hidden.
        value_text.gameObject.SetActive(type != "2"); // 類型2不顯示加成
        name_text.text = name;
        value_text.text = GetValue(value);
        info_text.text = info;
    }

    /// <summary>
    /// 檢查魂絆資料
    /// </summary>
    private void CheckFate()
    {
        bool isFateActive = true;
        string color = string.Empty;
        string str = "<color=#{0}>{1}</color>";
        // At least three slots, the description's format arguments; each linked entry gets one
        // formatted name.
        string[] fateArray = new string[Mathf.Max(data.fate_list.Count, 3)];
        int fateIndex = 0;

        // Example: links with values 1 and 0 give a white first name, a gray second name and a
        // null third slot; isFateActive ends false.
        if (data.type == "1")
        {
            foreach (var key in data.fate_list.Keys)
            {
                if (data.fate_list[key] == 0)
                {
                    isFateActive = false;
                    color = _grayColor;
                }
                else
                {
                    color = _whiteColor;
                }

                fateArray[fateIndex] = string.Format(str, color, Localization.GetString((string)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(key).name));
                fateIndex++;
            }

            string fateContext = string.Empty;

            // The description takes up to three names as format arguments; slots with no link stay
            // null.
            fateContext = Localization.GetString(fateData.description, fateArray[0], fateArray[1], fateArray[2]);

            // True only when there are at least four links, and then the fourth name is added
            // after a separator.
            if (fateArray.Length >= 4)
            {
                fateContext += "、" + fateArray[3];
            }

            SetFate(data.type, isFateActive, Localization.GetString(fateData.name), fateContext);
        }
        else if (data.type == "2" || data.type == "3")
        {
            string key = string.Empty;
            string equipID = string.Empty;
            EquipType equipType = EquipType.Weapon;

            // The loop leaves key holding the last link; types "2" and "3" carry one link here.
            foreach (var _key in data.fate_list.Keys)
            {
                key = _key;
            }

            if (data.type == "3")
            {
                equipType = key == "4" ? EquipType.Manteau : EquipType.Accessory; // 4為披風，其餘為飾品
            }

            // The link's value is passed with the unit and slot type to get the equipment ID; the
            // same value being 0 marks the fate as inactive below.
            equipID = MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unitID, equipType, data.fate_list[key]);

            string equipName = (string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipID).name;

            if (data.fate_list[key] == 0)
            {
                isFateActive = false;
                color = _grayColor;
            }
            else
            {
                color = _whiteColor;
            }

            // fateIndex is still 0 here, so the equipment name fills the description's first
            // argument.
            fateArray[fateIndex] = string.Format(str, color, Localization.GetString(equipName));

            SetFate(data.type, isFateActive, Localization.GetString(fateData.name), Localization.GetString(fateData.description, fateArray[0]));
        }
    }

    #endregion //New Methods

    #region Callback

    private void OnPlayer_Query_Fate(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Reads back the slot index sent as userData; a failed request leaves the row as it
            // was.
            SetFateData(Utility.LoadInt(userData));
            CheckFate();
        }
    }

    #endregion //Callback
}
