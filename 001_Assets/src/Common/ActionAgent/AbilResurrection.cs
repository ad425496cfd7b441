/*
 * Revives a dead owner. It restores HP as a fraction of max HP, returns the controller from the
 * down state to idle movement, spawns the revival FX and turns the AI back on.
 */
using Fensanix;

namespace Torvaria
{
    /// <summary>
    /// 부활. 죽은 대상에게만 걸린다 (EffectData.GetValidTargets).
    /// value_1 : 되살아날 때의 HP 비율 (0 이면 절반).
    /// </summary>
    public class AbilResurrection : ABaseAbility
    {
        public AbilResurrection(ActionAgent _owner, EffectData _ed, AbilityIndex _index, int _slot, float[] _values, float _growth)
            : base(_owner, _ed, _index, _slot, _values, _growth)
        {
        }

        public override void Set()
        {
            Stat stat = OwnerStat;
            // Only an owner at zero or less HP is revived; a living owner is left untouched.
            if (stat == null || stat.HP > 0f || owner.gameObject == null)
            {
                return;
            }

            // Rates above 1 are read as percent: a value of 30 gives 0.3, so with HPMax 1000
            // InitHP gets 300, while a value of 0 gives 500. The value already includes growth
            // from the base constructor.
            float rate = values[0] > 0f ? values[0] : 0.5f;
            if (rate > 1f)
            {
                rate *= 0.01f;
            }
            stat.InitHP(stat.HPMax * rate);

            StartIdleAnim(owner.GetAC() as ActionController);
            Util.InstantiateResource(Define.EffectPath.Common_Ability_Revival, owner.transform);

            AIController ai = owner.GetComponent<AIController>();
            if (ai != null)
            {
                // Agents without an AIController still get their HP and animation back.
                ai.SetEnabled(true);
            }
        }

        /// <summary>
        /// 죽는 동작을 끝내고 서 있는 동작으로 돌린다.
        /// </summary>
        public static void StartIdleAnim(ActionController _controller)
        {
            if (_controller == null)
            {
                return;
            }

            _controller.InitDownState();
            _controller.Stop();
            _controller.SetDefaultMovingAnimation();
            _controller.EnableMovingAnimation(true);
        }
    }
}
