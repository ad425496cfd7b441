/*
 * Loads assets either through Resources or, when UseAssetbundle is set, from .unity3d bundle files
 * under persistentDataPath/AssetBundle. Bundle loads are guided by a path-to-dependency table that
 * SetDenpendencyData must install first. A bundle load opens every listed dependency bundle before
 * reading the main bundle's main asset, keeping opened dependencies in mAssetBundles and results
 * in mGameObjects, both shared static state. UnloadAssetBundles, UnloadAssets and ReleaseAssets
 * free that state in growing steps. LoadOpening reads from mOpeningBundles instead, and
 * OpeningAssetBundleUnLoad frees those bundles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using Fensanix;
using Torvaria;
public class ResourcesLoader : MonoBehaviour
{
    /// <summary>
    /// When false, every load goes through Resources.Load with the path as given; when true, loads
    /// read bundle files from persistentDataPath/AssetBundle using the dependency table.
    /// </summary>
    public static bool UseAssetbundle = false;
    public static bool FirstOpening = true;
    public static Dictionary<string, AssetBundle> mAssetBundles = new Dictionary<string, AssetBundle>();
    public static Dictionary<string, AssetBundle> mOpeningBundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Names of dependency bundles already recorded as loaded; LoadDepdencyObject and
    /// LoadOpeningDepdencyObject skip any name listed here, so a shared bundle is opened once until
    /// UnloadAssetBundles clears the list.
    /// </summary>
    private static List<string> mDependencyLoads= new List<string> ();
    private static Dictionary<string, DependencyInfo> mDependenyDatas;
    /// <summary>
    /// Cache of loaded main assets keyed by bundle name, not by path, filled only by LoadObject
    /// when volatility is false and emptied by UnloadAssets.
    /// </summary>
    private static Hashtable mGameObjects = new Hashtable();

    public static int AssetCount
    {
        get
        {
            return mGameObjects.Count + mAssetBundles.Count;
        }
    }

    public static int GameObjectCount
    {
        get
        {
            return mGameObjects.Count;
        }
    }

    /// <summary>
    /// Rebuilds the path-to-dependency table from scratch. Keys are stored as given while Load and
    /// GetFilePath look up a lower-cased path, so only lower-case Path entries can be found. A
    /// duplicate path keeps its first entry and logs the key; null input leaves the table empty,
    /// which makes bundle-mode loads return null.
    /// </summary>
    public static void SetDenpendencyData(AssetBundleDependencyInfo _Datas)
    {
        mDependenyDatas = new Dictionary<string,DependencyInfo>();
        if (mAssetBundles == null)
        {
            mAssetBundles = new Dictionary<string, AssetBundle>();
        }
        if (_Datas != null && _Datas.DependencyInfos != null)
        {
            foreach (DependencyInfo di in _Datas.DependencyInfos)
            {
                string key = di.Path;
                if (!mDependenyDatas.ContainsKey(key))
                {
                    mDependenyDatas.Add(key, di);
                }
                else
                {
                    Debug.Log(key);
                }
            }
        }
    }
    /// <summary>
    /// Resources mode uses the original path; bundle mode needs the table from SetDenpendencyData
    /// and looks up the lower-cased path, e.g. "UI/Hero" becomes "ui/hero".
    /// </summary>
    public static T Load<T>(string _Path) where T : class
    {
        string lowerPath = GetPathSmallName(_Path);

        T go = null;
        if(!UseAssetbundle)
        {
            go = Resources.Load(_Path) as T;
        }
        else
        {
            if (mDependenyDatas == null || mDependenyDatas.Count <= 0)
            {
                return null;
            }

            go = LoadObject<T>(lowerPath);
        }

        return go;
    }

    public static string GetPathSmallName(string _Path)
    {
        string lowerPath = _Path.ToLower();
        return lowerPath;
    }

    /// <summary>
    /// For each listed dependency, a name already in mDependencyLoads is skipped, a bundle already
    /// open in mAssetBundles has all its assets loaded again, and any other bundle is read from its
    /// .unity3d file into _abs. The name is then recorded in _dependencyInfo, which in non-volatile
    /// mode is mDependencyLoads itself.
    /// </summary>
    private static void LoadDepdencyObject(List<DependencyData> _Datas, bool _AssetLoad, bool _IsMesh, List<string> _dependencyInfo, Dictionary<string, AssetBundle> _abs)
    {
        for (int index = 0; index < _Datas.Count; ++index)
        {
            DependencyData data = _Datas[index];
            if (mDependencyLoads.Contains(data.Name))
            {
                continue;
            }

            if (mAssetBundles.ContainsKey(data.Name))
            {
                mAssetBundles[data.Name].LoadAll();
            }
            else
            {
                string localPath = Application.persistentDataPath + "/AssetBundle/" + Path.GetFileName(data.Name + ".unity3d");
                byte[] byteStream = FileToByteArray(localPath);
                var ab = AssetBundle.CreateFromMemoryImmediate(byteStream);
                if (!_abs.ContainsKey(data.Name))
                {
                    _abs.Add(data.Name, ab);
                }
            }

            _dependencyInfo.Add(data.Name);
        }

    }

    private static byte[] FileToByteArray(string _Path)
    {
        byte[] fileContents = File.ReadAllBytes(_Path);
        return fileContents;
    }


    /// <summary>
    /// The path must be a key of the table, since the Dictionary indexer throws on unknown keys.
    /// Dependencies are opened in this fixed order before the main bundle so its main asset can
    /// resolve them when read.
    /// </summary>
    private static T LoadObject<T>(string _Path) where T : class
    {
        if (mGameObjects.ContainsKey(mDependenyDatas[_Path].Name))
        {
            T cached = mGameObjects[mDependenyDatas[_Path].Name] as T;
            return cached;
        }

        List<string> di = mDependencyLoads;
        Dictionary<string,AssetBundle> abs = mAssetBundles;
        // With volatility set, dependency bundles go into a fresh list and dictionary that are
        // unloaded at the end of this call, leaving the shared collections untouched.
        if(volatility)
        {
            di = new List<string>();
            abs = new Dictionary<string,AssetBundle>();
        }
        LoadDepdencyObject(mDependenyDatas[_Path].ShaderInfo, true, false, di,abs);
        LoadDepdencyObject(mDependenyDatas[_Path].SoundInfo, true, false, di, abs);
        LoadDepdencyObject(mDependenyDatas[_Path].FontInfo, true, false, di, abs);
        LoadDepdencyObject(mDependenyDatas[_Path].TextrueInfo, true, false, di, abs);
        LoadDepdencyObject(mDependenyDatas[_Path].MaterianlInfo, true, true, di, abs);
        LoadDepdencyObject(mDependenyDatas[_Path].MeshInfo, true, true, di, abs);
        LoadDepdencyObject(mDependenyDatas[_Path].AnimInfo, true, false, di, abs);

        T go = null;
        string localPath = Application.persistentDataPath + "/AssetBundle/" + Path.GetFileName(mDependenyDatas[_Path].Name + ".unity3d");
        // Non-volatile: the main bundle is opened from file only if it is not already in
        // mAssetBundles, and the result is cached under the bundle name so later calls return it
        // before any file access.
        if(!volatility)
        {
            if (!mAssetBundles.ContainsKey(mDependenyDatas[_Path].Name))
            {
                byte[] byteStream = FileToByteArray(localPath);
                if (byteStream == null || byteStream.Length <= 1)
                {
                    Debug.Log("byteStream Error");
                }
                var ab = AssetBundle.CreateFromMemoryImmediate(byteStream);
                if (ab == null)
                {
                    Debug.Log("ab Error");
                }
                if (ab.mainAsset == null)
                {
                    Debug.Log("abMainAsset Error");
                }
                go = ab.mainAsset as T;
                // Unload(false) frees the bundle's file data but keeps the main asset already
                // taken from it.
                ab.Unload(false);
            }
            else
            {
                go = mAssetBundles[mDependenyDatas[_Path].Name].mainAsset as T;
            }

            mGameObjects.Add(mDependenyDatas[_Path].Name, go);
        }
        else
        {
            // Volatile: the main bundle is read from file on every call and the result is not
            // cached in mGameObjects.
            byte[] byteStream = FileToByteArray(localPath);
            var ab = AssetBundle.CreateFromMemoryImmediate(byteStream);
            if (ab == null)
            {
                Debug.Log("ab2 Error");
            }
            if (ab.mainAsset == null)
            {
                Debug.Log("abMainAsset2 Error");
            }
            go = ab.mainAsset as T;
            ab.Unload(false);

            UnloadAssetBundles(di, abs);
        }

        return go;
    }

    /// <summary>
    /// 取出檔案路徑
    /// </summary>
    /// <param name="_Path">Bundle名稱</param>
    /// <returns></returns>
    public static string GetFilePath(string _Path)
    {
        // Returns the expected .unity3d path for a resource path, or an empty string when no table
        // is installed. Unlike the loaders, it keeps any folder part of the bundle name.
        if (mDependenyDatas == null || mDependenyDatas.Count <= 0)
        {
            return string.Empty;
        }

        string lowerPath = GetPathSmallName(_Path);
        string localPath = Application.persistentDataPath + "/AssetBundle/" + mDependenyDatas[lowerPath].Name + ".unity3d";
        Debug.Log(localPath);
        return localPath;
    }


    /// <summary>
    /// Unloads every bundle in _abs while keeping assets already taken from them, then empties both
    /// collections so later loads reopen the files.
    /// </summary>
    private static void UnloadAssetBundles(List<string> _di, Dictionary<string, AssetBundle> _abs)
    {
        foreach (AssetBundle asset in _abs.Values)
        {
            asset.Unload(false);
        }

        _di.Clear();
        _abs.Clear();
    }

    public static void UnloadAssetBundles()
    {
        UnloadAssetBundles(mDependencyLoads, mAssetBundles);
    }

    /// <summary>
    /// Clears the main-asset cache first and then the shared dependency bundles, so the next Load
    /// rebuilds both.
    /// </summary>
    public static void UnloadAssets()
    {
        mGameObjects.Clear();
        UnloadAssetBundles();
    }

    /// <summary>
    /// Shows the activity indicator around the unload and Resources.UnloadUnusedAssets. The
    /// indicator is hidden 0.1 s later through MonoBehaviourFunctions when that instance exists,
    /// else at once.
    /// </summary>
    public static void ReleaseAssets()
    {
        SceneManager.StartActivityIndicator();
        UnloadAssets();
        Resources.UnloadUnusedAssets();
        if (MonoBehaviourFunctions.Inst != null)
        {
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(0.1f, (_params) =>
            {
                SceneManager.StopActivityIndicator();
            }, null);
        }
        else
        {
            SceneManager.StopActivityIndicator();
        }
    }


    /// <summary>
    /// Same mode switch as Load, but bundle mode draws from mOpeningBundles, which must already
    /// hold every bundle the entry names.
    /// </summary>
    public static T LoadOpening<T>(string _Path) where T : class
    {
        T go = null;

        string lowerPath = GetPathSmallName(_Path);

        if (!UseAssetbundle)
        {
            go = Resources.Load(_Path) as T;
        }
        else
        {
            if (mDependenyDatas == null || mDependenyDatas.Count <= 0)
            {
                return null;
            }

            go = LoadOpeningObject<T>(lowerPath);
        }

        return go;
    }

    /// <summary>
    /// Touches the sound, texture, material, mesh and animation dependencies but not the shader or
    /// font lists, then returns the cached object if one exists. Otherwise it takes the bundle's
    /// main asset and, if that is not a T, loads the asset named after the bundle. Results here are
    /// not added to mGameObjects.
    /// </summary>
    private static T LoadOpeningObject<T>(string _Path) where T : class
    {
        LoadOpeningDepdencyObject(mDependenyDatas[_Path].SoundInfo, true, false);
        LoadOpeningDepdencyObject(mDependenyDatas[_Path].TextrueInfo, true, false);
        LoadOpeningDepdencyObject(mDependenyDatas[_Path].MaterianlInfo, true, true);
        LoadOpeningDepdencyObject(mDependenyDatas[_Path].MeshInfo, true, true);
        LoadOpeningDepdencyObject(mDependenyDatas[_Path].AnimInfo, true, false);

        T result = null;
        Object go = null;
        Object[] roots = null;
        if (!mGameObjects.ContainsKey(mDependenyDatas[_Path].Name))            
        {
            go = mOpeningBundles[mDependenyDatas[_Path].Name].mainAsset;
            roots = new Object[] { go };
            result = go as T;
            if(result ==null)
            {                
                go = mOpeningBundles[mDependenyDatas[_Path].Name].Load(mDependenyDatas[_Path].Name);
                roots = new Object[] { go };
                SetMeshShader(roots, true);
                result = go as T;
            }
   
        }
        else
        {
            result = mGameObjects[mDependenyDatas[_Path].Name] as T;
        }


        return result;
    }


    /// <summary>
    /// Loads every asset of each dependency bundle from mOpeningBundles unless its name is in
    /// mDependencyLoads; a name missing from mOpeningBundles throws KeyNotFoundException.
    /// </summary>
    private static void LoadOpeningDepdencyObject(List<DependencyData> _Datas, bool _AssetLoad, bool _IsMesh)
    {
        for (int count = 0; count < _Datas.Count; ++count)
        {
            DependencyData data = _Datas[count];
            if (mDependencyLoads.Contains(data.Name))
            {
                continue;
            }

            Object[] objs = mOpeningBundles[data.Name].LoadAll();
        }
    }

    /// <summary>
    /// Loads the prefab with Load and clones it; the overloads below differ only in how
    /// Fensanix.Util.InstantiatePrefab places the clone.
    /// </summary>
    public static GameObject InstantiateResource(string _Path)
    {
        GameObject clone = Load<GameObject>(_Path);
        GameObject result = Object.Instantiate(clone) as GameObject;
        return result;
    }

    public static GameObject InstantiateResource(string _Path, Transform _Parent)
    {
        GameObject clone = Load<GameObject>(_Path);
        GameObject result = Fensanix.Util.InstantiatePrefab(clone, _Parent);

        return result;
    }

    public static GameObject InstantiateResource(string _Path, Transform _Parent, bool _Local)
    {
        GameObject clone = Load<GameObject>(_Path);
        GameObject result = Fensanix.Util.InstantiatePrefab(clone, _Parent, _Local);

        return result;
    }

    public static GameObject InstantiateResource(string _Path, Vector3 _OffSet, Quaternion _Rotation)
    {
        GameObject clone = Load<GameObject>(_Path);
        GameObject result = Fensanix.Util.InstantiatePrefab(clone, _OffSet, _Rotation);

        return result;
    }

    private static void SetMeshShader(Object[] _Objs, bool _IsMesh)
    {
    }

    /// <summary>
    /// Unloads each opening bundle while keeping its loaded assets, then empties the dictionary.
    /// </summary>
    public static void OpeningAssetBundleUnLoad()
    {
        foreach (AssetBundle asset in mOpeningBundles.Values)
        {
            asset.Unload(false);
        }

        mOpeningBundles.Clear();
    }

    #region 
    /// <summary>
    /// Resources mode loads the level directly. Bundle mode first opens the scene's .unity3d file
    /// so Application.LoadLevel can find the scene in it.
    /// </summary>
    public static IEnumerator LoadLevel(string _Name)
    {
        if (!UseAssetbundle)
        {
            Application.LoadLevel(_Name);
            yield break;
        }

        string localPath = Application.persistentDataPath + "/AssetBundle/" + Path.GetFileName(_Name +".unity3d");
        byte[] byteStream = File.ReadAllBytes(localPath);
        var ab = AssetBundle.CreateFromMemoryImmediate(byteStream);

        Application.LoadLevel(_Name);

        // Application.LoadLevel takes effect at the end of the frame, so the bundle is unloaded
        // only after one yielded frame.
        yield return 0;
        ab.Unload(false);
    }
    #endregion

    /// <summary>
    /// Reassigns each renderer's shared material shader, including those on inactive children, to
    /// the shader Shader.Find returns for the same name. Renderers without a material or shader,
    /// and names Find cannot resolve, are left as they are.
    /// </summary>
    private static void RefreshShader(GameObject go)
    {
        if(go==null)
        {
            return;
        }
        //for possible child particles
        Renderer[] m_Renders = go.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < m_Renders.Length; i++)
        {
            Material sharedMaterial = m_Renders[i].sharedMaterial;
            if (sharedMaterial != null && sharedMaterial.shader != null)
            {
                string shaderName = sharedMaterial.shader.name;
                Shader fpsShader = Shader.Find(shaderName);
                if (fpsShader != null)
                {
                    m_Renders[i].sharedMaterial.shader = fpsShader;
                }
            }
        }
    }
    /// <summary>
    /// Selects the temporary-dependency path in LoadObject; it is read on every call, so changing
    /// it affects the next load.
    /// </summary>
    public static bool volatility = false;
}
