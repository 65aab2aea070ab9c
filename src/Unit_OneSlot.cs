/*
 * One entry in a unit selection list. SetInfo stores the unit id, the selection mode and a click
 * callback, then fills in the name, power and icon. It also styles the select button for the mode:
 * leader, one of the party-type modes, or exploration. Party and exploring checks come from the
 * Popup_SelectUnit popup. In Challenge special stages, a pulsing highlight marks units that match
 * a stage's boss tag. A click passes the unit id to the stored callback, and OnDisable returns the
 * button, highlight and used mark to their default look so a reused entry starts from defaults.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using CLASS;
using ENUM;

public class Unit_OneSlot : MonoBehaviour, IReset
{
    public GameObject leaderIcon_obj;
    public GameObject select_btn;
    public CharacterFrame UnitIcon_image;
    public Image use_image;
    public Image bounsEffect_image;
    public Text name_text;
    public Text power_text;

    /// <summary>
    /// Hex outline colors for SetButtonUI: index 0 for leader or in-party units, 1 for other units,
    /// and 3 for a unit that is exploring.
    /// </summary>
    private string[] outLine_colors = { "1F4C74FF", "6D2319FF", "134610FF", "000000FF" };
    private SelectType selectMode;                                               //選擇哪種模式
    private Action<int> buttonAction;                                               //開啟popSelect時傳來的結果事件    
    private int unitId;                                                             //此格的unit_id
    /// <summary>
    /// Kept so that UseAnimation can force a running animation to its end when clearing the mark.
    /// </summary>
    Sequence useSequence; //使用角色的動態表演
    /// <summary>
    /// The looping highlight tween. It is replaced only after the old one is killed.
    /// </summary>
    Sequence bounsSequence;

    public void Reset()
    {
    }

    //清除圖片，確保不會有殘留UI
    private void OnDisable()
    {
        // Kills the looping highlight first, so it stops writing to the image before the image is
        // hidden.
        bounsSequence?.Kill();
        bounsEffect_image.gameObject.SetActive(false);
        select_btn.GetComponent<Text>("Btn_Text").color = Color.white;
        select_btn.GetComponent<Image>("Bg_Image").color = Color.white;
        select_btn.GetComponent<Image>("Bg_Image").material = null;
        // Restores the look SetUse gives a unit outside the party: enlarged to 1.5 and fully
        // transparent.
        use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        use_image.color = new Color(1f, 1f, 1f, 0f);
    }

    //初始化
    void Start()
    {
        // Adds the handler once, since Start runs once per object.
        EventListenerScroll.Get(select_btn).onClick += OnClickFunction;
    }

    public void SetInfo(int unit_id, int partyIndex, SelectType _type, Action<int> action = null)
    {
        unitId = unit_id;
        selectMode = _type;
        // A null action keeps the previously stored callback, so re-setting a reused entry without
        // one keeps its click behavior.
        if (action != null)
        {
            buttonAction = action;
        }

        SetUnitInfo();
        // Modes not listed here get only the unit info and the used mark.
        if (_type == SelectType.Leader)
        {
            SetLeader(GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit);
        }
        else if (_type == SelectType.SPParty || _type == SelectType.PvP || _type == SelectType.PvPDef || _type == SelectType.Cave)
        {
            // SetEffect is called for all four modes but acts only in SPParty mode.
            SetEffect();
            SetPartyUnit();
        }
        else if (_type == SelectType.Explore)
        {
            SetExploreUnit(unitId.ToString());
        }
        // The used mark is set last in every mode, from the popup's party check.
        SetUse(unitId);
    }

    //初次載入時設定角色資料
    private void SetUnitInfo()
    {
        // The character data's name is a localization key, and it is looked up to get the shown
        // name.
        name_text.text = Localization.GetString((DataManager.Instance.GetCharacterData(unitId.ToString()).name).ToString());
        GetUnitPower();
        UnitIcon_image.SetInfo(unitId.ToString());
    }

    private void SetEffect()
    {
        // Outside a Challenge special stage, the highlight is left in whatever state it already
        // has.
        if (selectMode == SelectType.SPParty && PanelManager.Instance.GetPanelScript<SPStage_Main>(GamePanelType.SPStage, PanelType.Main).GetStageType() == StageType.Challenge)
        {
            // Every stage is checked against this unit until one matches. If none matches, the
            // highlight is hidden.
            for (int i = 0; i < GameAPI.Instance.GetDungeon_List().stage_list.Count; i++)
            {
                if (GameAPI.Instance.GetDungeon_List().stage_list.GetDataByIndex(i).boss_tag_img == unitId.ToString())
                {
                    ShowBounsEffect();
                    break;
                }
                else
                {
                    bounsEffect_image.gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetUse(int id)
    {
        // CheckUnitInParty gives -1 when the unit is not in the party; any other value shows the
        // mark at 0.75 scale and fully opaque.
        if (PanelManager.Instance.GetPopPanelScript<Popup_SelectUnit>(PopPanelType.SelectUnit).CheckUnitInParty(id)!= -1)
        {
            use_image.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
            use_image.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            use_image.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    //使用的表演
    public void UseAnimation(int unitID)
    {
        // An id of 0 clears the mark: the current animation jumps to its end, then the mark is
        // forced back to hidden.
        if (unitID == 0)
        {
            useSequence.Complete();
            use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            use_image.color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            // The first callback resets the mark to hidden. The 0.5 s shrink from 1.5 to 0.75 and
            // the fade-in therefore always start from the same point and end in SetUse's in-party
            // look.
            useSequence = DOTween.Sequence();
            useSequence.PrependCallback(() =>
            {
                use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                use_image.color = new Color(1f, 1f, 1f, 0f);
            }).Append(use_image.GetComponent<RectTransform>().DOScale(new Vector3(0.75f, 0.75f, 1f), 0.5f).SetEase(Ease.InExpo))
            .Join(use_image.DOColor(new Color(1f, 1f, 1f, 1f), 0.5f).SetEase(Ease.InExpo));
        }
    }

    private void ShowBounsEffect()
    {
        bounsEffect_image.gameObject.SetActive(true);
        // The sequence loops forever with a yoyo between full alpha and half alpha. It is stored,
        // and any earlier one is killed here and in OnDisable.
        bounsSequence?.Kill();
        bounsEffect_image.color = Color.white;
        Sequence bounsEffect = DOTween.Sequence();
        bounsSequence = bounsEffect;
        bounsEffect
        .Append(bounsEffect_image.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.5f))
        .SetLoops(-1, LoopType.Yoyo);
    }

    //設定unit戰力
    private void GetUnitPower()
    {
        // Power comes from the player's unit data row for this id, appended after a localized
        // prefix.
        power_text.text = Localization.GetString("010000062") + GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitId.ToString()).power;
    }

    public void SetLeader(string leader_id)
    {
        // The leader gets the blue button with the index-0 outline and other units get red with
        // index 1. The leader icon follows the same test.
        if (leader_id == unitId.ToString())//是隊長
        {
            SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000051"), outLine_colors[0]);
        }
        else//不是隊長
        {
            SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000052"), outLine_colors[1]);
        }
        leaderIcon_obj.SetActive(leader_id == unitId.ToString());
    }

    public void SetExploreUnit(string unit_id)
    {
        // Exploring takes priority over party membership, and such a unit gets the gray material
        // and its own text color.
        if (PanelManager.Instance.GetPopPanelScript<Popup_SelectUnit>(PopPanelType.SelectUnit).CheckIsExploring(int.Parse(unit_id)))
        {
            SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("034000018"), outLine_colors[3],"b4fc07", Resources.Load("Materials/Gray") as Material);
        }
        else if (PanelManager.Instance.GetPopPanelScript<Popup_SelectUnit>(PopPanelType.SelectUnit).CheckUnitInParty(int.Parse(unit_id)) != -1)
        {
            SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0]);
        }
        else
        {
            SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
        }
    }

    //設定是否拿取
    public void SetPartyUnit()
    {
        if (PanelManager.Instance.GetPopPanelScript<Popup_SelectUnit>(PopPanelType.SelectUnit).CheckUnitInParty(unitId)!=-1) //有被拿走
        {
            SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0]);
        }
        else//沒被拿走
        {
            SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
        }
    }

    private void SetButtonUI(string btnBg, string btnText, string outLineColor, string textColor = "FFFFFFFF", Material btnMat = null)
    {
        // The material is set on every call and defaults to null, so restyling an entry that was
        // exploring removes the gray material.
        select_btn.GetComponent<Image>("Bg_Image").material = btnMat;
        select_btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(btnBg);
        select_btn.GetComponent<Text>("Btn_Text").text = btnText;
        select_btn.GetComponent<Text>("Btn_Text").color = Utility.HexToColor(textColor);
        // Outline and text colors are both hex strings converted by Utility.HexToColor.
        select_btn.GetGameObject("Btn_Text").GetComponent<BetterOutline>().effectColor = Utility.HexToColor(outLineColor);
    }

    //按鈕事件
    public void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // Needs SetInfo to have received a callback at least once, because the click hands this
        // entry's unit id to that callback.
        buttonAction(unitId);
    }
}
