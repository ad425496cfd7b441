/*
 * Data holders for event packages: each has a notice, id, name, image URLs and sub-entries
 * carrying per-store product keys, and GetKey picks the key for the current build type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria
{
//////////////////////////////
public class EventPackageInfo
{
	public NoticeInfo mNoticeInfo;

	public int mId;
	public List<EventPacakgSubInfo> mEventPacakgSubInfos;
	public string mName;
	/// <summary>
	/// Length equals the numeric value of EventPackage.ShowTable.Null, one slot per show-table
	/// value below it.
	/// </summary>
	public string[] mImageUrls = new string[(int)EventPackage.ShowTable.Null]; 

	public EventPackageInfo()
	{
		mNoticeInfo = new NoticeInfo();
		mEventPacakgSubInfos = new List<EventPacakgSubInfo>();
	}

	/// <summary>
	/// The loops never break, so the last sub-entry with a matching id wins; no match, or any other
	/// build type, returns an empty string.
	/// </summary>
	public string GetKey(int _Id)
	{
		string key = string.Empty;
		
		if(Define._BuildType == Define.BuildType.OneStore)
		{
			for(int i =0; i< mEventPacakgSubInfos.Count; i++)
			{
				if(mEventPacakgSubInfos[i].mId == _Id)
				{
					key = mEventPacakgSubInfos[i].mOneStoreKey;
				}
			}
		}
		else if(Define._BuildType == Define.BuildType.AOS)
		{
			for(int i =0; i< mEventPacakgSubInfos.Count; i++)
			{
				if(mEventPacakgSubInfos[i].mId == _Id)
				{
					key = mEventPacakgSubInfos[i].mGoogleKey;
				}
			}
		}
		
		return key;
	}

}

//////////////////////////////
public class EventPackageInfos
{
	public int mVersion;
	public Dictionary<int, EventPackageInfo> mEvents;

	public EventPackageInfos()
	{
		mEvents = new Dictionary<int, EventPackageInfo>();
	}
}

//////////////////////////////
public class EventPacakgSubInfo
{
	public int mId;
	public string mGoogleKey;
	public string mOneStoreKey;

	public EventPacakgSubInfo()
	{

	}
}
}
