/*
 * Confirmation popup for a one-key level up. SetInfo takes the unit id, before and after level and
 * exp, the next-level exp, and an item-to-count material map, then fills the texts and exp bar. In
 * spawns one pooled slot per material, and OnOut returns them to the pool. Cancel writes the
 * before level and exp back into the player's unit data and adds each material count back to the
 * player's items. Confirm sends the strengthen request, and on success it closes the popup and
 * refreshes the forging panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_OneKeyLevelUp : GamePanel
{
    public GameObject itemOneSlot_obj;
    public GameObject close_btn;
    public GameObject confirm_btn;
    public Image exp_image;
    public Text title_text;
    public Text msg_text;
    public Text beforeLv_text;
    public Text afterLv_text;
    public Text exp_text;

    private string unitID;
    private int beforeLevel;
    private int afterLevel;
    /// <summary>
    /// The before values are what the cancel path writes back into the unit data.
    /// </summary>
    private int beforeExp;
    private int afterExp;
    private int nextExp;

    public readonly string MATERIAL_ITEM_TAG = "MATERIAL_ITEM_TAG";
    private List<GameObject> itemList = new List<GameObject>();
    private Dictionary<string, int> materialList = new Dictionary<string, int>();

    private void Start()
    {
        EventListener.Get(close_btn).onClick = OnClick;
        EventListener.Get(confirm_btn).onClick = OnClick;
    }

    public override void In()
    {
        CreateMaterialItem();
        base.In();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(MATERIAL_ITEM_TAG, itemList);
    }

    public override void SetInfo(params object[] _data)
    {
        unitID = Utility.LoadString(_data[0], string.Empty);
        beforeLevel = Utility.LoadInt(_data[1],0);
        afterLevel = Utility.LoadInt(_data[2], 0);
        beforeExp = Utility.LoadInt(_data[3], 0);
        afterExp = Utility.LoadInt(_data[4], 0);
        nextExp = Utility.LoadInt(_data[5], 0);
        // _data needs at least seven items, and [6] must be a Dictionary<string, int> of item id
        // to count, or the cast throws.
        materialList = (Dictionary<string, int>)_data[6];

        SetUI();
    }

    private void SetUI()
    {
        title_text.text = Localization.GetString("036000155");
        msg_text.text = Localization.GetString("036000156");

        beforeLv_text.text = beforeLevel.ToString();
        afterLv_text.text = afterLevel.ToString();
        // For example, 30 out of 120 exp fills a quarter of the bar. A nextExp of 0 gives a
        // non-finite float instead of throwing.
        exp_image.fillAmount = (float)afterExp / nextExp;
        exp_text.text = afterExp.ToString() + "/" + nextExp;

        Utility.GetComponent<Text>(close_btn, "Text").text = Localization.GetString("005000037");
        Utility.GetComponent<Text>(confirm_btn, "Text").text = Localization.GetString("016000005");
    }

    private void CreateMaterialItem()
    {
        // Spawned slots are recorded in itemList so OnOut can despawn exactly these.
        itemList.Clear();
        foreach (string k in materialList.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(MATERIAL_ITEM_TAG, itemOneSlot_obj, itemList);
            obj.SetActive(true);

            obj.GetComponent<Item_OneSlot2>().SetInfo(k, materialList[k]).EnableLongPressShowItemDetail();
        }
    }

    private void OnPlayer_Unit_Strengthen(bool isSuccess, int errorCode, object userData)
    {
        // On failure nothing changes and the popup stays open.
        if (isSuccess)
        {
            CharacterStatManager.Instance.ShouldCheckPower(unitID);

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.OneKeyLevelUp);
            // The level-up animation check is given true only when the level actually rose.
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).CheckPlayLevelUpAnimation(afterLevel > beforeLevel);

            // Only the level is written here. The exp value in the unit data is left as it is.
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitID).lv = afterLevel;

            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charUpGrade.SetInfo();
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charInfo.SetExp();
        }
    }

    private void OnClick(GameObject btn)
    {
        if (btn == close_btn)
        {
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitID).lv = beforeLevel;
            GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitID).exp = beforeExp;

            foreach (string k in materialList.Keys)
            {
                DataManager.Instance.AddPlayerItem(k, materialList[k]);
            }

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.OneKeyLevelUp);
        }
        else if (btn == confirm_btn)
        {
            // The string unit id is sent as an int and becomes 0 if it is not numeric.
            GameAPI.Instance.Player_Unit_Strengthen(Utility.LoadInt(unitID, 0), materialList, OnPlayer_Unit_Strengthen);
        }
    }

}
