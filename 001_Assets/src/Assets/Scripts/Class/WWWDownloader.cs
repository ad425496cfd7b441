/*
 * Fetches bundle files with WWW from ServerPath and stages them. DownLoadAssetBundle keeps bytes
 * in memory keyed by temp-folder path, or keeps a text bundle's string. CreateAssetBundle writes
 * the bytes to the temp folder, and CreateAssetBundleTable writes the text straight into the local
 * bundle folder. CopyAssetBundle then copies or unzips the staged files into
 * persistentDataPath/AssetBundle, and DeleteTempDownLoaderFolder removes the temp folder. Both
 * Create methods null their dictionary, so an instance serves one batch: downloads after them
 * cannot store results.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;

using Ionic.Zip;

public class WWWDownloader 
{
    #region 做內的
    /// <summary>
    /// Folder paths without a trailing slash are used for directory checks, while the matching
    /// fields ending in a slash are prefixes for file names.
    /// </summary>
    private string mTempFolderPath = Application.persistentDataPath + "/AssetBundleTemp";
    private string mLocalFolderPath = Application.persistentDataPath + "/AssetBundle";

    private string mTempPath = Application.persistentDataPath + "/AssetBundleTemp/";

    private string mLoaclPath = Application.persistentDataPath + "/AssetBundle/";
    /// <summary>
    /// Downloaded bytes keyed by their destination file in the temp folder.
    /// </summary>
    private Dictionary<string, byte[]> mAssetBundleFiles = new Dictionary<string, byte[]>();
    /// <summary>
    /// Text of table bundles keyed by bundle name.
    /// </summary>
    private Dictionary<string, string> mAssetBundleTableFiles = new Dictionary<string, string>();

    private string mDataFolderPath = Application.persistentDataPath + "/AssetBundle";

    private string mDataPath = Application.persistentDataPath + "/AssetBundle/";
    #endregion
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
    }

    #region 下都歌
    /// <summary>
    /// 下都歌路徑
    /// </summary>
    public static string DownloadName;

    /// <summary>
    /// URL prefix that names are appended to directly, so it needs its own trailing separator.
    /// </summary>
    public static string ServerPath;

    public static string VersionXmlPath;

    /// <summary>
    ///是或否檔機歌
    /// </summary>
    public bool Error;

    /// <summary>
    /// Number of successful downloads on this instance; nothing here resets it.
    /// </summary>
    public int Count;

    public int LoadCount;

    public Fensanix.Util.BaseDelegate funtion;

    /// <summary>
    /// 比例
    /// </summary>
    private float Progress;

    /// <summary>
    /// 比例
    /// </summary>
    public float progress
    {
        // Reads the live WWW, which is set only during a download; outside one, ProgressWWW is
        // null and this throws.
        get
        {
            return ProgressWWW.progress;
        }
    }

    private bool IsProgress;

    public bool IsDownLaod
    {
        get
        {
            return IsProgress;
        }
    }

    public string downloadname
    {
        get
        {
            return DownloadName;
        }
    }
    #endregion

    private WWW ProgressWWW;
    public static bool PublishMode =  true;
    /// <summary>
    /// 下都歌存檔
    /// </summary>
    /// <param name="name"></param>
    public IEnumerator DownLoadAssetBundle(string name, int ver, float version_name, bool _IsText)
    {
        // The server file and the temp file share the name plus .unity3d, but only the file-name
        // part is kept locally, e.g. "ui/main" is staged as "main.unity3d".
        DownloadName = ServerPath + name + ".unity3d";
        string localPath = mTempPath + Path.GetFileName(name + ".unity3d");

        if (!Directory.Exists(mTempFolderPath))
        {
            Directory.CreateDirectory(mTempFolderPath);
        }

        // Start a download of the given URL
        using (WWW www = new WWW(DownloadName))
        {
            // Wait for download to complete
            ProgressWWW = www;
            IsProgress = true;
            // Error stays true while waiting, so a caller polling it sees failure until the
            // download succeeds.
            Error = true;
            yield return www;

            IsProgress = false;
            if (www.error != null)
            {
                Error = true;
                Debug.Log("WWW download had an error: " + www.error + "\n" + DownloadName);               
            }
            else if (www.isDone)
            {
                Error = false;

                Count++;

                // Text bundles are read at once and fully unloaded, keeping only the string; other
                // downloads keep raw bytes for CreateAssetBundle. A repeated name or path throws,
                // since Dictionary.Add rejects duplicate keys.
                if(_IsText)
                {
                    var ta = www.assetBundle.mainAsset as TextAsset;
                    mAssetBundleTableFiles.Add(name, ta.text);
                    www.assetBundle.Unload(true);
                }
                else
                {
                    mAssetBundleFiles.Add(localPath, www.bytes);
                }
            }
        }
        ProgressWWW = null;
    }

    /// <summary>
    /// 下都歌存檔
    /// </summary>
    /// <param name="name"></param>
    public IEnumerator DownLoadAssetBundle(string name)
    {
        // Uses name exactly, extension included, which matches the zip branch of CopyAssetBundle
        // reading mTempPath + data.Name.
        DownloadName = ServerPath + name;
        string localPath = mTempPath + Path.GetFileName(name);

        if (!Directory.Exists(mTempFolderPath))
        {
            Directory.CreateDirectory(mTempFolderPath);
        }

        // Start a download of the given URL
        using (WWW www = new WWW(DownloadName)) 
        {
            // Wait for download to complete
            ProgressWWW = www;
            IsProgress = true;
            Error = true;
            yield return www;

            IsProgress = false;
            if (www.error != null)
            {
                Error = true;    
                Debug.Log("WWW download had an error: " + www.error + "\n" + DownloadName);

            }
            else if (www.isDone)
            {
                Error = false;

                Count++;

                mAssetBundleFiles.Add(localPath, www.bytes);
            }
        }
        ProgressWWW = null;
    }

    private void UnZipFile(string _FilePath)
    {
        // Each entry's full path is resolved against the local folder, and entries that land
        // outside it are skipped, e.g. "../x.dat" resolves above the folder. The remaining entries
        // are extracted with overwrite.
        string basePath = Path.GetFullPath(mLocalFolderPath);
        string separator = Path.DirectorySeparatorChar.ToString();
        string basePrefix = basePath.EndsWith(separator) ? basePath : basePath + separator;

        using (ZipFile zip = ZipFile.Read(_FilePath)) 
        {
            foreach (ZipEntry entry in zip)
            {
                string targetPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                if (targetPath != basePath && !targetPath.StartsWith(basePrefix, StringComparison.Ordinal))
                {
                    continue;
                }

                entry.Extract(mLocalFolderPath, ExtractExistingFileAction.OverwriteSilently);
            }
        }
    }

    public void CreateAssetBundle()
    {
        // FileMode.Create truncates an existing file, so a rerun replaces staged files.
        foreach(KeyValuePair<string, byte[]> pair in mAssetBundleFiles)
        {
            FileStream fs = new FileStream(pair.Key, FileMode.Create);

            var w = new BinaryWriter(fs);
            
            w.Write(pair.Value); 
            w.Close();
            fs.Close();
            w = null;
            fs = null;

        }

        mAssetBundleFiles.Clear();
        mAssetBundleFiles = null;
    }

    public void CreateAssetBundleTable()
    {
        foreach(KeyValuePair<string, string> pair in mAssetBundleTableFiles)
        {
            CreateTable(pair.Key, pair.Value);
        }
        mAssetBundleTableFiles.Clear();
        mAssetBundleTableFiles = null;
    }

    private void CreateTable(string _Name, string _data)
    {
        if (!Directory.Exists(mDataFolderPath))
        {
            Directory.CreateDirectory(mDataFolderPath);
        }

        string writeFile = _Name + ".unity3d";
        // Written as UTF-16 text (Encoding.Unicode) under the bundle's name with a .unity3d
        // extension, not as an asset bundle.
        File.WriteAllText(mDataPath + writeFile, _data,System.Text.Encoding.Unicode);
    }

    /// <summary>
    /// Returns false if the temp folder or any listed file is missing, stopping at that entry, so
    /// earlier entries stay copied or unzipped. Non-zip entries are copied as name plus .unity3d,
    /// overwriting the local file.
    /// </summary>
    public bool CopyAssetBundle(ArrayList _PatchList)
    {
        if (!Directory.Exists(mTempFolderPath))
        {
            return false;
        }

        if (!Directory.Exists(mLocalFolderPath))
        {
            Directory.CreateDirectory(mLocalFolderPath);
        }

        for(int count=0; count<_PatchList.Count ; ++count)
        {
            PatchTableData data = (PatchTableData) _PatchList[count];

            if (data.IsZip)
            {
                string filePath = mTempPath + data.Name;
                if (!File.Exists(filePath))
                {
                    return false;
                }

                UnZipFile(filePath);
            }
            else
            {
                string copyFile = mTempPath + Path.GetFileName(data.Name + ".unity3d");
                if (!File.Exists(copyFile))
                {
                    return false;
                }

                string pastePath = mLoaclPath + Path.GetFileName(data.Name + ".unity3d");
                File.Copy(copyFile, pastePath, true);
            }
        }

        return true;
    }

    /// <summary>
    /// Fetches any URL into a given file; failures are only logged and write no file.
    /// </summary>
    public IEnumerator DownLoad(string url , string path)
    {
        using ( WWW www = new WWW(url))
        {
            yield return www;

            if (www.error != null)
            {
                Debug.Log("WWW download had an error: " + www.error + "\n" + url);
            }
            else if (www.isDone)
            {
                FileStream fs = new FileStream(path, FileMode.Create);
                
                var w = new BinaryWriter(fs);
                
                w.Write(www.bytes); 
                w.Close();
                fs.Close();
            }
        }
    }

    /// <summary>
    /// 計程的但歌檔機檔案
    /// </summary>
    public void DeleteTempDownLoaderFolder()
    {
        // Deletes the temp folder with all its contents, if it exists.
        if (Directory.Exists(mTempFolderPath))
        {
            Directory.Delete(mTempFolderPath , true);
        }
    }
}
