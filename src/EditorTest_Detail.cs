/*
 * Presents a menu of detail categories for the gameplay test editor. Each category button raises
 * its own parameterless callback if one is assigned, while cancel raises onCancel with this
 * panel's GameObject. Every click on a registered button hides the menu afterwards. SetInfo does
 * nothing but show the menu again, so callers set the callbacks beforehand.
 */
using ElneRo;
using UnityEngine;

public class EditorTest_Detail : MonoBehaviour
{
	public GameObject character_Obj;
	public GameObject equip_Obj;
	public GameObject skill_Obj;
	public GameObject stat_Obj;
	public GameObject relationship_Obj;
	public GameObject fate_Obj;
	public GameObject soulWeapon_Obj;
	public GameObject soul_Obj;
	public GameObject practice_Obj;
	public GameObject cancel_Obj;

	/// <summary>
	/// DetailDelegate is used only by onCancel, which receives the panel object. Every other button
	/// uses the argument-free EmptyDelegate.
	/// </summary>
	public delegate void DetailDelegate(GameObject obj);
	public delegate void EmptyDelegate();
	public EmptyDelegate onCharacter;
	public EmptyDelegate onEquip;
	public EmptyDelegate onSkill;
	public EmptyDelegate onStat;
	public EmptyDelegate onRelationship;
	public EmptyDelegate onFate;
	public EmptyDelegate onSoulWeapon;
	public EmptyDelegate onSoul;
	public EmptyDelegate onPractice;
	public DetailDelegate onCancel;

	public void SetInfo()
	{
		gameObject.SetActive (true);
	}

	void Start()
	{
		// All ten buttons share the single OnClick handler, which tells them apart by comparing
		// the clicked object.
		EventListener.Get (character_Obj).onClick = OnClick;
		EventListener.Get (equip_Obj).onClick = OnClick;
		EventListener.Get (skill_Obj).onClick = OnClick;
		EventListener.Get (stat_Obj).onClick = OnClick;
		EventListener.Get (relationship_Obj).onClick = OnClick;
		EventListener.Get (fate_Obj).onClick = OnClick;
		EventListener.Get (soulWeapon_Obj).onClick = OnClick;
		EventListener.Get (soul_Obj).onClick = OnClick;
		EventListener.Get (practice_Obj).onClick = OnClick;
		EventListener.Get (cancel_Obj).onClick = OnClick;
	}

	/// <summary>
	/// Compares the clicked object against each button in turn and raises only the matching
	/// callback. An unassigned callback is skipped without error.
	/// </summary>
	void OnClick(GameObject obj)
	{
		if (obj == character_Obj) 
		{
			if (onCharacter != null) 
				onCharacter ();
		} 
		else if (obj == equip_Obj) 
		{
			if (onEquip != null) 
				onEquip ();
		}
		else if (obj == skill_Obj) 
		{
			if (onSkill != null) 
				onSkill ();
		}
		else if (obj == stat_Obj) 
		{
			if (onStat != null) 
				onStat ();
		}
		else if (obj == cancel_Obj) 
		{
			if (onCancel != null) 
				onCancel (gameObject);
		}
		else if (obj == relationship_Obj) 
		{
			if (onRelationship != null) 
				onRelationship ();
		}
		else if (obj == fate_Obj) 
		{
			if (onFate != null) 
				onFate ();
		}
		else if (obj == soulWeapon_Obj) 
		{
			if (onSoulWeapon != null) 
				onSoulWeapon ();
		}
		else if (obj == soul_Obj) 
		{
			if (onSoul != null) 
				onSoul ();
		}
		else if (obj == practice_Obj) 
		{
			if (onPractice != null) 
				onPractice ();
		}
		// Reached for every click, including cancel and unassigned callbacks, so the menu closes
		// whatever was pressed.
		gameObject.SetActive (false);
	}
}
