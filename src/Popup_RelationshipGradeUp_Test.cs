/*
 * Plays a relationship grade-up popup for one character. SetInfo must run first to store the
 * character id, intimacy level, icon sprite name and stat labels and values. In loads the images,
 * fills the stat rows and icon, picks a voice line and hooks the tap mask, then defers base.In
 * until the asset preload calls back. OnIn builds one DOTween sequence that fades the scene in,
 * plays a grade particle, shows a speech bubble, spirals the heart and reveals the icon and stats.
 * A tap during playback jumps to a 0.1 second version with the same end state; a tap afterwards
 * closes the popup.
 */
using DG.Tweening;
using ElneRo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_RelationshipGradeUp_Test : GamePanel
{
	    public GameObject main_obj;
	    #region 羈絆等級區
	    public GameObject relationIcon_obj;
	    public GameObject tap_obj;
	    public GameObject state_obj;
	    public GameObject add_state_obj;
	    public GameObject mask_image;
	    public GameObject talk_obj;
	
	    public ParticleSystem fadeIn_particle;
	    public ParticleSystem gradeLevel1_particle;
	    public ParticleSystem gradeLevel2_particle;
	    public ParticleSystem gradeLevel3_particle;
	    public ParticleSystem explosion_particle;
	
	    /// <summary>
	    /// The main timeline: PlayAnimation and AfterClickPlay each replace it, while the tap
	    /// handler and OnOut check or kill whatever it currently holds.
	    /// </summary>
	    Sequence gradeUpSequence;
	    Sequence talk_sequence;
	
	    public RawImage background_rawImage;
	    public RawImage unit_rawImage;
	    public Image heart_image;
	    public Image ink_image;
	    public Text title_text;
	    public Text button_text;
	
	    /// <summary>
	    /// Set from the intimacy master data in SetHeartParticle, where it selects which particle
	    /// and sound play.
	    /// </summary>
	    int gradeLevel = 0;
	
	    //時間設定
	    public float delayTime;
	    public float delayTime2;
	    public float delayTime3;
	    public float delayTime4;
	    public float heartScaleSpeed;
	    public float unitMoveSpeed;
	    public float angleMoveSpeed;
	    public float heartAlphaSpeed;
	    public float inkScaleSpeed;
	    public float iconMoveSpeed;
	
	    //參數
	    string unit_id;
	    int favorite_lv;
	    string relation_bg;
	    string char_voice;
	    string char_word;
	    /// <summary>
	    /// Sized four by default but replaced wholesale by SetInfo; SetAddValue reads one entry per
	    /// grade step, so both arrays need at least as many entries as the level's grade.
	    /// </summary>
	    string[] add_type = new string[4];
	    string[] add_type_value = new string[4];
	
	    /// <summary>
	    /// Rows taken from the pool in SetAddValue, kept so OnOut can hand each one back under the
	    /// same pool key.
	    /// </summary>
	    List<GameObject> m_Add_State_Obj = new List<GameObject>();
	
	    readonly string ADD_STATE_OBJ = "Stat_OneSlot";
	    #endregion
	    public override void SetInfo(params object[] _data)
	    {
	        unit_id = Utility.LoadString(_data[0], string.Empty);
	        favorite_lv = Utility.LoadInt(_data[1], 0);
	        relation_bg = Utility.LoadString(_data[2], string.Empty);
	        // These are direct casts, so the caller must pass string arrays at indexes 3 and 4 or
	        // an InvalidCastException is thrown.
	        add_type = (string[])_data[3];
	        add_type_value = (string[])_data[4];
	    }
	
	    public override void In()
	    {
	        AssetBundleManager.Instance.LoadBackground("member_background2", background_rawImage);
	        AssetBundleManager.Instance.LoadCharacter(unit_id, unit_rawImage);
	        // The stat rows, icon texts and the chosen voice line are all set here, before the
	        // timeline starts, so Show_Message has its values ready.
	        SetAddValue();
	        EventListener.Get(mask_image).onClick = OnClickFunction;
	
	        // base.In runs only inside the preload callback, so the panel's entry waits until the
	        // queued loads report back.
	        AssetBundleManager.Instance.Preload(delegate ()
	        {
	            base.In();
	        }, true);
	    }
	
	    protected override void OnIn()
	    {
	        PlayAnimation();
	    }
	
	    protected override void OnOut()
	    {
	        // Clearing the textures drops the loaded images on exit; Kill(true) completes the
	        // timeline before killing it so no tween keeps driving these objects.
	        background_rawImage.texture = null;
	        unit_rawImage.texture = null;
	        gradeUpSequence.Kill(true);
	        PoolManager.Instance.DespawnList(ADD_STATE_OBJ, m_Add_State_Obj);
	    }
	
	    void OnClickFunction(GameObject obj)
	    {
	        if (obj == mask_image)
	        {
	            // The mask tap has two roles: while the timeline plays it skips to the end state,
	            // otherwise it closes the popup.
	            if (gradeUpSequence.IsPlaying())
	            {
	                // Killing without completion leaves objects where the tap caught them;
	                // AfterClickPlay then snaps them to the end state.
	                gradeUpSequence.Kill(complete: false);
	                AfterClickPlay();
	                talk_obj.SetActive(false);
	                // Stops Show_Message during its wait so its delayed hide sequence never
	                // starts.
	                StopAllCoroutines();
	            }
	            else
	            {
	                talk_obj.SetActive(false);
	                StopAllCoroutines();
	                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.RelationshipGradeUp_ByTest);
	            }
	        }
	    }
	
	    void PlayAnimation()
	    {
	        // The value tweens below write into these locals, and their OnUpdate callbacks push
	        // the values onto the images.
	        float tempangle = 0f;
	        float diff = 100f;
	        float sincri = 850f / diff;
	        float background_alpha = 0;
	        float heart_alpha = 1f;
	
	        // Finishing any earlier run before building a new one keeps two timelines from driving
	        // the same objects.
	        gradeUpSequence.Kill(true);
	        gradeUpSequence = DOTween.Sequence();
	        // AnimtionInit is the first step of the sequence, so every replay starts from the same
	        // hidden, zero-scale state.
	        gradeUpSequence.PrependCallback(delegate ()
	        {
	            AnimtionInit();
	            fadeIn_particle.Play();
	            AudioManager.Instance.PlayEffect("sys_sh_bb03");
	        }).Append(
	            DOTween.To(() => background_alpha, x => background_alpha = x, 1f, 0.5f).OnUpdate(delegate ()
	            {
	                SetBackgroundAlpha(background_alpha);
	            }))
	          .AppendInterval(delayTime)
	          .AppendCallback(delegate ()//中間天使心特效
	          {
	              SetHeartParticle();
	          }).AppendInterval(delayTime2)
	          .AppendCallback(delegate ()//顯示文字
	          {
	              // The bubble stays 5 seconds plus a 0.3 second shrink, so the 6 second interval
	              // below lets it close before the heart grows.
	              StartCoroutine(Show_Message(char_voice, char_word));
	          })
	          .AppendInterval(6.0f)
	          .Append(
	            heart_image.transform.DOScale(new Vector3(1f, 1f, 1f), heartScaleSpeed).SetEase(Ease.OutBack))
	          .AppendInterval(delayTime3)//間格時間
	          .AppendCallback(delegate ()
	          {
	              AudioManager.Instance.PlayEffect("bat_ma_li01");
	          })
	          .Append(//旋轉愛心
	            DOTween.To(() => tempangle, x => tempangle = x, diff, angleMoveSpeed).OnUpdate(delegate ()
	            {
	                // tempangle runs 0 to 100, so the angle r runs from -100 to 0 degrees while
	                // the radius r1 = 8.5 × tempangle grows from 0 to 850. At tempangle 50, r =
	                // -50 and r1 = 425, giving x ≈ 273 and y ≈ -326, so the heart sits near (273,
	                // 326); at the end it reaches (850, 0).
	                float r = -diff + tempangle;
	                float r1;
	                if (sincri != 0)
	                    r1 = sincri * tempangle;
	                else
	                    r1 = diff - tempangle;
	                float y = (r1 * Mathf.Sin((r) * Mathf.Deg2Rad));
	                float x = (r1 * Mathf.Cos((r) * Mathf.Deg2Rad));
	                // Because AnimtionInit parents the heart under the character image, this
	                // position is relative to the character, which slides to x = -395 at the same
	                // time.
	                heart_image.transform.localPosition = new Vector2(x, -y);
	            }))
	          .Join(
	            unit_rawImage.transform.DOLocalMoveX(-395f, unitMoveSpeed))//position
	
	          .AppendCallback(delegate ()
	          {
	              explosion_particle.Play();
	              AudioManager.Instance.PlayEffect("bat_ma_ef03");
	              relationIcon_obj.gameObject.SetActive(true);
	          }).Append(
	            ink_image.rectTransform.DOSizeDelta(new Vector2(0f, 316f), inkScaleSpeed).SetEase(Ease.OutBack))
	          .Join(
	            DOTween.To(() => heart_alpha, x => heart_alpha = x, 0f, heartAlphaSpeed).OnUpdate(delegate ()
	            {
	                heart_image.transform.SetAlpha(heart_alpha);
	            }
	            ))//愛心重疊
	
	          .AppendInterval(delayTime4)
	          .Append(
	            relationIcon_obj.transform.DOLocalMoveY(345f, iconMoveSpeed))//position
	          .AppendCallback(delegate ()
	          {
	              // The stats and the tap prompt appear only as the last step.
	              state_obj.SetActive(true);
	              tap_obj.SetActive(true);
	          });
	    }
	
	    void AfterClickPlay()
	    {
	        float heart_alpha = 1f;
	        // A tap during the fade-in stops it part way, so the background and character are shown
	        // in full here.
	        SetBackgroundAlpha(1f);
	        // The caller has already killed the old sequence; this one reaches the same positions,
	        // sizes and visibility as PlayAnimation, each over 0.1 seconds.
	        gradeUpSequence = DOTween.Sequence();
	        gradeUpSequence.Append(
	            unit_rawImage.transform.DOLocalMoveX(-395f, 0.1f))//position
	            .Join(unit_rawImage.transform.DOLocalMoveY(0f, 0.1f))
	          .AppendCallback(delegate ()
	          {
	              relationIcon_obj.gameObject.SetActive(true);
	          }).Append(
	            ink_image.rectTransform.DOSizeDelta(new Vector2(0f, 316f), 0.1f).SetEase(Ease.OutBack))
	          .Join(
	            DOTween.To(() => heart_alpha, x => heart_alpha = x, 0f, 0.1f).OnUpdate(delegate ()
	            {
	                heart_image.transform.SetAlpha(heart_alpha);
	            }
	            ))//愛心重疊
	          .Join(
	            relationIcon_obj.transform.DOLocalMoveY(345f, 0.1f))//position
	          .AppendCallback(delegate ()
	          {
	              state_obj.SetActive(true);
	              tap_obj.SetActive(true);
	          });
	        talk_obj.SetActive(false);
	        StopAllCoroutines();
	    }
	
	    void SetBackgroundAlpha(float alpha)
	    {
	        // The background and character always fade together; the heart keeps its own alpha.
	        background_rawImage.transform.SetAlpha(alpha);
	        unit_rawImage.transform.SetAlpha(alpha);
	    }
	
	    void SetHeartParticle()
	    {
	        // The grade is looked up with the intimacy level as a string key, e.g. level 12 reads
	        // key "12".
	        gradeLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_lv.ToString()).grade;
	        switch (gradeLevel)
	        {
	            case 2:
	                gradeLevel1_particle.Play();
	                AudioManager.Instance.PlayEffect("sys_sh_bb01");
	                break;
	            case 3:
	                gradeLevel2_particle.Play();
	                AudioManager.Instance.PlayEffect("sys_sh_bb02");
	                break;
	            case 4:
	                gradeLevel3_particle.Play();
	                AudioManager.Instance.PlayEffect("sys_sh_bb03");
	                break;
	            // Any grade other than 2, 3 or 4, including 1, falls back to the level 3 particle
	            // and the same sound as grade 4.
	            default:
	                gradeLevel3_particle.Play();
	                AudioManager.Instance.PlayEffect("sys_sh_bb03");
	                break;
	        }
	    }
	
	    void AnimtionInit()
	    {
	
	        background_rawImage.transform.SetAlpha(0);
	        unit_rawImage.transform.SetAlpha(0);
	        heart_image.transform.SetAlpha(1);
	
	        unit_rawImage.transform.localPosition = Vector3.zero;
	
	        // Under the character image the heart's spiral coordinates are relative to the
	        // character, and the heart follows the character's slide.
	        heart_image.transform.SetParent(unit_rawImage.transform);
	        heart_image.transform.localPosition = Vector3.zero;
	        heart_image.transform.localScale = Vector3.zero;
	        relationIcon_obj.gameObject.SetActive(false);
	        // The ink starts at zero size; both timelines later tween its sizeDelta to (0, 316).
	        ink_image.rectTransform.sizeDelta = new Vector2(0f, 0f);
	        // Only Y is reset to 0, the start of the later slide to 345; X is kept.
	        relationIcon_obj.transform.localPosition = new Vector3(relationIcon_obj.transform.localPosition.x, 0, 0f);
	        state_obj.SetActive(false);
	        tap_obj.SetActive(false);
	    }
	
	    void SetAddValue()
	    {
	        int Lv_grade = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_lv.ToString()).grade;
	
	        // One row per grade step: grade 3 spawns rows from entries 0 to 2 of both arrays, and
	        // grade 0 spawns none.
	        for (int i = 1; i <= Lv_grade; i++)
	        {
	            GameObject tempObj = PoolManager.Instance.SpawnInList(ADD_STATE_OBJ, add_state_obj, m_Add_State_Obj);
	            Utility.GetComponent<Text>(tempObj, "Name_Text").text = add_type[i - 1];
	            // Values get a leading plus sign, so "5" shows as "+5".
	            Utility.GetComponent<Text>(tempObj, "Number_Text").text = "+" + add_type_value[i - 1];
	            tempObj.SetActive(true);
	        }
	
	        Utility.GetComponent<Image>(relationIcon_obj, "Image").sprite = SpriteManager.Instance.LoadSprite(relation_bg);
	        Utility.GetComponent<Text>(relationIcon_obj, "Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_lv.ToString()).grade_name);
	        Utility.GetComponent<Text>(relationIcon_obj, "GradeUp_Prompt_Text").text = Localization.GetString("016000071");
	
	        title_text.text = Localization.GetString("016000067");
	        button_text.text = Localization.GetString("009000028");
	
	        string temp_ValueField = "quality_voice_0";
	        string temp_WordField = "quality_0";
	        // Builds the field names from the grade, e.g. grade 3 gives "quality_voice_3" and
	        // "quality_3", and grade 12 gives "quality_voice_12", because each template holds a
	        // single 0.
	        temp_ValueField = temp_ValueField.Replace("0", Lv_grade.ToString());
	        temp_WordField = temp_WordField.Replace("0", Lv_grade.ToString());
	        string[] _Voice = Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), temp_ValueField);
	        string[] _Word = Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), temp_WordField);
	        // One random index picks both the voice and its matching text, so the word array must
	        // be at least as long as the voice array; the int upper bound of Random.Range is
	        // excluded.
	        int _Number = UnityEngine.Random.Range(0, _Voice.Length);
	        char_voice = _Voice[_Number];
	        char_word = _Word[_Number];
	    }
	
	    IEnumerator Show_Message(string voice_field, string word_field)
	    {
	        AudioManager.Instance.PlayVoice(voice_field);
	        Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = Localization.GetString(word_field);
	        // Hide, shrink to zero over 0.1 s, reactivate, then grow over 0.3 s, so the bubble
	        // pops in from nothing even if it was showing.
	        talk_sequence = DOTween.Sequence();
	        talk_sequence.AppendCallback(delegate ()
	        {
	            talk_obj.SetActive(false);
	        })
	        .Append(
	            talk_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.1f))
	        .AppendCallback(delegate ()
	        {
	            talk_obj.SetActive(true);
	        }).Append(
	            talk_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.InOutQuart));
	
	        // After 5 seconds the bubble shrinks over 0.3 s and is deactivated; a tap calls
	        // StopAllCoroutines during this wait, so that hide never runs.
	        yield return new WaitForSeconds(5.0f);
	        talk_sequence = DOTween.Sequence();
	        talk_sequence.Append(
	            talk_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InOutQuart)).AppendCallback(delegate ()
	            {
	                talk_obj.SetActive(false);
	            });
	
	    }
}
