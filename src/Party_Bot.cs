/*
 * Shows the selected party's unit frames and lets the player step through parties 1 to 5 with two
 * arrow buttons. OnIn reads the active party from GameAPI, and PopulatePartyHead refills pooled
 * CharacterFrame objects from party_data. Switching parties makes sure the party exists, updates
 * use_party and tells the Party_Main panel to show slot 0 of the new party. Closing first saves
 * every party through Player_Set_Party_All, and the panel only closes once that call reports
 * success.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using ElneRo;

public class Party_Bot : GamePanel
{
    /// <summary>
    /// Template object that the pool clones for each party slot frame.
    /// </summary>
    public GameObject character_Obj;

    public Text power_text;

    public Text partyNumber_Text;

    public GameObject ArrowR_Btn;

    public GameObject ArrowL_Btn;

    /// <summary>
    /// Frames spawned for the current party; they are despawned as a group before each refill and
    /// again when the panel leaves.
    /// </summary>
    private List<GameObject> m_CharacterList = new List<GameObject>();

    /// <summary>
    /// Pool key shared by every SpawnInList and DespawnList call in this class.
    /// </summary>
    private readonly string CHARACTER_OBJ = "Party_Bottom";

    /// <summary>
    /// Current party number held as a string because it is also the key into party_data; it is
    /// parsed back to an int when cycling and when saving.
    /// </summary>
    private string useParty;

    public Text Party_Title_Text;

    private void Start()
    {
        Party_Title_Text.text = Localization.GetString("036000116");
        EventListener.Get(ArrowR_Btn).onClick = OnClickFunction;
        EventListener.Get(ArrowL_Btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Sends all parties and the selected party number to the server. The closing base.Out only
    /// runs in OnPlayer_Set_Party_All, with action passed through as the callback object, so a
    /// failed save leaves the panel open.
    /// </summary>
    public override void Out(UnityAction action = null)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Set_Party_All(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data, Utility.LoadInt(useParty, 0), OnPlayer_Set_Party_All, true, action);
    }

    public override void In()
    {
        // Cleared before the panel shows so the previous party's power is not visible until
        // PopulatePartyHead writes the new value.
        power_text.text = string.Empty;
        base.In();
    }

    protected override void OnIn()
    {
        // Starts from whichever party GameAPI marks as in use when the panel opens.
        useParty = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString();
        partyNumber_Text.text = Localization.GetString("025000036", useParty);
        PopulatePartyHead(useParty);
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
    }

    /// <summary>
    /// Builds from the useParty field, so callers set that field before calling.
    /// </summary>
    private void PopulatePartyHead(string UseParty)
    {
        // Despawning first stops repeated calls from stacking frames left over from the previous
        // party.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty].Length; i++)
        {
            GameObject gameObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);
            // The slot index becomes the object name, which OnClick passes on as the
            // PartyUnitSelect panel info.
            gameObject.name = i.ToString();
            gameObject.SetActive(true);
            // A stored id of 0 marks an empty slot and gets an empty frame; OnCharClick treats
            // that empty id as a request to pick a unit.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][i] != 0)
            {
                gameObject.GetComponent<CharacterFrame>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][i].ToString());
            }
            else
            {
                gameObject.GetComponent<CharacterFrame>().SetInfo(string.Empty);
            }
            gameObject.GetComponent<CharacterFrame>().onClick = OnCharClick;
            EventListener.Get(gameObject).onClick += OnClick;
        }
        // Label text is a localized prefix followed by the party power from DataManager.
        power_text.text = Localization.GetString("021000017") + MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(useParty);
        partyNumber_Text.text = Localization.GetString("025000036", useParty);
    }

    /// <summary>
    /// Returns the slot that holds the given unit id, or -1 if there is none. The loop has no
    /// break, so the last match wins: for slots [7,3,7,0,0] and id "7" the result is 2.
    /// </summary>
    private int getIndex(string id)
    {
        int result = -1;
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty].Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][i] == Utility.LoadInt(id, 0))
            {
                result = i;
            }
        }
        return result;
    }

    private void OnCharClick(string id, GameObject obj)
    {
        // A filled slot shows that unit and its slot in Party_Main; an empty slot opens
        // PartyUnitSelect with the slot index.
        if (!string.IsNullOrEmpty(id))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(id, getIndex(id));
            return;
        }
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, getIndex(id));
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitSelect);
    }

    private void OnClick(GameObject btn)
    {
        // Stores the clicked frame's name, which is its slot index, as PartyUnitSelect info.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, btn.name);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == ArrowR_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            int num = Utility.LoadInt(useParty, 0);
            // Right arrow wraps around: from 5 the value 6 exceeds 5, so num becomes 1; from 2 it
            // becomes 3.
            num = ((num + 1 <= 5) ? (num + 1) : 1);
            useParty = num.ToString();
            // This must run before the party_data[useParty][0] lookup below, because it creates a
            // missing party and sets use_party so that Out saves the new choice.
            checkPartyExist(useParty);
            // Party_Main is reset to slot 0 and shown the first unit of the new party.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).selectindex = 0;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][0].ToString(), 0);
            PopulatePartyHead(num.ToString());
        }
        else if (btn == ArrowL_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            int num2 = Utility.LoadInt(useParty, 0);
            // Left arrow wraps the other way: from 1 it becomes 5.
            num2 = ((num2 - 1 >= 1) ? (num2 - 1) : 5);
            useParty = num2.ToString();
            checkPartyExist(useParty);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).selectindex = 0;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][0].ToString(), 0);
            PopulatePartyHead(num2.ToString());
        }
    }

    private void OnPlayer_Set_Party_All(bool isSuccess, int errorCode, object mobj)
    {
        // On failure nothing is closed and the panel stays as it is.
        if (isSuccess)
        {
            base.Out((UnityAction)mobj);
        }
    }

    private void checkPartyExist(string partyuse)
    {
        // A new party starts with the player's leader unit in slot 0 and four empty slots (0).
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.ContainsKey(partyuse))
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Add(partyuse, new int[5] { MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 });
        }
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party = Utility.LoadInt(partyuse, 0);
    }
}
