/*
 * Fills a list of stat rows, each with a current value and a signed difference, from a new Stat
 * and an optional old Stat. Init hides every row first, then reads seven values from each Stat and
 * shows the rows it sets. When no old Stat is given, the new values also serve as old values, so
 * every difference is 0. Only the larger of physical and magical offense is shown. Move and attack
 * speed are multiplied by 100 before the float values are cast to int, and the row update finds
 * the first Info with the matching type.
 */
using UnityEngine;

namespace Torvaria
{
    [System.Serializable]
    public class MainStatUI
    {
        [System.Serializable]
        public class Info
        {
            public StatType type;
            public GameObject root;
            public UILabel now;
            public UILabel comp;

            public Info(StatType _t)
            {
                type = _t;
            }

            /// <summary>
            /// Activates the row and writes the current value, then picks the comparison colour and
            /// opening sign from the sign of _comp; a zero change uses the same-score colour and
            /// reads " (+0)".
            /// </summary>
            public void Set(int _now, int _comp)
            {
                root.SetActive(true);
                now.text = _now.ToString();

                if (_comp < 0)
                {
                    comp.color = Define.Color.lowScore;
                    comp.text = " (-";
                }
                else if (_comp > 0)
                {
                    comp.color = Define.Color.highScore;
                    comp.text = " (+";
                }
                else
                {
                    comp.color = Define.Color.sameScore;
                    comp.text = " (+";
                }
                comp.text += _comp.ToString() + ")";
            }
        }

        /// <summary>
        /// One row per StatType except Num; each Info's root, now and comp labels must be assigned
        /// in the inspector, or Set and Hide throw on them.
        /// </summary>
        public Info[] elements = new Info[]
        {
            new Info(StatType.HP),
            new Info(StatType.PhysicalOffense),
            new Info(StatType.MagicalOffense),
            new Info(StatType.PhysicalDefense),
            new Info(StatType.MagicalDefense),
            new Info( StatType.MoveSpeed ),
            new Info( StatType.AttackSpeed ),
        };

        public enum StatType
        {
            HP = 0,
            PhysicalOffense,
            MagicalOffense,
            PhysicalDefense,
            MagicalDefense,
            MoveSpeed,
            AttackSpeed,
            /// <summary>
            /// Count sentinel; it has no matching entry in elements.
            /// </summary>
            Num,
        };

        public void HideAll()
        {
            foreach (Info data in elements)
            {
                data.root.SetActive(false);
            }
        }

        /// <summary>
        /// Hides only the first row whose type matches; any later duplicate stays visible.
        /// </summary>
        public void Hide(StatType _type)
        {
            foreach (Info data in elements)
            {
                if (data.type != _type)
                    continue;

                data.root.SetActive(false);
                break;
            }
        }

        /// <summary>
        /// The cast to int truncates toward zero, so 12.9 shows as 12 and a change of -0.7 shows as
        /// 0.
        /// </summary>
        public void Set(StatType _type, float _now, float _comp)
        {
            Set(_type, (int)_now, (int)_comp);
        }

        public void Set(StatType _type, int _now, int _comp)
        {
            foreach (Info data in elements)
            {
                if (data.type != _type)
                    continue;

                data.Set(_now, _comp);
                break;
            }
        }

        public void Init(Stat _stat)
        {
            Init(_stat, null);
        }

        /// <summary>
        /// _old may be null, in which case every comparison is zero.
        /// </summary>
        public void Init(Stat _new, Stat _old)
        {
            HideAll();

            float hp = _new.HPMax;
            float pOffense = _new.GetTotalValue(Stat.Parameter.ElementIndex.DMG_PHYSICAL);
            float mOffense = _new.GetTotalValue(Stat.Parameter.ElementIndex.DMG_MAGIC);
            float pDefense = _new.GetTotalValue(Stat.Parameter.ElementIndex.RES_PHYSICAL);
            float mDefense = _new.GetTotalValue(Stat.Parameter.ElementIndex.RES_MAGIC);
            float moveSpeed = _new.GetTotalValue(Stat.Parameter.ElementIndex.MOVE_SPEED);
            float attackSpeed = (float)_new.GetTotalValue(Stat.Parameter.ElementIndex.ATK_SPEED);


            // The old values default to the new ones so that the differences below are 0 when no
            // old Stat is supplied.
            float hpOld = hp;
            float pOffenseOld = pOffense;
            float mOffenseOld = mOffense;
            float pDefenseOld = pDefense;
            float mDefenseOld = mDefense;
            float moveSpeedOld = moveSpeed;
            float attackSpeedOld = attackSpeed;

            if (_old != null)
            {
                hpOld = _old.HPMax;
                pOffenseOld = _old.GetTotalValue(Stat.Parameter.ElementIndex.DMG_PHYSICAL);
                mOffenseOld = _old.GetTotalValue(Stat.Parameter.ElementIndex.DMG_MAGIC);
                pDefenseOld = _old.GetTotalValue(Stat.Parameter.ElementIndex.RES_PHYSICAL);
                mDefenseOld = _old.GetTotalValue(Stat.Parameter.ElementIndex.RES_MAGIC);
                moveSpeedOld = _old.GetTotalValue(Stat.Parameter.ElementIndex.MOVE_SPEED);
                attackSpeedOld = _old.GetTotalValue(Stat.Parameter.ElementIndex.ATK_SPEED);
            }

            Set(StatType.HP, hp, hp - hpOld);

            // Only one offense row appears; on a tie the magical row is shown.
            if (pOffense > mOffense)
                Set(StatType.PhysicalOffense, pOffense, pOffense - pOffenseOld);
            else
                Set(StatType.MagicalOffense, mOffense, mOffense - mOffenseOld);

            Set(StatType.PhysicalDefense, pDefense, pDefense - pDefenseOld);
            Set(StatType.MagicalDefense, mDefense, mDefense - mDefenseOld);
            // Speeds are scaled to percent-like integers: a move speed of 1.25 shows as 125, and a
            // rise from 1.20 to 1.25 shows as 5.
            Set(StatType.MoveSpeed, moveSpeed * 100f, (moveSpeed - moveSpeedOld) * 100f);
            Set(StatType.AttackSpeed, attackSpeed * 100f, (attackSpeed - attackSpeedOld) * 100f);
        }
    }
}
