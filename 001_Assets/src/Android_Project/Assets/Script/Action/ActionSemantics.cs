/*
 * Supplies game-specific answers to the action framework: most members read skill, skill effect or
 * character table values, or return fixed animation names, fade times and tuning constants.
 * Array-valued table columns are addressed by joining the key, Define.String.ArraySep and an
 * index. The largest piece, GetURPos, chooses where an AI agent should move for a skill, using the
 * usable-range helpers, a 20-unit search for teammates and the terrain check to pick an approach,
 * flank or retreat point.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class ActionSemantics : AActionSemantics
    {
        public override AData GetSkillTableData(int _id)
        {
            return GameDataRepository.Inst.GetSkillTableData(_id);
        }
        public override AData GetEffectTableData(int _id)
        {
            return GameDataRepository.Inst.GetSkillEffectTableData(_id);
        }
        public override float GetGoActionSpeed()
        {
            return Define.Value.GoActionSpeed;
        }
        public override void TweenGoAction(AActionAgent _agent, Vector3 _pos)
        {
            // Tweens the agent with iTween at the go-action speed, easing in and out on a quartic
            // curve.
            iTween.MoveTo(_agent.gameObject, iTween.Hash("speed", GetGoActionSpeed(), "position", _pos, "easetype", iTween.EaseType.easeInOutQuart));
        }

        public override int GetEffectTableDataID(AData _std, int _index)
        {
            // Effect columns are numbered; e.g. index 2 reads the key followed by the separator
            // and 2.
            return _std.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + _index);
        }
        public override int GetEffectTiming(AData _std, int _index)
        {
            return _std.GetValueInt(SkillTableKey.effect_timing + Define.String.ArraySep + _index);
        }
        public override int GetNumEffectTableDatas()
        {
            return SkillTableKey.count_effect;
        }
        public override float GetDefaultDownTime()
        {
            return Define.Value.DownTime;
        }
        public override float GetDownResist(object _td)
        {
            return (_td as AData).GetValueSingle(CharacterTableKey.base_down_resist);
        }
        public override IEffectData CreateEffectData(AActionAgent _agent, AData _std, AData _etd)
        {
            // The hit effect info is looked up by the effect table's effect key; the second
            // overload receives it ready-made.
            EffectData.HitEffectInfo hit_effect_info = GlobalHitEffectInfos.Inst.Get(_etd.GetValue(SkillEffectKey.effect_key));
            EffectData effectData = new EffectData(_agent, _std, _etd, hit_effect_info);
            return effectData;
        }
        public override IEffectData CreateEffectData(AActionAgent _agent, AData _std, AData _etd, IHitEffectInfo _hei)
        {
            EffectData effectData = new EffectData(_agent, _std, _etd, _hei as EffectData.HitEffectInfo);
            return effectData;
        }
        public override EffectOccurType GetOccurType(AData _td)
        {
            return (EffectOccurType)SkillTable.GetOccurTypeIndex(_td);
        }
        public override float GetDownRate(AData _std)
        {
            return _std.GetValueSingle(SkillTableKey.down);
        }

        Vector3 GetBackPos(AActionAgent _agent, AActionAgent _target, float _min)
        {
            // Three candidates at distance _min: straight back past the agent away from the
            // target, then the target's right side, then its left; the first that passes
            // CheckTerrain wins, otherwise the target's own position is returned.
            Vector3 pos = _agent.transform.position + (_agent.transform.position - _target.transform.position).normalized * _min;
            if(CheckTerrain(pos)) return pos;
            pos = _target.transform.position + _target.transform.right.normalized * _min;
            if(CheckTerrain(pos)) return pos;
            pos = _target.transform.position - _target.transform.right.normalized * _min;
            if(CheckTerrain(pos)) return pos;
            return _target.transform.position; // 그래도 없다면.. 플레이어 찾아가야한다. 
        }
        Vector3 GetTargetPos(AActionAgent _agent, AActionAgent _target, IAI4UsableRange _ur)
        {
            // The point lies one combined radius of agent and target from the target's centre.
            float my_distance = _ur.GetMyRaidus() + _ur.GetTargetRadius();
            // Random.Range with ints excludes the upper bound, so dir is 0, 1 or 2: in front of,
            // right of or left of the target.
            int dir = Random.Range(0, 3);
            if(dir==0)
            {
                return _target.transform.position + _target.transform.forward * my_distance;
            }
            else if(dir==1)
            {
                return _target.transform.position + _target.transform.right * my_distance;
            }
            else
            {
                return _target.transform.position - _target.transform.right * my_distance;
            }
        }
        public override Vector3 GetURPos(IAI4UsableRange _ur)
        {
            AActionAgent agent = _ur.GetMySelf();
            AActionAgent targetAgent = _ur.GetTarget();

            // The value from GetUsableRangeMax is stored as min_skill_range; beyond it the agent
            // simply moves next to the target.
            float min_skill_range = GetUsableRangeMax(agent, _ur.GetSkillData());
            if(_ur.GetTargetDistance() > min_skill_range)
                return GetTargetPos(agent, targetAgent, _ur);

            // max_skill_range holds the usable-range minimum, used below as the keep-going
            // threshold and the retreat distance.
            float max_skill_range = GetUsableRangeMin(agent, _ur.GetSkillData());

            Vector3 agentVelocity = agent.Motor.Velocity;

            // 움직이고 있고, 현재 위치한 곳 주변에 누가 있으면, 거기로 갈려고 한다.
            if(agentVelocity.magnitude>0.5f) 
            {
                // A moving agent whose current destination is farther from the target than that
                // range keeps heading to its destination.
                Vector3 destVec = agent.Motor.CurDestination - targetAgent.transform.position;
                if(destVec.magnitude > max_skill_range )
                {
                    return agent.Motor.CurDestination; // 하려던 곳으로 간다.
                }
            }
            // 주변에 다른 팀원이 있는가?
            Collider[] near_cols = Physics.OverlapSphere (agent.transform.position, 20.0f,  Identifier.Instance.GetFriendLayerMask(agent.gameObject.layer));
            // Teammates found within 20 units are kept unless their character usable-range minimum
            // equals CUR_MinType2.
            ArrayList cols = new ArrayList();
            foreach(Collider col in near_cols)
            {
                ActionAgent aa = ActionAgent.Get(col.gameObject);
                if(CharacterTable.GetUsableRangeMin(aa)==Define.Value.CUR_MinType2) continue;
                cols.Add(col);
            }
            if(cols.Count==0) // 주변에 있는 팀원이 없다면, 뒤로 빠진다.
            {
                return GetBackPos(agent, targetAgent, max_skill_range);
            }

            // 팀원들의 평균 위치
            Vector3 avgPos = new Vector3();
            foreach(Collider col in cols)
            {
                avgPos += col.transform.position;
            }
            // cols is non-empty here, so the division is by at least 1.
            avgPos /= cols.Count;

            // 중간에 끼어 있으므로.. 뒤로 빠진다. 그런데 끼어 있는 게 하나인지는 고려하지 않는다.
            if((avgPos - agent.transform.position).magnitude < Define.Value.CUR_MaxType2) 
            {
                return GetBackPos(agent, targetAgent, max_skill_range);
            }
            // With two or more teammates, type 0 moves to their average; with one teammate it is
            // redrawn as 0 or 1, and a redrawn 0 falls through to the last branch below.
            int type = Random.Range(0, 3);
            if(type==0)
            {
                if(cols.Count > 1) // 둘 이상. 팀으로 함께 때려 부순다.
                {
                    return avgPos; 
                }
                else // 여기로 옴. 한명 있을 경우 팀으로 모이거나, 측면으로 협공.
                {
                    type = Random.Range(0, 2);
                }
            }


            Vector3 dir = (agent.transform.position - avgPos).normalized; // avg >> agent
            dir = Vector3.Cross(dir, Vector3.up); // 타겟에 수직.

            // 타겟과 팀원들의 평균위치를 이용해서 타겟에 수직인 방향을 구한뒤, 그 방향으로 일정 거리 간 위치를 구한다.
            if(type==1) // 차로 돌아감.
            {
                // dir is horizontal and perpendicular to the line from the teammates' average to
                // the agent, so the two results lie CUR_MaxType2 to either side of that average;
                // e.g. with the agent due north of the average, type 1 gives the point to the west
                // and the other branch the point to the east.
                return avgPos + dir * Define.Value.CUR_MaxType2;
            }
            else // 경로로 돌아감.
            {
                return avgPos - dir * Define.Value.CUR_MaxType2;
            }
        }

        public override float GetUsableRangeMin(AActionAgent _agent, AData _skillTableData)
        {
            ActionAgent agent = _agent as ActionAgent;

            float uar_min = _skillTableData.GetValueSingle(SkillTableKey.usable_range_min);
            // A zero in the skill table means unset, so the character table's range is used;
            // GetUsableRangeMax follows the same rule.
            if(uar_min==0.0f)
                uar_min = CharacterTable.GetUsableRangeMin(agent);

            return uar_min;
        }
        public override float GetUsableRangeMax(AActionAgent _agent, AData _skillTableData)
        {
            float uar_max = _skillTableData.GetValueSingle(SkillTableKey.usable_range_max);
            if(uar_max==0.0f)
                uar_max = CharacterTable.GetUsableRangeMax(_agent as ActionAgent);

            return uar_max;
        }
        public override float GetComboUsableRangeMax(AActionAgent _agent, int _comboCount)
        {
            int comboSkillID = (_agent as ActionAgent).TableData.GetValueInt(CharacterTableKey.combo_id
                                + Define.String.ArraySep + _comboCount);
            // Every combo step must map to a positive skill id in the character's numbered combo
            // columns.
            Util.CheckCondition(comboSkillID > 0);
            AData skillData = GameDataRepository.Inst.GetSkillTableData(comboSkillID);
            return GetUsableRangeMax(_agent, skillData);
        }

        public override float GetSkillOccurTypeValue(AData _std) // n type
        {
            return _std.GetValueSingle(SkillTableKey.occur_type_value);
        }
        public override bool IsPassiveSkill(AData _std)
        {
            // use_type 2 marks a passive skill.
            return _std.GetValueInt(SkillTableKey.use_type) == 2;
        }
        public override int GetSkillID(AData _std)
        {
            return _std.GetValueInt(SkillTableKey.act_id);
        }
        public override int GetSkillCooltimeID(AData _std)
        {
            return _std.GetValueInt(SkillTableKey.group_cool_time_id);
        }
        public override float GetSkillCooltime(AData _std)
        {
            return _std.GetValueSingle(SkillTableKey.group_cool_time);
        }
        public override string GetSkillAnimName(AData _std)
        {
            return _std.GetValue(SkillTableKey.animation_name);
        }
        // skill animation은 blend transition을 사용하지 않는다. 
        public override float GetSkillAnimFadeTime(AData _std)
        {
            return 0.0f;
        }
        public override float GetSkillAnimDelay(AData _std)
        {
            return _std.GetValueSingle(SkillTableKey.predelay);
        }
        public override bool IsSkillSuperArmor(AData _std)
        {
            return _std.GetValueInt(SkillTableKey.super_armor) > 0;
        }
        public override bool IsNormalAttack(AData _std)
        {
            // No skill is treated as a normal attack here.
            return false;
        }


        // effect
        public override bool IsOccurHit(AData _effectTable)
        {
            return _effectTable.GetValueInt(SkillEffectKey.occur_hit) > 0;
        }
        public override int GetMaxSkillEffect()
        {
            return SkillTableKey.count_effect;
        }
        public override int GetSkillEffectID(AData _skillTable, int _effectIndex) // effect index starts with 0
        {
            return _skillTable.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + _effectIndex);
        }
        public override float GetSkillEffectProb(AData _skillTable, int _effectIndex)
        {
            // Per-effect probability, read from the effect_control column at the same index as the
            // effect id.
            return _skillTable.GetValueSingle(SkillTableKey.effect_control + Define.String.ArraySep + _effectIndex);
        }

        public override string GetDamagedAnimName()
        {
            return Define.AnimName.Damaged;
        }
        public override float GetDamagedFadeTime()
        {
            return 0.0f;
        }

        public override string GetDeathAnimName()
        {
            return Define.AnimName.Death;
        }
        public override float GetDeathFadeTime()
        {
            // Death fades over 0.3 s, while idle and move use 0.1 s and damaged uses 0.
            return 0.3f;
        }

        public override string GetIdleAnimName()
        {
            return Define.AnimName.Idle;
        }
        public override float GetIdleFadeTime()
        {
            return 0.1f;
        }

        public override string GetMoveAnimName()
        {
            return Define.AnimName.Run;
        }
        public override float GetMoveFadeTime()
        {
            return 0.1f;
        }

        public override string GetDownStartAnimName()
        {
            return Define.AnimName.DownStart;
        }
        public override string GetDownAnimName()
        {
            return Define.AnimName.Down;
        }
        public override string GetDownEndAnimName()
        {
            return Define.AnimName.DownEnd;
        }
        public override float GetDownTime()
        {
            return Define.Value.DownTime;
        }

        public override bool CheckTerrain(Vector3 _pos)
        {
            return Utility.CheckTerrain(_pos);
        }
        public override bool CheckCollider(Vector3 _pos)
        {
            // Any collider with a CollisionWall component within 1 unit counts as blocked; the
            // sphere tests all layers.
            Collider[] cols = Physics.OverlapSphere (_pos, 1.0f);
            foreach(Collider col in cols)
            {
                if( col.GetComponent<CollisionWall>() != null )
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Aggro tuning values are passed straight through from Define.Value.
        /// </summary>
        public override float GetAggroOnHeal()
        {
            return Define.Value.AggroOnHeal;
        }
        public override float GetAggroOnDamage()
        {
            return Define.Value.AggroOnDamage;
        }
        public override float GetAggroDecTime()
        {
            return Define.Value.AggroDecTime;
        }
        public override float GetAggroOnDec()
        {
            return Define.Value.AggroOnDec;
        }
        public override float GetAggroBoundary()
        {
            return Define.Value.AggroBoundary;
        }
        public override float GetAggroAwakeCheckInterval()
        {
            return Define.Value.AggroAwakeCheckInterval;
        }
    }
}
