using System;

/// <summary>
/// 패치 테이블(PatchTable.xml)의 한 줄: 받을 파일 하나.
/// AssetBundleTableData 의 항목에 파일 크기(바이트)와 압축 여부를 더한다:
/// IsZip 이면 서버의 Name 파일 그대로 받아 AssetBundle 폴더에 풀고, 아니면 Name + ".unity3d" 를 받는다.
/// </summary>
[Serializable]
public class PatchTableData : AssetBundleTableData
{
	// 내려받을 파일 크기 (바이트)
	public long Size = 0;
	// zip 으로 묶은 파일인가
	public bool IsZip = false;
}
