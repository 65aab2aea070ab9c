/*
 * Drives the popup menu shown for one guild member or one applicant. SetInfo must run first: it
 * records the row index, player uid and numeric id, and reads the viewer's own rank and the
 * target's rank to decide which buttons appear. SetPosition then places the menu beside the
 * clicked row and animates it open. Every click closes the menu. Rank changes and kicks go through
 * a confirm dialog whose callback sends the request using the stored playerID and newPosition.
 * Approve and reject requests are sent at once. On success the callbacks update joinedView at
 * listIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class Guild_Option : MonoBehaviour
{
	public Guild_JoinedView joinedView;
	public GameObject playerInfo_btn;
	public GameObject changeLeader_btn; // 轉讓隊長;
	public GameObject changeViceLeader_btn; // 指定副隊長
	public GameObject changeElite_btn; // 指定成員為精英
	public GameObject changeMember_btn; // 降為一般成員;
	public GameObject kick_btn;
	public GameObject add_btn;
	public GameObject cancel_btn;
	public GameObject mask_btn;

	private APIClass.System_Corps_Query_Member.Corps_Member_Data member_Data;
	private APIClass.System_Corps_Application_Query.WaitingList_Data waitingList_Data;
	/// <summary>
	/// Positions run 1 to 4, matching the button order leader, vice-leader, elite, member; 4 is the
	/// default rank until SetInfo reads the real one.
	/// </summary>
	public int myPosition = 4;
	private bool isMember;
	private int playerID;
    private int newPosition;
	private int listIndex;
	/// <summary>
	/// Holds the localization key for each position's name, at index position - 1.
	/// </summary>
	private string[] positionName = new string[] { "024000101", "024000092", "024000093", "024000094"};
    private string playerUID = string.Empty;

	void Start()
	{
		// All buttons share one handler, which tells them apart by comparing the clicked object
		// against each field.
		EventListener.Get(mask_btn).onClick = OnClickFunction;
		EventListener.Get(playerInfo_btn).onClick = OnClickFunction;
		EventListener.Get(changeLeader_btn).onClick = OnClickFunction;
		EventListener.Get(changeViceLeader_btn).onClick = OnClickFunction;
		EventListener.Get(changeElite_btn).onClick = OnClickFunction;
		EventListener.Get(changeMember_btn).onClick = OnClickFunction;
		EventListener.Get(kick_btn).onClick = OnClickFunction;
		EventListener.Get(add_btn).onClick = OnClickFunction;
		EventListener.Get(cancel_btn).onClick = OnClickFunction;
	}

	public void SetInfo(bool isJoined, string uid, int index)
	{
		ButtonsInit();
		isMember = isJoined;
		listIndex = index;
		playerUID = uid;


        if (isMember)
        {
            // The viewer's own rank is read only when a member row is opened; for applicant rows
            // myPosition keeps its earlier value.
            myPosition = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(GameAPI.Instance.GetLogin().uid).position;
            member_Data = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(uid);
            playerID = member_Data.id;
            SetButtons(isMember, member_Data.position);
        }
        else
        {
            waitingList_Data = GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.GetData(uid);
            // Applicant ids arrive as strings, and int.Parse throws FormatException if one is not
            // numeric.
            playerID = int.Parse(waitingList_Data.id);
            SetButtons(isMember);
        }

		
	}

	private void SetButtons(bool isJoined, int targetPos = 0)
	{
		ButtonsInit();
		playerInfo_btn.SetActive(true);

		if(myPosition == 1)
		{
			// A leader sees every action on any other member. For example, with the target at rank
			// 3, the leader, vice-leader, member and kick buttons show and the elite button hides.
			changeLeader_btn.SetActive(targetPos > 1 && isJoined); // 當目標位置大於1，且為member
			changeViceLeader_btn.SetActive(targetPos > 2 && isJoined);
			Utility.GetComponent<Text>(changeViceLeader_btn, "Btn_Text").text = GetMemberPosition(targetPos, 2); // 2為副隊長
			changeElite_btn.SetActive(targetPos != 1 && targetPos != 3 && isJoined);
			Utility.GetComponent<Text>(changeElite_btn, "Btn_Text").text = GetMemberPosition(targetPos, 3);
			changeMember_btn.SetActive(targetPos != 1 && targetPos != 4 && isJoined);
			Utility.GetComponent<Text>(changeMember_btn, "Btn_Text").text = GetMemberPosition(targetPos, 4);
			kick_btn.SetActive(targetPos != 1 && isJoined);
		}
		else if (myPosition == 2)
		{
			changeElite_btn.SetActive(targetPos >= 3 && targetPos != 3 && isJoined);
			Utility.GetComponent<Text>(changeElite_btn, "Btn_Text").text = GetMemberPosition(targetPos, 3);
			changeMember_btn.SetActive(targetPos >= 3 && targetPos != 4 && isJoined);
			Utility.GetComponent<Text>(changeMember_btn, "Btn_Text").text = GetMemberPosition(targetPos, 4);
			kick_btn.SetActive(targetPos >= 3 && isJoined);
		}


		// Applicant rows pass targetPos 0 and isJoined false, which hides every member action and
		// shows only accept and reject.
		add_btn.SetActive(!isJoined);
		cancel_btn.SetActive(!isJoined);
	}

	private string GetMemberPosition(int pos, int targetPos)
	{
		// One format string is chosen when the current position number is larger than the target
		// and the other when it is smaller. For example, pos 4 with target 2 uses the first format
		// with positionName[1]. Equal positions return an empty label, a case whose button is
		// already hidden.
		if (pos > targetPos)
			return string.Format( Localization.GetString("024000078"), Localization.GetString(positionName[targetPos - 1]));
		else if (pos < targetPos)
			return string.Format( Localization.GetString("024000079"), Localization.GetString(positionName[targetPos - 1]));

		return string.Empty;
	}

	public void SetPosition(Transform target)
	{
		// Parenting to the row first and zeroing local y lines the menu up with that row. The
		// second SetParent keeps the world position while moving the menu under the mask, and
		// last-sibling order draws it on top.
		transform.SetParent(target);
		transform.localPosition = new Vector3(transform.localPosition.x, 0f, transform.localPosition.z);
		transform.SetParent(mask_btn.transform); // 選單生成在mask
		transform.SetAsLastSibling();

		// Above world y 0 the frame is pivoted at its top and drops down from y 67; otherwise it
		// is pivoted at its bottom and rises from y -67.
		if (transform.position.y > 0f)
		{
			Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").pivot = new Vector2(0f, 1f);
			Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").transform.localPosition = new Vector3(Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").transform.localPosition.x, 67, 0f);
		}
		else
		{
			Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").pivot = new Vector2(0f, 0f);
			Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").transform.localPosition = new Vector3(Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").transform.localPosition.x, -67, 0f);
		}

		ShowOption();
	}

	/// <summary>
	/// 彈出選單
	/// </summary>
	private void ShowOption()
	{
		var seq1 = DOTween.Sequence();
		int alpha = 0;
		seq1.Append(this.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
			.Join(DOTween.To(() => alpha, x => alpha = x, 1, 0.5f).SetEase(Ease.Linear)
			.OnUpdate(() => {
				Utility.SetAlpha(this.transform, alpha, null);
			}));

		// The mask is turned on at once so a click anywhere outside the menu reaches
		// OnClickFunction and closes it.
		mask_btn.SetActive(true);
	}

	/// <summary>
	/// 收起選單
	/// </summary>
	private void CloseOption()
	{
		var seq1 = DOTween.Sequence();
		int alpha = 1;
		seq1.Append(this.GetComponent<RectTransform>().DOScale(new Vector3(0f, 0f, 0f), 0.5f).SetEase(Ease.InBack))
			.Join(DOTween.To(() => alpha, x => alpha = x, 0, 0.5f).SetEase(Ease.Linear)
			.OnUpdate(() => {
				Utility.SetAlpha(this.transform, alpha, null);
			}));

		// The mask is turned off immediately while the shrink and fade tween is still running.
		mask_btn.SetActive(false);
	}

	private void KickMember()
	{
		GameAPI.Instance.System_Corps_Kick_Member(playerID, OnSystem_Corps_Kick_Member);
	}

	private void ChangePosition()
	{
        // newPosition is also passed as userData, so the callback applies the rank that was
        // actually requested.
        GameAPI.Instance.System_Corps_Edit_Position(playerID.ToString(), newPosition, OnSystem_Corps_Edit_Position, false, newPosition);
	}

	#region API
	private void OnSystem_Corps_Edit_Position(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000114"), MessageType.Confirm);
			// The cached member data and the list row both take the new rank only on success; a
			// failed request changes nothing.
			member_Data.position = Utility.LoadInt(userData); // 更換當前的member_Data
			joinedView.UpdatePosition(listIndex, Utility.LoadInt(userData));
		}
	}

	private void OnSystem_Corps_Kick_Member(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000116"), MessageType.Confirm);
			// The row is removed by the index given to SetInfo, and the guild's member count is
			// refreshed afterwards.
			joinedView.RemoveMember(listIndex);
			joinedView.UpdateGuildPersons();

		}
	}

	private void OnSystem_Corps_Approved(bool isSuccess, int errorCode, object userData)
	{
		if(isSuccess)
		{
			joinedView.RemoveWaitingPlayer(listIndex);
			CloseOption();
		}
	}

	#endregion

	void ButtonsInit()
	{
		playerInfo_btn.SetActive(true);
		changeLeader_btn.SetActive(false);
		changeViceLeader_btn.SetActive(false);
		changeElite_btn.SetActive(false);
		changeMember_btn.SetActive(false);
		kick_btn.SetActive(false);
		add_btn.SetActive(false);
		cancel_btn.SetActive(false);
	}

	private void OnClickFunction(GameObject btn)
	{
		/*
		 * 功能：
		 * 1.交接隊長：
		 * 2.指定成員為精英
		 * 3.降為一般成員
		 * 4.踢除成員
		 * 5.同意入隊
		 * 6.拒絕入隊
		 */

		if (btn == mask_btn)
			CloseOption();
		else if (btn == playerInfo_btn) // 資訊
		{
			CloseOption();
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			GameManager.Instance.ShowPlayerInfoPanel(playerUID);
		}
		else if (btn == changeLeader_btn) // 轉讓隊長
		{
			CloseOption();
            // newPosition is stored before the dialog opens because ChangePosition reads it only
            // when the player confirms. The four rank branches differ only in this value and the
            // name index.
            newPosition = 1;
            AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), Localization.GetString(positionName[0]))
                , ChangePosition, null);
		}
		else if (btn == changeViceLeader_btn) // 指定副隊長
		{
			CloseOption();
			newPosition = 2;
            AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), Localization.GetString(positionName[1]))
                , ChangePosition, null);
		}
		else if (btn == changeElite_btn) // 指定成員為精英
		{
			CloseOption();
			newPosition = 3;
            AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), Localization.GetString(positionName[2]))
                , ChangePosition, null);
		}
		else if (btn == changeMember_btn) // 降為一般成員
		{
			CloseOption();
			newPosition = 4;
            AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), Localization.GetString(positionName[3]))
                , ChangePosition, null);
		}
		else if (btn == kick_btn) // 踢除成員
		{
			CloseOption();
            AudioManager.Instance.PlayEffect("sys_ui_con02");
			// member_Data is set only for member rows, and the kick and rank buttons are shown
			// only for those rows.
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000115", DataManager.Instance.GetNickName(member_Data.nickname)), KickMember, null);
		}
		else if (btn == add_btn)
		{
			CloseOption();
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Accept and reject call the same request and differ only in the code passed, with no
            // confirm dialog.
            GameAPI.Instance.System_Corps_Approved(playerID, 2, OnSystem_Corps_Approved);
		}
		else if (btn == cancel_btn)
		{
			CloseOption();
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameAPI.Instance.System_Corps_Approved(playerID, 3, OnSystem_Corps_Approved);
		}


	}
}
