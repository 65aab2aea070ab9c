using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Affection grade-up notice of the older gift popup (Popup_Relationship): the character, the new
/// grade's icon and name and the affection level reached. A tap anywhere closes it.
/// </summary>
public class Popup_RelationshipGradeUp : GamePanel
{
    public GameObject mask_image;
    public RawImage unit_rawImage;
    public Image grade_image;
    public Text gradeName_text;
    public Text level_text;

    private string unit_id;
    private string grade_name;
    private string grade_icon;
    private int favorite_lv;

    private void Awake()
    {
        EventListener.Get(mask_image).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data is the unit id, the new grade, the grade's name (already localized), the grade icon's
    /// sprite name and the affection level.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        unit_id = Utility.LoadString(_data[0]);
        // _data[1], the grade number, is shown through its icon and name.
        grade_name = Utility.LoadString(_data[2]);
        grade_icon = Utility.LoadString(_data[3]);
        favorite_lv = Utility.LoadInt(_data[4]);
    }

    public override void In()
    {
        grade_image.sprite = SpriteManager.Instance.LoadSprite(grade_icon);
        gradeName_text.text = grade_name;
        level_text.text = favorite_lv.ToString();
        AssetBundleManager.Instance.LoadCharacter(unit_id, unit_rawImage);
        AssetBundleManager.Instance.Preload(() =>
        {
            base.In();
        });
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(PopPanelType.RelationshipGradeUp);
    }
}
