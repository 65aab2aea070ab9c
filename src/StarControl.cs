/*
 * Rebuilds a row of star images: SetAmount returns earlier stars to the pool, spawns count new
 * ones named by index, then forces an immediate layout rebuild so positions update this frame.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using ENUM;
using UnityEngine.UI;

public class StarControl : MonoBehaviour
{
	public GameObject original_Obj;

	List<GameObject> m_objList = new List<GameObject>();

	public void SetAmount(int count)
	{
        PoolManager.Instance.DespawnList(CONST.CHARACTER_STAR_SPRITE_NAME, m_objList);
        // A count of zero or less leaves the row empty.
        for (int i = 0; i < count; i++)
		{
			GameObject obj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CONST.CHARACTER_STAR_SPRITE_NAME, original_Obj, m_objList);
			obj.name = i.ToString();
			obj.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTER_STAR_SPRITE_NAME);
			obj.GetComponent<Image>().color = Color.white;
			obj.SetActive(true);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponent<RectTransform>());
    }
}
