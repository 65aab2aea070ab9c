/*
 * Plays the breakthrough-success popup for one piece of equipment and hands control back to the
 * equipment upgrade board when it is dismissed. SetInfo keeps a copy of the incoming equipment one
 * quality level lower, so the icon first shows the pre-breakthrough state, and fills the name and
 * stat texts. In resets every animated element, and OnIn then starts a DOTween sequence in which a
 * hammer strikes three times, the icon is raised to the new quality, and the side boards slide in.
 * Taps on the mask image either skip to the end of the sequence or, once it has ended, close the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;

/// <summary>
/// Popup_EquipQualityUp
/// 裝備突破成功特效視窗
/// </summary>
public class Popup_EquipQualityUp : GamePanel
{
    #region Variable
    #region Reference
    /// <summary>
    /// 中間道具圖片
    /// </summary>
    public GameObject center_obj;
    /// <summary>
    /// 左邊節點提示
    /// </summary>
    public GameObject leftBoard_obj;
    /// <summary>
    /// 右邊名稱/效果提示
    /// </summary>
    public GameObject rightBoard_obj;
    /// <summary>
    /// 確認提示(關閉)
    /// </summary>
    public GameObject tabTip_obj;
    /// <summary>
    /// 遮罩
    /// </summary>
    public Image mask_image;
    /// <summary>
    /// 底框
    /// </summary>
    public Image bg_image;
    #endregion Reference

    #region UI動畫相關
    /// <summary>
    /// 突破成功提示
    /// </summary>
    public Text qualityUpTip_text;
    /// <summary>
    /// 裝備名稱
    /// </summary>
    public Text name_text;

    /// <summary>
    /// 裝備狀態
    /// </summary>
    public Text state_text;

    /// <summary>
    /// 槌子衝擊力特效
    /// </summary>
    public ParticleSystem hammerPunch_Particle;

    /// <summary>
    /// 底框光芒特效
    /// </summary>
    public ParticleSystem equipexpo_Paritcle;

    /// <summary>
    /// 槌子
    /// </summary>
    public Image hammer_Image;

    /// <summary>
    /// 道具遮罩 : 用來區別突破後的裝備
    /// </summary>
    public Image itemMask_Image;
    #endregion UI動畫相關

    #region
    /// <summary>
    /// 裝備控制器
    /// </summary>
    public EquipControl equip_control;
    /// <summary>
    /// 裝備資訊(基於舊裝備 : 突破前)
    /// </summary>
    private CLASS.EquipInfo equip_info;
    /// <summary>
    /// 動畫播放結束
    /// </summary>
    private bool isShowEnd = false;
    /// <summary>
    /// 突破
    /// </summary>
    public Text limitBreak_Tip_Text;

    /// <summary>
    /// Kept in a field so the tap handler can force the running timeline to finish.
    /// </summary>
    public Sequence m_Sequence;
    #endregion Reference
    #endregion Variable

    #region ConstVariable
    private readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG_EquipQualityUp";
    #endregion ConstVariable

    #region UnityMethod
    void OnDisable()
    {
    }

    /// <summary>
    /// The mask image is the only tap target this popup registers, so it serves both to skip the
    /// animation and to close the popup.
    /// </summary>
    void Start()
    {
        EventListener.Get(mask_image.gameObject).onClick += OnClickFunction;

        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");  //點擊畫面關閉視窗
        limitBreak_Tip_Text.text = Localization.GetString("036000151");     //突破
        qualityUpTip_text.text = Localization.GetString("016000067");  //突破成功！
    }

    /// <summary>
    /// Everything goes back to its start pose before the base class shows the panel, so a reopened
    /// popup does not begin from the previous run's end state.
    /// </summary>
    public override void In()
    {
        ResetAll();
        base.In();
    }

    /// <summary>
    /// Both boards are switched back on here because ResetAll disables them; they still sit
    /// off-screen at ±2000 until the sequence moves them in.
    /// </summary>
    protected override void OnIn()
    {
        rightBoard_obj.SetActive(true);
        leftBoard_obj.SetActive(true);

        QualityUpAnimation();
    }
    #endregion UnityMethod

    /// <summary>
    /// Read only by SetName, which uses it to build the key for the equipment data entry.
    /// </summary>
    private string unitID = string.Empty;

    #region PublicMethod
    /// <summary>
    /// Expects _data[0] to be the unit id and _data[1] a CLASS.EquipInfo; anything else in slot 1
    /// makes the cast throw before any field is set.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        unitID = Utility.LoadString(_data[0], string.Empty);
        CLASS.EquipInfo _info = (CLASS.EquipInfo)_data[1];
        // A new object is built rather than the caller's being edited, and it is one level lower.
        // For example, an upgraded item at quality 3 is stored here at quality 2, and the final
        // sequence callback raises it back to 3.
        equip_info = new CLASS.EquipInfo(_info.charID, _info.type, _info.name, _info.level, _info.quality_level-1, _info.star_level, _info.exp, _info.pic_name);
        equip_control.SetEquip(equip_info);

        SetState();
        SetName();
    }
    #endregion PublicMethod

    #region PrivateMethod

    /// <summary>
    /// Local positions: the hammer starts at hammerOriPosi after ResetAll, and every strike returns
    /// to hammerFinalPosi.
    /// </summary>
    private Vector3 hammerOriPosi = new Vector3(600, -250, 0);
    private Vector3 hammerFinalPosi = new Vector3(280, -240, 0);

    /// <summary>
    /// 突破動畫
    /// </summary>
    private void QualityUpAnimation()
    {  
        // A fresh sequence is built on each showing. Each Join runs alongside the preceding
        // Append. The mask dims to half alpha, the hammer fades in and swings to its strike
        // position, and then three strikes follow. Each strike plays a sound and the punch
        // particle, and pulses the icon from 1.5 to 1.3 scale. The item mask alpha rises to 0.25,
        // then 0.65, then fades to 1 while the hammer fades out. A callback then increments
        // quality_level, refreshes the icon and plays the glow particle. The background grows to
        // 220 high, the boards slide in, and the close tip appears.
        m_Sequence = DOTween.Sequence();
        //槌子開始落下和背景滑動
        m_Sequence.Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.25f))
                  .Append(hammer_Image.DOColor(new Color(1, 1, 1, 1), 0.5f))
                  .Join(hammer_Image.transform.DOLocalMove(hammerFinalPosi, 0.5f).SetEase(Ease.OutExpo))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f).SetEase(Ease.OutExpo))
                  .Join(hammer_Image.transform.DORotate(new Vector3(0, 0, -100), 0.5f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -140), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x + 20, hammerFinalPosi.y + 20, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.25f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -60), 0.3f).SetEase(Ease.InExpo))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .AppendCallback(() =>
                  {
                      //音效
                      AudioManager.Instance.PlayEffect("sys_sh_qu");
                      //播放槌子撃出特效
                      hammerPunch_Particle.Play();
                  })
                  //左邊點點亮3下,並且相應裝備亮
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.05f).SetEase(Ease.Linear))
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.1f).SetEase(Ease.Linear))
                  .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 0.25f), 0.15f))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -120), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.25f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -60), 0.3f).SetEase(Ease.InExpo))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .AppendCallback(() =>
                  {
                      //音效
                      AudioManager.Instance.PlayEffect("sys_sh_qu");
                      //播放槌子撃出特效
                      hammerPunch_Particle.Play();
                  })
                  //左邊點點亮2下
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.05f).SetEase(Ease.Linear))
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.1f).SetEase(Ease.Linear))
                  .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 0.65f), 0.15f))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -120), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.25f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -60), 0.3f).SetEase(Ease.InExpo))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .AppendCallback(() =>
                  {
                      //音效
                      AudioManager.Instance.PlayEffect("sys_sh_qu");
                      //播放槌子撃出特效
                      hammerPunch_Particle.Play();
                  })
                  //左邊點點亮1下
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.05f).SetEase(Ease.Linear))
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.1f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -100), 0.4f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.4f).SetEase(Ease.Linear))
                  //遮罩恢復
                  .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 1), 1.0f))
                  //槌子隱藏
                  .Join(hammer_Image.DOColor(new Color(1, 1, 1, 0), 1.0f))

                  .AppendCallback(() =>
                  { 
                      //裝備向上突破
                      equip_info.quality_level++;
                      //設定裝備圖示到 item_control
                      equip_control.SetEquip(equip_info);
                      //恢復
                      itemMask_Image.color = new Color(1, 1, 1, 0);
                      //音效
                      AudioManager.Instance.PlayEffect("sys_sh_un01");

                      //播放裝備等級提升特效
                      equipexpo_Paritcle.Play();
                  })

                    //2.邊版擴張                 
                    .Append(bg_image.rectTransform.DOSizeDelta(new Vector2(0, 220), 0.3f, true).SetEase(Ease.OutExpo))
                    .Append(rightBoard_obj.transform.DOLocalMove(new Vector3(600, -100, 0), 0.25f, true).SetEase(Ease.OutExpo))
                    .Append(leftBoard_obj.transform.DOLocalMove(new Vector3(-600, 0, 0), 0.25f, true).SetEase(Ease.OutExpo))
                    .AppendCallback(() =>
                    {
                        // This flag flips only at the very end of the timeline. Until then, a tap
                        // skips the animation instead of closing the popup.
                        isShowEnd = true;
                        //確認提示(關閉) 版顯示
                        tabTip_obj.SetActive(true);
                    });

    }

    /// <summary>
    /// 設置裝備圖示的名字
    /// </summary>
    private void SetName()
    {
        // SetName is called from SetInfo after the level has been lowered, so this colour is
        // looked up for the quality level held at that moment.
        string color = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(equip_info.quality_level.ToString()).color;
        // The equipment data key comes from DataManager, built from the unit id, the equipment
        // type and the star level.
        APIClass.Master_Data_Seldom.Equip_Data equip_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(DataManager.Instance.GetEquipName(unitID, equip_info.type, equip_info.star_level));
        name_text.text = Localization.GetString(equip_data.name);
        name_text.color = Utility.HexToColor(color);
    }

    private void SetState()
    {
        // Placeholder {0} receives the stat's label and {1} its value, which is wrapped in
        // rich-text colour tags.
        string str = "{0} + <color=#8CFA7EFF>{1}</color>";

        string equipName = equip_info.name; 
        // Types whose enum value is below 4 read an integer from StatValue, while the rest read a
        // float from MSStatValue. Both are passed quality_level + 1, which is the
        // post-breakthrough level, because equip_info holds one level less.
        if ((int)equip_info.type < 4)
            state_text.text = string.Format(str, DataManager.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type),
                                            DataManager.Instance.GetValueString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type,
                                                                                Utility.LoadInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipName, equip_info.level, equip_info.star_level, equip_info.quality_level+1, ENUM.StatType.none), 0), false));
        else
            state_text.text = string.Format(str, DataManager.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type),
                                            DataManager.Instance.GetValueString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipName).value_type,
                                                                                Utility.LoadFloat(MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipName, equip_info.level, equip_info.star_level, equip_info.quality_level + 1, ENUM.StatType.none), 0f), false));
    }

    /// <summary>
    /// 確認提示(關閉) 版顯示
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        // Only taps on the mask are acted on.
        if (btn == mask_image.gameObject)
        {
            if (isShowEnd)
            {
                // Once the animation has finished, the equipment upgrade board on Equip_Main is
                // told the breakthrough display is done before this popup closes.
                AudioManager.Instance.PlayEffect("sys_ui_con01");
                PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).equipUpgrade.DoneForQualityUpShow();
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EquipQualityUp);
            }

            else
            {
                // Completing with callbacks fires every remaining AppendCallback, including the
                // quality increment and icon refresh. A skipped animation therefore still ends
                // with the upgraded equipment shown.
                m_Sequence.Complete(true);
                isShowEnd = true;
                // This repeats the end state directly, so the upgraded icon is left without the
                // overlay after the skip.
                itemMask_Image.color = new Color(1, 1, 1, 0);
                tabTip_obj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Restores the pose that QualityUpAnimation expects at its start: an untinted, transparent
    /// item mask, and the hammer transparent at its origin.
    /// </summary>
    private void ResetAll()
    {
        isShowEnd = false;
        //遮罩恢復
        itemMask_Image.color = new Color(1, 1, 1, 0);
        //槌子重設
        hammer_Image.transform.localPosition = hammerOriPosi;      
        hammer_Image.transform.localScale = new Vector3(1, 1, 1);
        // This is the hammer's starting tilt; the first swing rotates it from here to -100
        // degrees.
        hammer_Image.transform.eulerAngles = new Vector3(0, 0, -170);
        hammer_Image.color = new Color(1, 1, 1, 0);
        //底桉調整
        bg_image.rectTransform.sizeDelta = new Vector2(bg_image.rectTransform.sizeDelta.x, 0);
        //兩邊物件位置恢復
        leftBoard_obj.transform.localPosition = new Vector3(-2000, 0, 0);
        // Both boards are parked 2000 units off to each side. The sequence moves them to -600 and
        // 600 when the background has grown.
        rightBoard_obj.transform.localPosition = new Vector3(2000, 0, 0);
        // The close tip stays hidden until isShowEnd is set, either by the last sequence callback
        // or by a skip.
        tabTip_obj.SetActive(false);
        rightBoard_obj.SetActive(false);
        leftBoard_obj.SetActive(false);
    }
    
    #endregion PrivateMethod
}
