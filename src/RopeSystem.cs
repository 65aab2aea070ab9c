using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shrine bell rope of the gacha reveal: a chain of link objects hung one below the other
/// under this object. GachaShow_Main builds it when the pull tip shows, hangs the bells on the
/// fourth link from the end, and takes the links away again on reset.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class RopeSystem : MonoBehaviour
{
	/// <summary>
	/// At least four links, so the bells always have a link to hang from.
	/// </summary>
	private const int LINK_COUNT = 8;

	/// <summary>
	/// Distance between two links, downwards in local units.
	/// </summary>
	private const float LINK_SPACING = 40f;

	private List<GameObject> m_Links = new List<GameObject>();

	/// <summary>
	/// Builds a fresh rope and returns its links from the top one down.
	/// </summary>
	public GameObject[] GenerateRope()
	{
		Reset();
		for (int i = 0; i < LINK_COUNT; i++)
		{
			GameObject link = new GameObject("Link_" + i);
			link.transform.SetParent(transform, false);
			link.transform.localPosition = new Vector3(0f, -LINK_SPACING * (i + 1), 0f);
			m_Links.Add(link);
		}
		return m_Links.ToArray();
	}

	/// <summary>
	/// Removes the links; anything still parented to them goes with them.
	/// </summary>
	public void Reset()
	{
		foreach (GameObject link in m_Links)
		{
			Destroy(link);
		}
		m_Links.Clear();
	}
}
