/*
 * Keeps the passive skills attached to one agent. On attach, it applies each effect the skill
 * lists to the agent itself, with the agent's own object as the source.
 */
using System.Collections;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 캐릭터의 패시브 스킬. 붙이면 스킬의 이펙트(effect_id_N)를 자기 자신에게 건다.
    /// 이펙트의 발동 조건(맞을 때, 때릴 때 ...)은 ActionController 의 EffectOccurence 가 맡는다.
    /// </summary>
    public class PassiveSkillSystem : InstanceArchive.IInstace
    {
        ActionAgent agent;
        ArrayList attached = new ArrayList();

        public void Init(params object[] _params)
        {
            agent = _params[0] as ActionAgent;
        }

        public bool Contains(AData _skillData)
        {
            return attached.Contains(_skillData);
        }

        public void Attach(AData _skillData)
        {
            // Null or already attached skills are ignored, so attaching a skill twice never
            // applies its effects twice.
            if (_skillData == null || attached.Contains(_skillData))
            {
                return;
            }

            attached.Add(_skillData);

            for (int i = 1; i <= SkillTableKey.count_effect; ++i)
            {
                // Each effect key is the effect id key, the array separator and a number from 1 to
                // count_effect. The first id of 0 ends the list, so ids after a gap are never
                // read.
                int effectID = _skillData.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + i);
                if (effectID == 0)
                {
                    break;
                }

                agent.SetEffect(_skillData, agent.gameObject, effectID);
            }
        }
    }
}
