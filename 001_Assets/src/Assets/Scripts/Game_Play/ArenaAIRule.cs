/*
 * Scripts an arena match between two lists of ActionAgent. StartGame raises every winner's HP
 * through InitHP with 1.5 times HPMax and subscribes to their HP changes. It also gives
 * dealer-class agents on each side a priority target: winner dealers aim at a low-HPMax loser,
 * loser dealers at a high-HPMax winner. While subscribed, a winner whose HP drops to 70% of HPMax
 * or below is retargeted, or buffed once per game below 30%. EndGame must follow each StartGame,
 * since it removes the handlers that a second StartGame would otherwise add again.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
    public class ArenaAIRule : MonoBehaviour
    {
        private ArrayList winner;
        private ArrayList loser;

        /// <summary>
        /// Agents already buffed this game; cleared by StartGame and EndGame so the buff applies at
        /// most once per agent per game.
        /// </summary>
        private ArrayList appliers = new ArrayList();

        public void StartGame(ArrayList _winner, ArrayList _loser)
        {
            appliers.Clear();
            winner = _winner;
            loser = _loser;
            SetWinnerEvent();
            SetPriorObject_WinDealer();
            SetPriorObject_LoseDealer();
        }

        public void EndGame()
        {
            appliers.Clear();
            ReleaseWinnerEvent();
        }

        private void SetWinnerEvent()
        {
            // Each winner is passed to InitHP with 1.5 times HPMax, e.g. 1000 becomes 1500, and
            // its HP bar is refreshed.
            foreach (ActionAgent agent in winner)
            {
                (agent._Stat as Stat).InitHP(agent._Stat.HPMax * 1.5f);
                HPBar.Get(agent.gameObject).UpdateHP();
                agent._Stat.eventOnChangeHP += this.OnChangeHP;
            }
        }

        private void ReleaseWinnerEvent()
        {
            // Covers EndGame being called before any StartGame.
            if (winner == null)
            {
                return;
            }

            foreach (ActionAgent agent in winner)
            {
                agent._Stat.eventOnChangeHP -= this.OnChangeHP;
            }
        }

        /// <summary>
        /// Counts how many actable winners target each agent and makes the most-targeted one _a's
        /// AI priority. A tie keeps whichever agent the Hashtable enumerates first, and with no
        /// targets nothing changes. _a counts toward the tally if it is actable.
        /// </summary>
        private void ChangeTargetOnCond70(ActionAgent _a)
        {
            Hashtable hash = new Hashtable();
            foreach (ActionAgent agent in winner)
            {
                if (!agent.IsActable())
                {
                    continue;
                }

                if (agent.Target == null)
                {
                    continue;
                }

                if (!hash.Contains(agent.Target))
                {
                    hash.Add(agent.Target, 1);
                }
                else
                {
                    hash[agent.Target] = (int)hash[agent.Target] + 1;
                }
            }

            int num = 0;
            ActionAgent taget = null;
            foreach (DictionaryEntry item in hash)
            {
                int val = (int)item.Value;
                if (val > num)
                {
                    num = val;
                    taget = item.Key as ActionAgent;
                }
            }

            if (taget != null)
            {
                _a.GetComponent<AIController>().PriorObject = taget;
            }
        }

        /// <summary>
        /// Applies the two ChangeParameter calls once per agent per game; the appliers check turns
        /// repeat calls from later HP changes into no-ops.
        /// </summary>
        private void SetBuffOnCond30(ActionAgent _a)
        {
            if (appliers.Contains(_a))
            {
                return;
            }

            Stat stat = _a._Stat as Stat;
            stat.ChangeParameter(new float[]{ 0.1f, 20, 2 });

            stat.ChangeParameter(new float[]{ 0.2f, 7, 2});

            appliers.Add(_a);
        }

        /// <summary>
        /// _params[1] carries the damaged agent. With HPMax 1000, HP 800 returns, HP 500 (or
        /// exactly 700 or 300) retargets, and HP 250 buffs.
        /// </summary>
        private void OnChangeHP(System.Object[] _params)
        {
            ActionAgent who = _params[1] as ActionAgent;
            if (who._Stat.HP > who._Stat.HPMax * 0.7f)
            {
                return;
            }

            if (who._Stat.HP < who._Stat.HPMax * 0.3f)
            {
                SetBuffOnCond30(who);
            }
            else
            {
                ChangeTargetOnCond70(who);
            }
        }

        private ActionAgent[] GetValidAgents(ArrayList _target)
        {
            ArrayList list = new ArrayList();

            foreach (ActionAgent agent in _target)
            {
                if (!agent.IsActable())
                {
                    continue;
                }

                list.Add(agent);
            }

            return (ActionAgent[])list.ToArray(typeof(ActionAgent));
        }

        /// <summary>
        /// Sorted by HPMax, highest first; Random.Range(0, 2) returns 0 or 1, so one of the two
        /// largest is picked. Returns null if no agent is actable.
        /// </summary>
        private ActionAgent GetMaxHPTarget(ArrayList _target)
        {
            ActionAgent[] agents = GetValidAgents(_target);
            if (agents == null || agents.Length == 0)
            {
                return null;
            }

            System.Array.Sort(agents, SortByHigh);

            if (agents.Length == 1)
            {
                return agents[0];
            }
            else
            {
                return agents[Random.Range(0, 2)];
            }
        }

        /// <summary>
        /// Same as GetMaxHPTarget, but sorted lowest HPMax first.
        /// </summary>
        private ActionAgent GetMinHPTarget(ArrayList _target)
        {
            ActionAgent[] agents = GetValidAgents(_target);
            if (agents == null || agents.Length == 0)
            {
                return null;
            }

            System.Array.Sort(agents, SortByLow);

            if (agents.Length == 1)
            {
                return agents[0];
            }
            else
            {
                return agents[Random.Range(0, 2)];
            }
        }

        /// <summary>
        /// Descending by HPMax; current HP is not compared.
        /// </summary>
        private static int SortByHigh(ActionAgent x, ActionAgent y)
        {
            return y._Stat.HPMax.CompareTo(x._Stat.HPMax);
        }

        private static int SortByLow(ActionAgent x, ActionAgent y)
        {
            return x._Stat.HPMax.CompareTo(y._Stat.HPMax);
        }

        /// <summary>
        /// Only the three dealer class types count; every other type returns false.
        /// </summary>
        private bool IsDealer(ActionAgent _a)
        {
            var type = CharacterTable.GetClassType(_a.TableData);

            switch (type)
            {
                case ClassType.PhyiscalShortDealer:
                case ClassType.PhyiscalLongDealer:
                case ClassType.MagicDealer:
                    return true;
            }

            return false;
        }

        private ArrayList GetDealers(ArrayList _target)
        {
            ArrayList list = new ArrayList();

            foreach (ActionAgent agent in _target)
            {
                if (!agent.IsActable())
                {
                    continue;
                }

                if (IsDealer(agent))
                {
                    list.Add(agent);
                }
            }

            return list;
        }

        private void SetPriorObject_WinDealer()
        {
            SetDealerTargets(GetDealers(winner), GetMinHPTarget(loser));
        }

        private void SetPriorObject_LoseDealer()
        {
            SetDealerTargets(GetDealers(loser), GetMaxHPTarget(winner));
        }

        /// <summary>
        /// A null target changes nothing. Fewer than three dealers all get the target; otherwise 2
        /// to Count dealers are picked, e.g. 4 dealers give 2, 3 or 4. Removing each pick keeps
        /// picks distinct and only edits the list built by GetDealers, not winner or loser.
        /// </summary>
        private void SetDealerTargets(ArrayList _dealers, ActionAgent _target)
        {
            if (_target == null)
            {
                return;
            }

            if (_dealers.Count < 3)
            {
                foreach (ActionAgent agent in _dealers)
                {
                    agent.GetComponent<AIController>().PriorObject = _target;
                }

                return;
            }

            int qty = Random.Range(2, _dealers.Count + 1);
            for (int count = 0; count < qty; ++count)
            {
                ActionAgent obj = _dealers[Random.Range(0, _dealers.Count)] as ActionAgent;
                obj.GetComponent<AIController>().PriorObject = _target;
                _dealers.Remove(obj);
            }
        }
    }
}
