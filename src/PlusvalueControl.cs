/*
 * Fills one stat row: an icon and title for a stat type, "+before" and "+after" values, and an
 * arrow whose sprite and color show whether after exceeds before. Reset clears both sprites so the
 * row can be reused from a pool.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using Ionic.Zlib;
using ENUM;

public class PlusvalueControl : MonoBehaviour, IReset
{
    public GameObject after_Obj;
    public Image typeIcon_Image;
    public Text title_Text;
    public Text beforeValue_Text;
    public Text afterValue_Text;
    public Image arrow_Image;
    public const string GREENARROW = "member_icon_updatearrow";
    public const string REDARROW = "member_icon_declinearrow";

    private Color originColor = new Color(245.0f / 255, 1, 148.0f / 255);
    private Color plusColor = new Color(166.0f / 255, 1, 100.0f / 255);
    private Color minusColor    = new Color(1, 48.0f / 255, 0.0f);

    void Start()
    {

    }

    void Update()
    {

    }

    public void Reset()
    {
        typeIcon_Image.sprite = null;
        arrow_Image.sprite = null;
    }

    /// <summary>
    /// With the default arguments (after 0, isNew true), the after part is hidden. The arrow is
    /// green only when after is strictly greater than before: before 10 and after 10 gives the red
    /// arrow and the minus color.
    /// </summary>
    public void SetPlusValue(int type, float before, float after = 0, bool isNew = true, bool compare = false)
    {
        typeIcon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + type);

        // The before text is reset to the origin color on every call, so a reused row loses an
        // earlier plusColor unless isNew and compare are both true.
        beforeValue_Text.color = originColor;
        title_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(type);
        beforeValue_Text.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(type, before);
        afterValue_Text.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(type, after);

        if (isNew && compare)
        {
            beforeValue_Text.color = plusColor;
        }

        if (after == 0 && isNew)
        {
            after_Obj.SetActive(false);
        }
        else
        {
            after_Obj.SetActive(true);
        }

        if (after > before)
        {
            arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GREENARROW);
            afterValue_Text.color = plusColor;
        }
        else
        {
            arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(REDARROW);
            afterValue_Text.color = minusColor;
        }
    }

}
