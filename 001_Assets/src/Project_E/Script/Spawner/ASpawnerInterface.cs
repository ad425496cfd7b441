using UnityEngine;
using Fensanix;

namespace Torvaria
{
	/// <summary>
	/// 몬스터를 내보내는 것(ASpawner, SpawnInfo)의 공통 모습.
	/// 내보낼 때마다 eventOnSpawn( ActionAgent ) 을 부른다. (ABaseEventOnSpawn 이 듣는다)
	/// </summary>
	public abstract class ASpawnerInterface : MonoBehaviour
	{
		public abstract event Util.BaseDelegateParams eventOnSpawn;
	}
}
