/*
 * Holds the display data for one row of the friend list. A row can be built from separate values,
 * from a server Friend record, or from a gift string. Only the gift-string constructor sets
 * NoFriend to true. Such a row also keeps the raw gift text in mGiftValue, which the list cell
 * later sends back to claim the gift.
 */
using UnityEngine;
using Torvaria.ServerDataScheme;
//using Torvaria.DataDefine;

namespace Torvaria
{
public class FriendData
{
    public string   mMainIcon;
    public string   mNickName;
    public int      mNum;
    public int      mSendNum;
    public int      mAccessTime;
    public int      mLv;
    public string   mGiftValue;
    public bool     IsSend;
    public bool     NoFriend;
    public FriendData()
    {
        NoFriend = false;
    }
    public FriendData(string _Icon, string _Name, int _Num, int _Time, int _Lv,bool _IsSend)
    {
        mMainIcon = References.GetIconName(_Icon);
        mNickName = References.UTF8toKorean(_Name);
        mAccessTime = _Time;
        mNum = _Num;
        mLv = _Lv;
        IsSend = _IsSend;
        NoFriend = false;
    }

	public FriendData(Friend _Data, bool _IsSend)
	{
		mMainIcon = References.GetIconName(_Data.icon);
		mNickName = References.UTF8toKorean(_Data.nick);
		mAccessTime = _Data.lastmodified;
		mNum = _Data.user_no;
		mSendNum = _Data.send_no;
		mLv = _Data.level;
		IsSend = _IsSend;
		NoFriend = false;
	}

    /// <summary>
    /// The gift text is "key:value" pairs joined by '|'. For example, "nick:abc|level:12" sets the
    /// nickname and level 12.
    /// </summary>
    public FriendData(string _Gift)
    {
        string[] gift = _Gift.Split(new char[] { '|' });
        mGiftValue = _Gift;
        NoFriend = true;
        for (int i = 0; i < gift.Length; i++)
        {
            SetFriendData(gift[i]);
        }
    }

    /// <summary>
    /// Copies every display field and IsSend but not mGiftValue, and marks the row as a real
    /// friend.
    /// </summary>
    public void SetFriendData(FriendData _Data)
    {
        mMainIcon = _Data.mMainIcon;
        mNickName = _Data.mNickName;
        mAccessTime = _Data.mAccessTime;
        mNum = _Data.mNum;
        mSendNum = _Data.mSendNum;
        mLv = _Data.mLv;
        IsSend = _Data.IsSend;
        NoFriend = false;
    }

    /// <summary>
    /// Entries with an empty value are ignored. Keys other than the five listed leave the row
    /// unchanged.
    /// </summary>
    private void SetFriendData(string _Data)
    {
        string[] data = _Data.Split(new char [] {':'});
        if (string.IsNullOrEmpty(data[1]))
        {
            return;
        }
        switch (data[0])
        {
            case "nick":
                mNickName = References.UTF8toKorean(data[1]);
                break;
            case "icon":
                mMainIcon = References.GetIconName(data[1]);
                break;
            case "user_no":
                mNum = int.Parse(data[1]);
                break;
            case "lastmodified":
                mAccessTime = int.Parse(data[1]);
                break;
            case "level":
                mLv = int.Parse(data[1]);
                break;
        }
        
    }
}
}
