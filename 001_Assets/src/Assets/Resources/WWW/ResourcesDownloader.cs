/*
 * Runs the patch check and download that come before the game scene loads. Start reads build
 * settings from mVersionData and picks the patch and table server paths. DownLoad either loads the
 * level directly or, when asset bundles are used, runs LoadingGame, which checks the version file,
 * the app build version and the server patch table. If there is anything to patch, a size prompt
 * leads to DownLoadingGame, which fetches the dependency table and downloads the patch list
 * through DownLoadingAssetBundle. DownLoadingAssetBundle then copies the bundles, saves the
 * version and loads the level. Failures open a PatchSystemMsgUI prompt that either retries a step
 * or quits.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;

namespace Torvaria {
	public class ResourcesDownloader : MonoBehaviour {

		public string level;
		public ComparePatchTabel ComPT = null;

		
		public Transform root2d;
		public PatchSystemMsgUI mPatchSystemMsgUI = null;
		/// <summary>
		/// Patch entries already downloaded in the current pass, keyed by name, so a retry skips
		/// them.
		/// </summary>
		public System.Collections.Hashtable CompleteList = new System.Collections.Hashtable();
		public TextAsset mVersionData = null;
		
		private WWWDownloader Downloader = null;
		private PatchUI mPatchUI = null;
		/// <summary>
		/// Written by DownLoadingAssetBundle and read by DownLoadingGame once the download
		/// coroutine returns.
		/// </summary>
		private bool IsComplete = false;
		
		List<GameObject> mOpeningObjs = new List<GameObject>();

		/// <summary>
		/// Makes SetOpening build the patch UI only once, even when LoadingGame is retried.
		/// </summary>
		private bool StartOpening = false;
		private bool StartPatch = false;


		
		/// <summary>
		/// Both paths end in a slash, so file names are appended directly.
		/// </summary>
		private string ServerPath = null;
		private string VersionXmlPath = null;

		/// <summary>
		/// Fifth line of mVersionData; compared with the stored Ver.txt and passed to the APK
		/// version check.
		/// </summary>
		private int versionCode = 0;
		
	
		/// <summary>
		/// Index of the patch-list entry now downloading; Update sums the sizes of the entries
		/// before it.
		/// </summary>
		private int curDownIndex;

		// Use this for initialization
		public void Start () {
			Init ();		
		}

		
		public void DownLoad()
		{

			// Without asset bundles, no patch check happens and the level loads at once.
			if(!ResourcesLoader.UseAssetbundle)
			{			
				StartGame();
			}
			else StartCoroutine(LoadingGame());
		}
		
		void SetOpening()
		{
			if(StartOpening) return;
			
			StartOpening = true;
			
			// <--- 4.23 Test Code :: 패치시 2D UI그리는 부분 막음
			if(References2D.Inst != null)
			{
				References2D.Inst.gameInfo.SetActive(false);
				References2D.Inst.refInGameUI.parentAttachedUI.gameObject.SetActive(false);
				References2D.Inst.refInGameUI.gameObject.SetActive(false);
			}
			// --->
			
			
			if(StringTable.Inst == null)
			{
				Util.InstantiateResource("Management/StringTable");
			}
			
			// Builds the patch UI under root2d; mPatchUI must exist before LoadingGame calls
			// SetPatch.
			GameObject Opening = Resources.Load<GameObject>("Switch/PatchUI");			
			GameObject PatchObj = Util.InstantiatePrefab(Opening, root2d);
			
			mPatchUI = PatchObj.GetComponent<PatchUI>();
		}
		
		public void StartGame()
		{
			// An empty level name makes this return before the activity indicator or scene load.
			if(level == string.Empty) return;
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
			Handheld.StartActivityIndicator();
			Application.LoadLevel(level);
		}
		
		/// <summary>
		/// Only when bundles are off, copies every TextAsset under Resources/Datas to persistent
		/// storage as UTF-16 text, then stores versionCode in Ver.txt. A stored 12 with versionCode
		/// 12 returns early; a stored 11 rewrites all files and stores 12.
		/// </summary>
		void CheckWriteDatas() {
			if(ResourcesLoader.UseAssetbundle) return;

			string verPath = Application.persistentDataPath + "/Datas/Ver.txt";
			if(File.Exists(verPath)) {
				StreamReader sr = new StreamReader(verPath);
				if(versionCode == int.Parse(sr.ReadLine())) {
					sr.Close();
					return;
				}
				sr.Close();
			}

			TextAsset[] assets = Resources.LoadAll<TextAsset>("Datas");
			// With no data assets nothing is written, not even Ver.txt, so the check repeats on
			// the next start.
			if(assets.Length < 1) return;
			Directory.CreateDirectory(Application.persistentDataPath + "/Datas");
			foreach(TextAsset asset in assets) {				
				File.WriteAllText(Application.persistentDataPath + "/Datas/" + asset.name + ".txt", asset.text, System.Text.Encoding.Unicode);
			}

			StreamWriter sw = new StreamWriter(verPath);
			sw.WriteLine(versionCode);
			sw.Close();
		}

		/// <summary>
		/// mVersionData must hold at least six lines, read in order: client version, tester flag,
		/// bundle flag, dev-server flag, version code, switching flag. For each flag, 0 means false
		/// and any other integer means true.
		/// </summary>
		public void Init()
		{
			StringReader sr = new StringReader(mVersionData.text);
			Net.Config.clientVersion = sr.ReadLine();
			LoginSelectUI.testerRelease = int.Parse(sr.ReadLine()) == 0 ? false : true;
			ResourcesLoader.UseAssetbundle = int.Parse(sr.ReadLine()) == 0 ? false : true;
			LoginLauncher.connectDevServer = int.Parse(sr.ReadLine()) == 0 ? false : true;
			versionCode = int.Parse(sr.ReadLine());
			Net.Config.switchingContents = int.Parse(sr.ReadLine()) == 0 ? false : true;

			sr.Close();

			// Depends on UseAssetbundle and versionCode, which are set just above.
			CheckWriteDatas();

			WWWDownloader.PublishMode = !LoginLauncher.connectDevServer;
			

			ComPT = new ComparePatchTabel();
			Downloader = new WWWDownloader();

			// The dev folders are used unless PublishMode is set; in publish mode the tester flag
			// picks test over pub.
			if(WWWDownloader.PublishMode)
			{
				if(LoginSelectUI.testerRelease)
				{
					ServerPath = Net.Config.localServer + "/patch/test/";
					VersionXmlPath = Net.Config.localServer + "/table/test/";
				}
				else
				{
					ServerPath = Net.Config.localServer + "/patch/pub/";
					VersionXmlPath = Net.Config.localServer + "/table/pub/";
				}				
			}
			else
			{
				ServerPath = Net.Config.localServer + "/patch/dev/";
				VersionXmlPath = Net.Config.localServer + "/table/dev/";
			}

			// These are static, so the chosen folders apply to all WWWDownloader use.
			WWWDownloader.ServerPath = ServerPath;
			WWWDownloader.VersionXmlPath = VersionXmlPath;
		}		
		
		void Update () {
			if(Downloader.IsDownLaod)
			{
				long[] currentSizes = GetCurrentDownloadingFileSize();
				// Progress is (finished bytes + current entry size × its fraction) / total. E.g.
				// 30 MB done plus a 10 MB entry at 0.5, out of 100 MB, gives 0.35.
				mPatchUI.SetProgress( (currentSizes[0] + currentSizes[1] * Downloader.progress)/ currentSizes[2]);
			}
		}
		
		IEnumerator LoadingGame()
		{
			SetOpening();
			
			mPatchUI.SetPatch(StringTable.Inst.GetPatchString("$$PatchCheckMsg"));
			
			// Times the version-file fetch; the elapsed seconds are shown only when
			// switchingContents is set.
			float timeStamp = Time.realtimeSinceStartup;

			yield return(StartCoroutine(ComPT.DownLoadVersionXml(VersionXmlPath,"version.xml")));
			
			if(ComPT.IsError)
			{
				DownLoadPathTableErrorMsg();
				yield break;
			}				

			if(Net.Config.switchingContents)
			{
				timeStamp = Time.realtimeSinceStartup - timeStamp;
				mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.TestTime, timeStamp, true);
			}

			string[] Versions = Net.Config.clientVersion.Split('.');
			string BuildType = string.Empty;
		
			// Other build types leave BuildType empty for the APK check.
			if(Define._BuildType == Define.BuildType.OneStore)
			{
				BuildType = "onestore";
			}
			else if(Define._BuildType == Define.BuildType.Google)
			{
				BuildType = "google";
			}


			// When this reports a required app update, patching stops and the update prompt
			// replaces it.
			if(EventXmls.IsApkVersion(BuildType, versionCode))
			{
				DownLoadAPK();
				yield break;
			}

			yield return(StartCoroutine(ComPT.DownLoadServerPatchTable(ServerPath + @"PatchTable.xml")));
			
			// Checked before the general error, and it leads only to a quit prompt.
			if(ComPT.IsVersionError)
			{
				AppcationQuitMsg();
				yield break;
			}
			
			if(ComPT.IsError)
			{
				DownLoadPathTableErrorMsg();
				yield break;
			}				
			
			if(ComPT.IsFristDownload || ComPT.IsPatch)
			{
				// Both network kinds show the same size prompt, in MB of 1048576 bytes, so
				// 52428800 bytes shows as 50.
				if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					LTEDownLoadMsg( ComPT.PatchSize / 1048576.0f );
				}
				else if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
				{
					long packSize = ComPT.PatchSize;

					float packSizeMB = packSize / 1048576.0f;
					// 패치 시스템 메세지 발생
					LTEDownLoadMsg( packSizeMB );						
				}
				else
				{
					// 네트워크에 연결하지 않았다는 에러 메세지 발생
					DownLoadDependencyErrorMsg();
				}
			}
			else
			{
				// Nothing to patch: the saved dependency table goes to ResourcesLoader and the
				// level loads.
				ComPT.DependencyDataInfo = ComPT.ReadXmlTable<AssetBundleDependencyInfo>(Application.persistentDataPath + @"/AssetBundleDependencyInfo.xml");
				ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
				StartGame();			
			}
			
			
		}	


		void LTEDownLoadMsg(float _Size)
		{
			// Yes starts the download; No quits.
			mPatchSystemMsgUI.SetFuncYes(LTEDownLoad, null);
			mPatchSystemMsgUI.SetFuncNo(AppQuit, null);
			mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.DownloadSizeCheck, _Size, false);
		}
		
		/// <summary>
		/// Matches the prompt callback signature; the parameters are ignored.
		/// </summary>
		void LTEDownLoad(params object[] _params) {
			StartCoroutine(DownLoadingGame());
		}

		IEnumerator DownLoadingGame()
		{
				mPatchUI.Show(ComPT.IsFristDownload);
				
				// A first download and a patch take the same steps: refetch the dependency table,
				// clear the temporary folder, then download the list. With neither flag set,
				// nothing happens.
				if(ComPT.IsFristDownload)
				{
					yield return(StartCoroutine(ComPT.DownLoadDependencyInfo(ServerPath + @"AssetBundleDependencyInfo.xml")));

					if(ComPT.IsError)
					{
						DownLoadDependencyErrorMsg();
						yield break;
					}

					Downloader.DeleteTempDownLoaderFolder();
					ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
					Downloader.Count = 0;
					
					yield return StartCoroutine(DownLoadingAssetBundle());
					
					// On failure it stops here; the prompt raised by DownLoadingAssetBundle drives
					// the retry.
					if(!IsComplete)
					{
						yield break;
					}
				}
				else
				{
					if(ComPT.IsPatch)
					{
						yield return(StartCoroutine(ComPT.DownLoadDependencyInfo(ServerPath + @"AssetBundleDependencyInfo.xml")));
						
						if(ComPT.IsError)
						{
							DownLoadDependencyErrorMsg();
							yield break;
						}
						
						Downloader.DeleteTempDownLoaderFolder();
						ResourcesLoader.SetDenpendencyData(ComPT.DependencyDataInfo);
						Downloader.Count = 0;

						yield return StartCoroutine(DownLoadingAssetBundle());
						
						if(!IsComplete)
						{
							yield break;
						}
					}
				}
		}
		
		/// <summary>
		/// Returns {bytes of entries before curDownIndex, size of the current entry, total
		/// PatchSize}; patchlist entries must be PatchTableData.
		/// </summary>
		long[] GetCurrentDownloadingFileSize()
		{
			long cur = 0;
			
			for (int i = 0; i < curDownIndex; i++)
			{
				cur += ((PatchTableData)ComPT.patchlist[i]).Size;
			}
			
			return new long[]{cur, ((PatchTableData)ComPT.patchlist[curDownIndex]).Size, ComPT.PatchSize};
			
		}
		
		/// <summary>
		/// Downloads each entry not yet in CompleteList, appending ".unity3d" unless the entry is a
		/// zip, then installs the set.
		/// </summary>
		IEnumerator DownLoadingAssetBundle()
		{
			for (int i = 0; i < ComPT.patchlist.Count; i++)
			{
				curDownIndex = i;
				PatchTableData List = ComPT.patchlist[i] as PatchTableData;
				
				if(!CompleteList.ContainsKey(List.Name))
				{
					mPatchUI.SetFileCount(ComPT.patchlist.Count, i);
					string Name = List.Name;
					if(!List.IsZip)
					{
						Name += @".unity3d";
					}
					
					yield return (StartCoroutine(Downloader.DownLoadAssetBundle(Name)));
					// Recording each success lets a YesPatchError retry skip entries that are
					// already done.
					if(!Downloader.Error)
					{
						CompleteList.Add(List.Name, List);
					}
					else
					{
						Debug.Log("Stop");
						IsComplete = false;
						DownLoadAssetBundleErrorMsg();
						
						yield break;
					}
					
				}
				else
				{
					mPatchUI.SetFileCount(ComPT.patchlist.Count, i);
				}
			}

			// Cleared only after every entry has succeeded, so an interrupted pass keeps its
			// progress.
			CompleteList.Clear();
			
			mPatchUI.SetProgress(0);
			mPatchUI.SetFileCount(ComPT.patchlist.Count, ComPT.patchlist.Count);
			mPatchUI.SetPatchComplete(StringTable.Inst.GetPatchString("$$Installing"));
			
			// Waits one frame so the installing message is drawn before the bundle work starts.
			yield return null;
			
			Downloader.CreateAssetBundle();
			// The version is saved, the temp folder removed and the level loaded only when the
			// copy succeeds; otherwise IsComplete stays false.
			if(Downloader.CopyAssetBundle(ComPT.patchlist))
			{
				ComPT.ChangeVersion();
				Downloader.DeleteTempDownLoaderFolder();
				
				IsComplete = true;
				StartGame();
			}
			else
			{
				IsComplete = false;
			}
			
			// Runs in both outcomes, after StartGame has been called on success.
			mPatchUI.SetPatchComplete(StringTable.Inst.GetPatchString("$$NowPrepare"));
		}

		void DownLoadAssetBundleErrorMsg()
		{
			// Yes resumes DownLoadingAssetBundle, which skips entries already in CompleteList.
			mPatchSystemMsgUI.SetFuncYes(YesPatchError, null);
			mPatchSystemMsgUI.SetFuncNo(AppQuit, null);
			mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.PatchError, 0, false);
		}
		
		void DownLoadPathTableErrorMsg()
		{
			// Yes reruns the whole LoadingGame check from the version file.
			mPatchSystemMsgUI.SetFuncYes(YesPatchTableError, null);
			mPatchSystemMsgUI.SetFuncNo(AppQuit, null);
			mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.PatchError, 0, false);
		}
		
		void DownLoadDependencyErrorMsg()
		{
			// Yes reruns DownLoadingGame from the dependency table fetch.
			mPatchSystemMsgUI.SetFuncYes(YesPatchDependencyTableError, null);
			mPatchSystemMsgUI.SetFuncNo(AppQuit, null);
			mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.PatchError, 0, false);
		}

		void DownLoadAPK()
		{
			// Yes opens the store page for a newer build and quits; No quits.
			mPatchSystemMsgUI.SetFuncYes(YesDownLoadAPK, null);
			mPatchSystemMsgUI.SetFuncNo(AppQuit, null);
			mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.ApkVersionUp, 0, false);
		}

		void AppcationQuitMsg()
		{
			mPatchSystemMsgUI.SetFuncOk(AppQuit, null);
			mPatchSystemMsgUI.Show(PatchSystemMsgUI.SystemType.PatchVersionError, 0, true);
		}

		void YesPatchError(params object[] _params)
		{
			StartCoroutine(DownLoadingAssetBundle());
		}
		
		void YesPatchTableError(params object[] _params)
		{
			StartCoroutine(LoadingGame());
		}
		
		void YesPatchDependencyTableError(params object[] _params)
		{
			StartCoroutine(DownLoadingGame());
		}

		void YesDownLoadAPK(params object[] _params)
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
			Application.Quit();
		}

		void AppQuit(params object[] _params)
		{
			Application.Quit();
		}
		

	}
}
