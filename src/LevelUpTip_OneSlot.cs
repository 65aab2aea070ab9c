/*
 * Fills one level-up tip row from a level table entry. When tip_type contains "System" and the
 * indexed feature has a name passing StringCheck, it shows that feature's localized name,
 * description and scaled sprite with a warm gradient. Otherwise it shows the level's reward item
 * through itemIcon with a green gradient, after CheckType has set the tip label.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpTip_OneSlot : MonoBehaviour, IReset
{
	public Text level_text;
	public Text title_text;
	public Text tip_text;
	public Text msg_text;
	public Image icon_image;
	public Item_OneSlot2 itemIcon;

	/// <summary>
	/// Top and bottom gradient colors as hex RGBA strings: warm tones for system tips, green tones
	/// for bonus tips.
	/// </summary>
	private string[] SystemTipColor = { "FCECA0FF", "F09E5CFF" };
	private string[] BonusTipColor = { "D8FDA9FF", "9BF691FF" };

	public void SetTipInfo(string tip_type, string level, int index, APIClass.Master_Data_Sometimes.User_Level_Data data)
	{
		CheckType(tip_type);
		level_text.text = level;
		// index picks the entry in features_list and is read only in this branch. A "System" type
		// whose feature name fails the check falls through to the reward branch.
		if (tip_type.IndexOf("System") != -1 && data.features_list[index].name.StringCheck())
		{
			title_text.text = Localization.GetString(data.features_list[index].name);
			msg_text.text = Localization.GetString(data.features_list[index].description);
			icon_image.sprite = SpriteManager.Instance.LoadSprite(data.features_list[index].icon);
			icon_image.SetNativeSize();
			// The table's icon_scale applies to both x and y after SetNativeSize, so the sprite
			// keeps its aspect ratio.
			icon_image.transform.localScale = new Vector3(data.features_list[index].icon_scale, data.features_list[index].icon_scale, 1);

			itemIcon.gameObject.SetActive(false);
			icon_image.gameObject.SetActive(true);

			tip_text.GetComponent<TextGradient>().topColor = SystemTipColor[0].HexToColor();
			tip_text.GetComponent<TextGradient>().bottomColor = SystemTipColor[1].HexToColor();
		}
		else
		{
			APIClass.Master_Data_Daily.Item_Data item_data = GameAPI.Instance.GetMaster_Data_Daily().item_data.GetData(data.reward_item_id);
			// Consumables and money show a count of 1; other item types hide the count text.
			if (item_data.type == (int)ENUM.ItemType.Consumable || item_data.type == (int)ENUM.ItemType.Money)
                itemIcon.SetInfo(data.reward_item_id, item_data.quality, 1, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            else
                itemIcon.SetInfo(data.reward_item_id, item_data.quality, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail().HideCountText();
            title_text.text = Localization.GetString(data.reward_name);
			msg_text.text = Localization.GetString(data.reward_description);
			icon_image.gameObject.SetActive(false);
			itemIcon.gameObject.SetActive(true);

			tip_text.GetComponent<TextGradient>().topColor = BonusTipColor[0].HexToColor();
			tip_text.GetComponent<TextGradient>().bottomColor = BonusTipColor[1].HexToColor();
		}

	}

	void CheckType(string type)
	{
		// Types other than the four below leave tip_text as it was.
		switch (type)
		{
			case "NextSystem":
				tip_text.text = Localization.GetString("016000127");//下一級解鎖
				break;
			case "NextBonus":
				tip_text.text = Localization.GetString("016000128");//下一級可得
				break;
			case "UnLockSystem":
				tip_text.text = Localization.GetString("016000129");//此等級解鎖
				break;
			case "UnLockBonus":
				tip_text.text = Localization.GetString("016000130");//此等級可得
				break;
		}
	}

	/// <summary>
	/// Empty, so a reset keeps whatever SetTipInfo last wrote.
	/// </summary>
	public void Reset()
	{
	}
}
