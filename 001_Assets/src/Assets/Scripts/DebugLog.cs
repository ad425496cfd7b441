/*
 * In debug builds, this shows captured exceptions and errors in an on-screen panel. While the
 * panel is enabled, a threaded log callback forwards Exception and Error messages, with their
 * stack traces, to the DebugLog singleton. Toggling the panel splits the singleton's accumulated
 * text into labels of at most 3000 characters, each stacked below the previous one in a scroll
 * view. Filter buttons map a name to a DebugLog.Type and reopen the panel. SingletonBase creates
 * its instance on first access as a new GameObject that survives scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LogInGameUI : MonoBehaviour 
{
	public GameObject mLog;
	public GameObject mLogView;
	public GameObject mFiltering;
	public UISprite mBack;
	public UISprite mLogBtn;
	public UILabel mLogLabel;
	public UILabel mFillteringName;
	private bool IsAcvie;
	
	private List<GameObject> mLabels = new List<GameObject>();
	
	void Start()
	{
		// Outside debug builds the whole panel object is destroyed, and every other handler in
		// this class returns early.
		if(Debug.isDebugBuild == false)
		{
			Destroy(gameObject);
			return;
		}
		// At 0.005 the toggle button is practically invisible, but its alpha is not zero.
		mLogBtn.alpha = 0.005F;
		mBack.alpha = 0.5F;
		// The panel starts on the Exception filter, so the shown filter name is set to match.
		SingletonBase<DebugLog>.instance.SetLog(DebugLog.Type.Exception);
		mFillteringName.text = "Exception";
	}
	void ClearIcon()
	{
		// Starting at index 1 keeps child 0 and destroys everything after it, including the clones
		// that OnClickActive parents to mLog.
		for(int i = 1; i < mLog.transform.childCount; ++i)
		{
			Destroy(mLog.transform.GetChild(i).gameObject);
		}
	}
	void Update()
	{
	}
	void OnEnable() 
	{
		if(Debug.isDebugBuild == false)
		{
			return;
		}
		// The threaded variant may call HandleLog off the main thread. OnDisable unregisters it by
		// passing null.
		Application.RegisterLogCallbackThreaded(HandleLog);
    }
	
   	void OnDisable() 
	{
		if(Debug.isDebugBuild == false)
		{
			return;
		}
		Application.RegisterLogCallbackThreaded(null);
   	}
	
   	void HandleLog(string logString, string stackTrace, LogType type) 
	{
		// Warnings and plain logs are not forwarded. Each stored entry is prefixed with its kind
		// and followed by its stack trace.
		if(type == LogType.Exception)
			SingletonBase<DebugLog>.instance.DebugLogPlus("Exception : " + logString + "\n" +  stackTrace, DebugLog.Type.Exception);
		if(type == LogType.Error)
			SingletonBase<DebugLog>.instance.DebugLogPlus("Error : " + logString + "\n" +  stackTrace, DebugLog.Type.Error);
	}
	public void OnClickActive()
	{
		if(Debug.isDebugBuild == false)
		{
			return;
		}
		ClearIcon();	
		// This flips the flag, and the three panel parts follow it. Closing returns here, after
		// the old clones have been cleared.
		IsAcvie = IsAcvie ? false : true;
		mBack.gameObject.SetActive(IsAcvie);
		mLog.SetActive(IsAcvie);
		mFiltering.SetActive(IsAcvie);
		if(IsAcvie == false)
		{
			return;
		}
		
		int Total = SingletonBase<DebugLog>.instance.LogStr.Length;
		int MaxCount = 3000;
		int Count = 0;

		// Example: a 7500-character log puts characters 0 to 2999 in mLogLabel. The loop then adds
		// one clone for 3000 to 5999, while Total goes from 4500 to 1500. The final clone takes
		// the remaining 1500 characters from 6000 on.
		if(Total <= MaxCount)
		{
			mLogLabel.text = SingletonBase<DebugLog>.instance.LogStr;
			return;
		}
		else
		{
			mLogLabel.text = SingletonBase<DebugLog>.instance.LogStr.Substring(Count, MaxCount);
			Total -= MaxCount;
			Count += MaxCount;
			
			GameObject Clone = null;
			GameObject Last = mLogView.gameObject;
			
			Vector3 Pos = Vector3.zero;
			while(Total > MaxCount)
			{
				Clone= Fensanix.Util.InstantiatePrefab(mLogView.gameObject, mLog.transform);

				Clone.GetComponentInChildren<UILabel>().text = SingletonBase<DebugLog>.instance.LogStr.Substring(Count, MaxCount);
				
				Total -= MaxCount;
				Count += MaxCount;
			
				// Each clone sits one label height below the previous label and is aligned to the
				// template's x.
				Pos = Last.transform.localPosition;
				Pos.y -= Last.GetComponentInChildren<UILabel>().height;
				Pos.x = mLogView.transform.localPosition.x;
				Clone.transform.localPosition = Pos;
				
				mLabels.Add(Clone);
				Last = Clone;
			}
			Clone= Fensanix.Util.InstantiatePrefab(mLogView.gameObject, mLog.transform);
			Clone.GetComponentInChildren<UILabel>().text = SingletonBase<DebugLog>.instance.LogStr.Substring(Count);
			
			Pos = Last.transform.localPosition;
			Pos.y -= Last.GetComponentInChildren<UILabel>().height;
			Pos.x = mLogView.transform.localPosition.x;
			Clone.transform.localPosition = Pos;
				
			mLabels.Add(Clone);
		}
		// This is reached just for logs longer than 3000 characters, because the short path
		// returns before it.
		mLog.GetComponent<UIScrollView>().ResetPosition();
	}
	public void Click()
	{
		if(Debug.isDebugBuild == false)
		{
			return;
		}
		Debug.Log(SingletonBase<DebugLog>.instance.LogStr);
	}
	public void ClickFillter(string _Fillter)
	{
		if(Debug.isDebugBuild == false)
		{
			return;
		}
		mFillteringName.text = _Fillter;
		// A name outside these five still changes the shown filter label but leaves the DebugLog
		// filter as it was.
		if(_Fillter == "All")
			SingletonBase<DebugLog>.instance.SetLog(DebugLog.Type.All);
		else if(_Fillter == "Error")
			SingletonBase<DebugLog>.instance.SetLog(DebugLog.Type.Error);
		else if(_Fillter == "Debug")
			SingletonBase<DebugLog>.instance.SetLog(DebugLog.Type.DebugLog);
		else if(_Fillter == "Exception")
			SingletonBase<DebugLog>.instance.SetLog(DebugLog.Type.Exception);
		else if(_Fillter == "Warning")
			SingletonBase<DebugLog>.instance.SetLog(DebugLog.Type.Warning);
		
		// Forcing the flag off makes OnClickActive turn it back on, so the panel reopens with the
		// new filter instead of closing.
		IsAcvie = false;
		OnClickActive();
	}
}
public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T Instance;
	
	public static T instance
	{
		get
		{
			// The instance is created lazily and named after the type. DontDestroyOnLoad keeps it
			// alive across scene changes.
			if(Instance == null)
			{
				GameObject obj = new GameObject();
				obj.name = typeof(T).ToString();
				
				Instance = obj.AddComponent<T>();
				DontDestroyOnLoad(obj);
			}
	        return Instance;
		}
	}
	public void IsDone()
	{

	}
}
