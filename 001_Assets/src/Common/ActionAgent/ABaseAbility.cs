using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// 스킬 이펙트가 대상(owner)에게 거는 능력 하나. (Table_SkillEffect 의 index_N / value_N_1..3)
    /// Set : 걸 때, Reset : 반복 이펙트의 틱마다 / 같은 이펙트로 갱신될 때, Release : 풀 때.
    /// </summary>
    public abstract class ABaseAbility : IAbility
    {
        public readonly ActionAgent owner;      // 능력이 걸리는 대상
        public readonly EffectData ed;          // 건 이펙트
        public readonly AbilityIndex index;
        public readonly int slot;               // 이펙트 안의 순번 (1 부터)
        public readonly float[] values;         // value_N_1..3 (성장치 반영)

        protected ABaseAbility(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
        {
            owner = _owner;
            ed = _ed;
            index = _index;
            slot = _slot;
            values = (float[])_values.Clone();
            if (values.Length > 0)
            {
                values[0] += _growth;
            }
        }

        protected Stat OwnerStat
        {
            get { return owner._Stat as Stat; }
        }

        /// <summary>
        /// 일정 시간 동안 유지되는 이펙트인지. (아니면 한 번 적용하고 끝)
        /// </summary>
        protected bool IsLasting
        {
            get { return ed != null && ed.GetTic() > 0f && ed.GetRepeat() <= 1; }
        }

        public abstract void Set();

        public virtual void Reset()
        {
        }

        public virtual void Release()
        {
        }
    }
}
