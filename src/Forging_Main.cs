/*
 * A Unity panel for strengthening one character, with four tabs: level up, limit break, star up
 * and skill up. SetInfo stores the character id, and In resets the panel to the level-up tab,
 * loads audio and art, computes the tab red dots and draws the character. Tab clicks go through
 * OnClickFunction into SetPageType and SetBoardActive, which swap the visible sub page. Each red
 * dot comes from checkNormalRedPoint, which compares player data with master tables. The character
 * shows as a still image or a Spine skeleton. ShowLevelUp plays a tween sequence after an upgrade.
 */
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using System.Collections.Generic;
using ENUM;
using DG.Tweening;
using ElneRo;

/// <summary>
/// Panel controller. The public fields are scene references wired in the inspector, and the four
/// Forging_* components fill the sub pages.
/// </summary>
public class Forging_Main : GamePanel
{
    /// <summary>
    /// Tab identifiers. nowPage holds one of these, and SetPageType uses them to pick sprites,
    /// frames and the board to show.
    /// </summary>
    public enum pageType
    {
        limitBreak = 1,
        UpGrade = 2,
        Awake = 3,
        SkillUp = 4,
    }

    public RawImage bg_rawImage;
    public RawImage char_rawImage;
    public GameObject limitPage_obj;         //右方界線大小
    public GameObject lvUpPage_obj;          //升級頁面
    public GameObject starUp_obj;            //升星頁面
    public GameObject skillUp_obj;           //技能強化頁面
    public GameObject charPage_obj;          //人物資訊大小
    public GameObject limit_btn;             //頁籤"界線突破"鈕
    public GameObject limitRedPoint_obj;     //"界線突破"可突破紅點
    public GameObject levelUp_btn;           //頁籤"升級"鈕
    public GameObject levelRedPoint_obj;     //"升級"可升級紅點
    public GameObject starUp_btn;            //頁籤"升星"鈕
    public GameObject starRedPoint_obj;      //"升星"可升星紅點
    public GameObject skillUp_btn;           //頁籤"技能"鈕
    public GameObject skillRedPoint_obj;     //"技能"可升級紅點
    public Forging_CharInfo charInfo;
    public Forging_LimitBreak charLimitBreak;
    public Forging_UpGrade charUpGrade;
    public Forging_Awake charStarUp;
    public Forging_SkillUp charSkillUp;

    /// <summary>
    /// Set only by SetInfo, and only when a second argument is passed.
    /// </summary>
    private GamePanelType fromPanel;
    /// <summary>
    /// Read by OnFocus to choose which sub page to refresh. It is assigned by the callers of
    /// SetPageType, not by SetPageType itself.
    /// </summary>
    public pageType nowPage;

    public string char_id;
    /// <summary>
    /// Local position the still image is moved back to before each layout, so earlier moves do not
    /// carry into the next one.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-226f, 9f);
    public GameObject exp_obj;
    public GameObject bg_Frame;
    public GameObject bg_FrameSkill;
    public GameObject leftFrame;
    public GameObject change_Btn;               //按下可以傳換LargeImg/Spine
    public Spine.Unity.SkeletonGraphic spine_Skeleton;
    /// <summary>
    /// True means the still image is shown; false means the Spine skeleton is shown. In sets it
    /// back to true, and change_Btn flips it.
    /// </summary>
    public bool isRawImage = true;
    public ParticleSystem levelUp01_Particle;
    public ParticleSystem levelUp02_Particle;
    public GameObject levelText_Obj;
    public GameObject inParty_obj; //出征中字串
    /// <summary>
    /// True while the ShowLevelUp sequence runs; the sequence's last callback clears it.
    /// </summary>
    public bool isShow;
    /// <summary>
    /// World position the still image jumps back to in ShowLevelUp. It is captured after layout in
    /// SetCharacterTexture and again in OnIn.
    /// </summary>
    private Vector3 jumpOri = new Vector3();


    #region OnClickFunction
    /// <summary>
    /// All five buttons share one handler, which compares the clicked object against each field to
    /// decide what to do.
    /// </summary>
    void Start()
    {
        EventListener.Get(limit_btn).onClick += OnClickFunction;
        EventListener.Get(levelUp_btn).onClick += OnClickFunction;
        EventListener.Get(starUp_btn).onClick += OnClickFunction;
        EventListener.Get(skillUp_btn).onClick += OnClickFunction;
        EventListener.Get(change_Btn).onClick += OnClickFunction;
    }

    /// <summary>
    /// _data[0] is the character id and is required. _data[1] is an optional source panel type; if
    /// it is absent, fromPanel keeps its previous value.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        char_id = Utility.LoadString(_data[0]);
        if (_data.Length > 1)
        {
            fromPanel = (GamePanelType)_data[1];
        }
    }

    /// <summary>
    /// 紅點輪替判斷 預設都沒有紅點
    /// </summary>
    void resetRed()
    {
        // Hides all four dots before setRed recomputes them, so a dot from a previous character
        // does not linger.
        limitRedPoint_obj.SetActive(false);
        levelRedPoint_obj.SetActive(false);
        starRedPoint_obj.SetActive(false);
        skillRedPoint_obj.SetActive(false);
    }

    void setRed()
    {
        // Index order is fixed by checkNormalRedPoint: 0 level, 1 limit break, 2 star, 3 skill.
        // This differs from the pageType numbering.
        bool[] checkUpgrade = checkNormalRedPoint(char_id);
        levelRedPoint_obj.SetActive(checkUpgrade[0]);
        limitRedPoint_obj.SetActive(checkUpgrade[1]);
        starRedPoint_obj.SetActive(checkUpgrade[2]);
        skillRedPoint_obj.SetActive(checkUpgrade[3]);
    }

    /// <summary>
    /// char_id must be assigned before setRed, because setRed reads the field rather than the
    /// argument.
    /// </summary>
    public void SetCharactertInfo(string id)
    {
        resetRed();
        char_id = id;
        setRed();
    }

    public void SetCharacterTexture()
    {
        // Scans every party's member list. Zero entries are skipped, and ids are compared as
        // strings, so charID 105 matches char_id "105".
        bool blnIsInParty = false;
        foreach (string partykey in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Keys)
        {
            foreach (int charID in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[partykey])
            {
                if (charID != 0)
                {
                    if (charID.ToString() == char_id)
                        blnIsInParty = true;
                }
            }
        }

        inParty_obj.SetActive(blnIsInParty);
        // Both views start hidden. The Spine view is shown only in the load callback, once the
        // skeleton is initialized.
        spine_Skeleton.gameObject.SetActive(false);
        char_rawImage.gameObject.SetActive(false);

        // The position is reset before SetCharTexture so the wide layout always starts from
        // defaultPosi.
        char_rawImage.transform.localPosition = defaultPosi;

        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, char_id, char_rawImage);

        // Captured after layout, so the jump in ShowLevelUp returns the image to its laid-out
        // spot.
        jumpOri = char_rawImage.transform.position;

        if (isRawImage)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(char_id, char_rawImage);
        }
        else
        {
            // Once the skeleton is loaded, this initializes it, loops "idle" on track 0 and only
            // then shows it.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(char_id, spine_Skeleton, false, () =>
            {
                spine_Skeleton.Initialize(true);
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                spine_Skeleton.gameObject.SetActive(true);
            });
        }
    }
    #endregion

    #region All In / Out
    /// <summary>
    /// Only the level-up and limit-break pages are refreshed when the panel regains focus. The star
    /// and skill pages keep whatever they showed.
    /// </summary>
    public override void OnFocus()
    {
        switch (nowPage)
        {
            case pageType.UpGrade:
                charUpGrade.SetInfo();
                break;
            case pageType.limitBreak:
                charLimitBreak.SetInfo();
                break;
        }
    }

    /// <summary>
    /// Each entry starts on the level-up tab. SetPageType fills that sub page and shows its board
    /// before nowPage is set.
    /// </summary>
    public override void In()
    {
        isRawImage = true;
        SetPageType(pageType.UpGrade);
        nowPage = pageType.UpGrade;
        char_rawImage.gameObject.SetActive(isRawImage);
        spine_Skeleton.gameObject.SetActive(!isRawImage);

        // Loads the lobby BGM, the background and the head icon of every owned unit, ahead of the
        // Preload below.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background", bg_rawImage, true);
        Player_Unit playerUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();
        foreach (string uid in playerUnit.unit_data.data_Dict.Keys)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(uid);
        }

        // Tab captions come from localization keys.
        Utility.GetComponent<Text>(limit_btn, "Tab_Text").text = Localization.GetString("036000049");
        Utility.GetComponent<Text>(levelUp_btn, "Tab_Text").text = Localization.GetString("036000050");
        Utility.GetComponent<Text>(starUp_btn, "Tab_Text").text = Localization.GetString("036000051");
        Utility.GetComponent<Text>(skillUp_btn, "Tab_Text").text = Localization.GetString("036000052");

        // The red dots and char_id come first, then the stat block, then the character art, which
        // reads char_id.
        SetCharactertInfo(char_id);
        charInfo.SetCharInfo();
        SetCharacterTexture();

        // After preloading finishes, the BGM fades in and the base panel's In runs. Any later
        // steps in this method run before that callback.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true, false);
            base.In();
        }, true, false);

        // Both character views end hidden here. isRawImage was reset at the start, so every entry
        // starts in still-image mode, whatever mode was active when the panel closed.
        spine_Skeleton.gameObject.SetActive(false);
        char_rawImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recaptures the jump target from the image's world position at this point, replacing the
    /// value taken in SetCharacterTexture.
    /// </summary>
    protected override void OnIn()
    {
        jumpOri = char_rawImage.transform.position;
    }

    /// <summary>
    /// Drops the skeleton data asset and the texture and hides both views, so the next In loads
    /// them fresh.
    /// </summary>
    protected override void OnOut()
    {

        spine_Skeleton.skeletonDataAsset = null;
        spine_Skeleton.gameObject.SetActive(false);
        char_rawImage.texture = null;
        char_rawImage.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Called after an upgrade. It refreshes the bottom panel's copy of this unit, the red dots and
    /// the level-up page. The isShow parameter, not the field, decides whether the show animation
    /// plays.
    /// </summary>
    public void CheckPlayLevelUpAnimation(bool isShow)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Forging, PanelType.Bottom).ResetUnitData(char_id);
        SetCharactertInfo(char_id);
        charUpGrade.SetInfo();

        if (isShow)
        {
            charUpGrade.UpgradeShow();
            ShowLevelUp();
        }
    }

    /// <summary>
    /// Returns true when the still image is the active view.
    /// </summary>
    public bool GetUnitImageType() {
        return isRawImage;
    }

    /// <summary>
    /// Applies the visuals for a tab: the on-sprite for the selected tab and the off-sprite for the
    /// rest, the exp bar only on level up, and the skill frame in place of the normal frames only
    /// on skill up. It then fills that sub page and shows its board with the character info
    /// visible.
    /// </summary>
    public void SetPageType(pageType type)
    {
        //頁籤開關
        Utility.GetComponent<Image>(limit_btn, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((type == pageType.limitBreak) ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(levelUp_btn, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((type == pageType.UpGrade) ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(starUp_btn, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((type == pageType.Awake) ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(skillUp_btn, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((type == pageType.SkillUp) ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);

        if (type == pageType.UpGrade)
            exp_obj.SetActive(true);
        else
            exp_obj.SetActive(false);

        leftFrame.SetActive(type != pageType.SkillUp);
        bg_Frame.SetActive(type != pageType.SkillUp);
        bg_FrameSkill.SetActive(type == pageType.SkillUp);

        switch (type)
        {
            case pageType.UpGrade:
                charUpGrade.SetInfo();
                SetBoardActive(lvUpPage_obj, true);
                break;
            case pageType.limitBreak:
                charLimitBreak.SetInfo();
                SetBoardActive(limitPage_obj, true);
                break;
            case pageType.Awake:
                charStarUp.SetFragmentInfo();
                SetBoardActive(starUp_obj, true);
                break;
            case pageType.SkillUp:
                charSkillUp.SetInfo();
                SetBoardActive(skillUp_obj, true);
                break;
        }
    }

    /// <summary>
    /// Each tab branch calls SetPageType and then repeats the sub page's SetInfo and
    /// SetBoardActive, so the sub page is filled twice per click.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (btn == limit_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            nowPage = pageType.limitBreak;
            SetPageType(pageType.limitBreak);
            charLimitBreak.SetInfo();
            SetBoardActive(limitPage_obj, true);
        }
        else if (btn == levelUp_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            nowPage = pageType.UpGrade;
            SetPageType(pageType.UpGrade);
            charUpGrade.SetInfo();
            SetBoardActive(lvUpPage_obj, true);
        }
        else if (btn == starUp_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            nowPage = pageType.Awake;
            SetPageType(pageType.Awake);
            charStarUp.SetFragmentInfo();
            SetBoardActive(starUp_obj, true);
        }
        else if (btn == skillUp_btn)
        {
            // The skill tab opens only when the player's level is at least the act_lv of
            // activation entry "34". For example, player level 20 against act_lv 25 shows the
            // toast for 1 second instead.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("34").act_lv)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
                // The page switch waits for the fate query, and OnQueryFate runs once it answers.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(Utility.LoadInt(char_id), OnQueryFate);
            }
            else 
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000079"), 1f);
            }
        }
        else if (btn == change_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Flips between the still image and Spine. The still branch reloads and lays out the
            // image, then hides Spine. The Spine branch hides the image first and shows the
            // skeleton only after the coroutine runs.
            isRawImage = !isRawImage;

            if (isRawImage)
            {
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(char_id, char_rawImage);
                char_rawImage.transform.localPosition = defaultPosi;
                MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, char_id, char_rawImage);
                spine_Skeleton.gameObject.SetActive(false);
            }
            else
            {
                char_rawImage.gameObject.SetActive(false);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(char_id, spine_Skeleton, false, () =>
                {
                    StartCoroutine(WaitUnitSpine());
                });
            }
        }
    }

    /// <summary>
    /// Unlike the path in SetCharacterTexture, this waits until AnimationState exists before
    /// setting "idle" and showing the skeleton.
    /// </summary>
    System.Collections.IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        spine_Skeleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Switches to the skill page whatever result the query reports. The last call passes false,
    /// which hides charPage_obj and change_Btn after SetPageType has shown them.
    /// </summary>
    public void OnQueryFate(bool isSuccess, int errorCode, object mobj)
    {
        nowPage = pageType.SkillUp;
        SetPageType(pageType.SkillUp);
        charSkillUp.SetInfo();
        SetBoardActive(skillUp_obj, false);
    }

    /// <summary>
    /// Returns the exp column of the level row matching the character's talent (11 to 14). The row
    /// is lv+1 when char_level_data has that key, otherwise the current lv. For example, lv 30 with
    /// talent 12 reads row "31".talent_12. A level above char_level_max, or any other talent,
    /// returns 0.
    /// </summary>
    public int GetCharNextExp(Master_Data_Char.Character_Data char_data)
    {
        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv <= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max)
        {
            int lv = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_level_data.ContainsKey(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv + 1).ToString()) ? (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv + 1 : (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv;

            switch ((int)char_data.talent)
            {
                case 11:
                    return (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_level_data.GetData(lv.ToString()).talent_11;
                case 12:
                    return (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_level_data.GetData(lv.ToString()).talent_12;
                case 13:
                    return (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_level_data.GetData(lv.ToString()).talent_13;
                case 14:
                    return (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_level_data.GetData(lv.ToString()).talent_14;
            }
        }

        return 0;
    }

    /// <summary>
    /// Activates only the board that is passed in. Passing any other object hides all four boards.
    /// The character info page and the view toggle follow active.
    /// </summary>
    void SetBoardActive(GameObject btn, bool active)
    {
        limitPage_obj.SetActive(limitPage_obj == btn);
        lvUpPage_obj.SetActive(lvUpPage_obj == btn);
        starUp_obj.SetActive(starUp_obj == btn);
        skillUp_obj.SetActive(skillUp_obj == btn);
        charPage_obj.SetActive(active);
        change_Btn.SetActive(active);
    }

    #region 升等動畫
    /// <summary>
    /// Runs in two phases. First, 0.3 s of scaling the level text and five stats to 1.3 together,
    /// then a recolor callback. Second, 0.5 s of scaling back to 1, then a restore callback. The
    /// sequence totals about 0.8 s.
    /// </summary>
    public void ShowLevelUp()
    {
        isShow = true;
        Sequence seq = DOTween.Sequence();
        seq.Append(levelText_Obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))         //Level 上升動畫
            .Join(charInfo.power_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))     //角色屬性們上升動畫
            .Join(charInfo.attack_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.hp_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.pDef_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.mDef_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .AppendCallback(() => {
                //如果有增加屬性做變色處理
                charInfo.power_obj.SetActive(false);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").topColor = new Color(255f / 255f, 240f / 255f, 1f / 255f);         //  #FFF001
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").bottomColor = new Color(150f / 255f, 1f, 93f / 255f);           //  #96FF5D
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").topColor = new Color(1f, 240f / 255f, 1f / 255f);               //  #FFF001
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").bottomColor = new Color(150f / 255f, 1f, 93f / 255f);              //  #96FF5D
                charInfo.power_obj.SetActive(true);
                Utility.GetComponent<Text>(charInfo.attack_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);                     //  #2CA214
                Utility.GetComponent<Text>(charInfo.hp_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);                         //  #2CA214
                Utility.GetComponent<Text>(charInfo.pDef_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);                        //  #2CA214
                Utility.GetComponent<Text>(charInfo.mDef_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);                        //  #2CA214

                // The Spine "attack" plays once. The still image instead makes two 0.2-high jumps
                // over 0.5 s back to jumpOri. The jump is not part of the sequence, so it overlaps
                // the scale-down phase.
                levelUp01_Particle.Play();
                levelUp02_Particle.Play();
                if (!isRawImage)
                {
                    spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
                }
                else
                {
                    char_rawImage.transform.DOJump(jumpOri, 0.2f, 2, 0.5f).SetEase(Ease.Linear);
                }
                levelText_Obj.GetComponent<Text>().color = new Color(126f / 255f, 1f, 100f / 255f);      //  #7EFF64    
            })
            .Append(levelText_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))           //Level 恢復原狀
            .Join(charInfo.power_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))       //角色屬性們恢復原狀
            .Join(charInfo.attack_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.hp_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.pDef_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.mDef_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .AppendCallback(() => {
                //屬性顏色恢復原狀
                charInfo.power_obj.SetActive(false);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").topColor = new Color(255f / 255f, 240f / 255f, 1f / 255f);         //  #FFF001
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").bottomColor = new Color(238f / 255f, 48f / 255f, 61f / 255f);      //  #EE303D
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").topColor = new Color(1f, 240f / 255f, 1f / 255f);                  //  #FFF001
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").bottomColor = new Color(238f / 255f, 48f / 255f, 61f / 255f);       //  #EE303D
                charInfo.power_obj.SetActive(true);
                Utility.GetComponent<Text>(charInfo.attack_obj, "Value_Text").color = Color.black;           
                Utility.GetComponent<Text>(charInfo.hp_obj, "Value_Text").color = Color.black;             
                Utility.GetComponent<Text>(charInfo.pDef_obj, "Value_Text").color = Color.black;          
                Utility.GetComponent<Text>(charInfo.mDef_obj, "Value_Text").color = Color.black;
                levelText_Obj.GetComponent<Text>().color = new Color(204f / 255f, 68f / 255f, 34f / 255f);      //  #CC4422                
                if (!isRawImage)
                {
                    // Returns Spine to looping idle, replacing the one-shot attack. The still
                    // image needs no reset here.
                    spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                }

                isShow = false;
            });
    }
    #endregion

    /// <summary>
    /// 資料判定 可強化紅點
    /// </summary>
    public bool[] checkNormalRedPoint(string unit_ID)
    {
        int unitLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv;
        int unitQualityLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).quality_lv;
        int unitRarityLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).star_lv;

        bool[] tureOrFalse = new bool[4];       //布林值陣列
        #region 判斷升等
        // Level up needs the unit below both the character level cap and the player's level, plus
        // at least one of the six exp items. For example, a unit at 40 with the player at 40 stays
        // false even with items.
        if (unitLv < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max && unitLv < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_01") > 0
                    || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_02") > 0
                    || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_03") > 0
                    || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_04") > 0
                    || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_05") > 0
                    || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_06") > 0)
            {
                tureOrFalse[0] = true;
            }
        }
        #endregion
        #region 判斷突破條件
        //突破需求
        Master_Data_Seldom.Char_Quality_Data Quality_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((unitQualityLv + 1).ToString());
        //判斷突破需求素材
        string[] materials = new string[3];
        // The material keys are copied in enumeration order into a three-slot array, so the row's
        // material dictionary must have at most three keys. Any unfilled slot stays null and is
        // still looked up below.
        int idx = 0;
        foreach (string key in Quality_Data.material.Keys)
        {
            materials[idx] = key;
            idx += 1;
        }
        //開始判斷是否突破
        if (unitQualityLv < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_quality_max
           && unitLv >= (int)Quality_Data.lv_limit
           && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= (int)Quality_Data.gold_cost
           && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("breath") >= (int)Quality_Data.breath_cost
           && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials[0]) >= Quality_Data.material[materials[0]]
           && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials[1]) >= Quality_Data.material[materials[1]]
           && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials[2]) >= Quality_Data.material[materials[2]])
        {
            tureOrFalse[1] = true;
        }
        #endregion
        #region 判斷升星
        // Star up uses the next rarity row. It needs the unit below the rarity cap, quality at or
        // above quality_limit, enough of this unit's fragment item, and enough gold.
        Master_Data_Seldom.Char_Rarity_Data Rarity_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData((unitRarityLv + 1).ToString());
        if (unitRarityLv < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_rarity_max
            && unitQualityLv >= (int)Rarity_Data.quality_limit
            && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("frag_" + unit_ID) >= (int)Rarity_Data.frag_cost
            && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= (int)Rarity_Data.gold_cost)
        {
            tureOrFalse[2] = true;
        }
        #endregion
        #region 判斷強化技能
        //強化技能
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point > 0)      //SP數量至少為1，才會開始判斷
        {
            // Flag 3 is set if any one skill qualifies. A skill's cost comes from the row for its
            // next level, in the gold column matching its index. An index past 4 leaves the cost
            // at 0.
            for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(unit_ID).Length; i++)
            {
                int skillGoldCost = 0;
                switch (i)
                {
                    case 0:
                        skillGoldCost = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk0;
                        break;
                    case 1:
                        skillGoldCost = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk1;
                        break;
                    case 2:
                        skillGoldCost = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk2;
                        break;
                    case 3:
                        skillGoldCost = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk3;
                        break;
                    case 4:
                        skillGoldCost = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk4;
                        break;
                }
                // Skill levels are compared with the character level cap and the unit's own level.
                // Level 0 skills never qualify. For example, skill_info[1]=9 on a level 20 unit
                // costs row "10".gold_cost_sk1.
                if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max     //技能等級要小於等級上限
                        && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] != 0                                                                                                           //技能等級要不等於0
                        && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv        //技能等級要小於角色等級
                        && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= skillGoldCost)                                                                                                                               //金錢要足夠
                {
                    tureOrFalse[3] = true;
                }
            }
        }


        #endregion        
        return tureOrFalse;
    }
}
