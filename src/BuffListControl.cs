using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the cave buff list: the buff's icon, name and description, the description filled
/// with the buff's value from the current cave run.
/// </summary>
public class BuffListControl : MonoBehaviour
{
    public Image buff_Image;
    public Text name_Text;
    public Text info_Text;

    /// <summary>
    /// name and info are localization keys, icon a sprite name, value the buff's value in
    /// Cave_Current.buff_list.
    /// </summary>
    public void SetBuffList(string name, string info, string icon, int value)
    {
        buff_Image.sprite = SpriteManager.Instance.LoadSprite(icon);
        name_Text.text = Localization.GetString(name);
        info_Text.text = Localization.GetString(info, value);
    }
}
