/*
 * Plain data holders for an asset-bundle dependency table. AssetBundleDependencyInfo keeps a
 * version, a count and a list of DependencyInfo entries. Each entry names one bundle and lists,
 * per asset kind, the DependencyData items (name, path, version) it relies on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class DependencyData
{
	public string Name = null;
	public string Path = null;
	/// <summary>
	/// Ver starts at -1, while DependencyInfo.Version starts at 0.
	/// </summary>
	public int Ver = -1;
}
public class DependencyInfo
{
	public string Name = null;
	public string Path = null;
	public int Version = 0;
		
	public List<DependencyData> SoundInfo = new List<DependencyData>();
	public List<DependencyData> FontInfo = new List<DependencyData>();
	public List<DependencyData> ShaderInfo = new List<DependencyData>();
	public List<DependencyData> TextrueInfo = new List<DependencyData>();
	public List<DependencyData> MaterianlInfo = new List<DependencyData>();
	public List<DependencyData> AnimInfo = new List<DependencyData>();
	public List<DependencyData> MeshInfo = new List<DependencyData>();
	
	/// <summary>
	/// Sets only the identity fields; Version and the dependency lists are left unchanged.
	/// </summary>
	public void SetAssetBundleName(string _Name, string _Path)
	{
		Name = _Name;
		Path = _Path;
	}
}

public class AssetBundleDependencyInfo
{
	public float Version = 0;
	public int Count = 0;
	public List<DependencyInfo> DependencyInfos = new List<DependencyInfo>();
}
