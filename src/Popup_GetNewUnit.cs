/*
 * Plays the reveal popup for a newly obtained unit. SetInfo must come first: it stores the unit id
 * and the gacha flag, and fills the text, talent sprite, light textures and voice key. In calls
 * Init to put every element at its hidden start pose, then loads the portrait, name image and
 * Spine model. The base open runs inside the Preload callback. OnIn starts a looping light flicker
 * and one long timed sequence. That sequence flies the portrait in, kills the flicker, slides in
 * the frames and name, and then shows the Spine model and the OK button. OnOut stops the loops and
 * clears the loaded textures. Clicking OK closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using ElneRo;

public class Popup_GetNewUnit : GamePanel
{
    public RectTransform frameTop_obj;
    public RectTransform frameBottom_obj;
    public RectTransform name_obj;
    public RectTransform type_obj;
    public GameObject ok_btn;
    public Image nameBg_image;
    public Image talent_image;
    public Text nameEN_text;
    public Text type_text;
    public Text cv_text;

    public RawImage[] lights_rawImage;
    public RawImage nameTW_rawImage;
    public RawImage unit_rawImage;
    public SkeletonGraphic sdUnit_spine;

    private Sequence m_Sequence;

    private string unitId;
    private bool isFromGacha;

    /// <summary>
    /// Holds the looping tweens by name, so that both the move-in sequence and OnOut can stop the
    /// light flicker.
    /// </summary>
    private Dictionary<string, Sequence> loopAnimationList = new Dictionary<string, Sequence>();

    private Color lightAlphaMax = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color lightAlphaMin = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    private float light_duration = 0.25f;
    private float unitMoveDuration = 2.0f;
    string voiceKey = string.Empty;

    private void Start(){
        // Assignment replaces any click handler already on the OK button.
        EventListener.Get(ok_btn).onClick = OnClickFunction;
    }
    public override void In() {
        Init();

        // Each asset stays invisible after Init (alpha 0) until its load callback sets it back to
        // opaque.
        AssetBundleManager.Instance.LoadCharacter(unitId, unit_rawImage, true, ()=>{
            unit_rawImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        });
        AssetBundleManager.Instance.LoadCharacterName(unitId, nameTW_rawImage, true, ()=>{
            nameTW_rawImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            nameTW_rawImage.SetNativeSize();

            // Keeps the width and sets the height to the name image's native height plus 203.5. A
            // name 100 units tall gives 303.5.
            Vector2 sizeDelta = new Vector2(this.nameBg_image.GetComponent<RectTransform>().sizeDelta.x, nameTW_rawImage.GetComponent<RectTransform>().sizeDelta.y + 203.5f);
            this.nameBg_image.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        });
        AssetBundleManager.Instance.LoadCharacterSpine(unitId, sdUnit_spine, true,()=>{
            sdUnit_spine.transform.SetAlpha(1);
            // The coroutine waits for Spine to build its AnimationState before any animation is
            // set.
            StartCoroutine(WaitUnitSpine());
        });
        AssetBundleManager.Instance.Preload(()=>{
            // The panel opens only after the preload finishes, so OnIn may start before the three
            // character loads above have completed.
            base.In();
        },true,false,0);
    }

    protected override void OnIn() {
        LightAnimation();
        NormalUnitMoveInAnimation();
    }

    protected override void OnOut() {
        foreach (var one in loopAnimationList.Keys)
        {
            // Kill(true) completes each loop before killing it, leaving the lights at their end
            // state.
            loopAnimationList[one].Kill(true);
        }

        unit_rawImage.texture = null;
        sdUnit_spine.skeletonDataAsset = null;
        nameTW_rawImage.texture = null;
        lights_rawImage[0].texture = null;
        // Clearing these references before UnloadUnusedAsset lets the textures for this unit be
        // released.
        lights_rawImage[1].texture = null;
        AssetBundleManager.Instance.UnloadUnusedAsset();
    }

    public override void SetInfo(params object[] _data) {
        // Expects _data[0] to be the unit id and _data[1] the from-gacha flag.
        unitId = Utility.LoadString(_data[0]);
        isFromGacha = Utility.LoadBool(_data[1]);
        AssetBundleManager.Instance.LoadUI("gachaEffect_bg", lights_rawImage[0]);
        AssetBundleManager.Instance.LoadUI("gachaEffect_bg", lights_rawImage[1]);
        talent_image.sprite = SpriteManager.Instance.GetTalentImage(unitId);

        nameEN_text.text = string.Empty;
        
        // The type label and the CV line both come from localization keys stored in the
        // character's master data.
        type_text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(unitId).position);


        voiceKey = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unitId).motto_voice_1;
        
        var cv = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(unitId).cv);
        cv_text.text = "CV：" + cv;

        ok_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000005");
    }

    IEnumerator WaitUnitSpine() {
        sdUnit_spine.Initialize(true);
        yield return new WaitUntil(() => sdUnit_spine.AnimationState  != null);
        // Removing the handler before adding it keeps a single subscription, even though this
        // coroutine runs again on every opening.
        sdUnit_spine.AnimationState.Complete -= OnAnimationComplete;
        sdUnit_spine.AnimationState.Complete += OnAnimationComplete;
        sdUnit_spine.AnimationState.SetAnimation(0, "idle", true);
        PlaySpine();
    }
    private void OnAnimationComplete(Spine.TrackEntry entry) {
        //若當前動作為 attack 則於 attack 動作結束後播放 idle 循環
        switch (entry.Animation.Name) {
            // After a one-shot attack ends, this goes back to looping idle and schedules the next
            // attack. The model keeps alternating: idle for 5 seconds, one attack, then idle
            // again.
            case "attack":
                sdUnit_spine.AnimationState.SetAnimation(0, "idle", true);
                PlaySpine();
                break;
        }
    }

    //播放 spine
    void PlaySpine() {
        m_Sequence = DOTween.Sequence();
        float _attackInterval = 5;
        // Fires once, 5 seconds after the call, and plays attack without looping, so its Complete
        // event reaches OnAnimationComplete.
        m_Sequence.AppendInterval (_attackInterval).AppendCallback (() => {
            sdUnit_spine.AnimationState.SetAnimation(0, "attack", false);
        });
    }

    private bool CheckUnitTalent(string id) {
        // True only at talent 13 or above, so 13 gives true and 12 gives false.
        return (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(id).talent >= 13 ? true : false;
    }

    private void NormalUnitMoveInAnimation(){
        float alpha = 0;
        
        Sequence g = DOTween.Sequence();
        g.PrependCallback(()=>{
            AudioManager.Instance.PlayEffect("bat_ma_he03");
        })
        .Append(unit_rawImage.GetComponent<RectTransform>().DOAnchorPosY(-1555f, unitMoveDuration))
        .AppendInterval(0.5f)
        .AppendCallback(()=>{
            // At about 2.5 seconds the light flicker is killed without completing, and both lights
            // are forced fully transparent.
            loopAnimationList["lightEffectSequence"].Kill();
            lights_rawImage[0].color = new Color(1f,1f,1f,0f);
            lights_rawImage[1].color = new Color(1f,1f,1f,0f);
        })
        .Append(unit_rawImage.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-253.0f, -1015.0f), 0.1f).SetEase(Ease.InExpo))
        .Join(unit_rawImage.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.InExpo))
        .AppendCallback(()=>{
            AudioManager.Instance.PlayEffect("char_get_sound");
            talent_image.gameObject.SetActive(true);
        })
        .Append(unit_rawImage.GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, new Vector3(10,10,0), 10, 90, fadeOut: true).SetEase(Ease.InExpo))
        .Join(frameTop_obj.DOAnchorPosY(0f, 0.25f).SetEase(Ease.OutQuint))
        .Join(frameBottom_obj.DOAnchorPosY(0f, 0.25f).SetEase(Ease.OutQuint))
        .Join(name_obj.DOAnchorPosX(0f, 0.25f).SetEase(Ease.OutQuint))
        .Join(DOTween.To(()=> alpha, x=> alpha = x, 1, 0.5f).SetEase(Ease.OutBack)
            .OnUpdate(()=>{
                name_obj.transform.SetAlpha(alpha);
            })
        )
        .Append(talent_image.transform.DOScale(new Vector3(0.7f, 0.7f, 1f), 0.25f).SetEase(Ease.InExpo))
        .Join(DOTween.To(()=> alpha, x=> alpha = x, 1, 0.5f).SetEase(Ease.OutBack)
            .OnUpdate(()=>{
                talent_image.transform.SetAlpha(alpha);
            })
        )
        .InsertCallback(3.3f, ()=>{
            AudioManager.Instance.PlayEffect("char_get_sound");
        })
        .AppendCallback(()=>{
            // 播放語音
            AudioManager.Instance.PlayVoice(voiceKey);
            sdUnit_spine.gameObject.SetActive(true);
            ok_btn.SetActive(true);
        })
        .Join(type_obj.DOSizeDelta(new Vector2(500, 88), 0.25f).SetEase(Ease.OutExpo));
    }
    //重複動畫
    private void LightAnimation(){
        Sequence seq = DOTween.Sequence();
        // The two lights cross-fade in opposite directions in 0.25-second steps. With Yoyo and -1
        // loops this repeats with no end, until the move-in sequence or OnOut kills it.
        seq.Join(lights_rawImage[0].DOColor(lightAlphaMax,light_duration))
            .Join(lights_rawImage[1].DOColor(lightAlphaMin,light_duration))
            .Append(lights_rawImage[0].DOColor(lightAlphaMin,light_duration))
            .Join(lights_rawImage[1].DOColor(lightAlphaMax,light_duration))
            .SetLoops(-1, LoopType.Yoyo);

        // The latest sequence is stored on every opening, so the kill above and OnOut stop it.
        loopAnimationList["lightEffectSequence"] = seq;
    }

    private void Init(){
        // Frames start 1500 units above and below, and the name starts 1500 to the left. The
        // move-in sequence slides each of them to 0.
        frameTop_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-6, 1500, 0);
        frameBottom_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-6, -1500, 0);
        
        unit_rawImage.color = new Color(1f, 1f, 1f, 0f);
        unit_rawImage.transform.localScale = new Vector3(2, 2, 2);
        unit_rawImage.transform.localPosition = Vector3.zero;
        sdUnit_spine.transform.SetAlpha(0);

        nameTW_rawImage.color = new Color(1f, 1f, 1f, 0f);
        name_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1500, 0, 0);
        name_obj.transform.SetAlpha(0);

        talent_image.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        talent_image.color = new Color(1f, 1f, 1f, 0);

        sdUnit_spine.gameObject.SetActive(false);
        // The type bar starts at width 73.5, and the final step of the sequence widens it.
        type_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(73.5f, 88);
        ok_btn.SetActive(false);
    }

    private void OnClickFunction(GameObject btn) {
        if (btn == ok_btn) {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            if (isFromGacha) {
                // Sets a static flag on GachaShow_Main only when the popup was opened from a
                // gacha.
                GachaShow_Main.isNewUnitShowEnd = true;
            }
            // When the current panel is the stage, CheckTip runs on its main script before the
            // popup closes.
            if(PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Stage){
                PanelManager.Instance.GetPanelScript<Stage_Main>(ENUM.GamePanelType.Stage, ENUM.PanelType.Main).CheckTip();
            }
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.GetNewUnit);
        }
    }
}
