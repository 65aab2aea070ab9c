/*
 * Edits one party slot's character values in the gameplay test editor. SetInfo reads the slot's
 * current data from the party, fills the four fields and shows the panel. Each field's end-edit
 * listener validates its text and caches the value. The load button pushes the cached values
 * through SetParty, refreshes the editor popup and raises onConfirm. Cancel raises onCancel, and
 * either button hides the panel. SetInfo has to run before load, because it is the only place that
 * sets the slot index SetParty receives.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Character : MonoBehaviour
{
	public InputField id_Field;
	public InputField level_Field;
	public InputField star_Field;
	public InputField quality_Field;
	public GameObject load_Obj;
	public GameObject cancel_Obj;

	public delegate void CharacterDelegate(GameObject obj);
	public CharacterDelegate onConfirm;
	public CharacterDelegate onCancel;

	/// <summary>
	/// Party slot key as a string, taken from the index given to SetInfo and handed unchanged to
	/// SetParty.
	/// </summary>
	string m_Index;
	string m_ID;
	public string ID { get { return m_ID; } }
	int m_Level;
	int m_StarLV;
	int m_QualityLV;

	void Start()
	{
		EventListener.Get (load_Obj).onClick = OnClick;
		EventListener.Get (cancel_Obj).onClick = OnClick;
		// The listeners ignore the string argument and pass the field itself, so ValueCheck
		// rereads the field text to decide which value to update.
		id_Field.onEndEdit.AddListener ((string a) => { ValueCheck (id_Field); });
		level_Field.onEndEdit.AddListener ((string a) => { ValueCheck (level_Field); });
		star_Field.onEndEdit.AddListener ((string a) => { ValueCheck (star_Field); });
		quality_Field.onEndEdit.AddListener ((string a) => { ValueCheck (quality_Field); });		
	}

	public void SetInfo(int index)
	{
		m_Index = index.ToString ();
		var character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData (m_Index);
		m_ID = (string)character.id;
		m_Level = (int)character.level;
		m_StarLV = (int)character.star_lv;
		m_QualityLV = (int)character.quality_lv;
		// A stored ID of "0" is shown as an empty field rather than as the digit.
		id_Field.text = (m_ID == "0") ? string.Empty :  m_ID;
		level_Field.text = m_Level.ToString ();
		star_Field.text = m_StarLV.ToString ();
		quality_Field.text = m_QualityLV.ToString ();
		gameObject.SetActive (true);
	}

	void ValueCheck(InputField target)
	{
		// Allowed ranges are star 1–10, quality 1–19 and level 1–99, and any value outside them is
		// rewritten as "1". For example, star "12" becomes "1" and m_StarLV becomes 1. The ID is
		// stored as typed, with no check.
		if (target == star_Field) 
		{
			if (star_Field.text.LoadInt (0) > 10 || star_Field.text.LoadInt (0) <= 0) 
			{
				star_Field.text = "1";
			}
			m_StarLV = star_Field.text.LoadInt (0);
		} 
		else if(target == quality_Field)
		{
			if (quality_Field.text.LoadInt (0) > 19 || quality_Field.text.LoadInt (0) <= 0) 
			{
				quality_Field.text = "1";
			}
			m_QualityLV = quality_Field.text.LoadInt (0);
		}
		else if(target == level_Field)
		{
			if (level_Field.text.LoadInt (0) > 99 || level_Field.text.LoadInt (0) <= 0) 
			{
				level_Field.text = "1";
			}
			m_Level = level_Field.text.LoadInt (0);
		}
		else if(target == id_Field)
		{
			m_ID = id_Field.text;
		}
	}

	void OnClick(GameObject obj)
	{
		if (obj == load_Obj) 
		{
			// Uses the cached m_ values, which change only in SetInfo or in ValueCheck after an
			// end-edit.
			MonoBehaviourSingleton<GameplayTestManager>.Instance.SetParty (m_Index, m_ID, m_Level, m_StarLV, m_QualityLV);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest).RefreshCharacter ();
			if (onConfirm != null) 
			{
				onConfirm (gameObject);
			}
		} 
		else if (obj == cancel_Obj) 
		{
			if (onCancel != null) 
			{
				onCancel (gameObject);
			}
		}
		// The panel hides after any registered click, whether load or cancel.
		gameObject.SetActive (false);
	}
}
