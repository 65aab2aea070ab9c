/*
 * A popup that animates a player level-up and lists what the new level unlocks and what comes at
 * later levels. SetInfo must run first: it stores both levels and fills tipList with up to four
 * keys (UnLockSystem, UnLockBonus, NextSystem, NextBonus), whose values are a level number or a
 * table index. In fills the texts and spawns pooled tip slots from tipList. OnIn starts a DOTween
 * sequence that reveals the new level and the message box, then the unlock blocks when any exist,
 * before the OK button appears. OnOut completes the tweens, returns the pooled slots, clears
 * tipList and puts every widget back in its start state.
 */
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_PlayerLevelUp : GamePanel
{
    #region Instancec --------------------------------------------
    public GameObject ok_btn;

    public GameObject level_obj;
    public GameObject nextOneSlot_obj;
    public GameObject newOneSlot_obj;
    public GameObject unLockSystem_obj;
    public GameObject unLockBonus_obj;
    public GameObject scrollView_obj;
    /// <summary>
    /// Item slot for the reward of the new level. Its Count_Text and PlusValue_Text gradients are
    /// set to alpha 0 on both show and hide.
    /// </summary>
    public Item_OneSlot2 unLockBonus;

    public RectTransform message_obj;

    public Image magatama_image;
    public Image iconMask_image;

    public Text levelTitle_text;
    public Text level_text;
    public Text msg_text;
    public Text beforeStamina_text;
    public Text afterStamina_text;
    public Text tip_text;
    public Text unLockBonus_text;

    public ParticleSystem levelUp1_particle;
    public ParticleSystem levelUp2_particle;

    Sequence levelUpSequence;
    Sequence unLockSequence;

	public ContentSizeFitter sizeFitter;

    /// <summary>
    /// Levels before and after the level-up, read from SetInfo's first two arguments through
    /// Utility.LoadInt.
    /// </summary>
    int beforeLevel;
    int nowLevel;

    // const
    readonly string NEXT_OPEN_ITEM_TAG = "NEXT_OPEN_ITEM_TAG";
    readonly string NEW_OPEN_ITEM_TAG = "NEW_OPEN_ITEM_TAG";

    /// <summary>
    /// Slots spawned for the current show; OnOut hands both lists back to their pools.
    /// </summary>
    List<GameObject> nextOpenItemList = new List<GameObject>();
    List<GameObject> newOpenItemList = new List<GameObject>();

    // logic
    Dictionary<string, int> tipList = new Dictionary<string, int>();

    // param
    public float tamaAlphaSpeed;
    /// <summary>
    /// These fields and tamaAlphaSpeed are DOTween durations in seconds. tamaDelayTime is the wait
    /// before the fade-in, delayTime is used for both pauses, scaleSpeed for each of the two scale
    /// steps, and msgScaleSpeed for the message box growth and the moves that run with it.
    /// </summary>
    public float tamaDelayTime;
    public float delayTime;
    public float scaleSpeed;
    public float msgScaleSpeed;

    #endregion Instancec --------------------------------------------

    #region MonoBehaviour --------------------------------------------

    void Start()
    {
        // Clicks on ok_btn go to OnClickFunction, which ignores any other button.
        EventListener.Get(ok_btn).onClick = OnClickFunction;
    }

    #endregion MonoBehaviour --------------------------------------------

    public override void In()
    {
        MonoBehaviourSingleton<GameManager>.Instance.playerExpLvData.needShowLvUpAnimation = false;

        // Reads beforeLevel, nowLevel and tipList, so SetInfo must have run before In.
        SetLevelInfo();
        base.In();
    }

    protected override void OnIn()
    {
        SetGradientAlpha(unLockBonus.gameObject, "Count_Text", 0f);
        SetGradientAlpha(unLockBonus.gameObject, "PlusValue_Text", 0f);
        LevelUpAnimation();
    }

    protected override void OnOut()
    {
        // Kill(true) completes each sequence before killing it. Clearing tipList afterwards lets
        // the next SetInfo add the same keys again.
        levelUpSequence.Kill(true);
        unLockSequence.Kill(true);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(NEXT_OPEN_ITEM_TAG, nextOpenItemList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(NEW_OPEN_ITEM_TAG, newOpenItemList);
        tipList.Clear();

        SetGradientAlpha(unLockBonus.gameObject, "Count_Text", 0f);
        SetGradientAlpha(unLockBonus.gameObject, "PlusValue_Text", 0f);
        // Runs last so the next show starts with hidden widgets and a collapsed message box.
        AnimationInit();
    }

    public override void SetInfo(params object[] _data)
    {
        // Expects at least two arguments: the previous level, then the new level.
        beforeLevel = Utility.LoadInt(_data[0]);
        nowLevel = Utility.LoadInt(_data[1]);

        // Dictionary.Add throws on a duplicate key, so tipList must be empty here; OnOut ensures
        // this. Only the first two features_list entries are checked, so every level read here
        // needs at least two.
        if (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(nowLevel.ToString()).features_list[0].name) || Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(nowLevel.ToString()).features_list[1].name))
        {
            tipList.Add("UnLockSystem", nowLevel);
        }

        if (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(nowLevel.ToString()).reward_name))
        {
            tipList.Add("UnLockBonus", nowLevel);
        }

        // Scans from index nowLevel to the end of the table and keeps the first index that has a
        // feature; if none is found, no entry is added. The Next keys store table indexes, not
        // level numbers.
        for (int i = nowLevel; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.Count; ++i)
        {
            if (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetDataByIndex(i).features_list[0].name) || Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetDataByIndex(i).features_list[1].name))
            {
                tipList.Add("NextSystem", i);
                break;
            }
        }

        // Same scan, this time for the first index that has a reward name.
        for (int i = nowLevel; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.Count; ++i)
        {
            if (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetDataByIndex(i).reward_name))
            {
                tipList.Add("NextBonus", i);
                break;
            }
        }

        // The unlock blocks start fully transparent, title gradients included, until
        // UnLockAnimation fades them in.
        SetGradientAlpha(unLockSystem_obj, "Title_Text", 0f);
        SetGradientAlpha(unLockBonus_obj, "Title_Text", 0f);
        Utility.SetAlpha(unLockSystem_obj.transform, 0f);
        Utility.SetAlpha(unLockBonus_obj.transform, 0f);
    }

    #region Level Logic --------------------------------------------

    void SetLevelInfo()
    {
        int stamina = 0;

        // Shows the old level first; the animation switches it to nowLevel partway through.
        level_text.text = beforeLevel.ToString();
        msg_text.text = Localization.GetString("015000069");
        beforeStamina_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(beforeLevel.ToString()).ap_max.ToString();
        afterStamina_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(nowLevel.ToString()).ap_max.ToString();

        // Sums ap_gift over each level gained, looked up by level number. For example, going from
        // 3 to 5 adds the gifts of levels 4 and 5. If nowLevel is not above beforeLevel, the sum
        // stays 0.
        for (int i = beforeLevel + 1; i <= nowLevel; i++)
        {
            stamina += MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(i.ToString()).ap_gift;
        }
        tip_text.text = Localization.GetString("015000070", stamina);

        ok_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000005");
        levelTitle_text.text = Localization.GetString("036000045");

        CreateNextOpen();
    }

    void CreateNextOpen()
    {
        GameObject tmpObj = new GameObject();

        APIClass.Master_Data_Sometimes.User_Level_Data userLvData = new APIClass.Master_Data_Sometimes.User_Level_Data();
        string userLvName = string.Empty;

        // Each key fills a different area: the Next keys fill the scroll list, UnLockSystem fills
        // the new-feature slots, and UnLockBonus fills the single reward slot.
        foreach (string key in tipList.Keys)
        {
            switch (key)
            {
                case "NextSystem":
                    userLvData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetDataByIndex(tipList[key]);
                    userLvName = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetKeyByIndex(tipList[key]);
                    // Spawns one slot for each feature that passes the check, so one level can
                    // yield several slots. The name passed is the table key at that index.
                    for (int i = 0; i < userLvData.features_list.Length; i++)
                    {
                        if (Utility.StringCheck(userLvData.features_list[i].name))
                        {
                            tmpObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(NEXT_OPEN_ITEM_TAG, nextOneSlot_obj, nextOpenItemList);
                            tmpObj.GetComponent<LevelUpTip_OneSlot>().SetTipInfo(key, userLvName, i, userLvData);
                            tmpObj.SetActive(true);
                        }
                    }
                    break;
                case "NextBonus":
                    userLvData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetDataByIndex(tipList[key]);
                    userLvName = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetKeyByIndex(tipList[key]);
                    tmpObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(NEXT_OPEN_ITEM_TAG, nextOneSlot_obj, nextOpenItemList);
                    // A bonus always uses a single slot with feature index 0.
                    tmpObj.GetComponent<LevelUpTip_OneSlot>().SetTipInfo(key, userLvName, 0, userLvData);
                    tmpObj.SetActive(true);
                    break;
                case "UnLockSystem":
                    userLvData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(nowLevel.ToString());
                    for (int i = 0; i < userLvData.features_list.Length; i++)
                    {
                        if (Utility.StringCheck(userLvData.features_list[i].name))
                        {
                            tmpObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(NEW_OPEN_ITEM_TAG, newOneSlot_obj, newOpenItemList);
                            tmpObj.SetActive(true);
                            // Each new-feature slot is active but transparent, with its icon at
                            // native size and then scaled by icon_scale.
                            Utility.SetAlpha(tmpObj.transform, 0f);
                            tmpObj.GetComponent<Image>("Icon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(userLvData.features_list[i].icon);
                            tmpObj.GetComponent<Image>("Icon_Image").SetNativeSize();
                            tmpObj.GetComponent<Image>("Icon_Image").transform.localScale = new Vector3(userLvData.features_list[i].icon_scale, userLvData.features_list[i].icon_scale, 1);
                            tmpObj.GetComponent<Text>("Name_Text").text = Localization.GetString(userLvData.features_list[i].name);
                        }
					}
                    break;
                case "UnLockBonus":
                    userLvData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(nowLevel.ToString());
                    APIClass.Master_Data_Daily.Item_Data tmppItemData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(userLvData.reward_item_id);

                    if (tmppItemData.type == 6 || tmppItemData.type == 4) //守護石
                    {
                        // These two item types show a count of 1; every other type hides the count
                        // text.
                        unLockBonus.SetInfo(userLvData.reward_item_id, tmppItemData.quality, 1).EnableLongPressShowItemDetail();
                    }
                    else
                    {
                        unLockBonus.SetInfo(userLvData.reward_item_id, tmppItemData.quality).EnableLongPressShowItemDetail().HideCountText();
                    }
                    unLockBonus_text.text = Localization.GetString(userLvData.reward_name);
                    break;
                default:
                    break;
            }
        }

        // Enabled only when more than two next-level slots exist. For example, two features plus
        // one bonus gives three slots, so it is enabled.
        sizeFitter.enabled = nextOpenItemList.Count > 2;
    }

    #endregion Level Logic --------------------------------------------

    #region Animation --------------------------------------------

    void SetGradientAlpha(GameObject obj, string path, float alpha)
    {
        // Color is a struct, so each value is copied, its alpha changed and the copy written back;
        // changing the copy alone would not affect the components. The gradient top, gradient
        // bottom and outline all get the same alpha.
        Color topColor = obj.GetComponent<TextGradient>(path).topColor;
        Color bottomColor = obj.GetComponent<TextGradient>(path).bottomColor;
        Color borderColor = obj.GetComponent<BetterOutline>(path).effectColor;

        topColor.a = alpha;
        bottomColor.a = alpha;
        borderColor.a = alpha;

        obj.GetComponent<TextGradient>(path).topColor = topColor;
        obj.GetComponent<TextGradient>(path).bottomColor = bottomColor;
        obj.GetComponent<BetterOutline>(path).effectColor = borderColor;
    }

    /// <summary>
    /// Levels up animation.
    /// </summary>
    void LevelUpAnimation()
    {
        // Locals driven by DOTween.To; each OnUpdate copies the current value onto its widget.
        float tamaAlpha = 0f;
        float iconMaskAlpha = 0f;
        float msgAlpha = 0f;
        float height = 0f;
        float levelPos = 0f;
        float levelTitlePos = 0f;

        // When next-level tips exist, the message box grows to 726 high and the level and title
        // move higher to make room for the scroll list. Otherwise the box grows to 327 high.
        if (tipList.ContainsKey("NextSystem") || tipList.ContainsKey("NextBonus"))
        {
            height = 726;
            levelPos = 367;
            levelTitlePos = 457;

            scrollView_obj.gameObject.SetActive(true);
        }
        else
        {
            height = 327;
            levelPos = 169;
            levelTitlePos = 259;

            scrollView_obj.gameObject.SetActive(false);
        }

        // Completes and kills any earlier run before a new sequence is built.
        levelUpSequence.Kill(true);
        levelUpSequence = DOTween.Sequence();

        levelUpSequence.PrependCallback(() =>
        {
            // Runs at the very start of the sequence: resets the widgets, then plays the first
            // particle and sound.
            AnimationInit();
            levelUp1_particle.Play();
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ef01");
        })
        .AppendInterval(tamaDelayTime)
        .Append(DOTween.To(() => tamaAlpha, x => tamaAlpha = x, 1f, tamaAlphaSpeed).OnUpdate(() => { Utility.SetAlpha(magatama_image.transform, tamaAlpha); }))
        .Join(DOTween.To(() => iconMaskAlpha, x => iconMaskAlpha = x, 1f, tamaAlphaSpeed).OnUpdate(() => { Utility.SetAlpha(iconMask_image.transform, iconMaskAlpha); }))
        .AppendInterval(delayTime)
        .AppendCallback(() =>
        {
            // Second phase: plays the second particle and sound, switches the level number, and
            // hides the two faded-in images at once.
            levelUp2_particle.Play();
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ef03");
            level_text.text = nowLevel.ToString();
            magatama_image.color = new Color(1f, 1f, 1f, 0f);
            iconMask_image.color = new Color(1f, 1f, 1f, 0f);
        })
        .Append(level_obj.transform.DOScale(new Vector3(2f, 2f, 1f), scaleSpeed))
        .Append(level_obj.transform.DOScale(new Vector3(1.6f, 1.6f, 1f), scaleSpeed))
        .AppendInterval(delayTime)
        .Append(message_obj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(807, height), msgScaleSpeed))
        .Join(DOTween.To(() => msgAlpha, x => msgAlpha = x, 1f, msgScaleSpeed).OnUpdate(() => { Utility.SetAlpha(message_obj.transform, msgAlpha); }))
        .Join(level_obj.transform.DOLocalMoveY(levelPos, msgScaleSpeed))
        .Join(levelTitle_text.transform.DOLocalMoveY(levelTitlePos, msgScaleSpeed))
        .AppendCallback(() => {
            // At the end, shows the title. Then it either runs the unlock reveal, which shows OK
            // when it finishes, or shows OK directly.
            levelTitle_text.gameObject.SetActive(true);

            if (tipList.ContainsKey("UnLockSystem") || tipList.ContainsKey("UnLockBonus"))
            {
                UnLockAnimation();
            }
            else
            {
                ok_btn.SetActive(true);
            }
        });
    }

    void UnLockAnimation()
    {
        float alpha1 = 0;
        float alpha2 = 0;

        // Fades the system block for 0.25 s, pauses 0.5 s, fades the bonus block for 0.25 s, then
        // shows OK. The full timing runs even when a block has no tipList entry, because SetAlpha
        // then does nothing.
        unLockSequence.Kill(true);
        unLockSequence = DOTween.Sequence();

        unLockSequence.Append(DOTween.To(() => alpha1, x => alpha1 = x, 1f, 0.25f).OnUpdate(() => { SetAlpha("UnLockSystem", unLockSystem_obj, alpha1); }))
            .AppendInterval(0.5f)
            .Append(DOTween.To(() => alpha2, x => alpha2 = x, 1f, 0.25f).OnUpdate(() => { SetAlpha("UnLockBonus", unLockBonus_obj, alpha2); }))
            .AppendCallback(() => { ok_btn.SetActive(true); });
    }

    void SetAlpha(string type, GameObject obj, float alpha)
    {
        // Blocks without a tipList entry stay hidden.
        if (tipList.ContainsKey(type))
        {
            // The first update activates the block at alpha 0. The particle starts once, because
            // AnimationInit deactivated it and the active check stops any restart.
            if (!obj.activeSelf)
            {
                Utility.SetAlpha(obj.transform, 0);
                obj.SetActive(true);
            }

            if (!obj.GetGameObject("UnLock_Particle").activeSelf)
            {
                obj.GetGameObject("UnLock_Particle").SetActive(true);
                obj.GetComponent<ParticleSystem>("UnLock_Particle").Play();
            }

            SetGradientAlpha(obj, "Title_Text", alpha);
            Utility.SetAlpha(obj.transform, alpha);
        }
    }

    void AnimationInit()
    {
        // Puts every animated widget in its start state: transparent images, hidden title and OK
        // button, a zero-height transparent message box, the level at the origin, and the unlock
        // blocks and their particles off.
        magatama_image.color = new Color(1f, 1f, 1f, 0f);
        iconMask_image.color = new Color(1f, 1f, 1f, 0f);
        levelTitle_text.gameObject.SetActive(false);
        message_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(807, 0);
        Utility.SetAlpha(message_obj.transform, 0f);
        level_obj.transform.localPosition = Vector3.zero;
        ok_btn.SetActive(false);
        unLockSystem_obj.GetGameObject("UnLock_Particle").SetActive(false);
        unLockBonus_obj.GetGameObject("UnLock_Particle").SetActive(false);
        unLockSystem_obj.SetActive(false);
        unLockBonus_obj.SetActive(false);
    }

    #endregion Animation --------------------------------------------

    #region OnClickFunction --------------------------------------------

    void OnClickFunction(GameObject btn)
    {
        if (btn == ok_btn)
        {
            // Only ok_btn plays the confirm sound and closes this popup through PanelManager.
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.PlayerLevelUp);
        }
    }

    #endregion OnClickFunction --------------------------------------------
}
