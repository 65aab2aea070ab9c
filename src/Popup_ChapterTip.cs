/*
 * Presents a character tied to a map-area reward in one of two modes. SetInfo takes the unit id,
 * the map-area key and a close-button flag; In fills title, texts and the unit icon from the
 * area's reward data, loads the character image and calls the base In once loading finishes. OnIn
 * grows a talk bubble that ends with the character's line and voice. With the close button shown
 * the popup only displays a message; otherwise a reward button hands over to the new-unit popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using DG.Tweening;

public class Popup_ChapterTip : GamePanel
{
    public GameObject getReward_btn;//领取角色奖励
    public GameObject close_btn;//关闭界面

    public GameObject getTip_obj;
    public GameObject talk_obj;
    public RawImage unit_rawImage;
    public CharacterFrame unitIcon;
    public Text title_text;//标题文本
    public Text msg_text;//内容文本
    public Text talk_text;//说话文本
    
    private Sequence talkSequence;
    private Sequence getSequence;

    string mapArea;
    string unitID;
    bool isCloseBtn;
    // Use this for initialization
    void Start ()
    {
        EventListener.Get(getReward_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }
    public override void In()
    {
        SetUI();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, unit_rawImage, true);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            base.In();
        });
    }

    protected override void OnIn()
    {
        TalkAnimation();
    }
    public override void Out(UnityAction action = null)
    {
        // Out puts the bubble, tip, message and reward button back to their starting state before
        // the base Out runs.
        talk_obj.transform.localScale = new Vector3(0f, 0f, 1f);
        Utility.SetAlpha(getTip_obj.transform, 0f);
        msg_text.gameObject.SetActive(true);
        getReward_btn.SetActive(false);
        base.Out(action);
    }
    protected override void OnOut()
    {
        unit_rawImage.texture = null;
        unit_rawImage.gameObject.SetActive(false);
        // Kill(true) completes the sequences before killing them, so a half-played bubble does not
        // carry into the next opening.
        talkSequence.Kill(true);
        getSequence.Kill(true);
    }
    public override void SetInfo(params object[] _data)
    {
        // The data must arrive in this order: unit id, map-area key, close-button flag.
        unitID = Utility.LoadString(_data[0], string.Empty);
        mapArea = Utility.LoadString(_data[1], string.Empty);
        isCloseBtn = Utility.LoadBool(_data[2], false);
    }

    void SetUI()
    {
        APIClass.Master_Data_Seldom.Map_Reward_Data MapReward_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(mapArea);
        string lastStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(1.ToString()).stage.data_Dict.Keys.Last<string>();
        string areaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month()
                       .area_data.area_of_stage[lastStageId];
        unitIcon.SetInfo(unitID, MapReward_Data.reward_level, MapReward_Data.reward_star, MapReward_Data.reward_quality);
        title_text.text = Localization.GetString(MapReward_Data.title_word);

        Utility.GetComponent<Text>(getReward_btn, "Text").text = Localization.GetString("034000021");
        Utility.GetComponent<Text>(getTip_obj, "Complete_Text").text = Localization.GetString("019000053");
        close_btn.SetActive(isCloseBtn);
        // Close-button mode shows the content message and hides the reward button and tip; reward
        // mode does the reverse.
        if (close_btn.activeSelf)
        {
            msg_text.gameObject.SetActive(true);
            msg_text.text = Localization.GetString(MapReward_Data.content_word);
            getReward_btn.SetActive(false);
            getTip_obj.SetActive(false);
        }
        else
        {
            msg_text.gameObject.SetActive(false);
            getReward_btn.SetActive(true);
            getTip_obj.SetActive(true);
        }
    }

    void TalkAnimation()
    {
        talkSequence = DOTween.Sequence()
            .PrependCallback(() =>
            {
                talk_obj.transform.localScale = new Vector3(0f, 0f, 0f);
                talk_text.text = string.Empty;
            })
            .Append(talk_obj.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.25f)
             .SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                talk_text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance
                .GetMaster_Data_Char().char_intimacy_data.GetData(unitID).motto_word_2);
              
                MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(MonoBehaviourSingleton<GameAPI>.Instance
                .GetMaster_Data_Char().char_intimacy_data.GetData(unitID).motto_voice_2);

            });
        // The button lock is released as soon as the sequence is built, not when it finishes.
        MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == getReward_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(AudioDefine.sys_ui_con02);
            // This popup is closed before the new-unit popup is given the unit id and false and
            // shown.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChapterTip);

            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GetNewUnit, unitID, false);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GetNewUnit);
        }
        else if(btn == close_btn)
        {
            // The close button closes the popup without playing the click sound.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChapterTip);
        }
    }
}
