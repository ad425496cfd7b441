/*
 * Runs a repeating ally-versus-enemies round around this object. Spawn places one ally at the next
 * allyPos slot, which faces this object with its AI off, and one enemy at each enemyPos aimed at
 * that ally. If the ally dies, MamanController plays Death, every enemy is killed after 3.5
 * seconds with a bomb effect, and Spawn runs again at 8 seconds. If the last enemy dies while the
 * ally lives, the ally plays its action, is killed at 3.5 seconds, and the next round spawns at 8.
 * The skipDeathEvent flag marks these scripted kills so their death callbacks only add corpses.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    public class MamanObjects : MonoBehaviour
    {
        public int allyID;
        public int allyLevel;
        public Transform[] allyPos;
        /// <summary>
        /// Index into allyPos for the next ally, cycled round-robin.
        /// </summary>
        private int indexPos;
        private ActionAgent ally;

        public int enemyID;
        public int enemyLevel;
        public Transform[] enemyPos;
        public int enemyNavAvoidPriority = 49;

        public Transform centerPos;
        public GameObject bombFX;

        /// <summary>
        /// Enemies of the current round. They are removed one by one as they die, or all at once
        /// when the round is wiped.
        /// </summary>
        private ArrayList enemies = new ArrayList(); 

        /// <summary>
        /// True only while this class is killing units itself. Death callbacks then stop after
        /// adding the corpse, so they do not start another round.
        /// </summary>
        private bool skipDeathEvent;
        private MamanController mc;

        private void Awake()
        {
			mc = GetComponent<MamanController>();
        }

		private IEnumerator Start()
		{
			NewBattleInputSystem.AddExclusion(this.gameObject);
			yield return null;
			AIController ai = References.Inst.pc.PlayerGameObject.GetComponent<AIController>();
			if (ai != null)
			{
				ai.AddExclusion(ActionAgent.Get(this.gameObject));
			}
		}

        public void Spawn()
        {
            ActionAgent me = ActionAgent.Get(this.gameObject);
            // Once this object's HP reaches zero, no new round starts, which ends the cycle.
            if (me._Stat.HP <= 0.0f) return;

            // The previous round must be fully cleared, with no ally and no enemies, before a new
            // one spawns.
            Util.CheckCondition(ally == null);
            Util.CheckCondition(enemies.Count == 0);
            
            ally = SpawnInfo.CreateCreature(allyID, allyLevel, OnAllyDeath, allyPos[indexPos]);
            ally.transform.forward = (this.transform.position - ally.transform.position).normalized;
            ally.GetComponent<AIController>().SetEnabled(false);
            Util.InstantiateResource(Define.EffectPath.SpawnEffect, allyPos[indexPos].position, new Quaternion()); 
            
            // With three allyPos entries, the slots go 0, 1, 2, 0, and so on.
            indexPos++;
            if (indexPos >= allyPos.Length)
            {
                indexPos = 0;
            }

            foreach (Transform pos in enemyPos)
            {
                ActionAgent enemy = SpawnInfo.CreateCreature(enemyID, enemyLevel, OnEnemyDeath, pos); 
                enemy.GetComponent<AIController>().PriorObject = ally;
                enemy.GetComponent<NavMeshAgent>().avoidancePriority = enemyNavAvoidPriority;
                Util.InstantiateResource(Define.EffectPath.SpawnEffect, pos.position, new Quaternion());
                enemies.Add(enemy);
            }
        }

        private void SetInstantlyFatal()
        {
            // If a death callback fires inside SetInstantlyFatal, the flag makes OnEnemyDeath
            // return before enemies.Remove, so the list is not changed mid-loop. The list is
            // cleared afterwards instead.
            skipDeathEvent = true;
            foreach (ActionAgent enemy in enemies)
            {
                enemy._Stat.SetInstantlyFatal();
            }
            skipDeathEvent = false;
            enemies.Clear();

            Util.BaseDelegateParams func = (_p) =>
                {
                    Util.InstantiatePrefab(bombFX, centerPos.position, new Quaternion()); 
                };
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(0.1f, func); 
        }

        private void OnAllyDeath(object[] _params)
        {
            // The ally is cleared before the early return, so both OnEnemyDeath's ally check and
            // Spawn's precondition see it gone, even for scripted kills.
            ally = null;
            SpawnInfo.OnDieToAddCorpse(_params);
            if (skipDeathEvent) return;

            mc.PlayAction(MamanController.ActionType.Death);
            
            Util.BaseDelegateParams deathFunc = (_p) =>
                {
                    SetInstantlyFatal();
                }; 
            // The 3.5-second kill comes before the 8-second respawn, so Spawn's checks find the
            // enemy list already empty.
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(3.5f, deathFunc); 

            Util.BaseDelegateParams spawnFunc = (_p) =>
                {
                    Spawn();
                };
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(8.0f, spawnFunc); 
        }

        private void OnEnemyDeath(object[] _params)
        {
            SpawnInfo.OnDieToAddCorpse(_params);
            if (skipDeathEvent) return;

            // _params[0] is expected to be the dying unit's Stat. Its Agent is the entry stored in
            // enemies.
            enemies.Remove((_params[0] as Stat).Agent);
            if (enemies.Count > 0) return;
            // If the ally died first, its own death handler already scheduled the wipe and the
            // respawn.
            if (ally == null) return;

            ally.GetAC().Play();

            Util.BaseDelegateParams deathFunc = (_p) =>
                {
                    // The flag stops OnAllyDeath from playing Death and scheduling a second cycle
                    // for this scripted kill.
                    skipDeathEvent = true;
                    ally._Stat.SetInstantlyFatal();
                    skipDeathEvent = false;
                    ally = null;
                }; 
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(3.5f, deathFunc); 

            Util.BaseDelegateParams spawnFunc = (_p) =>
                {
                    Spawn();
                };
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(8.0f, spawnFunc); 
        }
    }


}
