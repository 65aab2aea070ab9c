/*
 * Places one collection slot's character image from the character master data and shows a mask
 * over characters that are not owned. The slot is revealed only after the character texture has
 * loaded, and Reset hides it and drops the texture before the slot is reused.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class CollectionCharControl : MonoBehaviour, IReset
{
    public RawImage character_RawImage;
    public Image mask_Image;

    private void Start()
    {
    }

    public void SetCharacter(int unit_id, bool isOn)
    {
        // The slot stays hidden while it is repositioned and its texture loads, and the
        // LoadCharacter callback is the only place that shows it again.
        gameObject.SetActive(false);

        APIClass.Master_Data_Char.Character_Data charData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(unit_id.ToString());
        character_RawImage.gameObject.transform.localPosition = new Vector2(charData.collect_x, charData.collect_y);
        character_RawImage.gameObject.transform.localScale    = new Vector2(charData.collect_size_x, charData.collect_size_y);
        character_RawImage.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, charData.collect_rotaion);

        // Collection_Main passes whether the unit is owned, so an unowned unit gets the mask drawn
        // over its image.
        if (isOn)
        {
            mask_Image.gameObject.SetActive(false);
        }
        else
        {
            mask_Image.gameObject.SetActive(true);
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unit_id.ToString(), character_RawImage, false, () =>
        {
            gameObject.SetActive(true);
        });
    }

    public void Reset()
    {
        gameObject.SetActive(false);
        // Clearing the texture keeps a pooled slot from keeping the previous character's image.
        character_RawImage.texture = null;
    }
}
