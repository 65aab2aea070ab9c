/*
 * Runs a looping carousel made of three child panels (left, middle, right) under scrollView_grid.
 * The panels never change count; they are moved and re-labelled. A move, from a button, a swipe or
 * the auto-scroll timer, sets gridIndex and isLerp, and Update then slides the grid toward
 * gridList[gridIndex]. When the slide ends, viewIndex wraps around viewCount. At either edge
 * CheckLastItem moves the far child to the other side, snaps the grid back to the centre and calls
 * UpdateItem, which renames the children and raises myEvent with each index so the owner can fill
 * that panel. Optional page dots and left/right buttons follow viewIndex.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SubCategory;

public class InfiniteScroll : MonoBehaviour {

  public GameObject pointSlot_obj;
  public GameObject left_btn;
  public GameObject right_btn;

  public GameObject scrollView_grid;
  public GameObject viewPoint_grid;

  public ScrollRect scrollview;

  private readonly string ITEM_OBJ_TAG = "POINT_OBJ";
  private List<GameObject> m_ItemObjList = new List<GameObject>();

  /// <summary>
  /// Three target positions built in Start: index 0 is x = +item_width, index 1 is x = 0 (centre)
  /// and index 2 is x = -item_width, all at y = item_height.
  /// </summary>
  private List<Vector3> gridList = new List<Vector3>();
  private Vector3 startScrollPos;
  private Vector3 endScrollPos;

  /// <summary>
  /// Used as the maximum distance MoveTowards may cover per frame, so the grid slides at most 50
  /// units each frame.
  /// </summary>
  private float duration = 50f;

  /// <summary>
  /// Starts at 1, which is the centred position in gridList.
  /// </summary>
  private int gridIndex = 1;
  private moveDir _movetype = moveDir.NULL;

  public float item_width;
  public float item_height;

  /// <summary>
  /// Index of the data item in the middle panel, kept in the range 0 to viewCount - 1.
  /// </summary>
  public int viewIndex = 0;
  private int scrollviewItemCount = 0;
  private int viewPointItemCount = 0;
  private int viewCount = 0;

  private bool isLerp = false;
  public bool haveViewPoint = false;
  public bool haveLRButton = false;
  public bool isCanScrol = false;
  private bool isTouch = false;

  public float autoScrolTime;
  public enum moveDir {
    NULL,
    LEFT,
    RIGHT
  }

  private moveDir autoScrolDir = moveDir.RIGHT;

  public UnityAction<int> updateAction;
  public MyEvent myEvent = new MyEvent();

  private void Start() {
    for (int i = 1; i > -2; i--) {
      gridList.Add(new Vector3(item_width * i, item_height, 0));
    }

    // Only active children count as panels; CheckLastItem and OnMove use this count to detect the
    // ends of gridList.
    for (int i = 0; i < scrollView_grid.transform.childCount; i++) {
      if (scrollView_grid.transform.GetChild(i).gameObject.activeSelf) {
        scrollviewItemCount += 1;
      }
    }

    EventListener.Get(scrollview.gameObject).onDragBegin += OnDragBeginFunction;
    EventListener.Get(scrollview.gameObject).onDragEnd += OnDragEndFunction;

    if (haveLRButton) {
      EventListener.Get(left_btn).onClick += OnClickFunction;
      EventListener.Get(right_btn).onClick += OnClickFunction;
    }

  }

  public void Reset() {
    CancelInvoke("AutoScrolBanner");
  }

  /// <summary>
  /// 初始化
  /// </summary>
  /// <param name="_updateAction">ScrollView轉換時呼叫</param>
  /// <param name="_data">item總數 or 點位置</param>
  public void SetInfo(UnityAction<int> _updateAction, params object[] _data) {
    viewIndex = Utility.LoadInt(_data[(int)TalkUIData.Index]);
    updateAction = _updateAction;
    // The callback is added to myEvent, and UpdateItem invokes myEvent with each index it shows.
    myEvent.AddListener(updateAction);

    viewCount = Utility.LoadInt(_data[(int)TalkUIData.Count]);
    UpdateItem();

    if (haveViewPoint) {
      CreateItems((int)_data[(int)TalkUIData.Count]);
      // Scrolling, the dots and the buttons are only enabled when there is more than one item.
      SetViewControl((int)_data[(int)TalkUIData.Count] > 1);
      ChackViewPoint();

    }
  }
  /// <summary>
  /// 開始自動輪播
  /// </summary>
  public void AutoScroll() {
    // The first call is after 5 seconds and then every 5 seconds; Reset cancels it.
    // AutoScrolBanner does nothing while a drag is in progress.
    InvokeRepeating("AutoScrolBanner", 5, 5);
  }


  private void Update() {
    if (isCanScrol && isLerp) {
      scrollView_grid.GetComponent<RectTransform>().localPosition = Vector3.MoveTowards(scrollView_grid.GetComponent<RectTransform>().localPosition, gridList[gridIndex], duration);

      // Within 0.1 units the grid is snapped exactly to the target and the slide ends.
      if (Vector3.Distance(scrollView_grid.GetComponent<RectTransform>().localPosition, gridList[gridIndex]) < 0.1f) {
        scrollView_grid.GetComponent<RectTransform>().localPosition = gridList[gridIndex];
        isLerp = false;
        scrollview.StopMovement();

        // viewIndex is advanced before CheckLastItem, because UpdateItem inside it reads viewIndex
        // to name and fill the panels. Example: viewCount 5, viewIndex 4, moving right gives 0.
        if (haveViewPoint) {
          ChackViewPoint();
        } else {
          if (_movetype == moveDir.LEFT) {
            viewIndex = viewIndex - 1 < 0 ? viewCount - 1 : viewIndex - 1;
          } else if (_movetype == moveDir.RIGHT) {
            viewIndex = viewIndex + 1 >= viewCount ? 0 : viewIndex + 1;
          }
        }

        CheckLastItem();
        _movetype = moveDir.NULL;
      }
    }
  }

  //自動輪播
  private void AutoScrolBanner() {
    if (!isTouch) {
      if (autoScrolDir == moveDir.LEFT) {
        OnMove(moveDir.LEFT);
      } else if (autoScrolDir == moveDir.RIGHT) {
        OnMove(moveDir.RIGHT);
      }
    }
  }

  private void SetViewControl(bool flag) {
    viewPoint_grid.SetActive(flag);

    if (haveLRButton) {
      left_btn.SetActive(flag);
      right_btn.SetActive(flag);
    }

    isCanScrol = flag;
    // This toggles the ScrollRect on this same GameObject, which is separate from the scrollview
    // field.
    GetComponent<ScrollRect>().enabled = flag;
  }

  private void CreateItems(int count) {

    // Dots from an earlier call are returned to the pool before new ones are spawned, so repeated
    // SetInfo calls do not add extra dots.
    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

    for (int i = 0; i < count; i++) {
      GameObject temp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, pointSlot_obj, m_ItemObjList);
      temp.SetActive(true);
    }

    viewPointItemCount = count;
  }
  private int GetViewPointCount() {
    return viewPointItemCount;
  }
  private int GetBannerCount() {
    return scrollviewItemCount;
  }

  /// <summary>
  /// With dots enabled, viewIndex is wrapped by the dot count instead of viewCount.
  /// </summary>
  private void ChackViewPoint() {
    if (_movetype == moveDir.LEFT) {
      viewIndex = viewIndex - 1 < 0 ? GetViewPointCount() - 1 : viewIndex - 1;
    } else if (_movetype == moveDir.RIGHT) {
      viewIndex = viewIndex + 1 >= GetViewPointCount() ? 0 : viewIndex + 1;
    }

    for (int i = 0; i < GetViewPointCount(); i++) {
      string resName = (i == viewIndex ? "gacha_icon_point01" : "gacha_icon_point02");
      // Dot sprites are set from child index 1 onward, so the first child of viewPoint_grid is
      // skipped.
      viewPoint_grid.transform.GetChild(i + 1).GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(resName);
    }
  }

  private void UpdateItem() {
    // Indices wrap at both ends. Example: viewCount 5 and viewIndex 0 give left 4 and right 1, and
    // each is passed to myEvent so the side panels show neighbouring items.
    int leftIndex = (viewIndex - 1 < 0) ? viewCount - 1 : viewIndex - 1;
    int rightIndex = (viewIndex + 1 > viewCount - 1) ? 0 : viewIndex + 1;

    scrollView_grid.transform.GetChild((int)ChildIndex.Middle).name = viewIndex.ToString();

    myEvent.Invoke(viewIndex);

    if (viewCount > 1) {
      scrollView_grid.transform.GetChild((int)ChildIndex.Left).name = leftIndex.ToString();
      scrollView_grid.transform.GetChild((int)ChildIndex.Right).name = rightIndex.ToString();
      myEvent.Invoke(leftIndex);
      myEvent.Invoke(rightIndex);
    }
  }

  private void UpdateScrollView(int targetIndex, int newIndex) {
    gridIndex = (int)ChildIndex.Middle;
    // Snaps the grid back to x = 0, the centre entry of gridList, at the same moment a child is
    // moved across. The visible panel stays in place while the grid is reset for the next move.
    scrollView_grid.GetComponent<RectTransform>().localPosition = new Vector3(0, item_height, 0);
    scrollView_grid.transform.GetChild(targetIndex).transform.SetSiblingIndex(newIndex);
    UpdateItem();
  }

  private void CheckLastItem() {
    // Reaching gridList index 0 moves the last child to the front. Reaching the last index, 2 with
    // three panels, moves the first child to the end. Either way there is always a panel beyond
    // the centre in both directions.
    if (gridIndex == 0) {
      UpdateScrollView(GetBannerCount() - 1, 0);
    } else if (gridIndex == GetBannerCount() - 1) {
      UpdateScrollView(0, GetBannerCount() - 1);
    }
  }

  private void OnMove(moveDir dir) {
    isLerp = true;
    _movetype = dir;
    if (dir == moveDir.LEFT) {
      // gridIndex also wraps: 0 moving left becomes the last panel index, and the last index
      // moving right becomes 0.
      gridIndex = gridIndex - 1 >= 0 ? gridIndex - 1 : GetBannerCount() - 1;
    } else if (dir == moveDir.RIGHT) {
      gridIndex = gridIndex + 1 < GetBannerCount() ? gridIndex + 1 : 0;
    }
  }

  private void OnClickFunction(GameObject btn) {
    // Clicks are ignored while a slide is running, so one move finishes before the next starts.
    if (btn == left_btn && !isLerp) {
      OnMove(moveDir.LEFT);
    } else if (btn == right_btn && !isLerp) {
      OnMove(moveDir.RIGHT);
    }
  }

  private void OnDragBeginFunction(GameObject go) {
    startScrollPos = Input.mousePosition;
    isTouch = true;
  }

  private void OnDragEndFunction(GameObject go) {
    isTouch = false;
    if (!isLerp) {
      endScrollPos = Input.mousePosition;

      var temp = scrollView_grid.GetComponent<RectTransform>();
      // The x position is truncated to a whole number before the move is chosen.
      scrollView_grid.GetComponent<RectTransform>().localPosition = new Vector3((int)temp.localPosition.x, temp.localPosition.y, 0);

      // A swipe toward the left, where the start x is greater than the end x, moves RIGHT to the
      // next item. A swipe toward the right moves LEFT. Zero horizontal distance does nothing.
      if (startScrollPos.x - endScrollPos.x > 0) {
        OnMove(moveDir.RIGHT);
      } else if (startScrollPos.x - endScrollPos.x < 0) {
        OnMove(moveDir.LEFT);
      }
    }
  }

}
/// <summary>
/// Concrete UnityEvent&lt;int&gt; type used for myEvent.
/// </summary>
public class MyEvent : UnityEvent<int> { }
