/*
 * Swaps Stat's global combat formulas for the static methods here once Init runs, and hooks
 * UpdateTotal to the parameter-changed event. Every delegate receives its inputs as an object
 * array and returns a boxed result, so argument order and types must match what Stat passes.
 * UpdateTotal rebuilds one total parameter, or all of them, from the six parameter layers through
 * Total. Damage and pierce results never fall below MinDamage. Init should run once, because each
 * call adds UpdateTotal to the event again.
 */
using UnityEngine;
using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// 전투 공식. Init 하면 Stat 의 전역 계산기(피해, 관통, 치명타, 저항)를 이것으로 바꾼다.
    /// 피해 = (공격력 x 공격 보정 x (1 + 계수) + 기본 피해) x 100 / (100 + 방어력)
    /// </summary>
    public class StatParamCalculrator
    {
        /// <summary>
        /// This is the floor for CalcDamage and CalcPierce; it is public static, so it is shared by
        /// all instances and can be changed at runtime.
        /// </summary>
        public static float MinDamage = 1f;

        public void Init()
        {
            Stat.globalDelegateCalcDmg = CalcDamage;
            Stat.globalDelegateCalcPierce = CalcPierce;
            Stat.globalDelegateCalcCri = CalcCritical;
            Stat.globalDelegateCalcResistRate = CalcResistRate;
            Stat.globalEventOnUpdateParam += UpdateTotal;
        }

        /// <summary>
        /// (Stat, 바뀐 능력치 또는 AllFlags) -> 합계 능력치를 다시 계산한다 (Stat 의 식: 기본, 아이템, 패시브1/2, 효과1/2).
        /// </summary>
        static void UpdateTotal(params object[] _params)
        {
            Stat stat = _params[0] as Stat;
            // _params[1] is unboxed directly, so callers must pass a boxed ElementIndex.
            var index = (Stat.Parameter.ElementIndex)_params[1];
            for (int i = 0; i < Stat.Parameter.Count; i++)
            {
                // AllFlags recomputes every element; any other index rewrites only its own slot,
                // e.g. index 3 rewrites only elements[3].
                if (index == Stat.Parameter.ElementIndex.AllFlags || (int)index == i)
                {
                    stat.TotalParameter.elements[i] = Total(stat.Parameters, (Stat.Parameter.ElementIndex)i);
                }
            }
        }

        /// <summary>
        /// Combines one element across the base, item, passive 1/2 and affect 1/2 layers;
        /// multiplier layers are stored as fractions that are added to 1.
        /// </summary>
        static float Total(Stat.Parameter[] _p, Stat.Parameter.ElementIndex _index)
        {
            int i = (int)_index;
            float b = _p[(int)Stat.Parameter.TypeIndex.Base].elements[i];
            float item = _p[(int)Stat.Parameter.TypeIndex.Item].elements[i];
            float p1 = _p[(int)Stat.Parameter.TypeIndex.Passive1].elements[i];
            float p2 = _p[(int)Stat.Parameter.TypeIndex.Passive2].elements[i];
            float a1 = _p[(int)Stat.Parameter.TypeIndex.Affect1].elements[i];
            float a2 = _p[(int)Stat.Parameter.TypeIndex.Affect2].elements[i];
            switch (_index)
            {
                case Stat.Parameter.ElementIndex.DMG_PHYSICAL:
                case Stat.Parameter.ElementIndex.DMG_MAGIC:
                    // Damage ignores passive 2 and both affect layers; e.g. base 100, item 20 and
                    // passive1 0.1 give 120 x 1.1 = 132.
                    return (b + item) * (1f + p1);
                case Stat.Parameter.ElementIndex.HP_MAX:
                    // Example: base 1000, item 200, p1 0.1, a1 50 and a2 0.2 give (1200 x 1.1 +
                    // 50) x 1.2 = 1644.
                    return ((b + item) * (1f + p1) + a1) * (1f + a2);
                case Stat.Parameter.ElementIndex.RES_PHYSICAL:
                case Stat.Parameter.ElementIndex.RES_MAGIC:
                    // Passive 1 is a flat bonus here and passive 2 multiplies; base 40, item 10,
                    // p1 5, p2 0.1 and no affects give 55 x 1.1 = 60.5.
                    return ((b + item + p1) * (1f + p2) + a1) * (1f + a2);
                case Stat.Parameter.ElementIndex.ATK_SPEED:
                    // Attack speed starts from 1 and ignores the base layer; item 0.2, p1 0.1 and
                    // a1 0 give 1.3.
                    return 1f + item + p1 + a1;
                case Stat.Parameter.ElementIndex.MOVE_SPEED:
                    // Example: base 5, item 0.1, p1 0.1 and a1 -0.5 give 5 x 1.2 x 0.5 = 3.
                    return b * (1f + item + p1) * (1f + a1);
                case Stat.Parameter.ElementIndex.GAUGE_UP:
                    // Gauge gain also starts from 1, but unlike attack speed it adds the base
                    // layer.
                    return 1f + b + item + p1 + a1;
                default:
                    // Every other element is a plain sum of the base, item, passive 1 and affect 1
                    // layers; passive 2 and affect 2 are dropped.
                    return b + item + p1 + a1;
            }
        }

        /// <summary>
        /// (공격자, 공격력, 방어력, 공격 보정, 이펙트 값[]) -> { 최종 피해, 방어 전 피해 }
        /// </summary>
        static object CalcDamage(params object[] _params)
        {
            // _params[0], the attacker, is never read; the other values are unboxed as float, so
            // callers must pass boxed floats rather than ints.
            float atk = (float)_params[1];
            float res = (float)_params[2];
            float adjust = (float)_params[3];
            float[] values = _params[4] as float[];

            // Missing or short effect values default to 0 for both the base damage and the
            // coefficient.
            float baseDmg = values != null && values.Length > 0 ? values[0] : 0f;
            float coef = values != null && values.Length > 1 ? values[1] : 0f;

            // An adjust of 0 or less counts as 1; e.g. atk 200, adjust 1.5, coef 0.2 and base 40
            // give 200 x 1.5 x 1.2 + 40 = 400.
            float raw = atk * (adjust > 0f ? adjust : 1f) * (1f + coef) + baseDmg;
            // Negative defense counts as 0; with res 100, the raw 400 becomes 400 x 100 / 200 =
            // 200.
            float result = raw * 100f / (100f + Mathf.Max(0f, res));

            // Index 0 holds the damage after defense and index 1 the raw damage; both are raised
            // to at least MinDamage.
            return new object[] { Mathf.Max(MinDamage, result), Mathf.Max(MinDamage, raw) };
        }

        /// <summary>
        /// (방어 전 피해) -> 관통 피해 (방어 무시)
        /// </summary>
        static object CalcPierce(params object[] _params)
        {
            // Pierce passes the pre-defense damage through unchanged, subject only to the
            // MinDamage floor.
            return Mathf.Max(MinDamage, (float)_params[0]);
        }

        /// <summary>
        /// (피해, 치명타 피해 배율) -> 치명타 피해
        /// </summary>
        static object CalcCritical(params object[] _params)
        {
            float dmg = (float)_params[0];
            float criDmg = (float)_params[1];
            // No MinDamage floor applies here, and a negative multiplier counts as 0; e.g. 200
            // with 0.5 gives 300.
            return dmg * (1f + Mathf.Max(0f, criDmg));
        }

        /// <summary>
        /// (저항값) -> 저항 확률 (0~1)
        /// </summary>
        static object CalcResistRate(params object[] _params)
        {
            float res = (float)_params[0];
            // This uses the same 100 + res curve as damage: res 100 gives 0.5 and res 300 gives
            // 0.75, while negative res gives a negative ratio that Clamp01 turns into 0.
            return Mathf.Clamp01(res / (100f + Mathf.Max(0f, res)));
        }
    }
}
