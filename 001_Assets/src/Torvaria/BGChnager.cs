/*
 * Instantiates today's background under this object: the first prefab whose month/day range
 * contains today, or else the DefaultBG resource.
 */
using UnityEngine;

using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria {
	/// <summary>
	/// BG管理クラス
	/// </summary>
	public class BGChnager : MonoBehaviour
	{
		[System.Serializable]
		public class PrefabInfo
		{
			public GameObject prefab;

			[System.Serializable]
			public class DayInfo
			{
				public int month;

				public int day;
			}
			
			public DayInfo start;

			public DayInfo end;
		}

		void Awake()
		{
			foreach (PrefabInfo pi in prefabs)
			{
				// Dates are compared as month*100+day with inclusive ends, so month 3, day 5 gives
				// 305. A range must not wrap past the year end, because its start would then
				// exceed its end.
				int today = System.DateTime.Today.Month * 100 + System.DateTime.Today.Day;

				if (today > pi.end.month * 100 + pi.end.day)
				{
					continue;
				}

				if (today < pi.start.month * 100 + pi.start.day)
				{
					continue;
				}

				Set(pi);
				return;
			}

			//デフォルト
			Util.InstantiateResource("Switch/DefaultBG", transform);
		}

		void Set(PrefabInfo _pi)
		{
			Util.InstantiatePrefab(_pi.prefab, transform);
		}

		public PrefabInfo[] prefabs;
	}
}
