namespace Torvaria
{
	/// <summary>
	/// 전투 결과 연출에 쓰는 값.
	/// </summary>
	public static class WRDefine
	{
		public static class ResultValue
		{
			// 보스전 실패 때 파수병들이 쓰러지며 재생하는 애니메이션.
			public const string FAILED_BOSS = Define.AnimName.Death;
		}
	}
}
