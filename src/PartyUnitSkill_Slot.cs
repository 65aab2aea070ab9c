using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色資訊-技能Slot: one skill of a character on the profile screen, with its icon, name and
/// level. A skill the character has not unlocked (level 0, or a character not owned) shows the
/// lock. Tapping the slot opens the skill's details.
/// </summary>
public class PartyUnitSkill_Slot : MonoBehaviour
{
    public Image skill_image;
    public Text name_text;
    public Text level_text;
    public GameObject lock_obj;

    private APIClass.Master_Data_Char.Skill_Data skillData;
    private int skillLevel;

    void Start()
    {
        EventListener.Get(gameObject).onClick = OnClickFunction;
    }

    /// <summary>
    /// 設定技能資訊
    /// </summary>
    /// <param name="id">角色ID</param>
    /// <param name="index">技能索引</param>
    public void SetInfo(string id, int index)
    {
        string skillId = DataManager.Instance.GetCharacterSkill(id)[index];
        // A character with fewer skills leaves the slot empty and locked.
        skill_image.gameObject.SetActive(Utility.StringCheck(skillId));
        if (!Utility.StringCheck(skillId))
        {
            skillData = null;
            name_text.text = string.Empty;
            level_text.gameObject.SetActive(false);
            lock_obj.SetActive(true);
            return;
        }

        skillData = DataManager.Instance.GetSkillData(skillId);
        skillLevel = DataManager.Instance.CheckHaveUnit(id) ? DataManager.Instance.GetCharacterSkillLevel(id, index) : 0;

        skill_image.sprite = SpriteManager.Instance.LoadSprite((string)skillData.skill_icon);
        name_text.text = Localization.GetString((string)skillData.name);
        level_text.text = skillLevel.ToString();
        level_text.gameObject.SetActive(skillLevel > 0);
        lock_obj.SetActive(skillLevel == 0);
    }

    private void OnClickFunction(GameObject obj)
    {
        if (skillData == null)
        {
            return;
        }
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.SkillInfo, skillLevel, skillData);
        PanelManager.Instance.ShowPopPanel(PopPanelType.SkillInfo);
    }
}
