/*
 * Holds per-platform bundle versions and a notice dictionary. NoticeInfo keeps begin and end both
 * as DateTime values parsed from strings, for remaining seconds, and as plain ints, for the open
 * checks; the two pairs are set separately.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Torvaria
{
///////////////////////////////////////////
public class NoticeManagement
{
	//Bundle Version1
	public int mAOSVersion;
	public int mIOSVersion;
	public int mONEVersion;

	//Notice Index
	public Dictionary<int,NoticeInfo> mNoticeInfos;

	public NoticeManagement()
	{
	}	
}	

public class NoticeInfo
{
	public System.DateTime mEndTime;
	public System.DateTime mBeginTime;

	public bool IsLogin;
	public bool IsLobby;
	public bool IsMail;

	public int mETime;
	public int mBTime;

	public NoticeInfo()
	{
	}

	public void SetEndTime(string _Time)
	{
		// Expects four dash-separated fields, the last holding hour, minute and second split by
		// colons; a missing field throws IndexOutOfRangeException and a non-numeric one
		// FormatException.
		string[] str = _Time.Split('-');
		string[] strT = str[3].Split(':');

		mEndTime = new System.DateTime(int.Parse(str[0]),int.Parse(str[1]),int.Parse(str[2]),
		                               int.Parse(strT[0]),int.Parse(strT[1]),int.Parse(strT[2]));
	}

	public void SetBeginTime(string _Time)
	{
		string[] str = _Time.Split('-');
		string[] strT = str[3].Split(':');
		
		mBeginTime = new System.DateTime(int.Parse(str[0]),int.Parse(str[1]),int.Parse(str[2]),
		                                 int.Parse(strT[0]),int.Parse(strT[1]),int.Parse(strT[2]));
	}

	public int RemainTime(System.DateTime _NowTime)
	{
		// Negative once the end has passed; fractional seconds are truncated toward zero.
		System.TimeSpan diff = mEndTime.Subtract(_NowTime);
		int iTotal = (int)diff.TotalSeconds;
		return iTotal;
	}

	public int RemainBeginTime(System.DateTime _NowTime)
	{
		System.TimeSpan diff = mBeginTime.Subtract(_NowTime);
		int iTotal = (int)diff.TotalSeconds;
		return iTotal;
	}

	public bool IsOpen(int _NowTime)
	{
		bool IsOpen = false;

		// Open means mBTime <= now < mETime; e.g. with 100 and 200, now 100 is open and now 200 is
		// closed.
		if(mETime <= _NowTime || mBTime >  _NowTime)
			IsOpen = false;
		else
			IsOpen = true;

		return IsOpen;
	}

	public bool IsOpenEndTime(int _NowTime)
	{
		bool IsOpen = false;		            
		
		// Only the end is checked; mBTime is ignored.
		if(mETime <= _NowTime)
			IsOpen = false;
		else
			IsOpen = true;
		
		return IsOpen;
	}

}
}
