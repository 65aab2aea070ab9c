/*
 * Draws a soul weapon's small icon. From its level it derives a rarity, which picks the frame
 * sprite and the gradient colors of the "+level" text. The icon stays hidden until its asset has
 * loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulWeaponControl : MonoBehaviour
{
    public Image bgFrame_Image;
    public RawImage weapon_RawImage;
    public Text plus_Text;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Public Function

    public void SetInfo(APIClass.Player_Get_Lng_List.Lng_Data mdata)
    {
        // The image is hidden until the load callback runs, so an icon left over from earlier data
        // is not seen meanwhile.
        weapon_RawImage.gameObject.SetActive(false);
        bgFrame_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.EQUIP_FRAME_BASE_SPRITE_NAME + GetQualityFrameSpriteIndex(GetchangeRarity(mdata.lv)));
        AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetMaster_Data_Daily().item_data.GetData(mdata.item_id).icon_resource, weapon_RawImage, false, () =>
        {
            weapon_RawImage.gameObject.SetActive(true);
        });

        plus_Text.text = "+" + mdata.lv.ToString();
        // At level 0 the "+0" text is hidden.
        plus_Text.gameObject.SetActive(mdata.lv != 0);
        plus_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(mdata.lv)][0];
        plus_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(mdata.lv)][1];
    }

    #endregion

    #region Private Function

    private int GetQualityFrameSpriteIndex(int qualityLevel)
    {
        return GameAPI.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityLevel.ToString()).equip_frame;
    }
    /// <summary>
    /// Rarity is ceil(lv/5)+1: level 0 gives 1, levels 1 to 5 give 2, and level 6 gives 3. The
    /// value is used as a quality key and as a CharacterQuality index.
    /// </summary>
    private int GetchangeRarity(int lv)
    {
        return Mathf.CeilToInt((float)lv / 5f) + 1;
        

    }
    #endregion
}
