using System;

/// <summary>
/// 에셋번들 하나의 항목 (패치 테이블 / 오프닝 패치 테이블의 한 줄).
/// XmlSerializer 로 읽고 쓴다: &lt;Name&gt;, &lt;Ver&gt;, &lt;VersionName&gt;, &lt;IsText&gt; 엘리먼트.
/// </summary>
[Serializable]
public class AssetBundleTableData
{
	// 번들 이름 (서버 경로 기준, 확장자 .unity3d 없이)
	public string Name = null;
	// 번들 버전: 서버와 로컬이 다르면 다시 받는다
	public int Ver = 0;
	// 번들을 만든 빌드의 버전 이름
	public float VersionName = 0;
	// 텍스트(테이블) 번들인가: 받은 뒤 텍스트로 저장한다
	public bool IsText = false;
}
