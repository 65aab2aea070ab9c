/*
 * Drives one skill row on the forging screen for the character in Forging_Main. For the skill at a
 * given index it shows the name, icon, level, use cost and the gold needed for the next level, and
 * it handles the upgrade and info clicks. SetInfo(index) must run before any click, because it
 * fills skill_index, char_ID, skill_lv and goldCost, which the click checks and the server
 * callback read. An upgrade click checks gold, unit level and skill points in that order, and only
 * then sends the request. On success OnPlayerUnitSkillUp updates the local player data, spends a
 * skill point, restarts the skill point timer and refreshes this row and the other forging views.
 */
using ElneRo;
using ENUM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkillUp_Btn : MonoBehaviour
{
    public Forging_Main main;//控制器
    public Text name_text;
    public Text tipBot_text;
    public Text tipTop_text;
    public Text goldCost_text;//消耗金幣
    public GameObject skillLevel_Obj;
    public Image skill_image;
    /// <summary>

    /// 技能類型及說明

    /// </summary>
    public GameObject skill_info;

    public GameObject unLock_obj;
    /// <summary>

    /// 升級按鈕

    /// </summary>
    public GameObject up_btn;

    /// <summary>

    /// 技能資訊

    /// </summary>
    public APIClass.Master_Data_Char.Skill_Data skill_data;

    /// <summary>
    /// Index of this row's skill in the character's skill lists. SetInfo's switches handle indexes
    /// 0 to 4.
    /// </summary>
    private int skill_index;

    /// <summary>

    /// 技能升級需要金幣數

    /// </summary>
    private int goldCost;

    /// <summary>

    /// 技能等級

    /// </summary>
    private int skill_lv;

    /// <summary>

    /// 屬性總數

    /// </summary>
    public int status_count;
    public GameObject lock_obj;
    public GameObject costRect_Obj;
    public Text skillUseCost_Text;

    /// <summary>
    /// Character id copied from main.char_id by SetInfo. The server callback uses it to update the
    /// character this row was drawn for.
    /// </summary>
    private string char_ID;

    List<GameObject> m_slotObjects = new List<GameObject>();

    //屬性變化顏色
    Color statusTextColor = new Color(0.95f, 0, 0.95f, 0);
    float duration = 0.5f;//時間
    float delayTime = 2f;//淡出延遲時間
    float spacingTime = 0.2f;//動態間隔時間
    float spacingPos = -37f;//間隔位置
    float twSpacingPos = 0.2f;//動態間隔位置

    void Start()
    {
        EventListener.Get(up_btn).onClick += OnClickFunction;

        EventListener.Get(skill_info).onClick += OnClickFunction;
    }

    /// <summary>

    /// 設定資訊

    /// </summary>

    public void SetInfo(int index)
    {
        char_ID = main.char_id;
        skill_index = index;
        // Name and icon take the skill id from main.charSkillUp.skill_data. The use-cost lookup
        // below goes through DataManager.GetCharacterSkill instead.
        name_text.text = Localization.GetString((string)GameAPI.Instance.GetMaster_Data_Char().skill_data.GetData(main.charSkillUp.skill_data[skill_index]).name);
        skill_lv = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[skill_index];
        skill_image.sprite = SpriteManager.Instance.LoadSprite((string)GameAPI.Instance.GetMaster_Data_Char().skill_data.GetData(main.charSkillUp.skill_data[skill_index]).skill_icon);
        //技能未解鎖
        if (skill_lv == 0)
        {
            // A level of 0 means the skill is not unlocked yet. The row shows the hint texts,
            // turns grey, shows the lock, and hides the cost, the level and the upgrade button.
            tipBot_text.gameObject.SetActive(true);
            // The bottom hint takes its second argument from the skill index.
            switch (skill_index)
            {
                case 0:
                    tipBot_text.text = Localization.GetString("036000059", 1);
                    break;
                case 1:
                    tipBot_text.text = Localization.GetString("036000059", 2);
                    break;
                case 2:
                    tipBot_text.text = Localization.GetString("036000059", 1);
                    break;
                case 3:
                    tipBot_text.text = Localization.GetString("036000059", 3);
                    break;
                case 4:
                    tipBot_text.text = Localization.GetString("036000059", 4);
                    break;
            }
            tipTop_text.gameObject.SetActive(true);
            tipTop_text.text = Localization.GetString("036000058");
            Utility.SetColor(skill_info.transform, Color.grey);
            //要等升星才能開鎖
            lock_obj.SetActive(true);
            //隱藏"相關資訊"
            costRect_Obj.SetActive(false);
            skillUseCost_Text.gameObject.SetActive(false);
            //升級按鈕隱藏
            up_btn.SetActive(false);
            skillLevel_Obj.SetActive(false);
        }

        else
        {
            tipTop_text.gameObject.SetActive(false);
            tipBot_text.gameObject.SetActive(false);
            Utility.SetColor(skill_info.transform, Color.white);
            //要升星才能開鎖
            lock_obj.SetActive(false);

            //顯示"相關資訊"
            costRect_Obj.SetActive(true);
            skillUseCost_Text.gameObject.SetActive(true);

            // costKey and costType default to empty and 0. A skill without an effect id therefore
            // falls into case 0 and hides the use-cost text.
            string costKey = string.Empty;
            int costType = 0;
            //避免找不到技能效果表id
            if (GameAPI.Instance.GetMaster_Data_Char().skill_data.GetData(DataManager.Instance.GetCharacterSkill(char_ID)[skill_index]).skill_effect_id != null && GameAPI.Instance.GetMaster_Data_Char().skill_data.GetData(DataManager.Instance.GetCharacterSkill(char_ID)[skill_index]).skill_effect_id.Length > 0)
            {
                // Only the first effect id decides the use cost. Its effect row supplies both
                // cost_type and skill_cost.
                costKey = (string)GameAPI.Instance.GetMaster_Data_Char().skill_data.GetData(DataManager.Instance.GetCharacterSkill(char_ID)[skill_index]).skill_effect_id[0];
                costType = (int)GameAPI.Instance.GetMaster_Data_Char().effect_data.GetData(costKey).cost_type;
            }
            // Types 1 and 2 format the same skill_cost into different localized strings.
            switch (costType)
            {
                //不需消耗魔力
                case 0:
                    skillUseCost_Text.gameObject.SetActive(false);
                    break;
                //消耗魔力
                case 1:
                    skillUseCost_Text.text = Localization.GetString("036000067", GameAPI.Instance.GetMaster_Data_Char().effect_data.GetData(costKey).skill_cost);
                    break;
                //消耗生命
                case 2:
                    skillUseCost_Text.text = Localization.GetString("036000068", GameAPI.Instance.GetMaster_Data_Char().effect_data.GetData(costKey).skill_cost);
                    break;
            }

            // The gold cost comes from the level-table row for the next level and the column for
            // this index. Skill level 3 at index 2 reads row "4", column gold_cost_sk2.
            switch (skill_index)
            {
                case 0:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk0.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk0;
                    break;
                case 1:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk1.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk1;
                    break;
                case 2:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk2.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk2;
                    break;
                case 3:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk3.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk3;
                    break;
                case 4:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk4.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((skill_lv + 1).ToString())).gold_cost_sk4;
                    break;
            }
            //升級按鈕顯示
            up_btn.SetActive(true);
            skillLevel_Obj.SetActive(true);
            Utility.GetComponent<Text>(skillLevel_Obj, "SkillLevelTitle_Text").text = Localization.GetString("033000004");
            // The level number goes into a child found by name under skillLevel_Obj.
            Utility.GetComponent<Text>(skillLevel_Obj, "SkillLevel_Text").text = skill_lv.ToString();
        }
    }
    private void SkillUp()
    {
        Dictionary<string, int[]> tempDictionary = new Dictionary<string, int[]>();

        // The array has one slot per skill and a 1 at this row's index, so index 2 sends
        // {0,0,1,0,0,0,0} and raises one skill by one level.
        int[] skillIndexArray = new int[7];
        skillIndexArray[skill_index] += 1;

        tempDictionary.Add(main.char_id.ToString(), skillIndexArray);
        // No local data changes here. OnPlayerUnitSkillUp applies the result only after a
        // successful reply.
        GameAPI.Instance.Player_Unit_Skill_Up(tempDictionary, OnPlayerUnitSkillUp);
    }
    /// <summary>

    /// 顯示訊息

    /// </summary>

    private void ShowErrorMessage()
    {
        // Runs the same three checks in the same order as an upgrade click. It shows the message
        // for the first check that fails, and nothing if all pass.
        if (GameAPI.Instance.GetPlayer_Me().user_data.gold < goldCost)
            PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"), 1);
        else if ((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv <= skill_lv)
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000022"), 1);
        else if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point <= 0)
            PanelManager.Instance.ShowPopPanel(PopPanelType.BuySkillPoint);
    }

    /// <summary>

    /// 有按到事件

    /// </summary>

    private void OnClickFunction(GameObject btn)
    {
        // The info area opens the SkillInfo popup with this row's level. The only other registered
        // object is the upgrade button.
        if (btn == skill_info)
        {
            //點詳細資訊後顯示技能資訊
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.SkillInfo, skill_lv, skill_data);
            PanelManager.Instance.ShowPopPanel(PopPanelType.SkillInfo);
        }
        else
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The first failing check decides the response: gold below the cost, then a unit level
            // not above the skill level (a level 10 unit with a level 10 skill is refused), then
            // no skill points, which opens the purchase popup instead of a toast.
            if (GameAPI.Instance.GetPlayer_Me().user_data.gold < goldCost)
                PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"), 1);
            else if ((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).lv <= skill_lv)
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000022"), 1);
            else if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point <= 0)
                PanelManager.Instance.ShowPopPanel(PopPanelType.BuySkillPoint);
            else
            {
                SkillUp();
            }
        }
    }


    private void OnPlayerUnitSkillUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The local level rises only after the server confirms, so a failed request leaves the
            // row as it was.
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[skill_index]++;
            skill_lv = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[skill_index];

            // For index 2, when the character's skill is awakened, the new level is also written
            // into entry 6 of skill_info.
            if (skill_index == 2 && DataManager.Instance.IsCharacterSkillAwake(char_ID))
            {
                GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[6] = skill_lv;
            }

            main.charSkillUp.SetSkillInfo(skill_index);
            main.charSkillUp.ShowLevelUp(skill_image.gameObject, base.gameObject);
            // One skill point is spent locally. SetInfo then redraws the row with the new level
            // and the next gold cost.
            GameAPI.Instance.GetPlayer_Me().user_data.skill_point -= 1;
            SetInfo(skill_index);
            //計算角色能力
            GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown += GameAPI.Instance.GetMaster_Data_Seldom().vip_data.GetData(GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_cd_time;
            // The VIP row's sp_cd_time is added to the local countdown, and the timer is then
            // rescheduled with the new total.
            Utility.ScheduleTimer(CONST.SPTIMEKEY,GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown);
            // Power is rechecked, and the skill, character and roster views are refreshed so they
            // show the new level.
            CharacterStatManager.Instance.ShouldCheckPower(main.char_id);
            main.charSkillUp.SetInfo();
            main.charInfo.SetCharInfo();
            //重整全體角色紅點
            PanelManager.Instance.GetPanelScript<Member_Bot>(GamePanelType.Forging, PanelType.Bottom).RefreshAllCharsRedPoint();
        }
    }

    /// <summary>

    /// 伺服器回應

    /// </summary>

    /// <param name="isSuccess">Is success.</param>

    /// <param name="ErrorCode">Error code.</param>

    /// <param name="userData">User data.</param>

    private void OnPlayerMe(bool isSuccess, int errorCode, object userData)
    {
        // On success redraws this row and the skill panel from current data. On failure nothing is
        // redrawn.
        if (isSuccess)
        {
            SetInfo(skill_index);
            main.charSkillUp.SetInfo();
        }
    }
}
