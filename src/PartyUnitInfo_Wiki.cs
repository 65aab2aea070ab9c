/*
 * Fills a character's profile page and drives the fragment-collection hint. Disposition is always
 * shown, but the remaining profile fields show "???" until the player owns the unit. The fragment
 * count is colored against the number needed for an exchange. A looping alpha pulse runs on the
 * effect icon until Reset kills it, and the get button opens the item-source popup for this unit's
 * fragment.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using Utility = ElneRo.Utility;

public class PartyUnitInfo_Wiki : MonoBehaviour
{
    public GameObject story_obj;
    public GameObject info_obj;
    public GameObject get_btn;
    public Image effect_image;
    public Item_OneSlot2 fragItem;
    public Text getTipTitle_text;
    public Text amount_text;
    public Text tipMessage_text;

    private Sequence mySequence;
    private bool isHaveUnit;
    private string unitID = string.Empty;

    private void Start()
    {
        EventListener.Get(get_btn).onClick += OnClickFunction;
    }
    public void SetInfo(string id)
    {
        string age = string.Empty;
        string height = string.Empty;
        string weight = string.Empty;
        string info_1 = string.Empty;
        string info_2 = string.Empty;

        unitID = id;
        isHaveUnit = DataManager.Instance.CheckHaveUnit(unitID);
        // Disposition is filled for every unit, owned or not, unlike the fields below.
        ObjValueManager.Instance.SetText(story_obj, Localization.GetString("036000103"), Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).disposition));

        // Only owned units reveal age, height, weight and both info texts; all five use the same
        // placeholder otherwise.
        if (isHaveUnit)
        {
            age = Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).age);
            height = Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).height);
            weight = Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).weight);
            info_1 = Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).info_1);
            info_2 = Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).info_2);
        }
        else
        {
            age = "???";
            height = "???";
            weight = "???";
            info_1 = "???";
            info_2 = "???";
        }

        Utility.GetComponent<Text>(info_obj, "Title_Text").text = Localization.GetString("036000104");
        Utility.GetComponent<Text>(info_obj, "Age_Text").text = Localization.GetString("036000096") + age;
        Utility.GetComponent<Text>(info_obj, "Height_Text").text = Localization.GetString("036000146") + height;
        Utility.GetComponent<Text>(info_obj, "Weight_Text").text = Localization.GetString("036000154") + weight;
        Utility.GetComponent<Text>(info_obj, "Disposition_Text").text = Localization.GetString("036000098") + info_1;
        Utility.GetComponent<Text>(info_obj, "Info_Text").text = Localization.GetString("036000099") + info_2;


        getTipTitle_text.text = Localization.GetString("036000149");

        string fragID = (string)DataManager.Instance.GetCharacterData(unitID).frag;
        int fragAmount = DataManager.Instance.GetPlayerItem(fragID);
        // Count below the exchange requirement is red, otherwise green; for example, 12 of 30
        // shows "（12 / 30）" with 12 in red.
        string color = (fragAmount < (int)DataManager.Instance.GetCharacterData(unitID).frag_replace) ? "D6452A" : "99E05EFF";
        amount_text.text = "（<color=#" + color + ">" + fragAmount + "</color> / " + DataManager.Instance.GetCharacterData(unitID).frag_replace + "）";
        tipMessage_text.text = Localization.GetString("036000150", DataManager.Instance.GetCharacterData(unitID).frag_replace);

        // The slot's item id is built by prefixing the unit id with "frag_".
        fragItem.SetInfo("frag_" + unitID, fragAmount, ENUM.ItemOneSlotType.Item, null);

        IconEffect();
    }

    /// <summary>
    /// Pulses the effect image's alpha from 0.5 toward 1 over 0.5 s, repeated with no end (-1
    /// loops) until Reset kills it.
    /// </summary>
    private void IconEffect()
    {
        float alpha = 0.5f;

        mySequence = DOTween.Sequence();

        mySequence
            .SetLoops(-1)
            .Append(DOTween.To(() => alpha, x => alpha = x, 1f, 0.5f)
                .OnUpdate(() => { Utility.SetAlpha(effect_image.transform, alpha, null); }));
    }

    public void Reset()
    {
        // Stops the endless pulse; the main panel calls this when it goes out.
        mySequence.Kill();
    }

    private void OnClickFunction(GameObject btn)
    {
        // Uses the unitID stored by the last SetInfo call, so SetInfo must run before the button
        // is usable.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, DataManager.Instance.GetCharacterData(unitID).frag);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
    }
}
