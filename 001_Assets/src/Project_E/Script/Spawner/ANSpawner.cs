/*
 * Keeps every creature a subclass spawns in a table keyed by its stat, shares that table with a
 * SpawnEvent on the same object, and signals that event when the table empties and the subclass
 * reports nothing left to spawn. Spawn adds entries, the death callback removes them, and
 * KillThemAll empties the table itself.
 */
using System.Collections;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	/// <summary>
	/// 같은 오브젝트의 SpawnEvent 와 함께 쓰는 스포너.
	/// 내보낸 몬스터를 기억하고, 모두 죽으면 SpawnEvent.SendSignalOnDestroy 를 부른다.
	/// </summary>
	public abstract class ANSpawner : MonoBehaviour
	{
		protected Hashtable creatures = new Hashtable();    // Stat -> ActionAgent
		protected SpawnEvent spawnEvent;
		/// <summary>
		/// Latches once the signal has gone out, so it is sent only once per emptying; Spawn clears
		/// the latch so a later wave can signal again.
		/// </summary>
		bool killedAll;

		public int NumCreatures
		{
			get { return creatures.Count; }
		}

		protected virtual void Awake()
		{
			spawnEvent = GetComponent<SpawnEvent>();
			if (spawnEvent != null)
			{
				spawnEvent.SetCreatures(creatures);
			}
		}

		/// <summary>
		/// 몬스터를 하나 내보낸다.
		/// </summary>
		protected ActionAgent Spawn(int _tableID, int _level, Transform _point)
		{
			ActionAgent agent = SpawnInfo.CreateCreature(_tableID, _level, OnDied, _point != null ? _point : transform);
			if (agent == null)
			{
				return null;
			}

			if (_point != null)
			{
				agent.gameObject.transform.position = _point.position;
				agent.gameObject.transform.rotation = _point.rotation;
			}

			creatures[agent._Stat] = agent;
			killedAll = false;

			// A count of 1 right after adding means the table was empty, so only the first
			// creature of a wave starts the time trigger.
			if (spawnEvent != null && creatures.Count == 1)
			{
				spawnEvent.CheckTimeTrigger();
			}

			OnSpawn(agent);
			return agent;
		}

		protected virtual void OnSpawn(ActionAgent _agent)
		{
		}

		/// <summary>
		/// 더 내보낼 것이 남았는지.
		/// </summary>
		protected abstract bool HasRemain();

		void OnDied(object[] _params)
		{
			object stat = _params.Length > 0 ? _params[0] : null;
			if (stat != null)
			{
				creatures.Remove(stat);
			}

			CheckKilledAll();
		}

		protected void CheckKilledAll()
		{
			if (killedAll || creatures.Count > 0 || HasRemain())
			{
				return;
			}

			killedAll = true;
			if (spawnEvent != null)
			{
				spawnEvent.SendSignalOnDestroy();
			}
		}

		/// <summary>
		/// 내보낸 몬스터를 모두 죽이고 더 내보내지 않는다.
		/// </summary>
		public void KillThemAll()
		{
			StopAllCoroutines();
			OnKillThemAll();

			// The values are copied first because the table is cleared before the loop runs.
			ArrayList tmp = new ArrayList(creatures.Values);
			creatures.Clear();
			foreach (ActionAgent agent in tmp)
			{
				if (agent == null || agent.gameObject == null)
				{
					continue;
				}
				if (!agent.gameObject.activeInHierarchy)
				{
					continue;
				}
				agent._Stat.SetInstantlyFatal();
			}
		}

		protected virtual void OnKillThemAll()
		{
		}
	}
}
