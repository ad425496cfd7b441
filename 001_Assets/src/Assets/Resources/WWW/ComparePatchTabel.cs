using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 서버의 패치 테이블과 로컬(persistentDataPath)의 패치 테이블을 비교한다.
///   DownLoadVersionXml      : version.xml (DATA/ACTIVE: client_version, google, onestore, daily_bonus) -> EventXmls
///   DownLoadServerPatchTable: PatchTable.xml 을 받아 로컬 테이블과 비교 -> IsFristDownload / IsPatch, patchlist, PatchSize
///   DownLoadDependencyInfo  : AssetBundleDependencyInfo.xml 을 받아 로컬에 저장 -> DependencyDataInfo
///   DownLoadOpeningInfo     : OpeningPatchTable.xml 을 받아 로컬에 저장 -> OpeningTable()
///   ChangeVersion           : 패치가 끝나면 서버 테이블을 로컬 테이블로 쓴다
/// 다운로드 코루틴은 실패하면 IsError 를 켠다.
/// </summary>
public class ComparePatchTabel
{
	/// <summary>PatchTable.xml / OpeningPatchTable.xml 의 모양.</summary>
	[XmlRoot("PatchTable")]
	public class PatchTable
	{
		// 패치 번호
		public int Version = 0;
		public List<PatchTableData> PatchTableDatas = new List<PatchTableData>();
	}

	public bool IsError = false;
	// 로컬 패치 테이블이 없다: 전부 받는다
	public bool IsFristDownload = false;
	// 로컬 테이블과 다른 항목이 있다
	public bool IsPatch = false;
	// 서버가 요구하는 클라이언트 버전이 지금 버전보다 높다: 앱 업데이트가 필요하다
	public bool IsVersionError = false;

	// 받을 항목 (PatchTableData)
	public ArrayList patchlist = new ArrayList();
	// 바뀌지 않아 로컬에서 쓰는 항목
	public ArrayList loadlist = new ArrayList();
	// 받을 크기 합 (바이트)
	public long PatchSize = 0;

	public AssetBundleDependencyInfo DependencyDataInfo = null;

	public string LocalDocPath = null;
	public string OpeningDocPath = null;
	public string DependencyDocPath = null;
	public string VersionDocPath = null;

	// version.xml 의 client_version
	public string ServerClientVersion = null;

	private PatchTable mServerTable = null;
	private PatchTable mLocalTable = null;
	private PatchTable mOpeningTable = null;

	public ComparePatchTabel()
	{
		LocalDocPath = Application.persistentDataPath + @"/PatchTable.xml";
		OpeningDocPath = Application.persistentDataPath + @"/OpeningPatchTable.xml";
		DependencyDocPath = Application.persistentDataPath + @"/AssetBundleDependencyInfo.xml";
		VersionDocPath = Application.persistentDataPath + @"/version.xml";
	}

	#region Download

	/// <summary>version.xml 을 받아 EventXmls 에 넘기고 (APK 버전, 데일리 보너스) 서버의 클라이언트 버전을 기억한다.</summary>
	public IEnumerator DownLoadVersionXml(string _Path, string _FileName)
	{
		IsError = false;
		using (WWW www = new WWW(_Path + _FileName))
		{
			yield return www;

			if (www.error != null)
			{
				Debug.Log("version.xml download error: " + www.error + "\n" + _Path + _FileName);
				IsError = true;
				yield break;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(www.text.Trim());
				Torvaria.EventXmls.GetVersionList(doc);

				XmlNode node = doc.SelectSingleNode("DATA/ACTIVE/client_version");
				ServerClientVersion = (node != null) ? node.InnerText.Trim() : null;

				doc.Save(Application.persistentDataPath + "/" + _FileName);
			}
			catch (Exception e)
			{
				Debug.Log("version.xml error: " + e.Message);
				IsError = true;
			}
		}
	}

	/// <summary>서버의 PatchTable.xml 을 받아 로컬 테이블과 비교한다.</summary>
	public IEnumerator DownLoadServerPatchTable(string _Url)
	{
		IsError = false;
		IsVersionError = false;
		IsFristDownload = false;
		IsPatch = false;
		patchlist.Clear();
		loadlist.Clear();
		PatchSize = 0;

		using (WWW www = new WWW(_Url))
		{
			yield return www;

			if (www.error != null)
			{
				Debug.Log("PatchTable download error: " + www.error + "\n" + _Url);
				IsError = true;
				yield break;
			}

			mServerTable = ReadXml<PatchTable>(www.bytes);
		}

		if (mServerTable == null)
		{
			IsError = true;
			yield break;
		}

		if (IsNewerVersion(ServerClientVersion, Torvaria.Net.Config.clientVersion))
		{
			IsVersionError = true;
			yield break;
		}

		bool first = ReadLocalPatchTable(LocalDocPath);
		Compare();

		if (first && patchlist.Count == 0)
		{
			// 받을 것이 없다: 지금 테이블이 곧 로컬 테이블
			IsFristDownload = false;
			ChangeVersion();
		}
		else
		{
			IsFristDownload = first;
			IsPatch = !first && patchlist.Count > 0;
		}
	}

	/// <summary>AssetBundleDependencyInfo.xml 을 받아 로컬에 저장하고 DependencyDataInfo 로 읽는다.</summary>
	public IEnumerator DownLoadDependencyInfo(string _Url)
	{
		IsError = false;
		using (WWW www = new WWW(_Url))
		{
			yield return www;

			if (www.error != null)
			{
				Debug.Log("AssetBundleDependencyInfo download error: " + www.error + "\n" + _Url);
				IsError = true;
				yield break;
			}

			AssetBundleDependencyInfo info = ReadXml<AssetBundleDependencyInfo>(www.bytes);
			if (info == null || !SaveFile(DependencyDocPath, www.bytes))
			{
				IsError = true;
				yield break;
			}
			DependencyDataInfo = info;
		}
	}

	/// <summary>OpeningPatchTable.xml 을 받아 로컬에 저장한다. OpeningTable() 이 그 항목을 patchlist 로 만든다.</summary>
	public IEnumerator DownLoadOpeningInfo(string _Url)
	{
		IsError = false;
		using (WWW www = new WWW(_Url))
		{
			yield return www;

			if (www.error != null)
			{
				Debug.Log("OpeningPatchTable download error: " + www.error + "\n" + _Url);
				IsError = true;
				yield break;
			}

			PatchTable table = ReadXml<PatchTable>(www.bytes);
			if (table == null || !SaveFile(OpeningDocPath, www.bytes))
			{
				IsError = true;
				yield break;
			}
			mOpeningTable = table;
		}
	}

	#endregion

	#region Table

	/// <summary>로컬 패치 테이블을 읽는다. 없거나 읽을 수 없으면 true (처음 받는다).</summary>
	public bool ReadLocalPatchTable(string _Path)
	{
		mLocalTable = ReadXmlTable<PatchTable>(_Path);
		IsFristDownload = (mLocalTable == null);
		return IsFristDownload;
	}

	/// <summary>XML 파일을 T 로 읽는다. 없거나 읽을 수 없으면 null.</summary>
	public T ReadXmlTable<T>(string _Path) where T : class
	{
		if (string.IsNullOrEmpty(_Path) || !File.Exists(_Path)) return null;

		try
		{
			return ReadXml<T>(File.ReadAllBytes(_Path));
		}
		catch (Exception e)
		{
			Debug.Log("ReadXmlTable error: " + _Path + " " + e.Message);
			return null;
		}
	}

	/// <summary>오프닝 테이블 (받은 것, 없으면 로컬에서 읽은 것) 의 항목을 patchlist 로.</summary>
	public void OpeningTable()
	{
		patchlist.Clear();
		loadlist.Clear();
		PatchSize = 0;

		PatchTable table = mOpeningTable ?? mLocalTable;
		if (table == null || table.PatchTableDatas == null) return;

		foreach (PatchTableData data in table.PatchTableDatas)
		{
			patchlist.Add(data);
			PatchSize += data.Size;
		}
	}

	/// <summary>패치가 끝났다: 서버 테이블을 로컬 테이블로 쓴다.</summary>
	public void ChangeVersion()
	{
		if (mServerTable == null) return;

		try
		{
			XmlSerializer serializer = new XmlSerializer(typeof(PatchTable));
			using (StreamWriter sw = new StreamWriter(LocalDocPath, false, new System.Text.UTF8Encoding(false)))
			{
				serializer.Serialize(sw, mServerTable);
			}
			mLocalTable = mServerTable;
		}
		catch (Exception e)
		{
			Debug.Log("ChangeVersion error: " + e.Message);
		}
	}

	public void PatchFileDelete(string _Path)
	{
		if (!string.IsNullOrEmpty(_Path) && File.Exists(_Path))
		{
			File.Delete(_Path);
		}
	}

	// 서버 항목마다: 로컬에 같은 이름, 같은 버전이 있고 파일도 있으면 loadlist, 아니면 patchlist
	private void Compare()
	{
		Dictionary<string, PatchTableData> locals = new Dictionary<string, PatchTableData>();
		if (mLocalTable != null && mLocalTable.PatchTableDatas != null)
		{
			foreach (PatchTableData data in mLocalTable.PatchTableDatas)
			{
				if (data != null && data.Name != null) locals[data.Name] = data;
			}
		}

		if (mServerTable.PatchTableDatas == null) return;

		foreach (PatchTableData data in mServerTable.PatchTableDatas)
		{
			if (data == null || string.IsNullOrEmpty(data.Name)) continue;

			PatchTableData local;
			bool same = locals.TryGetValue(data.Name, out local)
				&& local.Ver == data.Ver
				&& local.IsZip == data.IsZip
				&& (data.IsZip || File.Exists(Application.persistentDataPath + "/AssetBundle/" + Path.GetFileName(data.Name + ".unity3d")));

			if (same)
			{
				loadlist.Add(data);
			}
			else
			{
				patchlist.Add(data);
				PatchSize += data.Size;
			}
		}
	}

	#endregion

	private T ReadXml<T>(byte[] _Bytes) where T : class
	{
		try
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using (MemoryStream ms = new MemoryStream(_Bytes))
			using (XmlReader reader = XmlReader.Create(ms, settings))
			{
				return serializer.Deserialize(reader) as T;
			}
		}
		catch (Exception e)
		{
			Debug.Log("xml read error (" + typeof(T).Name + "): " + e.Message);
			return null;
		}
	}

	private bool SaveFile(string _Path, byte[] _Bytes)
	{
		try
		{
			File.WriteAllBytes(_Path, _Bytes);
			return true;
		}
		catch (Exception e)
		{
			Debug.Log("save error: " + _Path + " " + e.Message);
			return false;
		}
	}

	// _Server 가 _Client 보다 높은 버전인가 ("1.0.2" > "1.0.1")
	private static bool IsNewerVersion(string _Server, string _Client)
	{
		if (string.IsNullOrEmpty(_Server) || string.IsNullOrEmpty(_Client)) return false;

		string[] s = _Server.Split('.');
		string[] c = _Client.Split('.');
		int count = Math.Max(s.Length, c.Length);
		for (int i = 0; i < count; i++)
		{
			int sv = 0, cv = 0;
			if (i < s.Length) int.TryParse(s[i], out sv);
			if (i < c.Length) int.TryParse(c[i], out cv);
			if (sv != cv) return sv > cv;
		}
		return false;
	}
}
