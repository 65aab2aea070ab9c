/*
 * Loading popup. OnIn starts a looping three-frame sprite animation and turns on per-frame
 * progress polling. Update then shows the combined download progress of AssetBundleManager and
 * EventAssetManager as a percentage and a bar width. Polling stops once the fill reaches 1. OnOut
 * hides the bar and kills the animation sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class Popup_Loading : GamePanel
{
	public GameObject loading_Obj;
	public Image icon_Image;

	private bool m_IsLoading = false;

	private Sequence m_Sequence;

	public Text titleText;
	public Text tipText;

	protected override void OnIn()
	{
		m_IsLoading = true;

		PlayAnimation ();

		titleText.text = Localization.GetString ("016000013");
		tipText.text = Localization.GetString ("016000014");
	}
	protected override void OnOut()
	{
		loading_Obj.SetActive (false);

		Stop ();
	}

	/// <summary>
	/// Kills any running sequence before building a new one, so calling it again never leaves two
	/// loops running. The last callback calls PlayAnimation again, so the frames cycle every 0.75
	/// seconds until Stop kills the current sequence.
	/// </summary>
	private void PlayAnimation ()
	{
		if (m_Sequence != null) {
			m_Sequence.Kill ();
		}

		m_Sequence = DOTween.Sequence ();

		m_Sequence.AppendCallback (() => {
			
			ChangeSprite (1);
			
		}).AppendInterval (0.25f).AppendCallback (() => {
			
			ChangeSprite (2);
			
		}).AppendInterval (0.25f).AppendCallback (() => {
			
			ChangeSprite (3);
			
		}).AppendInterval (0.25f).AppendCallback (() => {
			
			PlayAnimation ();
			
		});
	}

	private void Stop ()
	{
		if (m_Sequence != null) {
			m_Sequence.Kill ();
		}
	}

	private void ChangeSprite (int index)
	{
		icon_Image.sprite = SpriteManager.Instance.LoadSprite ("loading_chr" + index);
	}

	private void Update ()
	{
		if (m_IsLoading) {
			Loading ();
		}
	}

	private void Loading ()
	{
		loading_Obj.SetActive (true);
		
		Text text = Utility.GetComponent<Text> (loading_Obj, "Exp_Background/Percentage_Text");
		RectTransform image = Utility.GetComponent<RectTransform> (loading_Obj, "Exp_Background/Mask/Mask_Image");
		
		// Progress is the sum of current counts over the sum of total counts across both managers.
		// Negative results are raised to 0. A fill of 0.5 shows "50%" and a bar 170 units wide out
		// of 340.
		float fill = (AssetBundleManager.Instance.CurrentDownloadCount + EventAssetManager.Instance.CurrentDownloadCount) / (AssetBundleManager.Instance.TotalDownloadCount + EventAssetManager.Instance.TotalDownloadCount);
		fill = fill <= 0 ? 0 : fill;
		text.text = Mathf.RoundToInt (fill * 100) + "%";
		image.sizeDelta = new Vector2 (fill * 340, 35);

		if (fill >= 1) {
			m_IsLoading = false;
		}
	}
}
