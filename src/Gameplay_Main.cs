using System.Collections;
using System.Collections.Generic;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The battle screen (GamePanelType.Gameplay): a portrait per party member (tap to cast its
/// special), the support friend and the guardian, the wave, the time left, the energy, the coins
/// and chests picked up, the boss warning, the special's cut-in, and the auto, speed and pause
/// buttons. GameplayManager builds the battle; the fight starts when this panel comes in.
/// </summary>
public class Gameplay_Main : GamePanel
{
    public GameObject auto_Obj;
    /// <summary>
    /// Shown while auto is on.
    /// </summary>
    public GameObject autoOn_Obj;
    public GameObject speed_Obj;
    public Text speed_Text;
    public GameObject pause_Obj;
    public Text wave_Text;
    public Text time_Text;
    public Text energy_Text;
    public Image energy_Image;
    public GameObject coin_Obj;
    public Text coin_Text;
    public GameObject chest_Obj;
    public Text chest_Text;
    public GameObject warning_Obj;
    public Text warningName_Text;
    public Text warningPower_Text;
    public GameObject mask_Obj;
    /// <summary>
    /// The portrait copied for each party member.
    /// </summary>
    public CharacterFrameB frame_Obj;
    public CharacterFrameSP support_Frame;
    public GuardianAI guardian;
    /// <summary>
    /// Where the guardian settles after its entry, and the point it turns at on the way.
    /// </summary>
    public Transform guardian_Transform;
    public Transform guardianMid_Transform;
    public SpecialAttack specialAttack;

    private const string FRAME_OBJ_NAME = "Gameplay_Main_Frame_Obj";
    private const float WARNING_TIME = 2f;
    private const float CUT_IN_TIME = 1f;

    private List<GameObject> m_FrameList = new List<GameObject>();
    private float m_Coin;
    private float m_Chest;
    private int m_MaxCoin;

    /// <summary>
    /// Where collected coins fly to (world position of the coin counter).
    /// </summary>
    public Vector3 CoinPosition { get { return coin_Obj.transform.position; } }

    /// <summary>
    /// Where collected chests fly to.
    /// </summary>
    public Vector3 ChestPosition { get { return chest_Obj.transform.position; } }

    private void Awake()
    {
        EventListener.Get(auto_Obj).onClick = OnClick;
        EventListener.Get(speed_Obj).onClick = OnClick;
        EventListener.Get(pause_Obj).onClick = OnClick;

        frame_Obj.gameObject.SetActive(false);
        warning_Obj.SetActive(false);
        mask_Obj.SetActive(false);
        specialAttack.gameObject.SetActive(false);
    }

    protected override void OnIn()
    {
        GameManager.Instance.onBack = OnPause;
        GameplayManager.Instance.StartGame();
    }

    protected override void OnOut()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The battle is built: portraits for the party (front first), the support friend, the loot
    /// counters and the buttons the stage type allows.
    /// </summary>
    public void SetBattle()
    {
        PoolManager.Instance.DespawnList(FRAME_OBJ_NAME, m_FrameList);
        foreach (BasicAI ai in AIManager.Instance.PlayerAI_List)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(FRAME_OBJ_NAME, frame_Obj.gameObject, m_FrameList);
            obj.name = ai.ID;
            obj.SetActive(true);
            CharacterFrameB frame = obj.GetComponent<CharacterFrameB>();
            frame.SetInfo(ai.ID, ai.LV, ai.StarLV, ai.QualityLV);
            frame.SetAI(ai);
        }

        BasicAI support = AIManager.Instance.Support_AI;
        if (support != null)
        {
            support_Frame.SetInfo(support.ID, support.LV, support.StarLV, support.QualityLV);
        }
        support_Frame.SetAI(support);

        LootManager.Instance.onCoin = OnCoin;
        LootManager.Instance.onChest = OnChest;

        var stageType = GameplayManager.Instance.StageTypeData;
        coin_Obj.SetActive(stageType.gold_loot);
        chest_Obj.SetActive(stageType.item_loot);
        time_Text.gameObject.SetActive(stageType.time_prompt);
        speed_Obj.SetActive(stageType.accelerator);
        RefreshLoot();
        Refresh();
    }

    /// <summary>
    /// The fight begins: the guardian comes in and auto takes over the portraits if it is on.
    /// </summary>
    public void OnStart()
    {
        string guardianId = GameplayManager.Instance.GuardianId;
        if (Utility.StringCheck(guardianId))
        {
            bool isArena = GameplayManager.Instance.IsArena;
            guardian.LoadGuardian(guardianId, () =>
            {
                guardian.EntryAnimation(guardian_Transform, () => guardian.ReturnAnimation(guardianMid_Transform, isArena));
            });
        }
        else
        {
            guardian.DisableGuardian();
        }

        if (GameplayManager.Instance.IsAuto)
        {
            AutoAll();
        }
    }

    /// <summary>
    /// The fight is over: the portraits and the buttons stop.
    /// </summary>
    public void OnEnd(bool win)
    {
        GameManager.Instance.onBack = null;
        foreach (GameObject obj in m_FrameList)
        {
            obj.GetComponent<CharacterFrameB>().Stop();
        }
        warning_Obj.SetActive(false);
        mask_Obj.SetActive(false);
        specialAttack.gameObject.SetActive(false);
        auto_Obj.SetActive(false);
        speed_Obj.SetActive(false);
        pause_Obj.SetActive(false);
    }

    /// <summary>
    /// The boss of the wave is on the field: its name and the final wave's power, for a moment.
    /// </summary>
    public void Warning(string bossId, int finalWavePower)
    {
        warningName_Text.text = DataManager.Instance.GetCharacterName(bossId);
        warningPower_Text.text = finalWavePower.ToString("N0");
        warning_Obj.SetActive(true);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(HideWarning());
        }
    }

    private IEnumerator HideWarning()
    {
        yield return new WaitForSeconds(WARNING_TIME);
        warning_Obj.SetActive(false);
    }

    /// <summary>
    /// The currency the stage can drop in all (LootManager).
    /// </summary>
    public void SetMaxCoinCount(int count)
    {
        m_MaxCoin = count;
        RefreshLoot();
    }

    public void SetMask(bool isOn)
    {
        mask_Obj.SetActive(isOn);
    }

    /// <summary>
    /// The special's cut-in (the caster's pictures) for a moment, then done.
    /// </summary>
    public void ShowSpecialAttack(BasicAI ai, UnityAction done)
    {
        if (!gameObject.activeInHierarchy)
        {
            done();
            return;
        }
        specialAttack.gameObject.SetActive(true);
        specialAttack.SetInfo(ai.ID);
        StartCoroutine(CutIn(done));
    }

    private IEnumerator CutIn(UnityAction done)
    {
        yield return new WaitForSeconds(CUT_IN_TIME);
        specialAttack.gameObject.SetActive(false);
        done();
    }

    private void OnCoin(float count)
    {
        m_Coin += count;
        RefreshLoot();
    }

    private void OnChest(float count)
    {
        m_Chest += count;
        RefreshLoot();
    }

    private void RefreshLoot()
    {
        coin_Text.text = m_MaxCoin > 0 ? Mathf.RoundToInt(m_Coin).ToString("N0") + " / " + m_MaxCoin.ToString("N0") : Mathf.RoundToInt(m_Coin).ToString("N0");
        chest_Text.text = Mathf.RoundToInt(m_Chest).ToString();
    }

    /// <summary>
    /// Wave, time left, energy and the button states.
    /// </summary>
    private void Refresh()
    {
        GameplayManager manager = GameplayManager.Instance;
        if (manager.StageData == null)
        {
            return;
        }

        wave_Text.text = manager.Wave + " / " + manager.MaxWave;

        int left = Mathf.Max(0, Mathf.CeilToInt(manager.StageData.time_limit - manager.GameTimer));
        time_Text.text = string.Format("{0:00}:{1:00}", left / 60, left % 60);

        energy_Text.text = Mathf.FloorToInt(manager.Energy).ToString();
        energy_Image.fillAmount = manager.Energy / manager.MaxEnergy;

        speed_Text.text = "x" + manager.Speed;
        autoOn_Obj.SetActive(manager.IsAuto);
    }

    private void Update()
    {
        Refresh();

        // The portraits follow their unit's cool-down and the energy: a special that can be cast
        // raises its portrait.
        if (GameplayManager.Instance.GameState == GameplayManager.State.Start)
        {
            foreach (GameObject obj in m_FrameList)
            {
                obj.GetComponent<CharacterFrameB>().CheckCD();
            }
        }
    }

    private void AutoAll()
    {
        foreach (GameObject obj in m_FrameList)
        {
            obj.GetComponent<CharacterFrameB>().AutoCheck();
        }
    }

    private void OnClick(GameObject obj)
    {
        GameplayManager manager = GameplayManager.Instance;
        if (manager.GameState == GameplayManager.State.End)
        {
            return;
        }

        if (obj == auto_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");
            bool wasAuto = manager.IsAuto;
            manager.SetAuto(!wasAuto);
            if (!wasAuto && manager.IsAuto)
            {
                AutoAll();
            }
            Refresh();
        }
        else if (obj == speed_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");
            manager.ChangeSpeed();
            Refresh();
        }
        else if (obj == pause_Obj)
        {
            OnPause();
        }
    }

    /// <summary>
    /// The pause button (and the back key): the battle stops and asks whether to leave it; leaving
    /// goes back to the menu without a result, staying goes on (Popup_CommonMessage, ExitGameplay).
    /// </summary>
    private void OnPause()
    {
        GameplayManager manager = GameplayManager.Instance;
        if (manager.GameState != GameplayManager.State.Start || manager.IsPause)
        {
            return;
        }
        AudioManager.Instance.PlayEffect("sys_ui_con01");
        manager.Pause(true);
        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("009000002"), MessageType.ExitGameplay);
    }
}
