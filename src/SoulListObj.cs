/*
 * Cell in the soul selection list that draws its item only after being on screen for over a second
 * and hides it when it leaves the view. SetSoulInfo only stores the data and marks the cell as not
 * yet drawn, and Update calls SetDetail once visible time passes one second. Tapping the cell or
 * its item sends the soul to the SoulSelect popup and shows the selection frame.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 靈擊選擇clone用的
/// </summary>
public class SoulListObj : MonoBehaviour, IReset {

	/// <summary>
	/// 靈擊的物件
	/// </summary>
	public GameObject       soul_Obj;
	/// <summary>
	/// 已裝備的圖示
	/// </summary>
	public GameObject       onEquip_Obj;
	public Text             onEquip_Text; //已裝備
	/// <summary>
	/// 選取框
	/// </summary>
	public GameObject       selectFrame_Obj;

	private APIClass.Player_Get_Soul_List.Soul_Data mSoul = null;  //這個靈擊的資料
	private bool            m_isEquip = false; //是否為已經裝備的狀態
    private bool            isAlreadySet = false; //是否已經SetDetail了

	private bool isVisible = false;
	/// <summary>
	/// Set while the cell is off screen; once cleanTime seconds pass off screen, CleanItem_OneSlot2
	/// hides the item and stops the count.
	/// </summary>
	private bool startCountInvisible = false; //開始進入可以計算消失時間
	private const float       cleanTime = 3.0f; //離開看見的範圍後3秒消失
	private float             countTime = 0;

    private float countSetinfoTime = 0; //檢查開始準備SetDetail的時間


	void Start()
	{
		onEquip_Text.text = Localization.GetString("030000030");		
        EventListenerScroll.Get(gameObject).onClick = OnClick;
	}

    public void Reset()
    {
        soul_Obj.GetComponent<Item_OneSlot2>().Reset();
    }

	void Update()
	{
		if(startCountInvisible)
		{
			countTime += Time.deltaTime;

			if(countTime >= SoulListObj.cleanTime)
				CleanItem_OneSlot2();
		}

        // soul_Obj is switched on every visible frame, undoing the hide from OnBecameInvisible.
        // countSetinfoTime keeps growing across visible periods and is zeroed only after
        // SetDetail.
        if (mSoul != null && isVisible)
        {
            countSetinfoTime += Time.deltaTime;

            if (!isAlreadySet && countSetinfoTime > 1.0f) {
                SetDetail();
                countSetinfoTime = 0f;
            }

            soul_Obj.SetActive(true);
        }
	}

	/// <summary>
	/// 給靈擊初始化資料
	/// </summary>
	public void SetSoulInfo(APIClass.Player_Get_Soul_List.Soul_Data mdata, bool isEquip)
    {
        mSoul = mdata;
        m_isEquip = isEquip;

        // Clearing isAlreadySet makes Update redraw the cell with the new data.
        isAlreadySet = false;
    }

	/// <summary>
	/// 初始化一格格子
	/// </summary>
	public void SetDetail()
	{
		//soul
		soul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mSoul.item_id, 0, mSoul.star, ENUM.ItemOneSlotType.Item, Click);
		onEquip_Obj.SetActive(m_isEquip);

        // A redrawn cell always starts unselected.
        SetFrame(false);

        isAlreadySet = true;
	}
		
	void OnClick(GameObject btn)
	{
		MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulSelect>(ENUM.PopPanelType.SoulSelect).SetTargerSoul(mSoul);
		SetFrame(true);
	}
	
	/// <summary>
	/// 已經選取此格子
	/// </summary>
	public void Click()
	{
		MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulSelect>(ENUM.PopPanelType.SoulSelect).SetTargerSoul(mSoul);
		SetFrame(true);
	}

	/// <summary>
	/// 設定選取框的開關
	/// </summary>
	public void SetFrame(bool isOn)
	{
		selectFrame_Obj.SetActive(isOn);
	}

	public void CleanItem_OneSlot2()
	{
        soul_Obj.SetActive(false);
		startCountInvisible = false;
	}

	void OnBecameVisible()
	{
		startCountInvisible = false;
		countTime = 0;

		isVisible = true;
	}

	void OnBecameInvisible()
	{
		startCountInvisible = true;
		soul_Obj.SetActive(false);

		isVisible = false;
	}
}
