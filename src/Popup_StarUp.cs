/*
 * Shows a popup for one unit and plays a timed reveal animation over it. SetInfo takes the unit
 * id, reads the unit's star level and quality, spawns that many star slots from the pool, and
 * fills in the portrait, the stats and the coloured name. In resets every animated object to its
 * start pose before the panel opens, and OnIn starts the animation. When the main sequence ends it
 * calls GameAPI.Player_Unit; the callback tells the forging panel and sets isShowEnd. The tab
 * button skips the animation while it runs and closes the popup once isShowEnd is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;
using ElneRo;
using ENUM;


public class Popup_StarUp : GamePanel
{
    [Header("WaitingForSetPos")]
    public GameObject starOneSlot_obj;
    public GameObject fragBoard_obj;
    public GameObject lightRoot_obj;
    public GameObject frag_obj;
    public GameObject center_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;
    public GameObject tab_btn;
    public Image lightEffect1_image;
    public Image lightEffect2_image;
    public Image star_image;
    public Image mask_image;
    public Image bg_image;
    public Image expBar_image; 
    public Image shine_image;
    public Image line_image;
    public Text name_text;
    public Text tip_text;
    public ParticleSystem starUp_particle;

    //////////////////////

    private readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG_CharStarUp";
    /// <summary>
    /// Holds the pooled star slots spawned under STAR_ITEM_TAG; Out returns them to the pool, and
    /// SetParticle and CreateStar index its last entries.
    /// </summary>
    private List<GameObject> starList = new List<GameObject>();

    //////////////////////

    private Sequence starUpSequence;
    /// <summary>
    /// The looping rotate-and-shrink of lightEffect1, rebuilt on every StarUpAnimation call and
    /// driven by LightAnimation.
    /// </summary>
    private Sequence lightSequence;
    /// <summary>
    /// Grows lightEffect2 in four steps and is started partway through starUpSequence by
    /// SubLightAnimation.
    /// </summary>
    private Sequence light_Sequence;
    /// <summary>
    /// An endless 720-degree spin of lightEffect2 that runs on its own, separate from the main
    /// timeline.
    /// </summary>
    private Sequence star_sequence;

    //////////////////////
    [Space(20)]
    public float lightEffectRotSpeed;
    /// <summary>
    /// These speed fields are tween durations in seconds, except particleSpeed.
    /// </summary>
    public float lightEffectScaleSpeed;

    public float lightEffect2RotSpeed;
    public float lightEffect2ScaleSpeed;
    public float lightEffect2NewScaleSpeed;

    public float barValueSpeed;
    public float fragAlphaSpeed;
    public float starMoveSpeed;

    public float starRotSpeed;
    public float starScaleSpeed;

    public float fragBoardAlphaSpeed;
    public float bgScaleSpeed;
    public float lightEffect3ScaleSpeed;

    /// <summary>
    /// An absolute time measured from the start of starUpSequence, not a duration. For example, 2.0
    /// fires SetParticle two seconds after the sequence starts, whatever step is playing then.
    /// </summary>
    public float particleSpeed;

    public float lineMoveSpeed;
    public float lineAlphaSpeed;

    //////////////////////

    private static TweenCallback adc;
    /// <summary>
    /// The inspector value is overwritten by CreateStar with the unit's star_lv.
    /// </summary>
    public int fakeStarCount = 4;
    private string qualityKey = string.Empty;
    private string unitID = string.Empty;

    /// <summary>
    /// Set only by OnStarUpPlayerUnit and cleared by AnimationInit; it decides whether a tab click
    /// skips the animation or closes the popup.
    /// </summary>
    private bool isShowEnd = false;

    //////////////////////

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Pooled slots go back before the frame sprite is cleared and the timeline is finished and
        // killed, so a reopened popup starts with an empty starList.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_ITEM_TAG, starList);
        Utility.GetComponent<Image>(frag_obj, "Frame_Image").sprite = null;
        starUpSequence.Kill(true);
        base.Out(action);
    }

    // Use this for initialization 
    void Start()
    {
        // The tab button's click is routed to OnClickFunction, which checks the sender before
        // acting.
        EventListener.Get(tab_btn).onClick += OnClickFunction;
        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");
    }

    public override void In()
    {
        // The reset runs before base.In, so the panel never shows leftover positions or alphas
        // from an earlier run.
        AnimationInit();
        base.In();
    }

    protected override void OnIn()
    {
        // The whole reveal starts from here, after the panel has come in.
        StarUpAnimation();
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] must carry the unit id; a value LoadString cannot read becomes an empty id.
        unitID = Utility.LoadString(_data[0], string.Empty);

        qualityKey = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).quality_lv.ToString();

        // Order matters: unitID and qualityKey must be set first, because every helper below reads
        // them.
        CreateStar();
        SetIcon();
        SetState();
        SetName();
    }

    private void LightAnimation()
    {
        // Each pass turns the light to 180 degrees while shrinking it to 0.9, then to 360 while
        // shrinking it to 0.8, and ends with a callback that calls this method again to append the
        // next pass.
        lightSequence.Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 180), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
                     .Join(lightEffect1_image.transform.DOScale(new Vector3(0.9f, 0.9f, 1), lightEffectScaleSpeed))
                     .Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 360), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
                     .Join(lightEffect1_image.transform.DOScale(new Vector3(0.8f, 0.8f, 1), lightEffectScaleSpeed)).AppendCallback(() => { LightAnimation(); });
    }

    private void StarUpAnimation()
    {
        // These locals are captured by the tween closures, so every run starts from fresh values.
        // value drives the experience bar from 1 down to 0, and boardAlpha is shared by both board
        // fade-ins.
        float value = 1f;
        float effectAlpha = 1f;
        float fargAlpha = 1f;
        float lineAlpha = 1f;
        float boardAlpha = 0f;

        // The old light loop is completed and killed before a new empty sequence is built for
        // LightAnimation to fill.
        lightSequence.Kill(true);
        
        lightSequence = DOTween.Sequence();
        LightAnimation();//旋轉

        //The previous endless rotation is killed so only one drives the light
        star_sequence.Kill();
        star_sequence = DOTween.Sequence().Append(lightEffect2_image.transform.DORotate(new Vector3(0, 0, 720), lightEffect2RotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);

        // Completing the previous timeline before killing it leaves its objects in their end state
        // before the new timeline is built.
        starUpSequence.Kill(true);

        // Timeline: a sound plays and the mask fades to half-black over 0.5 s, then
        // SubLightAnimation starts at 0.75 s, during the bar drain. Next lightEffect2 collapses
        // and there is a 0.5 s pause. Both images are then reparented to center_obj at (-29, -8),
        // and the star flies there, spins three turns and scales to 2.1. After that the background
        // opens to a height of 221, the boards slide and fade in, and the line sweeps out. A final
        // callback calls Player_Unit and shows the tab tip.
        starUpSequence = DOTween.Sequence()
                   .PrependCallback(() => { MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_awa02"); })
                   .Append(mask_image.DOColor(new Color(0f, 0f, 0f, 0.5f), 0.5f))
                   .InsertCallback(0.75f, () => { SubLightAnimation(); })
                   .Append(DOTween.To(() => value, x => value = x, 0f, barValueSpeed).OnUpdate(() => { SetExpBar(value); }))
                   .Join(DOTween.To(() => effectAlpha, x => effectAlpha = x, 0f, fragAlphaSpeed).OnUpdate(() => { lightEffect1_image.transform.SetAlpha(value); }))
                   .Append(lightEffect2_image.transform.DOScale(new Vector3(0f, 0f, 1f), lightEffect2NewScaleSpeed).SetEase(Ease.InBack))
                   .AppendInterval(0.5f)
                   .AppendCallback(() => {
                       MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ef11");
                       lightEffect2_image.transform.SetParent(center_obj.transform);
                       lightEffect2_image.transform.localPosition = new Vector3(-29, -8, 0);
                       lightEffect2_image.transform.localScale = new Vector3(0, 0, 1);
                       star_image.transform.SetParent(center_obj.transform);
                   })
                   .Append(star_image.transform.DOLocalMove(new Vector3(-29, -8, 0), starMoveSpeed)) //物品移到光效位置上
                   .Join(star_image.transform.DORotate(new Vector3(0, 0, 1080), starRotSpeed, RotateMode.FastBeyond360)) //物品旋轉 放大
                   .Join(star_image.transform.DOScale(new Vector3(2.1f, 2.1f, 1), starScaleSpeed))
                   .Join(DOTween.To(() => fargAlpha, x => fargAlpha = x, 0f, fragBoardAlphaSpeed).OnUpdate(() => { fragBoard_obj.transform.SetAlpha(fargAlpha); })) //碎片框 淡出
                   .InsertCallback(particleSpeed, () => { SetParticle(); }) //線條 閃光消失特效 粒子
                   .Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0f, 221f), bgScaleSpeed).SetEase(Ease.OutBack)) //背景展開
                   .Join(lightEffect2_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), lightEffect3ScaleSpeed)) //光特效 放大
                   .Append(leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(390f, 0.25f).SetEase(Ease.OutBack))//左邊結果框平移
                   .Join(rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(-962f, 0.25f).SetEase(Ease.OutBack))//右邊標籤框平移
                   .Join(DOTween.To(() => boardAlpha, x => boardAlpha = x, 1f, 0.25f).OnUpdate(() => { leftBoard_obj.transform.SetAlpha(boardAlpha); }))//左結果框淡入
                   .Join(DOTween.To(() => boardAlpha, x => boardAlpha = x, 1f, 0.25f).OnUpdate(() => { rightBoard_obj.transform.SetAlpha(boardAlpha); }))//右標籤框淡入
                   .AppendInterval(0.5f)
                   .Append(line_image.GetComponent<RectTransform>().DOLocalMoveX(250f, lineMoveSpeed)) // 線條平移
                   .Join(DOTween.To(() => lineAlpha, x => lineAlpha = x, 0f, lineAlphaSpeed).OnUpdate(() => { SetLine(lineAlpha); })) //線條淡出  
                   .AppendCallback(() => { MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(OnStarUpPlayerUnit, true, null); tabTip_obj.SetActive(true); });
    }

    /// <summary>
    /// The success flag and error code are not inspected. Every response notifies the forging
    /// panel's charStarUp and marks the show as finished.
    /// </summary>
    private void OnStarUpPlayerUnit(bool isSuccess, int errorCode, System.Object mobj)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(GamePanelType.Forging, PanelType.Main).charStarUp.OnStarUpShowEnd();
        isShowEnd = true;
    }

    private void SubLightAnimation()
    {
        // The light is first forced to scale zero, then eased out to 0.5, 1, 1.5 and 2, each step
        // lasting lightEffect2ScaleSpeed. The fragment icon is hidden at the end, so the whole run
        // takes four times that speed.
        light_Sequence.Kill(true);
        light_Sequence = DOTween.Sequence()
                          .PrependCallback(() => { lightEffect2_image.transform.localScale = Vector3.zero; })
                          .Append(lightEffect2_image.transform.DOScale(new Vector3(0.5f, 0.5f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
                          .Append(lightEffect2_image.transform.DOScale(new Vector3(1f, 1f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
                          .Append(lightEffect2_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
                          .Append(lightEffect2_image.transform.DOScale(new Vector3(2f, 2f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
                          .AppendCallback(() => { frag_obj.transform.SetAlpha(0); });
    }

    private void SkipAnimation()
    {
        // The loop count is cleared before Complete, and lightEffect1 is then hidden outright.
        lightSequence.SetLoops(0);

        lightSequence.Complete(true);
        lightEffect1_image.gameObject.SetActive(false);

        // With callbacks enabled, completing the timeline still fires its inner callbacks: the
        // sounds, the reparenting, SetParticle and the final Player_Unit call. A skip therefore
        // reaches the same end state and server call as a full play. star_sequence is left
        // spinning.
        starUpSequence.Complete(true);
        light_Sequence.Complete(true);
    }

    private void CreateStar()
    {
        // The star count comes from the unit's star_lv. A star_lv of 3, for example, spawns three
        // slots.
        fakeStarCount = (int)MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).star_lv;

        for (int i = 0; i < fakeStarCount; i++)
        {
            GameObject item_obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, starList);
            item_obj.SetActive(true);
        }
        // The Mask goes on the slot at index star_lv − 1, for example starList[2] when star_lv is
        // 3. At least one slot must exist for this index to be valid.
        starList[fakeStarCount - 1].AddComponent<Mask>();
    }

    private void SetParticle()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_un01");
        starUp_particle.Play();
        // The shine is moved onto the last star slot and centred there, so it plays on the newest
        // star.
        shine_image.transform.SetParent(starList[starList.Count - 1].transform);
        shine_image.transform.localPosition = Vector3.zero;
    }

    private void SetLine(float value)
    {
        // This runs on every update of the line fade, keeping both objects active while one alpha
        // value fades the line and the shine together.
        line_image.gameObject.SetActive(true);
        shine_image.gameObject.SetActive(true);
        line_image.transform.SetAlpha(value);
        shine_image.transform.SetAlpha(value);
    }

    private void SetExpBar(float value)
    {
        // Called on each update of the value tween, so the bar drains from full (1) to empty (0)
        // over barValueSpeed.
        expBar_image.fillAmount = value;
    }

    private void SetName()
    {

        tip_text.text = Localization.GetString("036000152");
        string colorString = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityKey).color;
        int num = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityKey).quality_star;
        // The quality table's quality_star is added after the name. A value of 2 gives "Name + 2",
        // while 0 adds nothing.
        string plusNum = num > 0 ? " + " + num : string.Empty;

        name_text.text = Localization.GetString((string)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).name) + plusNum;
        name_text.color = Utility.HexToColor(colorString);
    }

    private void SetState()
    {
        // Stats are built once from the unit data, and every row below reads from this snapshot.
        CharacterStatManager.Data createCharData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID));

        Utility.GetComponent<Text>(power_obj, "Title_Text").text = Localization.GetString("036000033");
        Utility.GetComponent<Text>(power_obj, "Value_Text").text = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID).ToString();
        Utility.GetComponent<Image>(power_obj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_0");

        // Physical-career units show physical attack; every other career shows magic attack. Each
        // row's icon name ends with the stat's enum value.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) == CharCareerType.PHYSICAL)
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)StatType.p_atk);
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)StatType.p_atk, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(createCharData, StatType.p_atk), false);
            Utility.GetComponent<Image>(attack_obj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)StatType.p_atk);
        }
        else
        {

            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)StatType.m_atk);
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)StatType.m_atk, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(createCharData, StatType.m_atk), false);
            Utility.GetComponent<Image>(attack_obj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)StatType.m_atk);
        }

        Utility.GetComponent<Text>(hp_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)StatType.hp);
        Utility.GetComponent<Text>(hp_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)StatType.hp, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(createCharData, StatType.hp), false);
        Utility.GetComponent<Image>(hp_obj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)StatType.hp);

        Utility.GetComponent<Text>(pDef_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)StatType.p_def);
        Utility.GetComponent<Text>(pDef_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)StatType.p_def, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(createCharData, StatType.p_def), false);
        Utility.GetComponent<Image>(pDef_obj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)StatType.p_def);

        Utility.GetComponent<Text>(mDef_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)StatType.m_def);
        Utility.GetComponent<Text>(mDef_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)StatType.m_def, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(createCharData, StatType.m_def), false);
        Utility.GetComponent<Image>(mDef_obj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)StatType.m_def);
    }

    private void SetIcon()
    {
        string fragItemID = (string)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).frag;
        int quality = MonoBehaviourSingleton<DataManager>.Instance.GetItemData(fragItemID).quality;

        // The frame sprite name is the base name followed by the fragment item's quality number.
        Utility.GetComponent<Image>(frag_obj, "Frame_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + quality);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(unitID, Utility.GetComponent<RawImage>(frag_obj, "Item_RawImage"));
    }

    private void AnimationInit()
    {
        // Puts every animated object back in its start pose so the reveal can play again on the
        // same panel instance.
        expBar_image.fillAmount = 1f;
        mask_image.color = Color.white;
        star_image.transform.SetParent(lightRoot_obj.transform);
        // The sibling indices 0 and 3 set the draw order of the star and the light under
        // lightRoot; the light is drawn over the star.
        star_image.transform.SetSiblingIndex(0);
        star_image.transform.localPosition = new Vector3(504, 89, 0);
        star_image.transform.localScale = Vector3.one;

        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.SetParent(lightRoot_obj.transform);
        lightEffect2_image.transform.SetSiblingIndex(3);
        lightEffect2_image.transform.localPosition = new Vector3(504, 89, 0);

        lightEffect1_image.color = new Color(1f, 1f, 1f, 1f);
        lightEffect1_image.gameObject.SetActive(true);
        lightEffect2_image.color = new Color(1f, 1f, 1f, 1f);
        frag_obj.transform.SetAlpha(1);

        #region Bg
        bg_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
        #endregion

        #region Board
        fragBoard_obj.transform.SetAlpha(1);
        #endregion

        #region Line Star
        shine_image.color = new Color(1f, 1f, 1f, 1f);
        shine_image.transform.SetParent(center_obj.transform);
        shine_image.transform.localPosition = Vector3.zero;
        shine_image.transform.SetAlpha(1f);
        shine_image.gameObject.SetActive(false);
        #endregion

        #region Board

        // Both boards start off-screen here; the timeline slides them to x 390 and x -962.
        leftBoard_obj.transform.localPosition = new Vector3(-2000, 0, 0);
        rightBoard_obj.transform.localPosition = new Vector3(1500, 0, 0);

        // The line starts hidden far off to the side, and the timeline moves it to x 250 while
        // fading it out.
        line_image.transform.localPosition = new Vector3(9123f, -89f, 0);
        line_image.transform.SetAlpha(1f);
        line_image.gameObject.SetActive(false);

        tabTip_obj.SetActive(false);

        // Clearing this makes the first tab click of a new run skip the animation rather than
        // close the popup.
        isShowEnd = false;
        #endregion
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == tab_btn)
        {
            // Only after the Player_Unit callback has set isShowEnd does a click close the popup.
            // Before then, each click calls SkipAnimation again.
            if (isShowEnd)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.StarUp);
            }
            else
            {
                SkipAnimation();
            }
        }
    }
}
