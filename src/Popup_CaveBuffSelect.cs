/*
 * Lets the player reveal one of three covered boxes and then confirm. In resets the texts, hides
 * the confirm button and covers every box. The first box clicked while isOpen is false goes
 * through openShow, which sets isOpen so later box clicks do nothing, fills that box from the
 * fight-end get_buff_list and shows confirm. Confirm plays a sound, closes the popup and clears
 * get_buff_list, so the list has to be read by openShow before confirming.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_CaveBuffSelect : GamePanel
{
    public Text title_Text;
    public Text botTip_Text;
    public GameObject[] Box_Btn = new GameObject[3];
    public GameObject confirm_Btn;
    /// <summary>
    /// Set when a box is revealed and reset in In, so each opening allows exactly one reveal.
    /// </summary>
    private bool isOpen = false;

    private void Start()
    {
        EventListener.Get(Box_Btn[0]).onClick = OnClick;
        EventListener.Get(Box_Btn[1]).onClick = OnClick;
        EventListener.Get(Box_Btn[2]).onClick = OnClick;
        EventListener.Get(confirm_Btn).onClick = OnClick;
    }
    private void Update()
    {

    }
    public override void In()
    {
        isOpen = false;
        title_Text.text = Localization.GetString("031000040");
        botTip_Text.text = Localization.GetString("031000041");
        // The confirm label is read from its child named "Text".
        confirm_Btn.GetComponent<Text>("Text").text = Localization.GetString("016000005");
        confirm_Btn.SetActive(false);
        foreach (GameObject _mobj in Box_Btn)
        {
            // Each box has a GetBuff child for the revealed buff and an Image child for the cover;
            // In shows the cover and hides the buff.
            _mobj.transform.Find("GetBuff").gameObject.SetActive(false);
            _mobj.transform.Find("Image").gameObject.SetActive(true);
        }
        base.In();
    }
    private void OnClick(GameObject btn)
    {
        if (btn == Box_Btn[0] && !isOpen)
        {
            openShow(Box_Btn[0]);
        }
        else if (btn == Box_Btn[1] && !isOpen)
        {
            openShow(Box_Btn[1]);
        }
        else if (btn == Box_Btn[2] && !isOpen)
        {
            openShow(Box_Btn[2]);

        }
        else if (btn == confirm_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveBuffSelect);
            GameAPI.Instance.GetCave_Fight_End().get_buff_list.Clear();
        }
    }
    private void openShow(GameObject mobj)
    {
        isOpen = true;
        mobj.transform.Find("GetBuff").gameObject.SetActive(true);
        mobj.transform.Find("Image").gameObject.SetActive(false);
        // Every key writes the same text and image, so with several keys the last one enumerated
        // is what shows; with no keys the GetBuff child keeps whatever it held before.
        foreach (string _key in GameAPI.Instance.GetCave_Fight_End().get_buff_list.Keys)
        {
            mobj.GetComponent<Text>("GetBuff/Text").text = Localization.GetString(GameAPI.Instance.GetMaster_Data_Seldom().cave_buff_data.GetData(_key).buff_name);
            mobj.GetComponent<Image>("GetBuff/Image").sprite = SpriteManager.Instance.LoadSprite(GameAPI.Instance.GetMaster_Data_Seldom().cave_buff_data.GetData(_key).status_icon);
        }
        confirm_Btn.SetActive(true);
    }
}
