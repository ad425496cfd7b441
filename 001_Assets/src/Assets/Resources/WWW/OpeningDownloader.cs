/*
 * Fetches or restores the opening patch set and then calls a callback. When ReadLocalPatchTable
 * returns true, LoadingGame fetches the server opening table and, on LAN or carrier networks, runs
 * DownLoadingGame. That coroutine fetches the dependency table, builds the opening list and
 * downloads each entry while updating mLodingLabel. When ReadLocalPatchTable returns false, the
 * saved dependency table is used (downloaded if it reads as null), FirstOpening is cleared and the
 * callback runs. Download errors delete the saved opening and dependency tables; a short download
 * count restarts LoadingGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fensanix;

public class OpeningDownloader :  MonoBehaviour {
	public UILabel mLodingLabel = null;	
	public TextAsset mVersionData = null;
	private ComparePatchTabel ComPT = null;
	private WWWDownloader Downloader = null;
	

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Only creates the comparer and the downloader, then calls _Funtion at once; no download
	/// coroutine starts from here.
	/// </summary>
	public void DownLoad(Util.BaseDelegate _Funtion)
	{
		Init();
		_Funtion();
	}
	/// <summary>
	/// Must run before LoadingGame or DownLoadingGame, which both dereference ComPT and Downloader.
	/// </summary>
	public void Init()
	{
		ComPT = new ComparePatchTabel();
		Downloader = new WWWDownloader();
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	IEnumerator LoadingGame(Util.BaseDelegate _Funtion)
	{
		if(ComPT.ReadLocalPatchTable(Application.persistentDataPath + @"/OpeningPatchTable.xml"))	
		{
			yield return(StartCoroutine(ComPT.DownLoadOpeningInfo(Torvaria.Net.Config.localServer + "/patch/dev/OpeningPatchTable.xml")));
			// Ends with no callback when the opening table could not be fetched.
			if(ComPT.IsError) yield break;
			
			// Any other reachability, such as no network, ends the coroutine without calling
			// _Funtion.
			if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				yield return StartCoroutine(DownLoadingGame(_Funtion));
			}
			else if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				yield return StartCoroutine(DownLoadingGame(_Funtion));
			}			
		}
		else
		{
			ResourcesLoader.FirstOpening = false;
			ComPT.DependencyDataInfo = ComPT.ReadXmlTable<AssetBundleDependencyInfo>(Application.persistentDataPath + @"/AssetBundleDependencyInfo.xml");
			if(ComPT.DependencyDataInfo == null)
			{
				yield return(StartCoroutine(ComPT.DownLoadDependencyInfo(Torvaria.Net.Config.localServer + "/patch/dev/AssetBundleDependencyInfo.xml")));
			}
			ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
			
			ComPT.OpeningTable();
			Downloader.Count = 0;
			// If Downloader still reports an error, both saved tables are deleted and LoadingGame
			// restarts as a separate coroutine.
			if(Downloader.Error)
			{
				ComPT.PatchFileDelete(ComPT.OpeningDocPath);
				ComPT.PatchFileDelete(ComPT.DependencyDocPath);
				StartCoroutine(LoadingGame(_Funtion));
				yield break;
			}
			
			if(_Funtion != null) {
				_Funtion();
			}	
		}
	}
	
	IEnumerator DownLoadingGame(Util.BaseDelegate _Funtion)
	{
		yield return(StartCoroutine(ComPT.DownLoadDependencyInfo(Torvaria.Net.Config.localServer + "/patch/dev/AssetBundleDependencyInfo.xml")));
		
		if(ComPT.IsError) yield break;		
		
		// Flags a first opening for ResourcesLoader before the dependency data is handed over.
		ResourcesLoader.FirstOpening = true;
		ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
		
		// Called before the loop reads ComPT.patchlist.
		ComPT.OpeningTable();

		Downloader.Count = 0;
		for(int i = 0 ; i < ComPT.patchlist.Count ; i++)
		{
			AssetBundleTableData List = ComPT.patchlist[i] as AssetBundleTableData;
			// On a failure, both saved tables are deleted before downloading stops, and no
			// callback runs.
			if(Downloader.Error) 
			{
				ComPT.PatchFileDelete(ComPT.OpeningDocPath);
				ComPT.PatchFileDelete(ComPT.DependencyDocPath);
				yield break;
			}
			// Shows a zero-based index, e.g. "(0/5)" while the first of five entries downloads.
			mLodingLabel.text = "Now Loading...(" + i + "/" + ComPT.patchlist.Count + ")";
			yield return(StartCoroutine(Downloader.DownLoadAssetBundle(List.Name, List.Ver,List.VersionName, List.IsText)));
		}
		// Catches a failure in the last download, which the check inside the loop never sees.
		if(Downloader.Error)
		{
			ComPT.PatchFileDelete(ComPT.OpeningDocPath);
			ComPT.PatchFileDelete(ComPT.DependencyDocPath);
			yield break;
		}

		// On a count mismatch, LoadingGame restarts in a new coroutine and the callback here is
		// skipped; the restarted run calls it if it succeeds.
		if(Downloader.Count != ComPT.patchlist.Count)
		{
			StartCoroutine(LoadingGame(_Funtion));
			Debug.Log("Count is Not");
			yield break;
		}

		if(_Funtion != null) {
			_Funtion();
		}
	}
}
