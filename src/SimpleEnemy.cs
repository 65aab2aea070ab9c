/*
 * Shows an enemy's level text and head portrait; the portrait stays hidden while its image loads
 * asynchronously by model id, and Reset clears the texture.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SimpleEnemy : MonoBehaviour, IReset
{
	public RawImage characterHead_RawImage;
	public Text lv_Text;
	public void SetEnemyInfo(string id, int lv)
	{
		// Hidden until the load callback so a stale texture isn't shown meanwhile.
		characterHead_RawImage.gameObject.SetActive(false);
		lv_Text.text = "Lv." + lv;
		string model_id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(id).model_id;
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(model_id, characterHead_RawImage, false, delegate
		{
			characterHead_RawImage.gameObject.SetActive(true);
		});
	}

	public void Reset()
	{
		characterHead_RawImage.texture = null;
	}
}
