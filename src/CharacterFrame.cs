/*
 * Shows one character portrait slot. Given a character ID, it either switches to the empty
 * placeholder or shows the character object. For a valid ID it loads the head image into the raw
 * image and picks a frame sprite from a quality level. After that shared setup, each optional
 * companion component found on the same GameObject (star/quality, level/rarity, soul rarity,
 * battle, support) is asked to fill in its extra info, so what a frame displays depends on which
 * components are attached. Clicks on the frame's own GameObject are passed to the public onClick
 * delegate together with the current ID.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class CharacterFrame : MonoBehaviour
{
    /// <summary>
    /// Assigned by the owner and invoked from OnClicked with the frame's current ID. That ID may be
    /// empty or "0" when the slot shows the placeholder.
    /// </summary>
    public ActionDelegate onClick;
    public RawImage char_RawImage;
    public Image frame_Image;
    public GameObject character_Obj;
    public GameObject empty_Obj;

    /// <summary>
    /// Written by GetUnitData and cleared by ClearUnitData. The UnitData property does not read
    /// this field; it calls GetUnitData, which queries DataManager again each time.
    /// </summary>
    APIClass.Player_Unit.Unit_Data m_UnitData;

    string m_ID;
    public string ID { get { return m_ID; } }
    /// <summary>
    /// Returns null for an invalid ID, so the first SetInfo overload dereferences it only after its
    /// IsValidID check has passed.
    /// </summary>
    public APIClass.Player_Unit.Unit_Data UnitData { get { return GetUnitData(); } }

    protected virtual void OnSetInfo()
    {

    }

    public virtual void SetInfo(string id)
    {
        // The ID is stored before validation, so an empty frame still reports its ID (for example
        // "0") through onClick.
        m_ID = id;
        if (!IsValidID(id))
        {
            OnEmpty();
            return;
        }

        SetCharacterActive(true);
        char_RawImage.gameObject.SetActive(false);
        // The frame sprite name is the base prefix plus the equip_frame of the quality display
        // entry, with the quality level read from the player's unit data for this ID.
        frame_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + DataManager.Instance.GetQualityDispData((int)UnitData.quality_lv).equip_frame);
        AssetBundleManager.Instance.LoadCharacterHead(id, char_RawImage);

        // Each optional component is looked up, then called with its no-argument
        // SetAdditionalInfo; a component that is not attached is skipped.
        if (GetComponent<IStarQuality>() != null)
        {
            GetComponent<IStarQuality>().SetAdditionalInfo();
        }

        if (GetComponent<ILevelRarity>() != null)
        {
            GetComponent<ILevelRarity>().SetAdditionalInfo();
        }

        if (GetComponent<ISoulRarity>() != null)
        {
            GetComponent<ISoulRarity>().SetAdditionalInfo();
        }

        if (GetComponent<IBattle>() != null)
        {
            GetComponent<IBattle>().SetAdditionalInfo();
        }

        if (GetComponent<ISupport>() != null)
        {
            GetComponent<ISupport>().SetAdditionalInfo();
        }
    }

    /// <summary>
    /// 若顯示的資料是隊伍卡牌，則改呼叫這個函式。(不限定只有隊伍才可呼叫，但若 for 隊伍卡牌，這樣比較不易出錯)
    /// </summary>
    public void SetInfo(string id, int level, int star_lv, int quality_lv)
    {
        // Unlike the other overload, the quality comes from the quality_lv argument rather than
        // the player's unit data. Level, star and quality are handed to the star and level
        // components. Battle is filled before soul rarity here.
        m_ID = id;
        if (!IsValidID(id))
        {
            OnEmpty();
            return;
        }

        SetCharacterActive(true);
        char_RawImage.gameObject.SetActive(false);
        frame_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + DataManager.Instance.GetQualityDispData(quality_lv).equip_frame);
        AssetBundleManager.Instance.LoadCharacterHead(id, char_RawImage);

        if (GetComponent<IStarQuality>() != null)
        {
            GetComponent<IStarQuality>().SetAdditionalInfo(star_lv, quality_lv);
        }

        if (GetComponent<ILevelRarity>() != null)
        {
            GetComponent<ILevelRarity>().SetAdditionalInfo(level, star_lv, quality_lv);
        }

        if (GetComponent<IBattle>() != null)
        {
            GetComponent<IBattle>().SetAdditionalInfo();
        }

        if (GetComponent<ISoulRarity>() != null)
        {
            GetComponent<ISoulRarity>().SetAdditionalInfo();
        }

        if (GetComponent<ISupport>() != null)
        {
            GetComponent<ISupport>().SetAdditionalInfo();
        }
    }

    /// <summary>
    /// Virtual so subclasses can add their own clearing; the base only swaps to the placeholder
    /// object.
    /// </summary>
    public virtual void OnEmpty()
    {
        SetCharacterActive(false);
    }

    public APIClass.Player_Unit.Unit_Data GetUnitData()
    {
        // Rejects both the ID forms IsValidID refuses and the "0" placeholder before querying
        // DataManager.
        if (!IsValidID(m_ID))
        {
            return null;
        }

        // 防呆
        m_UnitData = DataManager.Instance.GetUnitData(m_ID);
        return m_UnitData;
    }

    public void ClearUnitData()
    {
        m_UnitData = null;
    }

    private void SetCharacterActive(bool isActive)
    {
        // character_Obj and empty_Obj are kept opposite: after each call exactly one of them is
        // active.
        character_Obj.SetActive(isActive);
        empty_Obj.SetActive(!isActive);
    }

    private bool IsValidID(string id)
    {
        // Valid only if Utility.StringCheck accepts the ID and it is not "0", so "0" is handled as
        // an empty slot.
        return Utility.StringCheck(id) && id != "0";
    }

    void Awake()
    {
        // Registered in Awake so clicks are handled even before any SetInfo call; this replaces
        // any onClick already set on the listener.
        EventListener.Get(gameObject).onClick = OnClicked;
    }

    private void OnClicked(GameObject obj)
    {
        // Only clicks whose sender is this frame's own GameObject are passed on.
        if (obj == gameObject && onClick != null)
        {
            onClick(m_ID, obj);
        }
    }

    public delegate void ActionDelegate(string id, GameObject obj);
}
