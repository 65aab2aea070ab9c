/*
 * Coordinates the character editor's sub-panels. It remembers the current character id and party
 * index. Each Set*Info method activates this object and forwards to one sub-panel's SetInfo. Start
 * connects the sub-panels' callbacks. The detail view's buttons reopen a sub-panel with the stored
 * id and index, a confirm from any sub-panel returns to the detail view, and cancels either return
 * to detail or close back to top_Obj.
 */
using UnityEngine;

public class EditorTest_Info : MonoBehaviour
{
    public GameObject top_Obj;
    public EditorTest_Character characterInfo;
    public EditorTest_Detail detailInfo;
    public EditorTest_Equip equipInfo;
    public EditorTest_Skill skillInfo;
    public EditorTest_Stat statInfo;
    public EditorTest_Relationship relationshipInfo;
    public EditorTest_Fate fateInfo;
    public EditorTest_SoulWeapon soulWeaponInfo;
    public EditorTest_Soul soulInfo;
    public EditorTest_Practice practiceInfo;

    /// <summary>
    /// These are remembered so the detail view's buttons can reopen a sub-panel for the same
    /// character. They are set through SetID and SetIndex and by most of the Set*Info methods.
    /// </summary>
    private string m_ID;
    private int m_Index;

    public void SetIndex(int index)
    {
        m_Index = index;
    }

    public void SetID(string id)
    {
        m_ID = id;
    }

    public void ShowDetail()
    {
        gameObject.SetActive(true);
        // The detail panel gets no arguments, so this object's own stored id and index are what
        // the On* handlers reuse afterwards.
        detailInfo.SetInfo();
    }

    public void SetRelationshipInfo(string id, int index)
    {
        gameObject.SetActive(true);
        m_ID = id;
        m_Index = index;
        relationshipInfo.SetInfo(id, index);
    }

    public void SetPracticeInfo(string id, int index)
    {
        gameObject.SetActive(true);
        m_ID = id;
        m_Index = index;
        practiceInfo.SetInfo(id, index);
    }

    public void SetFateInfo(string id, int index)
    {
        gameObject.SetActive(true);
        m_ID = id;
        m_Index = index;
        fateInfo.SetInfo(id, index);
    }

    public void SetSoulWeaponInfo(string id, int index)
    {
        gameObject.SetActive(true);
        m_ID = id;
        m_Index = index;
        soulWeaponInfo.SetInfo(id, index);
    }

    public void SetSoulInfo(string id, int index)
    {
        gameObject.SetActive(true);
        m_ID = id;
        m_Index = index;
        soulInfo.SetInfo(id, index);
    }

    /// <summary>
    /// Unlike the relationship, practice, fate and soul variants, this method does not store id or
    /// index. OnEquip calls it with the values already stored.
    /// </summary>
    public void SetEquipInfo(string id, int index)
    {
        gameObject.SetActive(true);
        equipInfo.SetInfo(id, index);
    }

    public void SetCharacterInfo(int index)
    {
        gameObject.SetActive(true);
        m_Index = index;
        characterInfo.SetInfo(index);
    }

    public void SetSkillInfo(string id, int index)
    {
        gameObject.SetActive(true);
        skillInfo.SetInfo(id, index);
    }

    public void SetStatInfo(string id, int index)
    {
        gameObject.SetActive(true);
        statInfo.SetInfo(id, index);
    }

    public void Close()
    {
        // Closing reveals the top panel before this object hides itself.
        top_Obj.SetActive(true);
        gameObject.SetActive(false);
    }

    #region Delegate

    /// <summary>
    /// These callbacks exist only once Start has run. Only the character, detail and stat panels
    /// report through onCancel.
    /// </summary>
    void Start()
    {
        characterInfo.onConfirm = OnConfirm;
        characterInfo.onCancel = OnCancel;

        detailInfo.onCancel = OnCancel;
        detailInfo.onCharacter = OnCharacter;
        detailInfo.onEquip = OnEquip;
        detailInfo.onSkill = OnSkill;
        detailInfo.onStat = OnStat;
        detailInfo.onRelationship = OnRelationship;
        detailInfo.onFate = OnFate;
        detailInfo.onSoulWeapon = OnSoulWeapon;
        detailInfo.onSoul = OnSoul;
        detailInfo.onPractice = OnPractice;

        equipInfo.onConfirm = OnConfirm;

        skillInfo.onConfirm = OnConfirm;

        statInfo.onConfirm = OnConfirm;

        relationshipInfo.onConfirm = OnConfirm;

        fateInfo.onConfirm = OnConfirm;

        soulWeaponInfo.onConfirm = OnConfirm;

        soulInfo.onConfirm = OnConfirm;

        practiceInfo.onConfirm = OnConfirm;
    }

    private void OnCharacter()
    {
        SetCharacterInfo(m_Index);
    }

    private void OnEquip()
    {
        SetEquipInfo(m_ID, m_Index);
    }

    private void OnSkill()
    {
        SetSkillInfo(m_ID, m_Index);
    }

    private void OnStat()
    {
        SetStatInfo(m_ID, m_Index);
    }

    private void OnRelationship()
    {
        SetRelationshipInfo(m_ID, m_Index);
    }

    private void OnFate()
    {
        SetFateInfo(m_ID, m_Index);
    }

    private void OnSoulWeapon()
    {
        SetSoulWeaponInfo(m_ID, m_Index);
    }

    private void OnSoul()
    {
        SetSoulInfo(m_ID, m_Index);
    }

    private void OnPractice()
    {
        SetPracticeInfo(m_ID, m_Index);
    }

    private void OnConfirm(GameObject obj)
    {
        if (obj == characterInfo.gameObject)
        {
            // The character panel's chosen ID is adopted. The index is still the one stored by
            // SetCharacterInfo.
            SetID(characterInfo.ID);
            ShowDetail();
        }
        else if (obj == equipInfo.gameObject ||
            obj == skillInfo.gameObject ||
            obj == statInfo.gameObject ||
            obj == soulInfo.gameObject ||
            obj == relationshipInfo.gameObject ||
            obj == fateInfo.gameObject ||
            obj == soulWeaponInfo.gameObject ||
            obj == practiceInfo.gameObject
            )
        {
            // Confirming any other sub-panel returns to the detail view for the same character.
            ShowDetail();
        }
    }

    private void OnCancel(GameObject obj)
    {
        if (obj == characterInfo.gameObject)
        {
            // An ID of "0" means no character was chosen, so cancelling closes the editor instead
            // of showing detail for an empty slot.
            if (characterInfo.ID != "0")
            {
                SetID(characterInfo.ID);
                ShowDetail();
            }
            else
            {
                Close();
            }
        }
        else if (obj == statInfo.gameObject)
        {
            ShowDetail();
        }
        else if (obj == detailInfo.gameObject)
        {
            Close();
        }
    }

    #endregion Delegate
}
