/*
 * Button-driven test harness for patching and asset-bundle loading. Start creates the patch-table
 * comparer and the downloader, and switches ResourcesLoader to bundles. The first OnGUI button
 * runs LoadingGame, which fetches the server patch table and the dependency table, hands the
 * dependency data to ResourcesLoader, downloads patch-list entries one at a time, and then records
 * the new version. The other buttons load a texture through ResourcesLoader or Resources, unload
 * bundles, or destroy the GameObjects collected in gos.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fensanix;

public class NewBehaviourScript : MonoBehaviour {
	private ComparePatchTabel ComPT = null;	
	private WWWDownloader Downloader = null;
	private AssetBundleDependencyInfo DependencyInfo = null;
	public Transform mTrans = null;
	private string BtnName = "Load Asset";
	/// <summary>
	/// Holds every GameObject made by LoadCharacter or ResoucesLoadCharacter, so the DestroyObj
	/// button can remove them all.
	/// </summary>
	List<GameObject> gos = new List<GameObject>();
	// Use this for initialization
	void Start () {	
		ComPT = new ComparePatchTabel();
		Downloader = new WWWDownloader();
		// Set at startup, before any button can reach ResourcesLoader.
		ResourcesLoader.UseAssetbundle = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.F1))
		{
			// F1 frees assets nothing references any more, such as textures left behind after
			// DestroyObj.
			Resources.UnloadUnusedAssets();
		}
	}
	/// <summary>
	/// Fetches only the dependency table and passes it on, with no patch table and no bundle
	/// downloads.
	/// </summary>
	IEnumerator LoadingObj()
	{
		yield return(StartCoroutine(ComPT.DownLoadDependencyInfo(Torvaria.Net.Config.localServer + @"/patch/dev/AssetBundleDependencyInfo.xml")));
		// Must come after the yield, because DependencyDataInfo is filled by the download
		// coroutine.
		ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
	}
	IEnumerator LoadingGame()
	{
		AssetBundleDependencyInfo DependencyDataInfo = new AssetBundleDependencyInfo();
		yield return(StartCoroutine(ComPT.DownLoadServerPatchTable(Torvaria.Net.Config.localServer + @"/patch/dev/PatchTable.xml")));
		yield return(StartCoroutine(ComPT.DownLoadDependencyInfo(Torvaria.Net.Config.localServer + @"/patch/dev/AssetBundleDependencyInfo.xml")));
		ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
		
		// A first install downloads the whole patch list; otherwise downloads run only when
		// IsPatch is set.
		if(ComPT.IsFristDownload)
		{
			// Reset so the count after the loop can be compared with the list length.
			Downloader.Count = 0;

			for(int i = 0 ; i < ComPT.patchlist.Count ; i++)
			{
				AssetBundleTableData List = ComPT.patchlist[i] as AssetBundleTableData;
				// The first failed download ends the coroutine before ChangeVersion, so the
				// version is not advanced.
				if(Downloader.Error) yield break;
				yield return(StartCoroutine(Downloader.DownLoadAssetBundle(List.Name, List.Ver,List.VersionName, List.IsText)));
			}
			// A mismatch is only logged; ChangeVersion still runs.
			if(Downloader.Count != ComPT.patchlist.Count)
			{
				Debug.Log("Count is Not");
			}
			ComPT.ChangeVersion();
		}
		else
		{
			
			if(ComPT.IsPatch)
			{
				for(int i = 0 ; i < ComPT.patchlist.Count ; i++)
				{
					AssetBundleTableData List = ComPT.patchlist[i] as AssetBundleTableData;
					if(Downloader.Error) yield break;
					yield return(StartCoroutine(Downloader.DownLoadAssetBundle(List.Name, List.Ver,List.VersionName, List.IsText)));
				}
				for(int i = 0 ; i < ComPT.loadlist.Count ; i++)
				{
					AssetBundleTableData List = ComPT.loadlist[i] as AssetBundleTableData;
				}					
				ComPT.ChangeVersion();
			}
		}
		Debug.Log(Downloader.Count);
		
		// The label only changes text; pressing the button again starts LoadingGame anew.
		BtnName = "Complete";
	}
	void OnGUI()
	{
		if(GUILayout.Button(BtnName, GUILayout.Width(200),GUILayout.Height(100), GUILayout.MinWidth(80))) 
		{
			StartCoroutine(LoadingGame());
		}
		if (GUILayout.Button("AssetBundleLoad" , GUILayout.Width(200), GUILayout.Height(100)))
		{
			// Reads the dependency table saved in persistent storage rather than the server copy;
			// a null result skips the load.
			ComPT.DependencyDataInfo = ComPT.ReadXmlTable<AssetBundleDependencyInfo>(Application.persistentDataPath + @"/AssetBundleDependencyInfo.xml");
			if(ComPT.DependencyDataInfo == null) return;
			ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
			LoadCharacter("loading02");
		}
		
		if (GUILayout.Button("Resouces.Load" , GUILayout.Width(200), GUILayout.Height(100)))
		{
			ResoucesLoadCharacter("Loading02");
		}
		
		
		if (GUILayout.Button("UnLoadAssebBundle" , GUILayout.Width(200), GUILayout.Height(100)))
		{
			ResourcesLoader.UnloadAssetBundles();
		}
		
		if (GUILayout.Button("DestroyObj"  , GUILayout.Width(200), GUILayout.Height(100)))
		{
			foreach (var item in gos)
			{
				UnityEngine.Object.Destroy(item);
			}
			gos.Clear();
		}
	}
	
	/// <summary>
	/// Loads the texture through ResourcesLoader and shows it on a new GUITexture object that is
	/// tracked in gos.
	/// </summary>
	void LoadCharacter(string _Path)
	{
		Texture ter = ResourcesLoader.Load<Texture>(_Path);		
		var go = new GameObject();
		go.AddComponent<GUITexture>().texture = ter;
		gos.Add(go);
	}
	
	/// <summary>
	/// Same display steps as LoadCharacter, but the texture comes straight from Resources.Load.
	/// </summary>
	void ResoucesLoadCharacter(string _Path)
	{
		Texture ter = Resources.Load<Texture>(_Path);
		
		var go = new GameObject();
		go.AddComponent<GUITexture>().texture = ter;
		gos.Add(go);
	}
}
