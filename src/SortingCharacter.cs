/*
 * Registers one click handler on six buttons and plays the "CommonIn" or "CommonOut" animation to
 * show or hide the sorting panel.
 */
using UnityEngine;
using ElneRo;

public class SortingCharacter : MonoBehaviour
{
	public Animation mAnimationPlayer;

	private GameObject party_Btn;

	private GameObject power_Btn;

	private GameObject rarity_Btn;

	private GameObject level_Btn;

	private GameObject star_Btn;

	private GameObject quality_Btn;

	/// <summary>
	/// Read from the GameAPI singleton when the component is created, before Awake or Start run.
	/// </summary>
	private APIClass.Player_Unit playerUnits = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();

	private void Start()
	{
		EventListener.Get(party_Btn).onClick = OnClick;
		EventListener.Get(power_Btn).onClick = OnClick;
		EventListener.Get(rarity_Btn).onClick = OnClick;
		EventListener.Get(level_Btn).onClick = OnClick;
		EventListener.Get(star_Btn).onClick = OnClick;
		EventListener.Get(quality_Btn).onClick = OnClick;
	}

	private void Update()
	{
	}

	public void ShowSorting()
	{
		mAnimationPlayer.Play("CommonIn");
	}

	public void HideSorting()
	{
		mAnimationPlayer.Play("CommonOut");
	}

	private void OnClick(GameObject btn)
	{
		if (party_Btn == btn)
		{
		}
		else if (power_Btn == btn)
		{
		}
		else if (rarity_Btn == btn)
		{
		}
		else if (level_Btn == btn)
		{
		}
		else if (star_Btn == btn)
		{
		}
		else if (quality_Btn == btn)
		{
		}
	}
}
