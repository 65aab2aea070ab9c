/*
 * Plays the equipment star-up popup. SetInfo copies the given EquipInfo, keeps its star level in
 * fakeStarCount and gives the equip control a copy with zero stars. It then fills the stat and
 * name texts for that level. When the panel comes in, StarUpAnimation builds two looping light
 * tweens and one sequence. The sequence spawns pooled stars, flies a temporary star onto the last
 * one, slides the boards in, and calls CloseLight at closeDelayTime to reveal that star. A mask
 * click skips to the end, or, once isShowEnd is set, notifies the equip upgrade screen and closes
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using UnityEngine.UI;
using DG.Tweening;
using APIClass;
using CLASS;

/// <summary>
/// 裝備升星介面
/// </summary>
public class Popup_EquipStarUp : GamePanel
{
    public GameObject starOneSlot_obj;

    public GameObject center_obj;
    public GameObject tempCenter_obj;

    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;

    public GameObject tabTip_obj;
    public Image mask_image;
    public Image bg_image;
    public Image lightEffect1_image;
    public Image lightEffect2_image;
    public Image tempStar_image;

    public Text StarUpTip_text;
    public Text StateUpTip_text;
    public Text name_text;
    public Text state_text;

    private Sequence starUpSequence;

    public ParticleSystem starUp_particle;

    public EquipControl equip_control;
    EquipInfo equip_info;

    /// <summary>
    /// These values are passed to DOTween as durations in seconds, so raising one slows its effect.
    /// closeDelayTime is instead an absolute time within starUpSequence.
    /// </summary>
    public float lightEffectRotSpeed;
    public float lightEffectScaleSpeed;
    public float lightEffect2RotSpeed;
    public float lightEffect2ScaleSpeed;
    public float tempStarAlphaSpeed;
    public float tempStarRotSpeed;
    public float tempstarScaleSpeed;
    public float subLightEffect1ScaleSpeed;
    public Vector3 subLightEffect1Scale;
    public float closeDelayTime;
    public float shakeSpeed;
    public float bgScaleSpeed;

    /// <summary>
    /// Set true only by the last callback of starUpSequence; it decides whether a mask click closes
    /// the popup or skips the animation.
    /// </summary>
    bool isShowEnd = false;

    readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG_EquipStarUp";

    List<GameObject> starList = new List<GameObject>();

    /// <summary>
    /// Overwritten in SetInfo with the equip's star level. The last of this many stars is treated
    /// as the new one, so the value must be at least 1 for starList[fakeStarCount - 1] to exist.
    /// </summary>
    public int fakeStarCount = 4;

    string unitID = string.Empty;

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        PoolManager.Instance.DespawnList(STAR_ITEM_TAG, starList);

        base.Out(action);
    }

    void Start()
    {
        EventListener.Get(mask_image.gameObject).onClick += OnClickFunction;

        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");

        StarUpTip_text.text = Localization.GetString("016000066");
        StateUpTip_text.text = Localization.GetString("016000067");
    }

    public override void In()
    {
        base.In();
    }

    protected override void OnIn()
    {
        StarUpAnimation();
    }

    public override void SetInfo(params object[] _data)
    {
        unitID = Utility.LoadString(_data[0]);

        EquipInfo rawEquipInfo = (EquipInfo)_data[1];

        // A new EquipInfo is built from the passed values, so zeroing star_level below leaves the
        // caller's object unchanged.
        equip_info = new EquipInfo(rawEquipInfo.charID, rawEquipInfo.type, rawEquipInfo.name, rawEquipInfo.level, rawEquipInfo.quality_level, rawEquipInfo.star_level, rawEquipInfo.exp, rawEquipInfo.pic_name);

        fakeStarCount = equip_info.star_level;
        // The equip control gets zero stars, while SetState and SetName use fakeStarCount for the
        // new level.
        equip_info.star_level = 0;

        equip_control.SetEquip(equip_info);
        SetState();
        SetName();
    }

    private Sequence lightSq;
    private Sequence lightSq2;

    /// <summary>
    /// Both light loops run forever (SetLoops(-1)); the previous run's loops are killed before new
    /// ones are built. CloseLight only hides the objects they animate.
    /// </summary>
    void StarUpAnimation()
    {
        float tempStarAlpha = 0;
        float boardAlpha = 0;

        lightSq.Kill();
        lightSq = DOTween.Sequence();
        lightSq.Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 180), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
               .Join(lightEffect1_image.transform.DOScale(new Vector3(1.6f, 1.6f, 1), lightEffectScaleSpeed))
               .Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 360), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
               .Join(lightEffect1_image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), lightEffectScaleSpeed)).SetLoops(-1);

        lightSq2.Kill();
        lightSq2 = DOTween.Sequence();
        lightSq2.Append(lightEffect2_image.transform.DORotate(new Vector3(0, 0, 720), lightEffect2RotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);

        // Kill(true) completes any previous run before killing it, so its callbacks finish before
        // the new sequence is built.
        starUpSequence.Kill(true);
        starUpSequence = DOTween.Sequence();
        // Prepended so stars are spawned and every animated object is reset before any tween
        // starts.
        starUpSequence.PrependCallback(() =>
        {
            CreateStar();
            AnimationInit();
        }).Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f))
          .Append(lightEffect2_image.transform.DOScale(new Vector3(3, 3, 0), lightEffect2ScaleSpeed))
          .AppendInterval(0.5f)
          .AppendCallback(() =>
          {
              AudioManager.Instance.PlayEffect("bat_ph_sw09");
              // Parenting to the last star with a zero local position puts the temporary star on
              // that slot. The next SetParent keeps that world position, Unity's default, while
              // moving it back under tempCenter_obj.
              tempStar_image.transform.SetParent(starList[fakeStarCount - 1].transform);
              tempStar_image.transform.localPosition = Vector3.zero;
              tempStar_image.transform.SetParent(tempCenter_obj.transform);
          })
          .Append(DOTween.To(() => tempStarAlpha, (x) => tempStarAlpha = x, 1, tempStarAlphaSpeed).OnUpdate(() =>
          {
              tempStar_image.transform.SetAlpha(tempStarAlpha);
          }))
          .Join(tempStar_image.transform.DORotate(new Vector3(0, 0, 360), tempStarRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
          .Join(tempStar_image.transform.DOScale(new Vector3(0.85f, 0.85f, 0), tempstarScaleSpeed))
          .AppendCallback(() =>
          {
              AudioManager.Instance.PlayEffect("sys_sh_stu01");
          })
          .Append(leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(421f, 0.25f).SetEase(Ease.OutBack))
          .Join(rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(-959, 0.25f).SetEase(Ease.OutBack))
          .Join(DOTween.To(() => boardAlpha, (x) => boardAlpha = x, 1, 0.25f).OnUpdate(() =>
          {
              leftBoard_obj.transform.SetAlpha(boardAlpha);
          }))
          .Join(DOTween.To(() => boardAlpha, (x) => boardAlpha = x, 1, 0.25f).OnUpdate(() =>
          {
              rightBoard_obj.transform.SetAlpha(boardAlpha);
          }))
          .InsertCallback(closeDelayTime, () =>
          {
              CloseLight();
          })
          .AppendCallback(() =>
          {
              tabTip_obj.SetActive(true);
              isShowEnd = true;
          });
    }

    void SkipAnimation()
    {
        // Complete(true) jumps to the end and fires the remaining callbacks, including CloseLight
        // and the one setting isShowEnd.
        starUpSequence.Complete(true);
        // Hides the second light, which CloseLight has by now moved onto the new star.
        lightEffect2_image.gameObject.SetActive(false);
    }

    void CreateStar()
    {
        for (int i = 0; i < fakeStarCount; ++i)
        {
            GameObject starOneSlot_object = PoolManager.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, starList);
            starOneSlot_object.SetActive(true);

            // The star being gained starts transparent and is made opaque in CloseLight.
            if (i == fakeStarCount - 1)
            {
                Utility.GetComponent<Image>(starOneSlot_object, "Star_Image").color = new Color(1, 1, 1, 0);
            }
        }
    }

    void SetName()
    {
        // The colour comes from quality display data. The name comes from equip data looked up by
        // unit id, equip type and the new star level.
        string nameColor = GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(equip_info.quality_level.ToString()).color;
        Master_Data_Seldom.Equip_Data equipData = GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(DataManager.Instance.GetEquipName(unitID, equip_info.type, fakeStarCount));

        name_text.text = Localization.GetString((string)equipData.name);
        name_text.color = Utility.HexToColor(nameColor);
    }

    void SetState()
    {
        string fomat = "{0} + <color=#8CFA7EFF>{1}</color>";

        string equipName = equip_info.name;

        // Types below 4 read an integer from StatValue; the rest read a float from MSStatValue,
        // both at the new star level.
        if ((int)equip_info.type < 4)
        {
            state_text.text = string.Format(fomat, DataManager.Instance.GetValueTypeString((int)GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type), DataManager.Instance.GetValueString((int)GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type, Utility.LoadInt(EquipStatManager.Instance.StatValue(equipName, equip_info.level, fakeStarCount, equip_info.quality_level, ENUM.StatType.none))));
        }
        else
        {
            state_text.text = string.Format(fomat, DataManager.Instance.GetValueTypeString((int)GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type), DataManager.Instance.GetValueString((int)GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type, Utility.LoadFloat(EquipStatManager.Instance.MSStatValue(equipName, equip_info.level, fakeStarCount, equip_info.quality_level, ENUM.StatType.none))));
        }
    }

    void CloseLight()
    {
        Utility.GetComponent<Image>(starList[fakeStarCount - 1], "Star_Image").color = new Color(1, 1, 1, 1);
        tempStar_image.gameObject.SetActive(false);
        lightEffect1_image.gameObject.SetActive(false);

        // Moves the second light under the new star's "Light" child and regrows it from zero;
        // AnimationInit puts it back under center_obj.
        lightEffect2_image.transform.SetParent(Utility.GetGameObject(starList[fakeStarCount - 1], "Light").transform);
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.localPosition = Vector3.zero;
        lightEffect2_image.transform.DOScale(subLightEffect1Scale, subLightEffect1ScaleSpeed);

        starUp_particle.Play();

        center_obj.transform.DOShakePosition(shakeSpeed, 10, 10, 90);

        // Grows the background from the zero size set in AnimationInit to a height of 221.
        bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 221), bgScaleSpeed).SetEase(Ease.OutBack);
    }

    void AnimationInit()
    {
        // Sets the start state for each run. The boards later move to 421 and -959 on X, and the
        // mask fades from white to half-transparent black. Both lights are reshown after
        // CloseLight or SkipAnimation hid them.
        mask_image.color = Color.white;
        leftBoard_obj.transform.localPosition = new Vector3(-1000, -12.5f);
        rightBoard_obj.transform.localPosition = Vector3.zero;

        bg_image.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

        lightEffect1_image.gameObject.SetActive(true);
        lightEffect2_image.gameObject.SetActive(true);

        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.SetParent(center_obj.transform);
        lightEffect2_image.transform.SetSiblingIndex(3);
        lightEffect2_image.transform.localPosition = new Vector3(0.5f, 4.0f);

        tempStar_image.transform.SetParent(tempCenter_obj.transform);
        tempStar_image.transform.localPosition = Vector3.zero;
        tempStar_image.color = new Color(1, 1, 1, 0);
        // Scale 4 and alpha 0 are the start values that the sequence tweens to 0.85 and 1.
        tempStar_image.transform.localScale = new Vector3(4, 4, 1);

        tempStar_image.gameObject.SetActive(true);

        tabTip_obj.SetActive(false);
        isShowEnd = false;
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == mask_image.gameObject)
        {
            // Before the show ends, a click only skips it. Afterwards it tells the equip upgrade
            // screen the show is done and closes this popup.
            if (isShowEnd)
            {
                AudioManager.Instance.PlayEffect("sys_ui_con01");

                Equip_Main equipMain_script = PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main);

                equipMain_script.equipUpgrade.DoneForStarUpShow();
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EquipStarUp);
            }
            else
                SkipAnimation();
        }
    }
}
