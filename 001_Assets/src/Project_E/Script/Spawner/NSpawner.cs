/*
 * Waits out delay, then spawns num creatures at each point, or num at the spawner's own transform
 * when there are no points. With a positive interval it repeats after each interval until count
 * rounds are done; otherwise it stops after one round. A count of zero or less still means one
 * round. When the rounds end, the coroutine checks whether everything is already dead.
 */
using System.Collections;
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	/// <summary>
	/// 켜지면 delay 뒤에 points 마다 tableID 의 몬스터를 num 마리씩 내보낸다.
	/// interval 이 있으면 그 간격으로 count 번 되풀이한다. 남은 대기 시간은 AddTimerDelay 로 늘린다.
	/// </summary>
	public class NSpawner : ANSpawner
	{
		public int tableID;
		public int level;               // 0 이면 캐릭터 테이블의 base_lv
		public Transform[] points;
		public int num = 1;
		public float delay;
		public float interval;
		public int count = 1;

		float timer;
		int spawned;

		void OnEnable()
		{
			timer = delay;
			spawned = 0;
			StartCoroutine(CoroutineSpawn());
		}

		public void AddTimerDelay(float _delay)
		{
			// Once the countdown has run out, an added delay is ignored instead of postponing
			// anything.
			if (timer <= 0f)
			{
				return;
			}
			timer += _delay;
		}

		int GetLevel()
		{
			if (level > 0)
			{
				return level;
			}

			AData td = GameDataRepository.Inst.GetCharacterTableData(tableID);
			// Example: a base_lv of 0 or a missing table row gives level 1.
			return td != null ? Mathf.Max(1, td.GetValueInt(CharacterTableKey.base_lv)) : 1;
		}

		IEnumerator CoroutineSpawn()
		{
			while (spawned < Mathf.Max(1, count))
			{
				while (timer > 0f)
				{
					yield return null;
					timer -= Time.deltaTime;
				}

				SpawnOnce();
				spawned++;

				if (interval <= 0f)
				{
					break;
				}
				timer = interval;
			}

			timer = 0f;
			CheckKilledAll();
		}

		void SpawnOnce()
		{
			if (tableID <= 0)
			{
				return;
			}

			int lv = GetLevel();
			if (points == null || points.Length == 0)
			{
				for (int i = 0; i < num; ++i)
				{
					Spawn(tableID, lv, null);
				}
				return;
			}

			foreach (Transform point in points)
			{
				for (int i = 0; i < num; ++i)
				{
					Spawn(tableID, lv, point);
				}
			}
		}

		protected override bool HasRemain()
		{
			return spawned < Mathf.Max(1, count) && enabled && gameObject.activeInHierarchy;
		}
	}
}
