/*
 * Drives a character detail panel with two tabs: an info page (PartyUnitInfo_Info) and a profile
 * page (PartyUnitInfo_Wiki). SetInfo must run first, because it stores the unit id, whether the
 * player owns that unit, and its intimacy table. In then takes one of two paths. For an owned unit
 * it queries the server first and fills the UI in the reply callback. For an unowned unit it fills
 * the UI at once in a grayed, locked state. An owned unit also gets a timed speech bubble whose
 * line and voice are picked by intimacy level, and Out/OnOut tear all of this down.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PartyUnitInfo_Main : GamePanel
{
    public GameObject talk_obj;
    public GameObject[] tabs_obj;
    public GameObject noGet_obj;
    public GameObject intimate_btn;
    public GameObject cv_btn;
    public RawImage unit_image;
    public RawImage name_rawImage;
    public RawImage background_rawImage;
    public Image intimateEXP_image;
    public Image talent_image;
    public Image nameBG_image;
    public Text nameEN_text;
    public Text cv_text;
    public Text intimateLv_text;
    public PartyUnitInfo_Info unitInfo;
    public PartyUnitInfo_Wiki unitWiki;
    public bool isChangeStat;

    /// <summary>
    /// Currently selected tab; ChangePage writes it and the tab sprites and page visibility read
    /// it.
    /// </summary>
    private tab_type page;
    /// <summary>
    /// Row for the current favorite level; only the server reply and
    /// UpdateCharDataFrom_PopupRelationship set it, and SetIntimate requires it.
    /// </summary>
    private APIClass.Master_Data_Seldom.Intimacy_Lv_Data intimacyLv_data;
    private APIClass.Master_Data_Char.Char_Intimacy_Data intimacy_data;
    /// <summary>
    /// Random index into the talk array; reused to pick the voice at the same index, so talk and
    /// voice arrays must line up.
    /// </summary>
    private int talkID;
    private string unitID = string.Empty;
    private bool isHaveUnit;
    private Vector2 defaultPosi = new Vector2(-398f, -82f);
    private Sequence talkSequence;
    /// <summary>
    /// Intimacy button icons indexed by grade minus one, so grades 1 to 5 map to entries 0 to 4.
    /// </summary>
    private readonly List<string> ICOM_IMAGE = new List<string>
    {
        "member_button_feeling1",
        "member_button_feeling2",
        "member_button_feeling3",
        "member_button_feeling4",
        "member_button_feeling5"
    };

    private void Start()
    {
        EventListener.Get(cv_btn).onClick = OnClickFunction;
        EventListener.Get(tabs_obj[(int)tab_type.INFOMATION]).onClick = OnClickFunction;
        EventListener.Get(tabs_obj[(int)tab_type.STORY]).onClick = OnClickFunction;
        EventListener.Get(intimate_btn).onClick = OnClickFunction;
        EventListener.Get(unit_image.gameObject).onClick = OnClickFunction;

        // Tab labels use consecutive keys: tab 0 reads "036000092" and tab 1 reads "036000093".
        for (int i = 0; i < tabs_obj.Length; i++)
        {
            string fakeCode = "0" + (36000092 + i).ToString();
            ElneRo.Utility.GetComponent<Text>(tabs_obj[i], "Tab_Text").text = Localization.GetString(fakeCode);
        }

        ElneRo.Utility.GetComponent<Text>(noGet_obj, "Text").text = Localization.GetString("036000094");
    }

    public override void OnFocus()
    {
        // The flag is public and is raised from outside; when set, the info page is rebuilt on
        // regaining focus and the flag cleared so it happens once.
        if (isChangeStat)
        {
            unitInfo.SetInfo(unitID);
            isChangeStat = false;
        }
    }

    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", background_rawImage, true);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");

        // Owned units wait for the server reply in OnPlayer_Query_Fate before anything is shown;
        // base.In is only called from there.
        if (isHaveUnit)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(int.Parse(unitID), OnPlayer_Query_Fate);
        }
        else
        {
            noGet_obj.SetActive(true);
            intimate_btn.SetActive(false);
            // Unowned path: shows the not-obtained notice, hides the intimacy button and fills
            // both pages immediately, then enters after assets preload.
            LayoutRebuilder.ForceRebuildLayoutImmediate(unitInfo.GetComponent<RectTransform>());
            SetUnit();
            unitInfo.SetInfo(unitID);
            unitWiki.SetInfo(unitID);
            unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            ChangePage(tab_type.INFOMATION);

            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
                base.In();
            });
        }
    }
    protected override void OnIn()
    {
        // Only owned units get the speech bubble, and only once the panel has finished entering.
        if (isHaveUnit) SetTalk(false);
    }
    public override void Out(UnityAction action = null)
    {
        // Drops the gray material that SetUnit may have assigned, so the next unit does not
        // inherit it.
        unit_image.material = null;
        base.Out(action);
    }
    protected override void OnOut()
    {
        Reset();
    }
    public override void SetInfo(params object[] _data)
    {
        unitID = ElneRo.Utility.LoadString(_data[0]);
        isHaveUnit = DataManager.Instance.CheckHaveUnit(unitID);
        intimacy_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unitID);
    }
    /// <summary>
    /// Builds a one-shot bubble cycle of 20.5 seconds: pop in over 0.25 s, play the voice, hold 5
    /// s, shrink over 0.25 s, then wait 15 s. Kill(true) first finishes and discards any running
    /// cycle, so clicks never stack bubbles. With isLoop the last callback restarts the cycle while
    /// the unit is still owned.
    /// </summary>
    public void SetTalk(bool isLoop)
    {
        talkSequence.Kill(true);
        talkSequence = DOTween.Sequence();
        talkSequence
           .PrependCallback(() =>
           {
               talk_obj.transform.localScale = Vector3.zero;
               string[] talks = GetIntimateTalk();
               talkID = Random.Range(0, talks.Length);
               string talkStr = talks[talkID];
               Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = Localization.GetString(talkStr);
           })
           .Append(talk_obj.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack))
           .AppendCallback(() =>
           {
               string[] voices = GetIntimateVoice();
               string voiceStr = voices[talkID];
               MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voiceStr);
           })
           .AppendInterval(5f)
           .Append(talk_obj.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack))
           .AppendInterval(15f)
           .AppendCallback(() =>
           {
               if (isLoop && isHaveUnit) SetTalk(true);
           });
    }

    /// <summary>
    /// Buckets the favorite level: below 20 gives 1, 20–39 gives 2, 40–59 gives 3, 60–99 gives 4,
    /// anything above 99 gives 0. For example, level 45 gives 3.
    /// </summary>
    private int GetIntimateLv()
    {
        if (GetFavoriteLv() < 20) return 1;
        else if (GetFavoriteLv() >= 20 && GetFavoriteLv() < 40) return 2;
        else if (GetFavoriteLv() >= 40 && GetFavoriteLv() < 60) return 3;
        else if (GetFavoriteLv() >= 60 && GetFavoriteLv() <= 99) return 4;
        else return 0;
    }

    private string[] GetIntimateTalk()
    {
        switch (GetIntimateLv())
        {
            case 1: return intimacy_data.quality_1;
            case 2: return intimacy_data.quality_2;
            case 3: return intimacy_data.quality_3;
            case 4: return intimacy_data.quality_4;
            // Level 0 falls back to a two-slot array of null entries.
            default: return new string[2];
        }
    }

    private string[] GetIntimateVoice()
    {
        switch (GetIntimateLv())
        {
            case 1: return intimacy_data.quality_voice_1;
            case 2: return intimacy_data.quality_voice_2;
            case 3: return intimacy_data.quality_voice_3;
            case 4: return intimacy_data.quality_voice_4;
            default: return new string[2];
        }
    }

    private int GetFavoriteLv()
    {
        // Unowned units count as favorite level 1, which places them in the first intimacy bucket.
        if (isHaveUnit) return (int)DataManager.Instance.GetUnitData(unitID).favorite_lv;
        else return 1;
    }
    private void SetIntimate()
    {
        // Gauge fill is current favorite exp over the exp needed for the next level; for example,
        // 30 of 120 gives 0.25.
        intimateEXP_image.fillAmount = (float)(int)DataManager.Instance.GetUnitData(unitID).favorite_exp / (float)DataManager.Instance.CharNextFavoriteExp(unitID);
        intimateLv_text.text = Localization.GetString("033000004") + GetFavoriteLv();

        Utility.GetComponent<Text>(intimate_btn, "Title_Text").text = Localization.GetString(intimacyLv_data.grade_name);
        // Throws if the grade lies outside 1 to 5, because the icon list has five entries.
        Utility.GetComponent<Image>(intimate_btn, "Image").sprite = SpriteManager.Instance.LoadSprite(ICOM_IMAGE[intimacyLv_data.grade - 1]);
    }
    private void SetUnit()
    {
        talent_image.sprite = SpriteManager.Instance.GetTalentImage(unitID);

        // The gray material is applied inside the load callback, after the texture arrives;
        // unowned units render grayscale.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, unit_image, true, () =>
         {
             unit_image.color = Color.white;
             unit_image.material = isHaveUnit ? null : Resources.Load("Materials/Gray") as Material;
         });
        unit_image.transform.localPosition = defaultPosi;
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unitID, unit_image);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(unitID, name_rawImage, true, () =>
        {
            // 設定名字的  native font size
            name_rawImage.SetNativeSize();
            // Keeps the name background's width but sets its height to the name image height plus
            // 194; a 60-unit-high name gives 254.
            nameBG_image.GetComponent<RectTransform>().sizeDelta = new Vector2(nameBG_image.GetComponent<RectTransform>().sizeDelta.x, name_rawImage.GetComponent<RectTransform>().sizeDelta.y + 194);
        });
        nameEN_text.text = string.Empty;
        cv_text.text = Localization.GetString("036000091") + Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(unitID).cv);

        intimate_btn.SetActive(isHaveUnit);
    }
    private void ChangePage(tab_type type)
    {
        page = type;

        SetTabState();
        SetPageState();
    }
    private void SetTabState()
    {
        SetTabSprite(tabs_obj[(int)tab_type.INFOMATION], tab_type.INFOMATION);
        SetTabSprite(tabs_obj[(int)tab_type.STORY], tab_type.STORY);
    }
    private void SetTabSprite(GameObject tab_btn, tab_type targetPage)
    {
        // The selected tab gets the highlighted sprite and light text color; every other tab gets
        // the default sprite and the darker color.
        Sprite sprite = page == targetPage ? SpriteManager.Instance.LoadSprite("common_tab_horizontal02") : SpriteManager.Instance.LoadSprite("common_tab_horizontal01");
        string color = page == targetPage ? "FAF8D9FF" : "D8AB93FF";
        Utility.GetComponent<Text>(tab_btn, "Tab_Text").color = Utility.HexToColor(color);
        Utility.GetComponent<Image>(tab_btn, "Tab_Image").sprite = sprite;
    }
    private void SetPageState()
    {
        unitInfo.gameObject.SetActive(page == tab_type.INFOMATION);
        unitWiki.gameObject.SetActive(page == tab_type.STORY);
    }

    private void OnPlayer_Query_Fate(bool isSuccess, int errorCode, object user_data)
    {
        // On failure nothing runs, so the panel stays out.
        if (isSuccess)
        {
            intimacyLv_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(GetFavoriteLv().ToString());
            int nextLV = GetFavoriteLv() == 99 ? GetFavoriteLv() : GetFavoriteLv() + 1;
            // Unlike the unowned path, both pages and the intimacy gauge are filled only after
            // preload, just before entering.
            unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            ChangePage(tab_type.INFOMATION);
            noGet_obj.SetActive(false);
            SetUnit();

            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
                unitInfo.SetInfo(unitID);
                unitWiki.SetInfo(unitID);
                SetIntimate();
                LayoutRebuilder.ForceRebuildLayoutImmediate(unitInfo.GetComponent<RectTransform>());
                base.In();
            });
        }
    }

    private void Reset()
    {
        // Hides the bubble immediately, clears per-unit textures and subpage state, then completes
        // and kills the talk sequence so no pending callback restarts it.
        talk_obj.transform.localScale = Vector3.zero;
        unitInfo.Reset();
        unitWiki.Reset();
        unit_image.texture = null;
        name_rawImage.texture = null;
        noGet_obj.SetActive(false);
        talkSequence.Complete(true);
        talkSequence.Kill(true);
    }
    private void OnClickFunction(GameObject btn)
    {
        if (btn == tabs_obj[(int)tab_type.INFOMATION])
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            ChangePage(tab_type.INFOMATION);
        }
        else if (btn == tabs_obj[(int)tab_type.STORY])
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            unitWiki.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            ChangePage(tab_type.STORY);
        }
        else if (btn == cv_btn)
        {
            // Replays a single bubble cycle without looping.
            SetTalk(false);
        }
        else if (btn == intimate_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The intimacy test opens only when the player level reaches the act_lv of unlock
            // entry "21"; otherwise a toast shows that required level.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("21").act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
            {
                // Stops the bubble and any pending voice cycle before the popup opens.
                talk_obj.transform.localScale = Vector3.zero;
                talkSequence.Kill(true);

                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationshipTest, unitID);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.RelationshipTest);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("21").act_lv), 1);
            }

        }
        else if (btn == unit_image.gameObject)
        {
            SetTalk(false);
        }
    }
    enum tab_type
    {
        INFOMATION,
        STORY,
    }

    /// <summary>
    /// Re-reads the level row for the current favorite level and redraws the gauge, button title
    /// and icon, picking up any level change.
    /// </summary>
    public void UpdateCharDataFrom_PopupRelationship()
    {
        intimacyLv_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(GetFavoriteLv().ToString());
        SetIntimate();
    }
}
