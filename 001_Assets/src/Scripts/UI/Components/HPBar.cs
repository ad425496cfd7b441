/*
 * HP bar whose target for the attached-UI base is a Stat's GameObject. OnInit takes the Stat, an
 * optional gauge sprite name and a flag for destroying the bar on death. It subscribes to the
 * stat's events and builds the gradation marks, level text and class icon. HP changes refill the
 * gauge, death can destroy the bar, and Get finds a target's bar among the registered attached
 * UIs.
 */
using System.Collections;
using UnityEngine;
using Torvaria;

using Fensanix;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;
using Fensanix.Action;

namespace Torvaria
{
    public class HPBar : ABaseAttachedUI
    {
        public UISprite icon;
        public UISprite back;
        public UISprite gauge;
        public UILabel level;
        public Transform gradations;
        public GameObject highlight;

        private Stat stat;
        
        public void ShowHighlight(bool _show)
        {
            if (highlight == null)
            {
                return;
            }
            
            highlight.SetActive(_show);
        }

        protected override GameObject GetTarget()
        {
            return stat._GameObject;
        }

        protected override Vector3 GetOffset()
        {
            // A hpBarOffset transform on the target's ABaseObjSetup takes priority, and its world
            // position is returned; otherwise the offset is the target's height scaled by
            // UIHPBarHeightScale.
            var target = GetTarget().GetComponent<ABaseObjSetup>();
            if (target.hpBarOffset != null)
            {
                return target.hpBarOffset.position;
            }
            
            var height = GetTargetHeight(stat._GameObject);

            return new Vector3(0, height * Define.Value.UIHPBarHeightScale, 0);
        }
        
        void InitGradation()
        {
            if (gradations == null)
            {
                return;
            }
            
            int gradation = Torvaria.GameDataRepository.Inst.GetHPGradation(stat.HPMax);
            var sprites = gradations.GetComponentsInChildren<UISprite>(true);
            // A gradation of n segments needs n - 1 dividers: width 100 and gradation 4 give
            // 25-unit steps, with dividers shifted by 25, 50 and 75. The shift is added to each
            // divider's current position, and the child sprite list must hold at least gradation -
            // 1 entries.
            float gradSize = (float)gauge.width / gradation;
        
            for (int i = 1; i < gradation; ++i)
            {
                int index = i - 1;
                sprites[index].gameObject.SetActive(true);
                sprites[index].transform.localPosition += new Vector3(i * gradSize, 0, 0);
            }
        }

        void InitLevel()
        {
            if (level == null)
            {
                return;
            }
            
            level.text = "Lv." + stat.LV;
        }

        void InitIcon(AData _td)
        {
            icon.spriteName = RefInGameUI.GetClassIcon(_td);
        }
        
        protected override void OnInit(params object[] _params)
        {
            var stat = _params[0] as Stat;
            string gaugeSprite = _params[1] as string;
            // Slot 2 decides whether OnDie is hooked; without it, the target's death does not
            // destroy the bar.
            bool setDeactive = (bool)_params[2];

            stat.eventOnChangeHP += this.OnChangeHP;
            if (setDeactive == true)
            {
                stat.eventOnDie += this.OnDie;
            }

            // An empty sprite name keeps the gauge's existing sprite.
            if (gaugeSprite != string.Empty)
            {
                gauge.spriteName = gaugeSprite;
            }
            
            this.stat = stat;

            InitGradation();
            InitLevel();
            InitIcon(stat.Agent.TableData);
        }

        void OnUpdateWidth(params object[] _params)
        {
            UpdateWidth();
        }

        public void UpdateWidth()
        {
        }

        public void UpdateHP()
        {
            var hp = stat.HP;

            gauge.fillAmount = hp / stat.HPMax;
        }

        void OnChangeHP(params object[] _params)
        {
            UpdateHP();
        }

        void OnDie(params object[] _params)
        {
            var self = (_params[0] as Stat)._GameObject;
            
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Both handlers are removed; removing OnDie when it was never added has no effect on a
            // C# event.
            stat.eventOnChangeHP -= this.OnChangeHP;
            stat.eventOnDie -= this.OnDie;
        }
        
        public static HPBar Get(GameObject _target)
        {
            // An entry that is not an ArrayList returns null without a warning; the warning covers
            // a list that holds no HPBar.
            var hpBars = attachedUIs[_target] as ArrayList;
            if (hpBars == null)
            {
                return null;
            }
            
            foreach (GameObject go in hpBars)
            {
                var ui = go.GetComponent<HPBar>();
                if (ui != null)
                {
                    return ui;
                }
            }

            Debug.LogWarning("No HP Bar!" + _target.name);
            
            return null;
        }
    }
}
