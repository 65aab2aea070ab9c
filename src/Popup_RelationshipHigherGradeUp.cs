/*
 * Shows a popup that animates a character's relationship grade-up and lists the stat bonuses that
 * come with it. SetInfo stores the character, intimacy level, icon sprite and bonus arrays. In
 * loads textures, builds the bonus slots, labels and chosen voice line through SetAddValue, hooks
 * the mask click, and defers base.In until the asset preload finishes. PlayAnimation builds one
 * long DOTween timeline in gradeUpSequence. A tap while it plays swaps in the short AfterClickPlay
 * ending, and a tap after that closes the popup; OnOut then clears textures, kills the sequence
 * and returns the pooled slots.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Popup_RelationshipHigherGradeUp : GamePanel
{
    #region GameObject

    public GameObject main_obj;
    public GameObject relationIcon_obj;
    public GameObject tap_obj;
    public GameObject state_obj;
    public GameObject add_state_obj;
    public GameObject mask_image;
    public GameObject talk_obj;

    #endregion GameObject

    #region Sequence

    /// <summary>
    /// Main timeline. PlayAnimation builds it and AfterClickPlay replaces it, and OnClickFunction
    /// checks IsPlaying on it to choose between skipping and closing.
    /// </summary>
    private Sequence gradeUpSequence;
    private Sequence talk_sequence;

    #endregion Sequence

    #region Particle

    public ParticleSystem fadeIn_particle;
    public ParticleSystem gradeLevel3_particle;
    public ParticleSystem explosion_particle;
    public ParticleSystem quick_bubble_light_particle;
    public ParticleSystem bubble_light_particle;
    public ParticleSystem pink_heart_particle;

    #endregion Particle

    #region UI_Component

    public RawImage background_rawImage;
    public RawImage unit_rawImage;
    public RawImage talking_mask;
    public Image heart_image;
    public Image ink_image;
    public Image transition_mask;
    public Text title_text;
    public Text button_text;

    #endregion UI_Component

    #region Args

    private int gradeLevel;
    /// <summary>
    /// Inspector-tuned timings read by PlayAnimation, in seconds: delayTime is the pause after the
    /// 0.5s background fade, and delayTime4 is the pause before the relation icon rises. The speed
    /// fields below are tween durations, not rates.
    /// </summary>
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

    private string unit_id;
    private int favorite_lv;
    private string relation_bg;
    /// <summary>
    /// SetInfo replaces these arrays. SetAddValue reads entries 0 to grade-1, so each array needs
    /// at least as many entries as the grade for favorite_lv.
    /// </summary>
    private string[] add_type = new string[4];
    private string[] add_type_value = new string[4];
    /// <summary>
    /// Pooled bonus slots spawned by SetAddValue under the ADD_STATE_OBJ key and despawned together
    /// in OnOut.
    /// </summary>
    private List<GameObject> m_Add_State_Obj = new List<GameObject>();

    /// <summary>
    /// Voice clip and subtitle key picked at random in SetAddValue and played midway through the
    /// timeline by Show_Message.
    /// </summary>
    private string char_voice;
    private string char_word;

    private readonly string ADD_STATE_OBJ = "Stat_OneSlot";

    #endregion Args

    /// <summary>
    /// _data must hold, in order, the unit id, the intimacy level, the relation icon sprite name
    /// and two string arrays. The casts at indices 3 and 4 throw if those entries hold anything
    /// other than string arrays.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        unit_id = Utility.LoadString(_data[0], string.Empty);
        favorite_lv = Utility.LoadInt(_data[1], 0);
        relation_bg = Utility.LoadString(_data[2], string.Empty);
        add_type = (string[])_data[3];
        add_type_value = (string[])_data[4];
    }

    /// <summary>
    /// Slots and texts are filled before base.In runs, and base.In itself waits in the preload
    /// callback until the loaded assets are ready.
    /// </summary>
    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", background_rawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unit_id, unit_rawImage);

        SetAddValue();

        EventListener.Get(mask_image).onClick = OnClickFunction;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload((() => base.In()));
    }

    protected override void OnIn()
    {
        PlayAnimation();
    }

    /// <summary>
    /// Kill(true) completes the sequence before killing it, so the pending callbacks run and leave
    /// the panel in its end state before the textures and slots are released.
    /// </summary>
    protected override void OnOut()
    {
        background_rawImage.texture = null;
        unit_rawImage.texture = null;
        gradeUpSequence.Kill(true);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ADD_STATE_OBJ, m_Add_State_Obj);
    }

    /// <summary>
    /// Two-stage tap: while the timeline plays, a tap jumps to the end pose; once nothing is
    /// playing, a tap closes the popup.
    /// </summary>
    private void OnClickFunction(GameObject obj)
    {
        if (obj == mask_image)
        {
            if (gradeUpSequence.IsPlaying())
            {
                // Kill without completing leaves objects partway through their tweens, which is
                // why AfterClickPlay sets alpha, scale and masks directly.
                gradeUpSequence.Kill();
                AfterClickPlay();
                talk_obj.SetActive(false);
                StopAllCoroutines();
            }
            else
            {
                talk_obj.SetActive(false);
                StopAllCoroutines();
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.RelationshipHigherGradeUp);
            }
        }
    }

    /// <summary>
    /// Timeline: the background and character fade in over 0.5s, then particles play and the heart
    /// rises and grows while the character zooms to 1.65 and moves down. A white flash follows,
    /// then the character speaks for 5s. After a second flash the character moves to x -395, the
    /// relation icon and ink bar appear as the heart fades, and the icon rises and the bonus list
    /// shows.
    /// </summary>
    private void PlayAnimation()
    {
        // The tweened values are captured locals because DOTween.To needs a getter and setter, and
        // each call starts them fresh at 0 and 1.
        float background_alpha = 0;
        float heart_alpha = 1;

        // Finishes any earlier run before a new one starts, so two timelines never drive the same
        // objects.
        gradeUpSequence.Kill(true);
        gradeUpSequence = DOTween.Sequence();
        // PrependCallback puts the reset at time zero, ahead of every tween.
        gradeUpSequence.PrependCallback(() =>
        {
            AnimtionInit();
            fadeIn_particle.Play();
        })
        .Append(DOTween.To(() => background_alpha, x => background_alpha = x, 1f, 0.5f).OnUpdate(() =>
        {
            SetBackgroundAlpha(background_alpha);
        }))
        .AppendInterval(delayTime).AppendCallback(() =>
        {
            gradeLevel3_particle.Play();
        })
        .AppendInterval(1).AppendCallback(() =>
        {
            pink_heart_particle.Play();
        })
        .AppendCallback(() =>
        {
            quick_bubble_light_particle.Play();
        })
        .Join(heart_image.transform.DOLocalMoveY(100, 1))
        .Join(heart_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 3)
        .SetEase(Ease.OutQuart))
        .Join(unit_rawImage.transform.DOScale(new Vector3(1.65f, 1.65f, 1), 1))
        .Join(unit_rawImage.transform.DOLocalMoveY(-250, unitMoveSpeed))
        .AppendCallback(() =>
        {
            // AppendCallback starts only after the longest tween so far, here the 3s heart scale
            // unless unitMoveSpeed is longer. The joined 1.5s fade to white then starts at that
            // same moment.
            transition_mask.gameObject.SetActive(true);
        }).Join(transition_mask.DOColor(new Color(1, 1, 1, 1), 1.5f)).Append(transition_mask.DOColor(new Color(1, 1, 1, 0), 1))
        .Join(heart_image.transform.DOScale(new Vector3(0, 0, 1), 0.1f)).AppendCallback(() =>
        {
            // Runs once the white mask has faded out over 1s. The following 5s interval roughly
            // covers the speech bubble, which pops in over 0.4s and holds for 5s.
            transition_mask.gameObject.SetActive(false);
            talking_mask.gameObject.SetActive(true);
            bubble_light_particle.Play();
            Show_Message(char_voice, char_word);
        })
        .AppendInterval(5).AppendCallback(() =>
        {
            transition_mask.gameObject.SetActive(true);
            talking_mask.gameObject.SetActive(false);
        }).Join(transition_mask.DOColor(new Color(1, 1, 1, 1), 0.5f)).AppendCallback(() =>
        {
            // Fires after the 0.5s fade to white, so the character snaps back to scale 1 and moves
            // to its final spot while hidden behind the flash.
            transition_mask.gameObject.SetActive(false);
        })
        .Join(unit_rawImage.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f))
        .Join(unit_rawImage.transform.DOLocalMoveX(-395, unitMoveSpeed))
        .Join(unit_rawImage.transform.DOLocalMoveY(0, unitMoveSpeed))
        .AppendCallback(() =>
        {
            // The ink bar grows from height 0 to 316 with an overshooting ease while the heart
            // fades out over heartAlphaSpeed.
            explosion_particle.Play();
            relationIcon_obj.gameObject.SetActive(true);
        })
        .Append(ink_image.rectTransform.DOSizeDelta(new Vector2(0, 316), inkScaleSpeed).SetEase(Ease.OutBack))
        .Join(DOTween.To(() => heart_alpha, x => heart_alpha = x, 0.0f, heartAlphaSpeed).OnUpdate(() =>
        {
            heart_image.transform.SetAlpha(heart_alpha);
        }))
        .AppendInterval(delayTime4)
        .Append(relationIcon_obj.transform.DOLocalMoveY(345, iconMoveSpeed)).AppendCallback(() =>
        {
            // End state: the bonus list and tap prompt are shown, and with the sequence no longer
            // playing the next tap closes the popup.
            state_obj.SetActive(true);
            tap_obj.SetActive(true);
        });
    }

    /// <summary>
    /// Condensed ending of PlayAnimation that skips the speech and particles. The moves, ink growth
    /// and icon rise each last 0.1s and the icon rises alongside the ink, so the end pose is
    /// reached after about 0.2s.
    /// </summary>
    private void AfterClickPlay()
    {
        float heart_alpha = 1;
        SetBackgroundAlpha(1f);
        unit_rawImage.transform.localScale = Vector3.one;
        transition_mask.gameObject.SetActive(false);
        talking_mask.gameObject.SetActive(false);
        // Replaces the killed sequence so the next tap checks this short one. A tap within its
        // 0.2s runs AfterClickPlay again.
        gradeUpSequence = DOTween.Sequence();
        gradeUpSequence.Append(unit_rawImage.transform.DOLocalMoveX(-395, 0.1f))
        .Join(unit_rawImage.transform.DOLocalMoveY(0, 0.1f))
        .AppendCallback(() =>
        {
            relationIcon_obj.gameObject.SetActive(true);
        })
        .Append(ink_image.rectTransform.DOSizeDelta(new Vector2(0, 316), 0.1f).SetEase(Ease.OutBack))
        .Join(DOTween.To(() => heart_alpha, x => heart_alpha = x, 0.0f, 0.1f).OnUpdate(() =>
        {
            heart_image.transform.SetAlpha(heart_alpha);
        }))
        .Join(relationIcon_obj.transform.DOLocalMoveY(345, 0.1f)).AppendCallback(() =>
        {
            state_obj.SetActive(true);
            tap_obj.SetActive(true);
        });
        
        talk_obj.SetActive(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// The background and the character always fade together.
    /// </summary>
    private void SetBackgroundAlpha(float alpha)
    {
        background_rawImage.transform.SetAlpha(alpha);
        unit_rawImage.transform.SetAlpha(alpha);
    }

    /// <summary>
    /// Puts every object the timeline touches back at its start values, so replays begin from the
    /// same pose.
    /// </summary>
    private void AnimtionInit()
    {
        background_rawImage.transform.SetAlpha(0f);
        unit_rawImage.transform.SetAlpha(0f);
        heart_image.transform.SetAlpha(1);

        unit_rawImage.transform.localPosition = Vector3.zero;

        // The heart becomes a child of the character so it follows the zoom and moves. Its local
        // position and scale are then set to zero, so it starts invisible at the character's
        // centre.
        heart_image.transform.SetParent(unit_rawImage.transform);
        heart_image.transform.localPosition = Vector3.zero;
        heart_image.transform.localScale = Vector3.zero;

        relationIcon_obj.gameObject.SetActive(false);
        ink_image.rectTransform.sizeDelta = new Vector2(0, 0);
        // Only the icon's y is reset, keeping its x, so it can rise to 345 later.
        relationIcon_obj.transform.localPosition = new Vector3(relationIcon_obj.transform.localPosition.x, 0, 0);
        state_obj.SetActive(false);
        tap_obj.SetActive(false);
    }

    /// <summary>
    /// Looks up the grade for favorite_lv in the intimacy master data and spawns one pooled slot
    /// per grade. For grade 3, slots show add_type[0..2] with "+" before each matching value. It
    /// then fills the icon and labels and picks the voice line.
    /// </summary>
    private void SetAddValue()
    {
        int level = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_lv.ToString()).grade;
        gradeLevel = level;

        for (int i = 1; i <= level; i++)
        {
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ADD_STATE_OBJ, add_state_obj, m_Add_State_Obj);
            go.GetComponent<Text>("Name_Text").text = add_type[i - 1];
            go.GetComponent<Text>("Number_Text").text = "+" + add_type_value[i - 1];
            go.SetActive(true);
        }

        relationIcon_obj.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(relation_bg);
        relationIcon_obj.GetComponent<Text>("Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_lv.ToString()).grade_name);
        relationIcon_obj.GetComponent<Text>("GradeUp_Prompt_Text").text = Localization.GetString("016000071");

        title_text.text = Localization.GetString("016000067");
        button_text.text = Localization.GetString("009000028");

        // Set voice and word
        string tempVoice = "quality_voice_0";
        string tempWord = "quality_0";
        // Replace swaps every "0", so grade 2 gives "quality_voice_2" and "quality_2".
        tempVoice = tempVoice.Replace("0", level.ToString());
        tempWord = tempWord.Replace("0", level.ToString());

        // Both arrays come from the character's intimacy record, read through the field names
        // built above.
        string[] intimacy_character_voice_field = ElneRo.Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), tempVoice);
        string[] intimacy_character_word_field = ElneRo.Utility.GetValue<string[]>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_id), tempWord);

        // Random.Range with ints excludes the upper bound, so the index runs from 0 to Length-1.
        // The same index is used for both arrays to keep voice and subtitle paired, so the word
        // array must be at least as long.
        int randomNumber = UnityEngine.Random.Range(0, intimacy_character_voice_field.Length);

        char_voice = intimacy_character_voice_field[randomNumber];
        char_word = intimacy_character_word_field[randomNumber];
    }

    /// <summary>
    /// Plays the voice and sets the subtitle, then pops the bubble open over 0.1s plus 0.3s, holds
    /// it for 5s and shrinks it over 0.3s, about 5.7s in all.
    /// </summary>
    private void Show_Message(string voice_field, string word_field)
    {
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voice_field);
        ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(talk_obj, "Talk_Text").text = ElneRo.Localization.GetString(word_field);

        talk_sequence = DOTween.Sequence();
        talk_sequence.AppendCallback(() =>
        {
            talk_obj.gameObject.SetActive(false);
        }).Append(talk_obj.transform.DOScale(new Vector3(0, 0, 0), 0.1f)).AppendCallback(() =>
        {
            talk_obj.gameObject.SetActive(true);
        }).Append(talk_obj.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InOutQuart))
        .AppendInterval(5).Append(talk_obj.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutQuart))
        .AppendCallback(() =>
        {
            talk_obj.gameObject.SetActive(false);
        });
    }
}
