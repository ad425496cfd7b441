/*
 * Builds and owns the player's hero for a stage. Reset places the hero at a spawn point,
 * rebuilding it from the selected party unless the content keeps the party between fights.
 * CreatePlayer picks the hero servant, spawns it, hands the other party members to
 * References.Inst.summoner, and creates the AutoDevilTrigger gauge. Input handlers for the hero
 * portrait and the skill buttons are ignored once SetGameEnd has been called. Static helpers read
 * the live party through Summoner and apply item team buffs, recording each buff instance per
 * agent in a shared static table so it can be released later.
 */
using UnityEngine;
using System.Collections;

using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 플레이어(소환사)의 영웅.
    /// 스테이지 시작점에서 파티의 영웅을 만들고(Reset), 영웅의 궁극기 게이지(DevilTrigger),
    /// 스킬 버튼, 게임 종료 상태를 맡는다. 파수병은 같은 오브젝트의 Summoner 가 부른다.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [System.Serializable]
        public class Data
        {
            public float creatureSight;     // 소환한 파수병의 시야 (0 이면 캐릭터 테이블 값)
            public float heroSight;         // 영웅의 시야 (0 이면 캐릭터 테이블 값)
        }

        public Data data = new Data();

        /// <summary>
        /// 영웅을 따라가는 카메라. (없으면 따라가지 않는다)
        /// </summary>
        public FollowTargetCamera ftc;

        /// <summary>
        /// 영웅을 넣을 부모. (없으면 이 오브젝트)
        /// </summary>
        public Transform parent;

        public UISprite devilGauge;             // 영웅 궁극기 게이지
        public UISprite devilGaugeFull;
        public Transform devilEffectPos;        // 게이지가 찼을 때 FX 위치
        public GameObject[] activeSkills;       // 액티브 스킬 버튼들

        GameObject playerGameObject;
        ActionAgent agent;
        /// <summary>
        /// Created in CreatePlayer; cleared in DestroyPlayer and OnDestroy so its event hooks on
        /// the agent are removed.
        /// </summary>
        AutoDevilTrigger devilTrigger;
        bool gameEnd;

        // 팀 버프 : 버프를 받은 에이전트 -> 효과 인스턴스 목록.
        static Hashtable teamBuffs = new Hashtable();

        public GameObject PlayerGameObject
        {
            get { return playerGameObject; }
        }

        public ActionAgent Agent
        {
            get { return agent; }
        }

        public AutoDevilTrigger _DevilTrigger
        {
            get { return devilTrigger; }
        }

        /// <summary>
        /// 사용자가 직접 싸우는 컨텐츠(무한 던전 등). 영웅이 죽어도 바로 게임 오버가 아니다.
        /// </summary>
        public bool ManumalContent { get; set; }

        public bool GameEnd
        {
            get { return gameEnd; }
        }

        /// <summary>
        /// Sets the flag that OnClickDevilTrigger, OnSkill and CheckValidAllyUltimateSkill check,
        /// then turns off the AI of every live party member.
        /// </summary>
        public void SetGameEnd()
        {
            gameEnd = true;

            if (playerGameObject == null)
            {
                return;     // 영웅이 없으면 (결투장: 양 팀은 ArenaLauncher 의 것) 멈출 파티도 없다
            }

            foreach (ActionAgent member in GetPartyAgents())
            {
                AIController ai = member.GetComponent<AIController>();
                if (ai != null)
                {
                    ai.SetEnabled(false);
                }
            }
        }

        /// <summary>
        /// 영웅을 _sp 위치에 세운다. 없으면 선택한 파티의 영웅으로 만든다.
        /// </summary>
        public void Reset(Transform _sp)
        {
            gameEnd = false;

            // 새 전투 (무한 던전처럼 이어 싸우는 컨텐츠가 아니면): 지난 전투의 파티(체력, 구성)를 버리고 고른 파티로 다시 만든다
            if (playerGameObject != null && !ManumalContent)
            {
                // Destroys the hero before clearing the summoner, so both the hero and the
                // summoned members are rebuilt from the selected party.
                DestroyPlayer();
                References.Inst.summoner.Clear();
            }

            // In ManumalContent an existing hero is kept (with its current state) and only moved
            // to the new spawn point.
            if (playerGameObject == null)
            {
                CreatePlayer();
            }

            if (playerGameObject == null || _sp == null)
            {
                return;
            }

            // The outermost wrapper is moved, not the agent itself, so whatever surrounds the hero
            // moves with it.
            Transform root = GetRoot();
            root.position = _sp.position;
            root.rotation = _sp.rotation;

            if (agent != null)
            {
                // Stops any movement and resets the action state so nothing carries over from the
                // previous position.
                agent.Motor.Stop();
                agent.InitActionState();
            }

            if (ftc != null)
            {
                ftc.target = playerGameObject.transform;
            }

            // 전투 입력: 영웅을 고르고 초상화와 클래스 명령을 갱신한다
            NewBattleInputSystem.Init();
        }

        /// <summary>
        /// 영웅의 맨 위 오브젝트. (영웅을 감싼 오브젝트가 있으면 그것)
        /// </summary>
        Transform GetRoot()
        {
            // Example: if the agent sits directly under this object or under `parent`, the agent's
            // own transform is returned. If it sits under some other object W, then W is returned.
            Transform t = playerGameObject.transform;
            Transform p = t.parent;
            if (p != null && p != transform && p != parent)
            {
                return p;
            }
            return t;
        }

        /// <summary>
        /// Returns the first Hero-type servant in the selected party. If there is none, it returns
        /// the first non-null servant. It returns null when there is no gamer data or the party is
        /// empty, and then CreatePlayer makes no hero.
        /// </summary>
        Servant GetHeroServant()
        {
            if (References._GamerData == null)
            {
                return null;
            }

            Servant first = null;
            foreach (Servant sv in References._GamerData.GetParty(References._GamerData.selectPartyID))
            {
                if (sv == null)
                {
                    continue;
                }
                if (first == null)
                {
                    first = sv;
                }
                if (sv.characterType == (int)CharacterType.Hero)
                {
                    return sv;
                }
            }
            return first;
        }

        void CreatePlayer()
        {
            Servant hero = GetHeroServant();
            if (hero == null)
            {
                return;
            }

            // Spawns under `parent`, or under this object when `parent` is not set.
            agent = ActionAgentHelper.Spawn<HeroAIController>(hero, parent != null ? parent : transform, true, 0);
            if (agent == null)
            {
                return;
            }

            playerGameObject = agent.gameObject;
            agent.PC = true;
            // Registers the hero as the global owner agent for other code that reads
            // References.Inst.owner.
            References.Inst.owner = agent;
            agent.SetPassiveSkills();

            HeroAIController ai = agent.GetComponent<HeroAIController>();
            if (ai != null && data.heroSight > 0f)
            {
                ai.SightRange = data.heroSight;
            }

            // 파티의 수호자들은 영웅 곁에 소환된다 (초상화와 궁극기 게이지)
            ArrayList ids = new ArrayList();
            ArrayList lvs = new ArrayList();
            // Every party member other than the hero goes to the summoner. ids and lvs are filled
            // together, so index i in both lists describes the same servant.
            foreach (Servant sv in References._GamerData.GetParty(References._GamerData.selectPartyID))
            {
                if (sv != null && sv != hero)
                {
                    ids.Add(sv.tableID);
                    lvs.Add(sv.level);
                }
            }
            References.Inst.summoner.Init((int[])ids.ToArray(typeof(int)), (int[])lvs.ToArray(typeof(int)), hero.grade);

            devilTrigger = new AutoDevilTrigger();
            // disable is true when auto battle is off. In that case OnClickDevilTrigger is the
            // path that fires the ultimate.
            devilTrigger.disable = !App2DButtonFunction.Auto;
            // With a gauge sprite, the sprites and the effect position are passed to Init as UI
            // parameters. Otherwise the trigger runs with an empty parameter list.
            if (devilGauge != null)
            {
                devilTrigger.Init(agent, devilGauge, devilGaugeFull, devilEffectPos);
            }
            else
            {
                devilTrigger.Init(agent);
            }
        }

        /// <summary>
        /// Clears the gauge first so it unhooks from the agent before the agent is destroyed. The
        /// whole root, including any wrapper, is destroyed.
        /// </summary>
        public void DestroyPlayer()
        {
            if (devilTrigger != null)
            {
                devilTrigger.Clear();
                devilTrigger = null;
            }

            if (playerGameObject != null)
            {
                Object.Destroy(GetRoot().gameObject);
            }

            // The fields are nulled even when there was no object, so the next Reset calls
            // CreatePlayer.
            playerGameObject = null;
            agent = null;
        }

        /// <summary>
        /// 영웅 초상화를 눌렀을 때 : 게이지가 가득 찼으면 궁극기(마인화).
        /// 자동 전투 중에는 게이지가 찰 때 AutoDevilTrigger 가 쓴다 (여기서 또 쓰면 같은 궁극기가 두 번 걸린다).
        /// </summary>
        public void OnClickDevilTrigger()
        {
            if (gameEnd || agent == null || devilTrigger == null)
            {
                return;
            }

            // The manual trigger works only when the gauge is full, the hero is not already in
            // devil form, and auto battle is off. When auto battle is on, AutoDevilTrigger fires
            // the ultimate itself.
            if (!devilTrigger.FullGauge || devilTrigger.Devil || !devilTrigger.disable)
            {
                return;
            }

            if (!CheckValidAllyUltimateSkill(agent))
            {
                return;
            }

            // Devil form is set only when SetAction returns an action.
            if (devilTrigger.SetAction() != null)
            {
                devilTrigger.SetDevil();
            }

            // The AI is forced into its action state whether or not SetAction produced an action.
            AIController ai = agent.GetComponent<AIController>();
            if (ai != null)
            {
                ai.ForceActionState();
            }
        }

        /// <summary>
        /// 스킬 버튼 : _index 번째 액티브 스킬을 지금 대상에게 쓴다.
        /// </summary>
        public void OnSkill(int _index)
        {
            // Ignored after game end, when there is no hero, or while the hero cannot act.
            if (gameEnd || agent == null || !agent.IsActable())
            {
                return;
            }

            AIController ai = agent.GetComponent<AIController>();
            // With an AI, the skill is queued through it against the agent resolved from the
            // hero's current Target, which may be null.
            if (ai != null)
            {
                ActionAgent target = agent.Target != null ? ActionAgent.Get(agent.Target) : null;
                ai.ForceActiveSkill(target, _index);
                return;
            }

            // Without an AI, the skill at that index is played directly. A missing skill does
            // nothing.
            AData skill = CharacterTable.GetActiveSkill(agent.TableData, _index);
            if (skill != null)
            {
                agent.GetAC().Play(skill);
            }
        }

        /// <summary>
        /// Shows or hides every non-null skill button; null entries are skipped.
        /// </summary>
        public void ActiveSkillsSetAcive(bool _active)
        {
            if (activeSkills == null)
            {
                return;
            }

            foreach (GameObject go in activeSkills)
            {
                if (go != null)
                {
                    go.SetActive(_active);
                }
            }
        }

        #region Statics
        /// <summary>
        /// 살아 있는 파티원(영웅 + 파수병)의 ActionAgent.
        /// </summary>
        public static ArrayList GetPartyAgents()
        {
            return Summoner.GetParty();
        }

        public static ArrayList GetPartyGameObjects()
        {
            ArrayList list = new ArrayList();
            foreach (ActionAgent member in GetPartyAgents())
            {
                list.Add(member.gameObject);
            }
            return list;
        }

        /// <summary>
        /// 궁극기를 쓸 수 있는 상태인지.
        /// </summary>
        public static bool CheckValidAllyUltimateSkill(ActionAgent _agent)
        {
            // Checks run in this order: the agent exists, can act and is in a state that allows an
            // action, has an ultimate skill in its character table, and the global player
            // controller has not ended the game.
            if (_agent == null || _agent.gameObject == null)
            {
                return false;
            }

            if (!_agent.IsActable() || !_agent.CheckStateForAction())
            {
                return false;
            }

            if (CharacterTable.GetUltimateSkill(_agent.TableData) == null)
            {
                return false;
            }

            if (References.Inst != null && References.Inst.pc != null && References.Inst.pc.GameEnd)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 파티원들이 장착한 아이템의 팀 버프(team_buff_effect)를 파티 전원에게 건다.
        /// </summary>
        public static void CheckSetTeamBuff(ArrayList _party)
        {
            // Releases earlier buffs first, so calling this again for the same party does not
            // stack them. Example: if two members each wear an item with a team buff effect, every
            // actable member gets two effect instances, and the table holds a list of two entries
            // for that member.
            ReleaseTeamBuff(_party);

            foreach (ActionAgent owner in _party)
            {
                if (owner == null || owner._Servant == null || owner._Servant.servantSlot == null)
                {
                    continue;
                }

                foreach (ServantSlot slot in owner._Servant.servantSlot)
                {
                    if (slot == null || !slot.IsEquiped())
                    {
                        continue;
                    }

                    AData itemTD = GameDataRepository.Inst.GetItemTableData(slot.tableID);
                    if (itemTD == null)
                    {
                        continue;
                    }

                    int effectID = itemTD.GetValueInt(ItemTableKey.team_buff_effect);
                    if (effectID <= 0)
                    {
                        continue;
                    }

                    foreach (ActionAgent member in _party)
                    {
                        // Members that cannot act receive no team buff and get no entry in the
                        // table.
                        if (member == null || !member.IsActable())
                        {
                            continue;
                        }

                        BaseEffectInstance bei = ActionAgent.SetAbilities(member, effectID);
                        if (bei == null)
                        {
                            continue;
                        }

                        // The table is keyed by agent and holds every instance applied to that
                        // agent, so ReleaseTeamBuff can undo exactly those instances.
                        ArrayList list = teamBuffs[member] as ArrayList;
                        if (list == null)
                        {
                            teamBuffs[member] = list = new ArrayList();
                        }
                        list.Add(bei);
                    }
                }
            }
        }

        /// <summary>
        /// CheckSetTeamBuff 로 건 팀 버프를 푼다.
        /// </summary>
        public static void ReleaseTeamBuff(ArrayList _party)
        {
            // Only agents in the given party are released. Entries for agents not in the list stay
            // in the table.
            foreach (ActionAgent member in _party)
            {
                if (member == null)
                {
                    continue;
                }

                ArrayList list = teamBuffs[member] as ArrayList;
                if (list == null)
                {
                    continue;
                }

                // If the member's gameObject is null, the instances are not released, but the
                // entry is still removed below.
                if (member.gameObject != null)
                {
                    foreach (BaseEffectInstance bei in list)
                    {
                        member.ReleaseAbilities(bei);
                    }
                }
                teamBuffs.Remove(member);
            }
        }
        #endregion

        /// <summary>
        /// Unhooks the gauge from the agent's events when this controller is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (devilTrigger != null)
            {
                devilTrigger.Clear();
            }
        }
    }
}
