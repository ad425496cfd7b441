/*
 * Shows a list of stat rows, one per StatType by default, each an Info holding a root object and
 * labels. Each Init hides every row, reads each stat from a float array indexed by
 * Stat.Parameter.ElementIndex, and passes it to Set. Set finds the first row with the matching
 * type by linear search and shows or hides it. The two-array Init truncates base and bonus values
 * to int and shows the bonus in parentheses; the one-array Init shows the raw float. A row with
 * nothing to show stays hidden.
 */
namespace Torvaria
{
    using System;
    using UnityEngine;

    public class ItemStatUI : MonoBehaviour
    {
        /// <summary>
        /// The default rows follow the enum order, and the Unity inspector can replace this array.
        /// The constructor sets only the type, so root and both labels must be assigned there.
        /// Lookups stop at the first matching type, so a later row with the same type is never
        /// updated.
        /// </summary>
        public Info[] elements = new Info[]
        {
            new Info(StatType.DMG_PHYSICAL),
            new Info(StatType.DMG_MAGIC),
            new Info(StatType.RES_PHYSICAL),
            new Info(StatType.RES_MAGIC),
            new Info(StatType.HP_MAX),
            new Info(StatType.ATK_SPEED),
            new Info(StatType.MOVE_SPEED),
            new Info(StatType.CRI_RATE),
            new Info(StatType.CRI_DMG),
            new Info(StatType.RES_COLD),
            new Info(StatType.RES_FIRE),
            new Info(StatType.RES_ELEC),
            new Info(StatType.RES_SLOW),
            new Info(StatType.RES_STUN),
            new Info(StatType.GAUGE_UP),
            new Info(StatType.HP_RESTORE),
            new Info(StatType.PIERCE_RATE),
            new Info(StatType.GAUGE_RESTORE),
            new Info(StatType.EVASION),
            new Info(StatType.HIT),
            new Info(StatType.DODGE),
        };

        /// <summary>
        /// Both Init overloads call this first, so a row whose type no Set call matches stays
        /// hidden.
        /// </summary>
        public void HideAll()
        {
            Info[] elements = this.elements;
            for (int i = 0; i < elements.Length; i++)
            {
                Info info = elements[i];
                info.root.SetActive(false);
            }
        }

        /// <summary>
        /// Hides only the first row of this type and does nothing if no row matches.
        /// </summary>
        public void Hide(StatType _type)
        {
            Info[] elements = this.elements;
            for (int i = 0; i < elements.Length; i++)
            {
                Info info = elements[i];
                if (info.type != _type)
                {
                    continue;
                }
                info.root.SetActive(false);
                break;
            }
        }

        /// <summary>
        /// Shows the raw float on the first row of this type; a type with no row is ignored.
        /// </summary>
        public void Set(StatType _type, float _value)
        {
            Info[] elements = this.elements;
            for (int i = 0; i < elements.Length; i++)
            {
                Info info = elements[i];
                if (info.type != _type)
                {
                    continue;
                }
                info.Set(_value);
                break;
            }
        }

        /// <summary>
        /// The casts truncate toward zero before the int overload runs: 12.9 becomes 12, and -0.5
        /// becomes 0.
        /// </summary>
        public void Set(StatType _type, float _value, float _plus)
        {
            this.Set(_type, (int)_value, (int)_plus);
        }

        /// <summary>
        /// Updates only the first matching row; the Info.Set it calls decides whether the row is
        /// shown.
        /// </summary>
        public void Set(StatType _type, int _value, int _plus)
        {
            Info[] elements = this.elements;
            for (int i = 0; i < elements.Length; i++)
            {
                Info info = elements[i];
                if (info.type != _type)
                {
                    continue;
                }
                info.Set(_value, _plus);
                break;
            }
        }

        /// <summary>
        /// GetElement indexes both arrays directly, so each array must reach the highest
        /// ElementIndex used, and a null array throws. For example, HP_MAX with value 150.7 and
        /// plus 20.2 shows "150" and "(+20)". Value 0.4 with plus 0.3 truncates to 0 and 0, so the
        /// row stays hidden.
        /// </summary>
        public void Init(float[] _value, float[] _plus)
        {
            this.HideAll();
            float hpMax = this.GetElement(_value, Stat.Parameter.ElementIndex.HP_MAX);
            float hpRestore = this.GetElement(_value, Stat.Parameter.ElementIndex.HP_RESTORE);
            float atkSpeed = this.GetElement(_value, Stat.Parameter.ElementIndex.ATK_SPEED);
            float moveSpeed = this.GetElement(_value, Stat.Parameter.ElementIndex.MOVE_SPEED);
            float dmgPhysical = this.GetElement(_value, Stat.Parameter.ElementIndex.DMG_PHYSICAL);
            float dmgMagic = this.GetElement(_value, Stat.Parameter.ElementIndex.DMG_MAGIC);
            float resPhysical = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_PHYSICAL);
            float resMagic = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_MAGIC);
            float resCold = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_COLD);
            float resFire = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_FIRE);
            float resElec = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_ELEC);
            float resSlow = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_SLOW);
            float resStun = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_STUN);
            float gaugeUp = this.GetElement(_value, Stat.Parameter.ElementIndex.GAUGE_UP);
            float gaugeRestore = this.GetElement(_value, Stat.Parameter.ElementIndex.GAUGE_RESTORE);
            float pierceRate = this.GetElement(_value, Stat.Parameter.ElementIndex.PIERCE_RATE);
            float evasion = this.GetElement(_value, Stat.Parameter.ElementIndex.EVASION);
            float criRate = this.GetElement(_value, Stat.Parameter.ElementIndex.CRI_RATE);
            float criDmg = this.GetElement(_value, Stat.Parameter.ElementIndex.CRI_DMG);
            float hit = this.GetElement(_value, Stat.Parameter.ElementIndex.HIT);
            float dodge = this.GetElement(_value, Stat.Parameter.ElementIndex.DODGE);
            float plusHpMax = this.GetElement(_plus, Stat.Parameter.ElementIndex.HP_MAX);
            float plusHpRestore = this.GetElement(_plus, Stat.Parameter.ElementIndex.HP_RESTORE);
            float plusAtkSpeed = this.GetElement(_plus, Stat.Parameter.ElementIndex.ATK_SPEED);
            float plusMoveSpeed = this.GetElement(_plus, Stat.Parameter.ElementIndex.MOVE_SPEED);
            float plusDmgPhysical = this.GetElement(_plus, Stat.Parameter.ElementIndex.DMG_PHYSICAL);
            float plusDmgMagic = this.GetElement(_plus, Stat.Parameter.ElementIndex.DMG_MAGIC);
            float plusResPhysical = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_PHYSICAL);
            float plusResMagic = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_MAGIC);
            float plusResCold = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_COLD);
            float plusResFire = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_FIRE);
            float plusResElec = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_ELEC);
            float plusResSlow = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_SLOW);
            float plusResStun = this.GetElement(_plus, Stat.Parameter.ElementIndex.RES_STUN);
            float plusGaugeUp = this.GetElement(_plus, Stat.Parameter.ElementIndex.GAUGE_UP);
            float plusGaugeRestore = this.GetElement(_plus, Stat.Parameter.ElementIndex.GAUGE_RESTORE);
            float plusPierceRate = this.GetElement(_plus, Stat.Parameter.ElementIndex.PIERCE_RATE);
            float plusEvasion = this.GetElement(_plus, Stat.Parameter.ElementIndex.EVASION);
            float plusCriRate = this.GetElement(_plus, Stat.Parameter.ElementIndex.CRI_RATE);
            float plusCriDmg = this.GetElement(_plus, Stat.Parameter.ElementIndex.CRI_DMG);
            float plusHit = this.GetElement(_plus, Stat.Parameter.ElementIndex.HIT);
            float plusDodge = this.GetElement(_plus, Stat.Parameter.ElementIndex.DODGE);
            // Each call touches only the row of its own type, so the order of these calls does not
            // change the result.
            this.Set(StatType.HP_MAX, hpMax, plusHpMax);
            this.Set(StatType.HP_RESTORE, hpRestore, plusHpRestore);
            this.Set(StatType.ATK_SPEED, atkSpeed, plusAtkSpeed);
            this.Set(StatType.MOVE_SPEED, moveSpeed, plusMoveSpeed);
            this.Set(StatType.DMG_PHYSICAL, dmgPhysical, plusDmgPhysical);
            this.Set(StatType.DMG_MAGIC, dmgMagic, plusDmgMagic);
            this.Set(StatType.RES_PHYSICAL, resPhysical, plusResPhysical);
            this.Set(StatType.RES_MAGIC, resMagic, plusResMagic);
            this.Set(StatType.RES_COLD, resCold, plusResCold);
            this.Set(StatType.RES_FIRE, resFire, plusResFire);
            this.Set(StatType.RES_ELEC, resElec, plusResElec);
            this.Set(StatType.RES_SLOW, resSlow, plusResSlow);
            this.Set(StatType.RES_STUN, resStun, plusResStun);
            this.Set(StatType.GAUGE_UP, gaugeUp, plusGaugeUp);
            this.Set(StatType.GAUGE_RESTORE, gaugeRestore, plusGaugeRestore);
            this.Set(StatType.PIERCE_RATE, pierceRate, plusPierceRate);
            this.Set(StatType.EVASION, evasion, plusEvasion);
            this.Set(StatType.CRI_RATE, criRate, plusCriRate);
            this.Set(StatType.CRI_DMG, criDmg, plusCriDmg);
            this.Set(StatType.HIT, hit, plusHit);
            this.Set(StatType.DODGE, dodge, plusDodge);
        }

        /// <summary>
        /// Reads the same positions as the two-array Init but keeps floats and never writes the
        /// plus label. Text left there by an earlier two-array Init stays on rows that show again.
        /// </summary>
        public void Init(float[] _value)
        {
            this.HideAll();
            float hpMax = this.GetElement(_value, Stat.Parameter.ElementIndex.HP_MAX);
            float hpRestore = this.GetElement(_value, Stat.Parameter.ElementIndex.HP_RESTORE);
            float atkSpeed = this.GetElement(_value, Stat.Parameter.ElementIndex.ATK_SPEED);
            float moveSpeed = this.GetElement(_value, Stat.Parameter.ElementIndex.MOVE_SPEED);
            float dmgPhysical = this.GetElement(_value, Stat.Parameter.ElementIndex.DMG_PHYSICAL);
            float dmgMagic = this.GetElement(_value, Stat.Parameter.ElementIndex.DMG_MAGIC);
            float resPhysical = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_PHYSICAL);
            float resMagic = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_MAGIC);
            float resCold = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_COLD);
            float resFire = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_FIRE);
            float resElec = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_ELEC);
            float resSlow = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_SLOW);
            float resStun = this.GetElement(_value, Stat.Parameter.ElementIndex.RES_STUN);
            float gaugeUp = this.GetElement(_value, Stat.Parameter.ElementIndex.GAUGE_UP);
            float gaugeRestore = this.GetElement(_value, Stat.Parameter.ElementIndex.GAUGE_RESTORE);
            float pierceRate = this.GetElement(_value, Stat.Parameter.ElementIndex.PIERCE_RATE);
            float evasion = this.GetElement(_value, Stat.Parameter.ElementIndex.EVASION);
            float criRate = this.GetElement(_value, Stat.Parameter.ElementIndex.CRI_RATE);
            float criDmg = this.GetElement(_value, Stat.Parameter.ElementIndex.CRI_DMG);
            float hit = this.GetElement(_value, Stat.Parameter.ElementIndex.HIT);
            float dodge = this.GetElement(_value, Stat.Parameter.ElementIndex.DODGE);
            this.Set(StatType.HP_MAX, hpMax);
            this.Set(StatType.HP_RESTORE, hpRestore);
            this.Set(StatType.ATK_SPEED, atkSpeed);
            this.Set(StatType.MOVE_SPEED, moveSpeed);
            this.Set(StatType.DMG_PHYSICAL, dmgPhysical);
            this.Set(StatType.DMG_MAGIC, dmgMagic);
            this.Set(StatType.RES_PHYSICAL, resPhysical);
            this.Set(StatType.RES_MAGIC, resMagic);
            this.Set(StatType.RES_COLD, resCold);
            this.Set(StatType.RES_FIRE, resFire);
            this.Set(StatType.RES_ELEC, resElec);
            this.Set(StatType.RES_SLOW, resSlow);
            this.Set(StatType.RES_STUN, resStun);
            this.Set(StatType.GAUGE_UP, gaugeUp);
            this.Set(StatType.GAUGE_RESTORE, gaugeRestore);
            this.Set(StatType.PIERCE_RATE, pierceRate);
            this.Set(StatType.EVASION, evasion);
            this.Set(StatType.CRI_RATE, criRate);
            this.Set(StatType.CRI_DMG, criDmg);
            this.Set(StatType.HIT, hit);
            this.Set(StatType.DODGE, dodge);
        }

        /// <summary>
        /// Adds _array2 into _array1 in place and returns the same array, so the caller's first
        /// array is changed. _array2 must be at least as long as _array1, or the loop throws.
        /// </summary>
        private float[] FloatArrayPlus(float[] _array1, float[] _array2)
        {
            for (int i = 0; i < _array1.Length; i++)
            {
                _array1[i] += _array2[i];
            }
            return _array1;
        }

        /// <summary>
        /// Casts the enum to its integer value and indexes directly; an index past the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        private float GetElement(float[] _param, Stat.Parameter.ElementIndex _index)
        {
            return _param[(int)_index];
        }

        /// <summary>
        /// Init pairs each ElementIndex with a StatType by name, so this order need not match the
        /// layout of the value arrays.
        /// </summary>
        public enum StatType
        {
            DMG_PHYSICAL,
            DMG_MAGIC,
            RES_PHYSICAL,
            RES_MAGIC,
            HP_MAX,
            ATK_SPEED,
            MOVE_SPEED,
            CRI_RATE,
            CRI_DMG,
            RES_COLD,
            RES_FIRE,
            RES_ELEC,
            RES_SLOW,
            RES_STUN,
            GAUGE_UP,
            HP_RESTORE,
            PIERCE_RATE,
            GAUGE_RESTORE,
            EVASION,
            HIT,
            DODGE,
        }

        /// <summary>
        /// One stat row: root toggles visibility, stat shows the main value and plus shows the
        /// bonus.
        /// </summary>
        [Serializable]
        public class Info
        {
            public StatType type;
            public GameObject root;
            public UILabel stat;
            public UILabel plus;
            private string inven;
            private string character;

            /// <summary>
            /// Only the type is set here; root, stat and plus stay null until assigned, and Set
            /// needs them.
            /// </summary>
            public Info(StatType _t)
            {
                this.type = _t;
            }

            /// <summary>
            /// The row shows when either number is nonzero, so 0 and 5 shows "0" and "(+5)". A
            /// bonus of 0 or less leaves the plus label empty, so 10 and -3 shows only "10".
            /// </summary>
            public void Set(int _value, int _plus)
            {
                if (_value == 0 && _plus == 0)
                {
                    this.root.SetActive(false);
                }
                else
                {
                    this.root.SetActive(true);
                    this.stat.text = _value.ToString();
                    this.plus.text = (_plus <= 0) ? string.Empty : ("(+" + _plus + ")");
                }
            }

            /// <summary>
            /// Only an exact 0 hides the row. Any other value shows through float ToString, so 0.5
            /// shows "0.5".
            /// </summary>
            public void Set(float _value)
            {
                if (_value == 0f)
                {
                    this.root.SetActive(false);
                }
                else
                {
                    this.root.SetActive(true);
                    this.stat.text = _value.ToString();
                }
            }
        }
    }
}
