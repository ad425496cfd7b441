/*
 * Sets up the world-boss score race when the scene starts. It uses the configured gap, adds the
 * dummy rival members, and then adds the guild's stored points. Damage to the target, or to each
 * agent its spawner creates, adds a tenth of the HP lost as points. PC death and time over both
 * call GameEnd, which unhooks the death hook, saves the current score as the guild's points, sets
 * game clear, and disables every agent collider within 100 units. Actable agents among them also
 * have their AI paused.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;


namespace Torvaria
{
    public class ScoreRaceSetup : MonoBehaviour
    {
        public GameObject target;

        void Start()
        {
            References2D.Inst.scoreRace.StartRace(Define.Value.WorldBossScoreGap); 

			Member[] winner = References._GamerData.GetWorldDummyMember(); 

            foreach (Member member in winner)
			{
				References2D.Inst.scoreRace.AddRival(member);
			}

            References2D.Inst.scoreRace.AddScore(References._GamerData.myGuild.mMyGuildRecord.WorldBossPoint); 


			ASpawner sp = target.GetComponent<ASpawner>(); 
			if (sp != null)
			{
				// With a spawner, each spawned agent is hooked as it appears. Otherwise the target
				// itself must be an agent.
				sp.eventOnSpawn += OnSpawn;
			}
			else
			{
				ActionAgent ag = ActionAgent.Get(target);
				Util.CheckCondition(ag != null);
				ag._Stat.eventOnChangeHP += OnChangeHP; 
			}

            ActionAgent pc = ActionAgent.Get(References.Inst.pc.PlayerGameObject); 
			(pc._Stat as Stat).hookDie = OnPCDied; 
			BaseAppLauncher.LastInst.hookOnTimeOver = OnTimeOver;

            
        }
		private void GameEnd(object[] _params)
		{
			ActionAgent pc = ActionAgent.Get(References.Inst.pc.PlayerGameObject); 
			(pc._Stat as Stat).hookDie = null; 

			References._GamerData.myGuild.SetMyWorldBossPoint((int)References2D.Inst.scoreRace.CurScore); 

			TorvariaFunctions.SetGameClear(); 
			ArrayList neighbours = new ArrayList(); 
			Collider[] colliders = Physics.OverlapSphere(pc.transform.position, 100.0f); 
			foreach (Collider col in colliders)
			{
				ActionAgentContainer obj = col.gameObject.GetComponent<ActionAgentContainer>(); 
				if (obj == null) continue; 
				col.enabled = false; 

				// Colliders are disabled before this check, so agents that cannot act still lose
				// theirs.
				if (!obj.Agent.IsActable()) continue; 

				(obj.Agent as ActionAgent).PauseAI(true); 
			}
		}

		private bool OnTimeOver()
		{
			GameEnd(null);
			return true; 
		}

		private bool OnPCDied(object[] _params)
		{
			ActionAgent a = (_params[0] as Stat).Agent; 
			(a.GetAC() as ActionController).ForceDie(); 
			GameEnd(null);
			return true;
		}

		private void OnSpawn(object[] _params)
		{
			ActionAgent agent = _params[0] as ActionAgent;
			agent._Stat.eventOnChangeHP += OnChangeHP;  
		}

		private void OnChangeHP(object[] _params)
		{
			// _params[2] is the HP change. Healing or zero is ignored, and 250 damage (delta -250)
			// adds 25 points.
			float delta = (float)_params[2];
			if (delta >= 0.0f) return;

            float add = Mathf.Abs(delta) / 10.0f; 
			References2D.Inst.scoreRace.AddScore(add);
		}
    }

}
