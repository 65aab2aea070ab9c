/*
 * Drives a character's skill-upgrade panel for the character in main.char_id. SetInfo loads that
 * character's skill ids, hands one to each skill button, and fills the name, star, level, power
 * and skill-point displays from player and master data. Update calls TimeCount every frame, which
 * shows the time left until the next skill point from a timer keyed by CONST.SPTIMEKEY and adds
 * one point locally when that countdown reaches zero. ShowLevelUp plays a scale-and-recolor tween
 * on a skill's level display and the power display, and fires a particle effect. TimeCount relies
 * on maxSkillPoint and preSPRecoverTime, which only SetInfo sets.
 */
using UnityEngine;
using ElneRo;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
public class Forging_SkillUp : MonoBehaviour {
	public Forging_Main main;
	public Text name_text, skillCoolTime_text;
	public GameObject lv_obj, power_obj, skill_obj;
	public GameObject[] skills_btn;
	public GameObject star_obj;
	/// <summary>
	/// Skill point cap from the VIP table for the player's vip level; it is the denominator in
	/// SetSkillPoint and the upper bound checked in TimeCount.
	/// </summary>
	int maxSkillPoint;
	/// <summary>
	/// Skill ids for main.char_id, indexed by button position; SetInfo replaces this five-element
	/// array with whatever DataManager returns.
	/// </summary>
	public string[] skill_data = new string[5];
	public ParticleSystem levelUp_Particle;
	/// <summary>
	/// Recovery period per skill point (sp_cd_time), used as the modulo divisor in TimeCount.
	/// </summary>
	float preSPRecoverTime;
	int m, s;
	float countDown;
	/// <summary>
	/// Latch that lets the point be added only once while the countdown keeps reading 00:00 across
	/// several frames.
	/// </summary>
	bool isalreadyplus;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        TimeCount();
	}

	public void SetInfo()
    {
		APIClass.Master_Data_Char.Character_Data char_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id);
		skill_data = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(main.char_id.ToString());
		// Button i reads skill_data[i], so skill_data needs at least as many entries as
		// skills_btn.
		for (int i = 0; i < skills_btn.Length; i++)
			SetSkillInfo(i);
		
		maxSkillPoint = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_max;
		countDown = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point_countdown;
		preSPRecoverTime = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_cd_time;
		MonoBehaviourSingleton<ObjValueManager>.Instance.ResetStarSlot();
		int qualityLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv;
		// The quality's equip_frame value is cast to CharacterQuality and used as the key into
		// CONST.characterQualityDic to pick the name color.
		name_text.color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv.ToString()).equip_frame];
		int star = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityLv.ToString()).quality_star;
        // With quality_star 2 the name gets " + 2" appended; zero or a negative value appends
        // nothing.
        string starDesc = star > 0 ? " + " + star.ToString() : string.Empty;
        name_text.text = Localization.GetString(char_data.name.ToString()) + starDesc;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetStarSlot(main.char_id.ToString(), star_obj);
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString() );
		SetPower();
		SetSkillPoint();
		// Also refreshes the main forging panel's character info for the same id.
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(main.char_id);
	}

	public void SetSkillInfo(int index)
	{
		SkillUp_Btn script = skills_btn[index].GetComponent<SkillUp_Btn>();
		script.skill_data = MonoBehaviourSingleton<DataManager>.Instance.GetSkillData(skill_data[index]);
		script.SetInfo(index);
	}

    void SetLv()
    {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.",MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString());
    }
    void SetPower()
    {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(power_obj,Localization.GetString("036000033"), MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id).ToString());
    }
	void SetSkillPoint()
	{
		// A count of zero is wrapped in red rich-text color tags, so it reads as a red 0 followed
		// by "/30" with a cap of 30; any other count is plain, e.g. "12/30".
		string countDayText= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point == 0 ?  "<color=#FF0000FF>" + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point + "</color>" + "/" + maxSkillPoint : MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point + "/" + maxSkillPoint;
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(skill_obj, Localization.GetString("036000056"),countDayText );
	}
    private void TimeCount()
    {
        if (Utility.GetTimerInterval(CONST.SPTIMEKEY) > 0)
		{
            // Remainder of the timer value by the recovery period. With a period of 600 and a
            // timer value of 1250, remainTime is 50, which displays as 00:50.
            double remainTime = (Utility.GetTimerInterval(CONST.SPTIMEKEY) % preSPRecoverTime);
			// The countdown is shown only while there is a nonzero remainder and the current
			// points are at or below the cap.
			if (remainTime > 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point <= maxSkillPoint)
			{
                // Stores the timer value, converted by Utility.LoadInt with 0 as the default, as
                // the player's countdown.
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point_countdown = Utility.LoadInt(Utility.GetTimerInterval(CONST.SPTIMEKEY), 0);
                skillCoolTime_text.gameObject.SetActive(true);
				skillCoolTime_text.text = Localization.GetString("036000057", new object[] { Utility.GetCountdownTimeSpan(remainTime).Minutes.ToString("00"), Utility.GetCountdownTimeSpan(remainTime).Seconds.ToString("00") });

                // When the displayed minutes and seconds both read zero, one point is added
                // locally and the label is refreshed. Any nonzero reading clears the latch, so the
                // next cycle can add again.
                if (Utility.GetCountdownTimeSpan(remainTime).Minutes == 0 && Utility.GetCountdownTimeSpan(remainTime).Seconds == 0)
                {
                    if (!isalreadyplus)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point += 1;
                        SetSkillPoint();
                        isalreadyplus = true;
                    }
                }
                else
                {
                    isalreadyplus = false;
                }
            }
            else
            {
                skillCoolTime_text.gameObject.SetActive(false);
            }
        }
        else
        {
            skillCoolTime_text.gameObject.SetActive(false);
        }
    }

	public	void ShowLevelUp(GameObject mobj, GameObject targetskillBtn)
	{
		// Timeline: from 0 to 0.3s both displays scale up to 1.2. The callback at 0.1s switches
		// them to a green-bottomed gradient and green level text. From 0.3 to 0.6s both scale back
		// to 1, and the final callback restores the red-bottomed gradient and white level text.
		Sequence seq = DOTween.Sequence();

		seq.Append(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.DOScale(new Vector3(1.2f,1.2f,1f),0.3f));
		seq.Join(power_obj.transform.DOScale(new Vector3(1.2f,1.2f,1f),0.3f));
		seq.InsertCallback(0.1f, () =>
		{
			power_obj.SetActive(false);
			Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor =new Color(1f, 0.9411765f, 0.003921569f);
			Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color(0.5882353f, 1f, 0.3647059f);
			Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color(1f, 0.9411765f, 0.003921569f);
			Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color(0.5882353f, 1f, 0.3647059f);

			Utility.GetComponent<Text>(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj, "SkillLevel_Text").color = new Color(0.49411765f, 1f, 0.39215687f);
			power_obj.SetActive(true);
		});
		seq.Append(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.DOScale(new Vector3(1f,1f,1f),0.3f));
		seq.Join(power_obj.transform.DOScale(new Vector3(1f,1f,1f),0.3f));
		seq.AppendCallback(() =>
		{
			power_obj.SetActive(false);
			Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor =new Color(1f, 0.9411765f, 0.003921569f);
			Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color(0.93333334f, 0.1882353f, 0.23921569f);
			Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color(1f, 0.9411765f, 0.003921569f);
			Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color(0.93333334f, 0.1882353f, 0.23921569f);
			Utility.GetComponent<Text>(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj, "SkillLevel_Text").color = Color.white;
			power_obj.SetActive(true);
		});

		// The particle is moved to mobj and started at the same time as the tween, not after it
		// finishes.
		levelUp_Particle.gameObject.transform.position = mobj.transform.position;
		levelUp_Particle.gameObject.SetActive(true);
		levelUp_Particle.Play();
	}
}
