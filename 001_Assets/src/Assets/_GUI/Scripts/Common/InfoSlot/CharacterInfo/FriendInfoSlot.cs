/*
 * Shows one FriendData in a reusable scroll-list cell and handles its delete, send, get and battle
 * buttons. UpdateData stores the row in mFriend and lays the cell out. Every click handler and
 * response callback works on that stored row, so clicks act on whichever row was last bound. Each
 * button sends a NetworkProcessor request, and its callback first checks the server error. It then
 * updates References._GamerData and refreshes the lobby friend list or party UI.
 */
using Fensanix;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Torvaria.ServerDataScheme;
//using Torvaria.DataDefine;
using Torvaria;
using Torvaria.Net;
using Torvaria.Msg;

namespace Torvaria
{
public class FriendInfoSlot : UIReuseScrollViewCell
{
    public UISprite mBack;
    public UISprite mIcon;
    public UISprite mSendBtnIcon;
	public UISprite mSendBtn;

    public UILabel mName;
    public UILabel mLv;
    public UILabel mAccessTime;

    public UIGrid mBtnGrid;
    public GameObject mDeleteBtnObj;
    public GameObject mSendBtnObj;
    public GameObject mGetBtnObj;
    public GameObject mVSBntLabelObj;

    public UILabel mDeleteBtnLabel;
    public UILabel mSendBtnLabel;
    public UILabel mGetBtnLabel;
    public UILabel mVSBntLabel;

    private FriendData mFriend;
    public override void UpdateData(object _CellData, int _index)
    {
        mFriend = _CellData as FriendData;
        SetData();
    }
    /// <summary>
    /// All buttons are reactivated and the grid repositioned on every bind, so layout left by the
    /// previous row (such as a gift-only layout) is undone before the new row is drawn.
    /// </summary>
    private void SetData()
    {
        SetLabel();

        mDeleteBtnObj.SetActive(true);
        mSendBtnObj.SetActive(true);
        mGetBtnObj.SetActive(true);
        mVSBntLabelObj.SetActive(false);
        mBtnGrid.Reposition();

        if (mFriend.NoFriend)
        {
            SetNoFriend();
        }
        else 
        {
            SetFriend();
        }
    }

    private void SetFriend()
    {
        mName.text = References._GamerData.GetShorter(mFriend.mNickName);
        mIcon.spriteName = mFriend.mMainIcon;
        mLv.text = "Lv." + mFriend.mLv.ToString();
        mAccessTime.text = StringTable.Get("$$Final") + StringTable.Get("$$Access") + StringTable.Get("$$Daily") + ": " + References.GetAccessTime(mFriend.mAccessTime);


        mBack.color = Color.white;

        // Once a ticket has been sent, the send button is grayed and its collider disabled so it
        // can't be clicked again.
        Color color = Color.white;
        if (mFriend.IsSend)
        {
            color = Color.gray;
        }

        mSendBtn.color = color;
        mSendBtnIcon.color = color;
        mSendBtnLabel.color = color;
        mSendBtn.collider.enabled = !mFriend.IsSend;
        // The get button shows only while a gift string is pending for this friend.
        mGetBtnObj.SetActive(!string.IsNullOrEmpty(mFriend.mGiftValue));
    }

    /// <summary>
    /// A gift-only row shows just the get button, moved to x = 0 on a gray background, with no
    /// level or access time.
    /// </summary>
    private void SetNoFriend()
    {
        mDeleteBtnObj.SetActive(false);
        mSendBtnObj.SetActive(false);
        mGetBtnObj.SetActive(true);
        mVSBntLabelObj.SetActive(false);
        mBtnGrid.Reposition();

        Vector3 pos = mGetBtnObj.transform.localPosition;
        pos.x = 0;
        mGetBtnObj.transform.localPosition = pos;
        mBack.color = Color.gray;
        mName.text = References._GamerData.GetShorter(mFriend.mNickName);
        mLv.text = string.Empty;
        mAccessTime.text = string.Empty;

    }

    public void SetLabel()
    {
        mDeleteBtnLabel.text = StringTable.Get("$$Delete");
        mSendBtnLabel.text = StringTable.Get("$$Send");
        mGetBtnLabel.text = StringTable.Get("$$Get");
        mVSBntLabel.text = StringTable.Get("$$Vs");
    }
    public void Refresh()
    {
    }
    public void OnClickDelete()
    {
        // The daily kick limit comes from the cost table. With a limit of 5 and 5 kicks already
        // used today, the request is refused before the confirmation dialog.
        int deletData = (int)GameDataRepository.Inst.GetCostTableData(CostTable.ID.friend_delete).GetValueSingle(CostTableKey.value);
        if (References._GamerData.mRefreshInfo.mFriendKickInfo.mCount >= deletData)
        {
            //시스템 메시지 - 오늘은 더 이상 친구 정보를 삭제할 수 없습니다.
            References.Inst.sysMsgUI.Show(StringTable.Get("$$FriendDeleteDesc"));
            return;
        }
        //시스템 메시지 창
        //친구 정보를 삭제 하시겠습니까?
        References.Inst.sysMsgUI.SetFuncYes(YesDelete);
        References.Inst.sysMsgUI.SetFuncNo(Cancle);
        References.Inst.sysMsgUI.Show(StringTable.Get("$$DeleteConfirmation"), false);
    }

    void YesDelete(params object[] _params)
    {
        // The kick request targets the friend's user number. The list is refreshed only after the
        // server confirms.
        NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Friend.Kickout(mFriend.mNum),OnResponseKickoutFriend);
    }

    void Cancle(params object[] _params)
    {
    }

    void OnResponseKickoutFriend(ResultRequestServer _msg)
    {
        if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            return;
        References._GamerData.DeleteFriends(_msg);
        LobbySceneLogic.Inst.friendUpperObject.mFriendUI.mFriendListUI.RefreshList();

    }

    public void OnClickSend()
    {
        // Also guards the handler itself, in case it is reached while the button's collider is
        // disabled.
        if (mFriend.IsSend)
        {
            return;
        }
        NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Friend.SendTicket(mFriend.mNum), OnResponseSendTicketFriend);
    }

    void OnResponseSendTicketFriend(ResultRequestServer _msg)
    {
        if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            return;
        References.Inst.sysMsgUI.Show(StringTable.Get("$$Sending_Check"), true);

        // The sender's ticket count and ticket update time are read from "user.ticket", then the
        // game clock is moved to the server's "now".
        JsonData userData = _msg.data["user"];
        JsonData ticket = userData["ticket"];
        References._GamerData.GetTicket = int.Parse(ticket["count"].ToString());
        References._GamerData.ticketUTime = double.Parse(ticket["u_time"].ToString());
        References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
        References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
        LobbySceneLogic.Inst.UpdatePlayerInfo();

        // The friend list is rebuilt from the response's "friends" section, so this row's sent
        // state comes back from the server.
        References._GamerData.SetFriends(_msg, ref References._GamerData.myFriends, "friends", false);
        LobbySceneLogic.Inst.friendUpperObject.mFriendUI.mFriendListUI.Refresh();
    }



    public void OnClickGet()
    {
        if (string.IsNullOrEmpty(mFriend.mGiftValue))
        {
            return;
        }
        NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Friend.ReceiveTicket(mFriend.mGiftValue), OnResponseGetTicketFriend);

    }

    void OnResponseGetTicketFriend(ResultRequestServer _msg)
    {
        if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            return;

        JsonData userData = _msg.data["user"];
        JsonData ticket = userData["ticket"];
        References._GamerData.SetPayment(_msg);
        References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
        References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
        // Clearing the gift text locally hides the get button on the next refresh. The gift entry
        // is also removed from the gamer data by nickname.
        mFriend.mGiftValue = string.Empty;
        References._GamerData.DeleteGiftFriend(mFriend.mNickName);
        LobbySceneLogic.Inst.UpdatePlayerInfo();
        LobbySceneLogic.Inst.friendUpperObject.mFriendUI.mFriendListUI.Refresh();
    }



    public void OnClickVS()
    {
        //시스템 메시지 창
        //친구와 배틀을 하시겠습니까?
        References.Inst.sysMsgUI.SetFuncYes(SetFight);
        References.Inst.sysMsgUI.SetFuncNo(Cancel);
        References.Inst.sysMsgUI.Show(StringTable.Get("$$FriendFight"), false);
    }

	void SetFight(params object[] _params)
	{
		NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Friend.Attack(mFriend.mNum), OnFriendFightResponse);
	}

    /// <summary>
    /// On error only the not-joined-league result gets its own message. Other errors just return.
    /// </summary>
    void OnFriendFightResponse(ResultRequestServer _msg)
    {
        if(!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
        {
		    if (_msg.result == Define.ServerResult.ERR_FAILED_LEAGUE_NOT_JOIN)
		    {
			    References.Inst.sysMsgUI.Show(StringTable.Get("$$FriendFightNoRegist"));
		    }
            return;
        }

        References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
        List<PvPGuardian> PTData = LitJson.JsonMapper.ToObject<List<PvPGuardian>>(
                _msg.data["guardian_set"].ToJson());
        // The first guardian whose character type is 0 goes into party slot 0, and the search
        // stops there.
        int index = 0;
        foreach (var v in PTData)
        {
            Servant SER = new Servant(v);
            if (SER.GetCharacterTableData().GetValueInt(CharacterTableKey.character_type) == 0)
            {
                References._GamerData.matchPlayer.mParty[0] = SER;
                break;
            }
        }

		// All other guardians fill slots 1 onward in response order. For types [1, 0, 2], slot 0
		// gets the second guardian, slot 1 the first and slot 2 the third.
		index = 1;
		foreach (var v in PTData)
		{
			Servant SER = new Servant(v);
			if (SER.GetCharacterTableData().GetValueInt(CharacterTableKey.character_type) == 0)
			{
				continue;
			}
            References._GamerData.matchPlayer.mParty[index] = SER;
            ++index;
        }
        // The opponent is shown with the friend's icon and nickname. The party ID and friend-fight
        // flag are set before the party screen opens.
        References._GamerData.matchPlayer.mIcon = mFriend.mMainIcon;
        References._GamerData.matchPlayer.mNickName = mFriend.mNickName;

        References._GamerData.selectPartyID = 4;
        References._GamerData.IsFriendFight = true;
        LobbySceneLogic.Inst.partyInfoUI.Show();
    }
    public void Cancel(params object[] _params)
	{
	}
}
}
