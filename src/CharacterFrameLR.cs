/*
 * Extends the star-and-quality frame with a "LV." label and a rarity sprite looked up by ID, taken
 * either from UnitData or from explicit level, star and quality values.
 */
using ElneRo;
using UnityEngine.UI;

public class CharacterFrameLR : CharacterFrameSQ, ILevelRarity {
  public void SetAdditionalInfo() {
    level_Text.text = "LV." + UnitData.lv;
    rarity_Image.sprite = SpriteManager.Instance.GetRarityImage(ID);

    base.SetAdditionalInfo();
  }

  public void SetAdditionalInfo(int level, int star_lv, int quality_lv) {
    level_Text.text = "LV." + level;
    rarity_Image.sprite = SpriteManager.Instance.GetRarityImage(ID);

    SetAdditionalInfo(star_lv, quality_lv);
  }

  public Image rarity_Image;
  public Text level_Text;
}
