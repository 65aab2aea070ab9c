/*
 * Runs a seven-item carousel: five anchors (two left, center, two right) plus one hidden item
 * beyond each end, with items[3] always the focused middle. Populate spawns the items from a pool
 * and lays them out. Dragging or NextPage and PreviousPage move list_Transform. Each Update,
 * Scroll moves the far item to the other end once the middle item has nearly reached a neighbour
 * anchor. UpdateStatus then blends each item's y, scale and alpha between anchors, and CheckOrder
 * sets the draw order. A drag end snaps the nearest item to the center with a DOTween sequence,
 * which then reports the focused item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class FourAnchorScrollSnap : MonoBehaviour
{
	public delegate void Listener(GameObject go, int index);

	/// <summary>
	/// Target y, scale and alpha for one anchor slot. Anchor x values also set the spacing between
	/// slots and the thresholds for wrapping and snapping.
	/// </summary>
	[Serializable]
	public class AnchorInfo
	{
		public Vector2 pos;

		public float scale;

		public float alpha;
	}

	public Transform list_Transform;

	public GameObject testObj;

	public AnchorInfo center;

	public AnchorInfo right_1;

	public AnchorInfo right_2;

	public AnchorInfo left_1;

	public AnchorInfo left_2;

	/// <summary>
	/// Largest x movement accepted from one drag event, in either direction.
	/// </summary>
	public float clamp = 200f;

	public float speed = 50f;

	private Listener _focusListener;

	private Listener _updateListener;

	private Transform _selfTransform;

	private int _itemCount;

	/// <summary>
	/// Spacing between slots, taken from right_1.pos.x; a wrapped item jumps seven times this
	/// distance.
	/// </summary>
	private float _recordOffsetX;

	private float _disableMarginX;

	private int _index;

	private int _focusIndex;

	private int _allCount;

	private bool hasInit;

	private bool isDragging;

	private bool shouldMove;

	private bool isLerping;

	private float direction;

	private float targetPos;

	private string objName;

	private List<GameObject> m_objList = new List<GameObject>();

	/// <summary>
	/// Ordered left to right. Scroll rotates this list, so an index names a slot, not a particular
	/// object.
	/// </summary>
	private List<RectTransform> items = new List<RectTransform>();

	private Vector2 _newAnchoredPosition = Vector2.zero;

	private Sequence m_Sequence;

	private void Start()
	{
		EventListener.Get(base.gameObject).onDrag = OnDrag;
		EventListener.Get(base.gameObject).onDragEnd = OnDragEnd;
	}

	/// <summary>
	/// Resets the Gacha_OneSlot component on every pooled item and hides them all.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < m_objList.Count; i++)
		{
			m_objList[i].GetComponent<Gacha_OneSlot>().Reset();
			m_objList[i].SetActive(false);
		}
	}

	/// <summary>
	/// Items spawned by the previous call go back to the pool under a key built from obj's name
	/// before seven new ones are spawned and named by index. The focus listener fires immediately
	/// for items[3] with index 3.
	/// </summary>
	public GameObject[] Populate(GameObject obj, int count, Listener focusListener, Listener updateListener)
	{
		GameObject[] array = new GameObject[0];
		if (base.GetComponent<Transform>() != null)
		{
			objName = obj.name;
			MonoBehaviourSingleton<PoolManager>.Instance.DespawnList("FourAnchorScrollSnap" + objName, m_objList);
			m_objList.Clear();
			items.Clear();
			_selfTransform = base.GetComponent<Transform>();
			_focusListener = focusListener;
			_updateListener = updateListener;
			array = new GameObject[7];
			for (int i = 0; i < 7; i++)
			{
				GameObject gameObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList("FourAnchorScrollSnap" + objName, obj, m_objList);
				gameObject.transform.SetParent(list_Transform);
				gameObject.name = Utility.LoadString(i);
				gameObject.SetActive(true);
				items.Add(gameObject.GetComponent<RectTransform>());
				array[i] = gameObject;
			}
			_itemCount = 7;
			_index = 0;
			_focusIndex = 3;
			_allCount = count;
			// With right_1.pos.x = 300, every wrap moves an item by 7 * 300 = 2100 units.
			_recordOffsetX = right_1.pos.x;
			_disableMarginX = _recordOffsetX * (float)_itemCount / 2f;
			direction = 0f;
			ResetPosition();
			_focusListener(items[3].gameObject, _focusIndex);
			hasInit = true;
			return array;
		}
		UnityEngine.Debug.LogError("No Transform found");
		return array;
	}

	public void Clear()
	{
		direction = 0f;
		hasInit = false;
		isDragging = false;
		shouldMove = false;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList("FourAnchorScrollSnap" + objName, m_objList);
	}

	public void NextPage()
	{
		// Moves the content by one right_1 step; PreviousPage adds left_1.pos.x, which moves
		// the other way when left_1.pos.x is negative.
		targetPos = list_Transform.localPosition.x + right_1.pos.x;
		LerpToPosition();
	}

	public void PreviousPage()
	{
		targetPos = list_Transform.localPosition.x + left_1.pos.x;
		LerpToPosition();
	}

	/// <summary>
	/// Nothing runs until Populate has set hasInit, because both steps index into items.
	/// </summary>
	private void Update()
	{
		if (!hasInit)
		{
			return;
		}
		UpdateStatus();
		CheckOrder();
	}

	/// <summary>
	/// The percentage is the middle item's progress toward its neighbour anchor, based on its x in
	/// this object's space. With right_1.pos.x = 300 and the middle item at x = 150, the percentage
	/// is 0.5. When direction is positive, each item blends toward the next anchor on the right,
	/// otherwise toward the next on the left. With center scale 1 and right_1 scale 0.8, items[3]
	/// then gets 1 - 0.2 * 0.5 = 0.9.
	/// </summary>
	private void UpdateStatus()
	{
		Scroll();
		float x = _selfTransform.transform.InverseTransformPoint(items[3].transform.position).x;
		float percentage = (!(x > 0f)) ? Mathf.Abs(x / left_1.pos.x) : Mathf.Abs(x / right_1.pos.x);
		UpdatePosition(items[1], left_2.pos, (!(direction > 0f)) ? left_2.pos : left_1.pos, percentage);
		UpdatePosition(items[2], left_1.pos, (!(direction > 0f)) ? left_2.pos : center.pos, percentage);
		UpdatePosition(items[3], center.pos, (!(direction > 0f)) ? left_1.pos : right_1.pos, percentage);
		UpdatePosition(items[4], right_1.pos, (!(direction > 0f)) ? center.pos : right_2.pos, percentage);
		UpdatePosition(items[5], right_2.pos, (!(direction > 0f)) ? right_1.pos : right_2.pos, percentage);
		float num = left_1.scale - left_2.scale;
		float num2 = right_1.scale - right_2.scale;
		float num3 = center.scale - left_1.scale;
		float num4 = center.scale - right_1.scale;
		// The two end items keep the outer anchors' scale and alpha, and their y is never blended.
		UpdateScale(items[0], left_2.scale);
		UpdateScale(items[1], (!(direction > 0f)) ? left_2.scale : (left_2.scale + num * percentage));
		UpdateScale(items[2], (!(direction > 0f)) ? (left_1.scale - num * percentage) : (left_1.scale + num3 * percentage));
		UpdateScale(items[3], (!(direction > 0f)) ? (center.scale - num3 * percentage) : (center.scale - num4 * percentage));
		UpdateScale(items[4], (!(direction > 0f)) ? (right_1.scale + num4 * percentage) : (right_1.scale - num2 * percentage));
		UpdateScale(items[5], (!(direction > 0f)) ? (right_2.scale + num2 * percentage) : right_2.scale);
		UpdateScale(items[6], right_2.scale);
		num = left_1.alpha - left_2.alpha;
		num2 = right_1.alpha - right_2.alpha;
		num3 = center.alpha - left_1.alpha;
		num4 = center.alpha - right_1.alpha;
		UpdateAlpha(items[0], left_2.alpha);
		UpdateAlpha(items[1], (!(direction > 0f)) ? left_2.alpha : (left_2.alpha + num * percentage));
		UpdateAlpha(items[2], (!(direction > 0f)) ? (left_1.alpha - num * percentage) : (left_1.alpha + num3 * percentage));
		UpdateAlpha(items[3], (!(direction > 0f)) ? (center.alpha - num3 * percentage) : (center.alpha - num4 * percentage));
		UpdateAlpha(items[4], (!(direction > 0f)) ? (right_1.alpha + num4 * percentage) : (right_1.alpha - num2 * percentage));
		UpdateAlpha(items[5], (!(direction > 0f)) ? (right_2.alpha + num2 * percentage) : right_2.alpha);
		UpdateAlpha(items[6], right_2.alpha);
	}

	/// <summary>
	/// Later siblings draw on top. Indices are applied in this order and each call shifts the
	/// others, so moving these lines changes the final stacking. The outer items go to the back,
	/// and the middle item comes to the front when nothing is moving.
	/// </summary>
	private void CheckOrder()
	{
		items[0].transform.SetSiblingIndex(0);
		items[1].transform.SetSiblingIndex(1);
		items[5].transform.SetSiblingIndex(2);
		items[6].transform.SetSiblingIndex(2);
		int siblingIndex = ((!shouldMove && !isLerping) ? 7 : 6);
		items[3].transform.SetSiblingIndex(siblingIndex);
		// While a drag is moving the content, the neighbour that is moving toward the middle is
		// raised above the other neighbour.
		int siblingIndex2 = ((!shouldMove) ? 4 : ((direction <= 0f) ? 4 : 5));
		items[2].transform.SetSiblingIndex(siblingIndex2);
		int siblingIndex3 = ((!shouldMove) ? 5 : ((direction < 0f) ? 5 : 3));
		items[4].transform.SetSiblingIndex(siblingIndex3);
	}

	/// <summary>
	/// Only y is written; x comes from list_Transform's movement. The y is a linear blend from
	/// origin to target.
	/// </summary>
	private void UpdatePosition(RectTransform targetTransform, Vector2 origin, Vector2 target, float percentage)
	{
		targetTransform.anchoredPosition = new Vector2(targetTransform.anchoredPosition.x, origin.y - (origin.y - target.y) * percentage);
	}

	private void UpdateScale(RectTransform targetTransform, float scale)
	{
		targetTransform.transform.localScale = new Vector3(scale, scale, 1f);
	}

	private void UpdateAlpha(RectTransform targetTransform, float alpha)
	{
		SetAlpha(targetTransform.transform, alpha);
	}

	/// <summary>
	/// Only the children are changed, recursively, not the target itself. A RawImage is changed
	/// only when it has a texture. RGB is set to white.
	/// </summary>
	private void SetAlpha(Transform target, float alpha)
	{
		foreach (Transform item in target)
		{
			if (item.GetComponent<Image>() != null)
			{
				item.GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
			}
			else if (item.GetComponent<RawImage>() != null && item.GetComponent<RawImage>().texture != null)
			{
				item.GetComponent<RawImage>().color = new Color(1f, 1f, 1f, alpha);
			}
			else if (item.GetComponent<Text>() != null)
			{
				item.GetComponent<Text>().color = new Color(1f, 1f, 1f, alpha);
			}
			SetAlpha(item, alpha);
		}
	}

	private void ResetPosition()
	{
		list_Transform.localPosition = Vector3.zero;
		// Each hidden end item sits one more gap beyond the outer anchor. With left_1 at -300 and
		// left_2 at -600, it goes to -600 + (-600 + 300) = -900.
		items[0].anchoredPosition = new Vector2(left_2.pos.x + left_2.pos.x - left_1.pos.x, left_2.pos.y);
		items[1].anchoredPosition = left_2.pos;
		items[2].anchoredPosition = left_1.pos;
		items[3].anchoredPosition = center.pos;
		items[4].anchoredPosition = right_1.pos;
		items[5].anchoredPosition = right_2.pos;
		items[6].anchoredPosition = new Vector2(right_2.pos.x + right_2.pos.x - right_1.pos.x, right_2.pos.y);
		shouldMove = false;
	}

	/// <summary>
	/// Direction is the middle item's signed x, so any drag or tween replaces the value
	/// LerpToPosition set on the next Update. Once the middle item reaches 97% of the distance to
	/// right_1 (291 of 300), the rightmost item is moved seven spacings left and placed first, and
	/// the old items[2] becomes the middle. The left case is the mirror of this.
	/// </summary>
	private void Scroll()
	{
		direction = _selfTransform.InverseTransformPoint(items[3].transform.position).x;
		if (_selfTransform.InverseTransformPoint(items[3].transform.position).x / right_1.pos.x >= 0.97f)
		{
			_newAnchoredPosition = items[_itemCount - 1].anchoredPosition;
			_newAnchoredPosition.x -= (float)_itemCount * _recordOffsetX;
			items[_itemCount - 1].anchoredPosition = _newAnchoredPosition;
			RectTransform item = items[_itemCount - 1];
			items.RemoveAt(_itemCount - 1);
			items.Insert(0, item);
			if (_updateListener != null)
			{
				// The index passed to the listener comes from the name set in Populate, which
				// stays with the object as it wraps.
				_updateListener(item.gameObject, Utility.LoadInt(item.name));
			}
		}
		else if (_selfTransform.InverseTransformPoint(items[3].transform.position).x / Mathf.Abs(left_1.pos.x) <= -0.97f)
		{
			_newAnchoredPosition = items[0].anchoredPosition;
			_newAnchoredPosition.x += (float)_itemCount * _recordOffsetX;
			items[0].anchoredPosition = _newAnchoredPosition;
			RectTransform item2 = items[0];
			items.RemoveAt(0);
			items.Add(item2);
			if (_updateListener != null)
			{
				_updateListener(item2.gameObject, Utility.LoadInt(item2.name));
			}
		}
	}

	/// <summary>
	/// Any running snap is killed without completing it, so a new request takes over from the
	/// current position.
	/// </summary>
	private void LerpToPosition()
	{
		if (m_Sequence != null)
		{
			m_Sequence.Kill(false);
		}
		m_Sequence = DOTween.Sequence();
		m_Sequence.PrependCallback(delegate
		{
			shouldMove = false;
			isLerping = true;
			direction = ((list_Transform.localPosition.x > targetPos) ? 1 : (-1));
		}).Append(list_Transform.GetComponent<RectTransform>().DOAnchorPosX(targetPos, 0.5f)).AppendInterval(0.25f)
			.AppendCallback(delegate
			{
				// The focus callback runs only after the 0.5 s move and a 0.25 s pause, and reads
				// whichever item is in the middle slot at that time.
				isLerping = false;
				_focusListener(items[3].gameObject, Utility.LoadInt(items[3].name));
			});
	}

	private void OnDrag(GameObject go, Vector2 pos)
	{
		// The z is forced to 1. shouldMove marks the drag for CheckOrder and is cleared when a
		// snap starts.
		pos.x = Mathf.Clamp(pos.x, 0f - clamp, clamp);
		Vector3 localPosition = list_Transform.localPosition;
		list_Transform.localPosition = new Vector3(localPosition.x + pos.x, localPosition.y, 1f);
		isDragging = true;
		shouldMove = true;
	}

	private void OnDragEnd(GameObject go)
	{
		isDragging = false;
		// The snap target is the nearer neighbour once the middle item is over half a spacing off
		// center. With center at 0, right_1 at 300 and the middle item at 180, 180 > 150 picks
		// items[2]. If items[2] is at -120, the content moves by +120.
		float num = center.pos.x - _selfTransform.InverseTransformPoint(items[3].transform.position).x;
		int num2 = 0;
		if (0f - num > right_1.pos.x / 2f)
		{
			num2 = 2;
		}
		else if (0f - num < left_1.pos.x / 2f)
		{
			num2 = 4;
		}
		else
		{
			num2 = 3;
		}
		targetPos = list_Transform.localPosition.x + center.pos.x - _selfTransform.InverseTransformPoint(items[num2].transform.position).x;
		LerpToPosition();
	}
}
