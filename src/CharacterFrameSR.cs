/*
 * Shows the rarity sprite for ID and reveals the soul object, then fills stars and quality through
 * the base frame.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrameSR : CharacterFrameSQ, ISoulRarity {
  public Image rarity_Image;
  public GameObject soul_Obj;

  public void SetAdditionalInfo() {
    rarity_Image.sprite = SpriteManager.Instance.GetRarityImage(ID);
    soul_Obj.SetActive(true);

    base.SetAdditionalInfo();
  }
}
