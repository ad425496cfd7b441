/*
 * Shuffles the spawn points of a group of boxes and ends the whole group when one dies. Awake sets
 * this up and, three frames later, sets SkipSkill on PlayerGameObject's agent and stops the
 * summoner's AI. When any box dies, the rest become corpses, the spawners are cleared, and both
 * settings are restored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
	public class BoxOnSunday : MonoBehaviour
	{
		ArrayList boxes = new ArrayList();

		void Awake()
		{
			var spawnInfos = GetComponentsInChildren<SpawnInfo>();
			var vecs = new Vector3[spawnInfos.Length];
			for (int i = 0; i < spawnInfos.Length; ++i)
			{
				vecs[i] = spawnInfos[i].transform.GetChild(0).position;
			}

			// Every position is read before any is written, so the shuffle only permutes the
			// original points: A, B, C may come back as C, A, B.
			Fensanix.Util.Shuffle(vecs);

			for (int i = 0; i < spawnInfos.Length; ++i)
			{
				spawnInfos[i].eventOnSpawn += OnSpawn;
				spawnInfos[i].transform.GetChild(0).position = vecs[i];
			}

			Fensanix.MonoBehaviourFunctions.Inst.CallFuncAfterFrames(3, OnInitSummoner);
		}

		void OnInitSummoner(object[] _params)
		{
			ActionAgent.Get(References.Inst.pc.PlayerGameObject).SkipSkill = true;
            References.Inst.summoner.ActivateAI(false);
		}

		void OnSpawn(object[] _params)
		{
			var o = _params[0] as ActionAgent;
			o._Stat.eventOnDie += OnDie;
			boxes.Add(o);
		}

		void OnDie(object[] _params)
		{
			var o = _params[0] as Stat;
			boxes.Remove(o.Agent);
			Terminate();
		}

		void Terminate()
		{
			foreach (ActionAgent box in boxes)
			{
				if (box.collider != null)
				{
					box.collider.enabled = false;
				}
                var nm = box.GetComponent<UnityEngine.NavMeshAgent>();
                if (nm != null) nm.enabled = false;
				References.Inst.mortuary.AddCorpse(box.gameObject);
				ABaseAttachedUI.Release(box.gameObject);
			}
			boxes.Clear();

			var spawnInfos = GetComponentsInChildren<SpawnInfo>();
			foreach (var spawnInfo in spawnInfos)
			{
				spawnInfo.ClearCreatures();
			}

            References.Inst.summoner.ActivateAI(true);
			ActionAgent.Get(References.Inst.pc.PlayerGameObject).SkipSkill = false;
		}
	}

} // Torvaria
