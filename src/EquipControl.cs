/*
 * Shows one equipment entry as a slot with a quality frame, an icon, a quality tag, a level,
 * stars, and lock and selection states. SetEquip keeps the EquipInfo, reads the quality display
 * master data to choose the frame sprite, the gradient colors and the tag, then calls SetLock and
 * SetSelect. The icon loads asynchronously: Reset sets its alpha to 0, and only the load callback
 * sets it back to 1. Callers can use SetLock and SetSelect after SetEquip to change the state.
 */
using APIClass;
using CLASS;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EquipControl : MonoBehaviour, IReset
{
    public Image Bg_Image;
    public RawImage EquipIcon_RawImage;
    public Text  Plus_Text;
    public Text  Level_Text;
    public GameObject  Light_obj;
    public GameObject  Lock_obj;
    public StarControl Star_Control;

    public EquipInfo mEquipInfo;

    public void Reset()
    {
        Bg_Image.sprite = null;

        // Setting alpha to 0 hides the old icon until a new texture arrives through the LoadUI
        // callback.
        Utility.SetAlpha(EquipIcon_RawImage.transform, 0);
        EquipIcon_RawImage.texture = null;
    }
    public void SetEquip(EquipInfo mEquip)
    {
        mEquipInfo = mEquip;

        // The sprite name is the base constant followed by the equip_frame number; for example, 3
        // gives the base name plus "3".
        Bg_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.EQUIP_FRAME_BASE_SPRITE_NAME +
            GetQualityFrameSpriteIndex(mEquip.quality_level));

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(mEquip.pic_name, EquipIcon_RawImage, false,()=> { Utility.SetAlpha(EquipIcon_RawImage.transform,1); });

        Plus_Text.text = GetQualityTag(mEquip.quality_level);
        Plus_Text.gameObject.SetActive(false);
        // The quality's equip_frame number is cast to CharacterQuality to pick a color pair, where
        // entry 0 is the top color and entry 1 is the bottom color.
        Plus_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(mEquip.quality_level.ToString()).equip_frame][0];
        Plus_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(mEquip.quality_level.ToString()).equip_frame][1];
        Plus_Text.gameObject.SetActive(true);

        Level_Text.text = "LV." + mEquip.level;
        Star_Control.SetAmount(mEquip.star_level);
        SetLock(mEquip.isLock);
        // SetEquip clears selection every time, so a reused slot never keeps an earlier highlight.
        SetSelect(false);
    }

    public void SetLock(bool isLock)
    {
        // Lock_obj and Light_obj may be unassigned, and the null checks let such prefabs still
        // work.
        if (Lock_obj != null)
        {
            Lock_obj.SetActive(isLock);
        }
        if (isLock)
        {
            // Each call loads the gray material from Resources and puts it on both images.
            Bg_Image.material = Resources.Load("Materials/Gray") as Material;
            EquipIcon_RawImage.material = Resources.Load("Materials/Gray") as Material;
        }
        else
        {
            // A null material puts the images back on the default UI material.
            Bg_Image.material = null;
            EquipIcon_RawImage.material = null;
        }
    }

    public void SetSelect(bool isSelect = true)
    {
        if (Light_obj != null)
        {
            Light_obj.SetActive(isSelect);
        }
    }

    private int GetQualityFrameSpriteIndex(int qualityLevel)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityLevel.ToString()).equip_frame;
    }

    private string GetQualityTag(int qualityLevel)
    {
        // The tag is returned only when Utility.StringCheck accepts it; otherwise the result is an
        // empty string.
        return Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityLevel.ToString()).quality_tag) ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(qualityLevel.ToString()).quality_tag : string.Empty;
    }
}
