using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 무력화(면역). value_1..3 : 면역이 되는 AbilityIndex. 걸린 대상은 그 능력을 받지 않는다.
    /// </summary>
    public class AbilIncapacitation : ABaseAbility
    {
        public AbilIncapacitation(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
            : base(_owner, _ed, _index, _slot, _values, _growth)
        {
        }

        public override void Set()
        {
            foreach (float v in values)
            {
                int id = (int)v;
                if (id > 0)
                {
                    owner.SetIncapacitation(id);
                }
            }
        }

        /// <summary>
        /// 면역으로 막은 능력을 글자로 띄운다.
        /// </summary>
        public static void SetTextFX(Transform _target, AbilityIndex _index)
        {
            if (TextFX.Inst == null || _target == null)
            {
                return;
            }

            TextFX.Inst.SetIncapacitation(_target, _index, true);
        }
    }
}
