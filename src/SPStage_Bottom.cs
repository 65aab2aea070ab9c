/*
 * Bottom bar of the SPStage screen showing five party slots and the party's power, with a button
 * that opens unit selection. In first requests fresh party data. Only on success does it pick the
 * party index (0 for Explore, otherwise the player's use_party), fill the slots, compute the power
 * and show the panel through the base In. The selection flow sends the result back through
 * UpdateParty, which redraws only changed slots. partyList is shared by these paths and reset to
 * five empty entries on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SPStage_Bottom : GamePanel
{
    // 更換隊伍按鈕
    public GameObject change_btn;
    // 請選擇隊伍文字
    public Text tip_text;
    // 戰力文字
    public Text power_text;
    // 角色物件
    public GameObject[] party = new GameObject[5];

    // 上層界面傳來的類型
    private ENUM.SelectType partyType = ENUM.SelectType.SPParty;
    // 當前隊伍
    private int[] partyList = new int[5];
    // 當前聯隊編號
    private int nowPartyIndex = 1;

    private void OnDisable()
    {
        // Resets the cached party when the bar is hidden, so a stale selection is not carried into
        // the next opening.
        partyList = new int[5];
    }

    private void Start()
    {
        EventListener.Get(change_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        // 刷新資料
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Party(OnPlayerParty, true);
    }

    public override void SetInfo(params object[] _data)
    {
        partyType = (ENUM.SelectType)_data[0];
    }

    #region SetInfo
    /// <summary>
    /// 設定隊伍
    /// </summary>
    private void SetParty()
    {
        for (int i = 0; i < party.Length; i++)
        {
            // Index 0 means no stored party, so every slot gets unit 0; the Explore type always
            // uses index 0.
            int unitID = nowPartyIndex == 0 ? 0 : MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()][i];
            partyList[i] = unitID;
            party[i].GetComponent<CharacterFrame>().SetInfo(unitID.ToString());
        }
    }

    /// <summary>
    /// 設定隊伍戰力
    /// </summary>
    private void SetPartyPower()
    {
        int power = 0;
        // Explore sums each unit's power and skips empty (0) slots; other types ask DataManager
        // for the stored party's power.
        if (partyType == ENUM.SelectType.Explore)
        {
            for (int i = 0; i < GetNowParty().Length; i++)
            {
                if (GetNowParty()[i] != 0)
                {
                    power += MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(GetNowParty()[i].ToString());
                }
            }
        }
        else
        {
            power = MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(nowPartyIndex.ToString());
        }
        power_text.text = Localization.GetString("021000017") + power;
    }
    #endregion

    public void UpdateParty(int partyIndex, int[] nowParty)
    {
        nowPartyIndex = partyIndex;
        // Keeps the caller's array itself, not a copy, so later changes to that array show up
        // here.
        partyList = nowParty;
        for (int i = 0; i < partyList.Length; i++)
        {
            // Redraws a slot only when its unit differs from the frame's current ID, passing an
            // empty string for an empty slot.
            if (partyList[i].ToString() != party[i].GetComponent<CharacterFrame>().ID)
            {
                party[i].GetComponent<CharacterFrame>().SetInfo(GetPartyUnitID(i));
            }
        }
        SetPartyPower();
    }

    public int[] GetNowParty()
    {
        return partyList;
    }

    public int GetNowPartyIndex()
    {
        return nowPartyIndex;
    }

    private string GetPartyUnitID(int index)
    {
        // Maps an empty slot (0) to an empty ID string.
        return partyList[index] != 0 ?
            partyList[index].ToString() :
            string.Empty;
    }

    private void OnPlayerParty(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            nowPartyIndex = partyType == ENUM.SelectType.Explore ? 0 : MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
            SetParty();
            SetPartyPower();

            base.In();//在打開 挑戰菁英關 畫面時出現Bottom
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        // Hands the selection popup the current type and party before showing it.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, partyType, partyList);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
    }
}
