/*
 * Sets the star count and a quality tag label, either from UnitData or from explicit star and
 * quality levels. When the quality display data has a tag, the label's gradient colors are also
 * set. Without a tag, the label is emptied and the gradient keeps its previous colors.
 */
using Gradient = UnityEngine.UI.Extensions.Gradient;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrameSQ : CharacterFrame, IStarQuality {
  public StarControl star_Control;
  public Text quality_Text;

  public void SetAdditionalInfo() {

    star_Control.SetAmount((int)UnitData.star_lv);

    string Quality_Tag = DataManager.Instance.GetQualityDispData((int)UnitData.quality_lv).quality_tag;
    star_Control.SetAmount((int)UnitData.star_lv);

    if (Utility.StringCheck(Quality_Tag)) {
      Gradient textColorGra = quality_Text.GetComponent<Gradient>();
      // equip_frame is cast to ENUM.CharacterQuality to index CONST.equipQualityColor; entry 0
      // goes to vertex2 and entry 1 to vertex1.
      int quality = DataManager.Instance.GetQualityDispData((int)UnitData.quality_lv).equip_frame;

      textColorGra.vertex2 = CONST.equipQualityColor[(ENUM.CharacterQuality)quality][0];
      textColorGra.vertex1 = CONST.equipQualityColor[(ENUM.CharacterQuality)quality][1];
    }    

    quality_Text.text = (Utility.StringCheck(Quality_Tag)) ? Quality_Tag : string.Empty;
  }

  public void SetAdditionalInfo(int star_lv, int quality_lv) {
    star_Control.SetAmount(star_lv);

    string Quality_Tag = DataManager.Instance.GetQualityDispData(quality_lv).quality_tag;
    star_Control.SetAmount(star_lv);

    if (Utility.StringCheck(Quality_Tag)) {
      Gradient textColorGra = quality_Text.GetComponent<Gradient>();
      int quality = DataManager.Instance.GetQualityDispData(quality_lv).equip_frame;

      textColorGra.vertex2 = CONST.equipQualityColor[(ENUM.CharacterQuality)quality][0];
      textColorGra.vertex1 = CONST.equipQualityColor[(ENUM.CharacterQuality)quality][1];
    }

    quality_Text.text = (Utility.StringCheck(Quality_Tag)) ? Quality_Tag : string.Empty;
  }
}
