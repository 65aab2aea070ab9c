/*
 * Drives a horizontal ScrollRect with a separate draggable bar, and stacks items that leave the
 * view into left and right fold areas. Populate supplies the items. Each FixedUpdate either lets
 * the bar set the scroll position while the bar is being dragged, or moves the bar to follow the
 * scroll. FoldCheck then tests every item's x in the view point's space. Items past either edge
 * are hidden and recorded by name, newest first, and UpdateFold shows copies of up to three of
 * them in the matching fold; items that come back into view are restored and dropped from both
 * records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class FoldScroll : MonoBehaviour
{
	public delegate void Listener(GameObject go, int index);

	public GameObject spawn_Obj;

	public Transform list_Transform;

	public Transform viewPoint_Transform;

	public Transform leftFold_Transform;

	public Transform rightFold_Transform;

	public GameObject scrollBar_Obj;

	private const string OBJ_NAME = "FoldScroll_";

	private ScrollRect m_ScrollRect;

	private bool hasInit;

	private bool isDragging;

	/// <summary>
	/// Half the bar's travel, taken from the bar's starting x in Start; the bar's local x is kept
	/// between minus and plus this value.
	/// </summary>
	private float m_ScrollBarPos;

	private int m_CurrentPage;

	private int m_MaxPage;

	private int m_TargetPage;

	private string m_CurrentName;

	private Listener _listener;

	private List<GameObject> m_ObjList = new List<GameObject>();

	/// <summary>
	/// Names of items past the left edge, newest at index 0; the first three are shown in
	/// leftFold_Transform.
	/// </summary>
	private List<string> m_LeftList = new List<string>();

	private List<string> m_RightList = new List<string>();

	/// <summary>
	/// Copies shown in either fold, looked up by name so that a name already shown reuses its copy
	/// instead of cloning again.
	/// </summary>
	private List<GameObject> m_ObjFoldList = new List<GameObject>();

	/// <summary>
	/// The page count is the item count, and each item is named from its index so that OnPress can
	/// turn the name back into the index passed to the listener.
	/// </summary>
	public void Populate(List<GameObject> objList, Listener listener)
	{
		m_ObjList = objList;
		m_MaxPage = objList.Count;
		_listener = listener;
		for (int i = 0; i < objList.Count; i++)
		{
			EventListenerScroll.Get(objList[i]).onPress = OnPress;
			objList[i].name = Utility.LoadString(i);
			objList[i].transform.SetParent(list_Transform);
			objList[i].SetActive(true);
		}
	}

	private void Awake()
	{
		m_ScrollRect = Utility.GetComponent<ScrollRect>(base.gameObject, "ScrollRect");
	}

	private void Start()
	{
		EventListener.Get(scrollBar_Obj).onPress = OnPress;
		EventListener.Get(scrollBar_Obj).onDrag = OnDrag;
		EventListener.Get(scrollBar_Obj).onDragEnd = OnDragEnd;
		// The bar's starting x must be one end of its track, because its absolute value becomes
		// the half-range used by BarPos and ClampX.
		m_ScrollBarPos = Mathf.Abs(scrollBar_Obj.transform.localPosition.x);
		hasInit = true;
	}

	public GameObject GetFoldObj(string name)
	{
		foreach (GameObject objFold in m_ObjFoldList)
		{
			if (objFold.name == name)
			{
				return objFold;
			}
		}
		return null;
	}

	/// <summary>
	/// Pooled items are despawned, both fold records are emptied and every fold copy is destroyed.
	/// </summary>
	public void Clear()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(m_CurrentName, m_ObjList);
		m_LeftList.Clear();
		m_RightList.Clear();
		foreach (GameObject objFold in m_ObjFoldList)
		{
			UnityEngine.Object.Destroy(objFold);
		}
		m_ObjFoldList.Clear();
	}

	private void FixedUpdate()
	{
		PageNumber();
		// Only one side drives at a time: the bar while it is dragged, otherwise the scroll
		// position, so the two never feed back into each other within a step.
		if (isDragging)
		{
			m_ScrollRect.horizontalNormalizedPosition = BarPos();
		}
		else
		{
			SetScrollBarX(m_ScrollRect.horizontalNormalizedPosition);
		}
		if (hasInit)
		{
			FoldCheck();
		}
	}

	private void FoldCheck()
	{
		for (int i = 0; i < m_ObjList.Count; i++)
		{
			// Both limits are in viewPoint_Transform's local units. An item at x = -800 is folded
			// left, one at 800 is folded right, and one at 0 is visible.
			if (viewPoint_Transform.InverseTransformPoint(m_ObjList[i].transform.position).x <= -746f)
			{
				SetAlpha(m_ObjList[i].transform, 0f);
				if (!m_LeftList.Contains(m_ObjList[i].name))
				{
					// Inserting at the front puts the newest folded item in slot 0. The Contains
					// check stops one item from being recorded again on every step while it stays
					// out of view.
					m_LeftList.Insert(0, m_ObjList[i].name);
					UpdateFold(leftFold_Transform, m_ObjList[i], m_LeftList);
				}
			}
			else if (viewPoint_Transform.InverseTransformPoint(m_ObjList[i].transform.position).x >= 766f)
			{
				SetAlpha(m_ObjList[i].transform, 0f);
				if (!m_RightList.Contains(m_ObjList[i].name))
				{
					m_RightList.Insert(0, m_ObjList[i].name);
					UpdateFold(rightFold_Transform, m_ObjList[i], m_RightList);
				}
			}
			else if (viewPoint_Transform.InverseTransformPoint(m_ObjList[i].transform.position).x > -746f && viewPoint_Transform.InverseTransformPoint(m_ObjList[i].transform.position).x < 766f)
			{
				SetColor(m_ObjList[i].transform, Color.white);
				// Matching is by name, so items need distinct names for the records and fold
				// copies to stay apart.
				if (m_LeftList.Contains(m_ObjList[i].name) || m_RightList.Contains(m_ObjList[i].name))
				{
					ListCheck(m_ObjList[i]);
				}
			}
		}
	}

	/// <summary>
	/// Each fold has three slot children, found by name. Slot i shows the copy for targetList[i],
	/// or a new clone of targetObj if no copy has that name yet. Slots beyond the list length have
	/// their children hidden, so with two names in the list the third slot shows nothing.
	/// </summary>
	private void UpdateFold(Transform targetTransform, GameObject targetObj, List<string> targetList)
	{
		for (int i = 0; i < 3; i++)
		{
			Transform transform = targetTransform.Find(Utility.LoadString(i));
			if (i < targetList.Count)
			{
				// Any copy already in the slot is hidden first, so only the copy for this name
				// ends up active there.
				if (transform.childCount > 0)
				{
					foreach (Transform item in transform)
					{
						item.gameObject.SetActive(false);
					}
				}
				GameObject gameObject = (!(GetObjFromList(m_ObjFoldList, targetList[i]) == null)) ? GetObjFromList(m_ObjFoldList, targetList[i]) : UnityEngine.Object.Instantiate(targetObj);
				gameObject.name = targetList[i];
				gameObject.transform.SetParent(transform);
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				// Only the front slot, the most recent item, is drawn white; the others are
				// greyed.
				if (i != 0)
				{
					SetColor(gameObject.transform, Color.grey);
				}
				else
				{
					SetColor(gameObject.transform, Color.white);
				}
				if (!m_ObjFoldList.Contains(gameObject))
				{
					m_ObjFoldList.Add(gameObject);
				}
				gameObject.SetActive(true);
			}
			else if (transform.childCount > 0)
			{
				foreach (Transform item2 in transform)
				{
					item2.gameObject.SetActive(false);
				}
			}
		}
	}

	private GameObject GetObjFromList(List<GameObject> list, string name)
	{
		foreach (GameObject item in list)
		{
			if (item.name == name)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Removing the name from both records and redrawing both folds keeps each fold's slots in step
	/// with its record.
	/// </summary>
	private void ListCheck(GameObject obj)
	{
		if (m_LeftList.Contains(obj.name))
		{
			m_LeftList.Remove(obj.name);
		}
		if (m_RightList.Contains(obj.name))
		{
			m_RightList.Remove(obj.name);
		}
		UpdateFold(leftFold_Transform, obj, m_LeftList);
		UpdateFold(rightFold_Transform, obj, m_RightList);
	}

	/// <summary>
	/// The colour is replaced by white with the given alpha on the first of Image, RawImage or Text
	/// found, then the same is applied to every descendant.
	/// </summary>
	private void SetAlpha(Transform target, float alpha)
	{
		if (target.GetComponent<Image>() != null)
		{
			target.GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
		}
		else if (target.GetComponent<RawImage>() != null)
		{
			target.GetComponent<RawImage>().color = new Color(1f, 1f, 1f, alpha);
		}
		else if (target.GetComponent<Text>() != null)
		{
			target.GetComponent<Text>().color = new Color(1f, 1f, 1f, alpha);
		}
		foreach (Transform item in target)
		{
			SetAlpha(item, alpha);
		}
	}

	private void SetColor(Transform target, Color color)
	{
		if (target.GetComponent<Image>() != null)
		{
			target.GetComponent<Image>().color = color;
		}
		else if (target.GetComponent<RawImage>() != null)
		{
			target.GetComponent<RawImage>().color = color;
		}
		else if (target.GetComponent<Text>() != null)
		{
			target.GetComponent<Text>().color = color;
		}
		foreach (Transform item in target)
		{
			SetColor(item, color);
		}
	}

	/// <summary>
	/// Maps the bar's x from the range minus half-range to plus half-range onto 0 to 1. With a
	/// half-range of 300, x = 0 gives 300 / 600 = 0.5, and x = -300 returns 0 through the early
	/// exit.
	/// </summary>
	private float BarPos()
	{
		if (scrollBar_Obj.transform.localPosition.x + m_ScrollBarPos == 0f)
		{
			return 0f;
		}
		return (scrollBar_Obj.transform.localPosition.x + m_ScrollBarPos) / (m_ScrollBarPos * 2f);
	}

	/// <summary>
	/// Inverse of BarPos: with a half-range of 300, a value of 0.25 gives 0.25 * 600 - 300 = -150,
	/// which is then clamped to the track.
	/// </summary>
	private void SetScrollBarX(float value)
	{
		Vector2 vector = scrollBar_Obj.transform.localPosition;
		vector.x = value * (m_ScrollBarPos * 2f) - m_ScrollBarPos;
		vector.x = ClampX(vector.x);
		scrollBar_Obj.transform.localPosition = vector;
	}

	private float ClampX(float value)
	{
		return Mathf.Clamp(value, 0f - m_ScrollBarPos, m_ScrollBarPos);
	}

	/// <summary>
	/// With 10 items and the bar at 0.46, the page is Round(4.6) = 5.
	/// </summary>
	private void PageNumber()
	{
		m_CurrentPage = Mathf.RoundToInt((float)m_MaxPage * BarPos());
	}

	/// <summary>
	/// A release on an item reports the index taken from its name. A press on anything, including
	/// the bar, stops the ScrollRect's inertia so the content does not keep drifting.
	/// </summary>
	private void OnPress(GameObject obj, bool isPress)
	{
		if (!isPress)
		{
			if (obj != scrollBar_Obj)
			{
				m_TargetPage = Utility.LoadInt(obj.name);
				if (_listener != null)
				{
					_listener(obj, m_TargetPage);
				}
			}
		}
		else
		{
			m_ScrollRect.velocity = Vector2.zero;
		}
	}

	/// <summary>
	/// Setting isDragging here hands control of the scroll position to the bar until OnDragEnd
	/// clears it.
	/// </summary>
	private void OnDrag(GameObject obj, Vector2 delta)
	{
		if (obj == scrollBar_Obj)
		{
			isDragging = true;
			Vector3 localPosition = scrollBar_Obj.transform.localPosition;
			localPosition.x += delta.x;
			localPosition.x = ClampX(localPosition.x);
			scrollBar_Obj.transform.localPosition = localPosition;
		}
	}

	private void OnDragEnd(GameObject obj)
	{
		if (obj == scrollBar_Obj)
		{
			isDragging = false;
		}
	}
}
