namespace Torvaria
{
	/// <summary>
	/// 스폰 지점 하나. 어떤 캐릭터(캐릭터 테이블 ID)를 내보내는지 알려준다.
	/// (ABaseInstancingManager 가 미리 만들어 둘 캐릭터를 모을 때 쓴다)
	/// </summary>
	[System.Serializable]
	public abstract class ABaseSpawnPoint
	{
		public abstract int TableID { get; }
	}
}
