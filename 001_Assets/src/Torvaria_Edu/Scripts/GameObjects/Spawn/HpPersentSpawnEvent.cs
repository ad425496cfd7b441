/*
 * Watches Stat's global HP-change event. When a change hits one of the tracked creatures, it
 * recomputes the group's combined HP percentage and fires each signal whose threshold has been
 * reached, once per signal. SetCreatures subscribes on its first call and Release unsubscribes.
 * The called flags and the registered flag are not serialized, so they start false after
 * deserialization.
 */
using System;
using System.Collections;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	/// <summary>
	/// 스포너가 내보낸 몬스터들의 남은 HP 비율(%)이 정한 값 아래로 떨어지면 신호를 보낸다. (SpawnEvent)
	/// </summary>
	[Serializable]
	public class HpPersentSpawnEvent
	{
		[Serializable]
		public class Signal
		{
			public float hp;            // 남은 HP % (0 ~ 100)
			public FCHelperEX signals;
			[NonSerialized]
			public bool called;
		}

		/// <summary>
		/// Thresholds are checked in array order, and a single HP change can fire several of them.
		/// </summary>
		public Signal[] signalsOnHp = new Signal[0];

		[NonSerialized]
		Hashtable creatures;
		[NonSerialized]
		bool registered;

		public HpPersentSpawnEvent(Hashtable _creatures)
		{
			SetCreatures(_creatures);
		}

		public void SetCreatures(Hashtable _creatures)
		{
			creatures = _creatures;

			// The registered flag stops repeated SetCreatures calls from adding the handler twice.
			if (!registered)
			{
				registered = true;
				Stat.globalEventOnChangeHP += OnChangeHP;
			}
		}

		public void Release()
		{
			if (registered)
			{
				registered = false;
				Stat.globalEventOnChangeHP -= OnChangeHP;
			}
		}

		/// <summary>
		/// 내보낸 몬스터 전체의 남은 HP 비율 (%).
		/// </summary>
		public float GetHPPercent()
		{
			if (creatures == null || creatures.Count == 0)
			{
				return 0f;
			}

			float hp = 0f;
			float max = 0f;
			foreach (object value in creatures.Values)
			{
				ActionAgent agent = value as ActionAgent;
				if (agent == null)
				{
					continue;
				}
				Stat stat = agent._Stat as Stat;
				// Negative HP counts as 0; e.g. 300/1000 and 0/500 give 300 / 1500 = 20%.
				hp += Mathf.Max(0f, stat.HP);
				max += stat.HPMax;
			}
			return max > 0f ? hp / max * 100f : 0f;
		}

		// (EffectData _eff, ActionAgent _agent, float _amount ...)
		void OnChangeHP(params object[] _params)
		{
			if (creatures == null || signalsOnHp == null || _params.Length < 2)
			{
				return;
			}

			ActionAgent agent = _params[1] as ActionAgent;
			// Only changes on creatures held in the table pass; ContainsValue scans all values for
			// this.
			if (agent == null || !creatures.ContainsValue(agent))
			{
				return;
			}

			float percent = GetHPPercent();
			foreach (Signal s in signalsOnHp)
			{
				// A signal fires when the group percentage is at or below its threshold; at 20%,
				// signals at 50 and 25 fire while one at 10 waits.
				if (s == null || s.called || percent > s.hp)
				{
					continue;
				}
				s.called = true;
				if (s.signals != null)
				{
					s.signals.Call();
				}
			}
		}
	}
}
