/*
 * Spawns floating numbers for each HP change raised through the static Stat.globalEventOnChangeHP
 * event, which is subscribed in Awake and removed in OnDestroy. OnChangeHP unpacks the event
 * arguments and calls GenUI. GenUI instantiates a label under parent and records its world anchor
 * and remaining life in map. Update re-projects every anchor into a centred 1280x720 UI space each
 * frame, raises the label as it ages, and hands expired labels to OnMoveEnd, which removes and
 * destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    public class DamageUI : MonoBehaviour
    {
        public Transform parent;
        public GameObject prefab;
        public Vector3 startOffset;
        public Vector3 endOffset;
        public Stat targetStat;
        public float duration = 1f;
        public float velocity = 100f;
        
        public Color healColor = new Color(1f, 1f, 1f, 1f);

        private class UIInfo
        {
            public readonly Vector3 pos;
            public float life;
            
            public UIInfo(Vector3 _pos, float _life)
            {
                pos = _pos;
                life = _life;
            }
        }

        Dictionary<GameObject, UIInfo> map = new Dictionary<GameObject, UIInfo>();

        void Awake()
        {
            Stat.globalEventOnChangeHP += this.OnChangeHP;
        }

        void OnDestroy()
        {
            Stat.globalEventOnChangeHP -= this.OnChangeHP;
        }

        /// <summary>
        /// Expects _params as [EffectData, ActionAgent, float change]. A positive change counts as
        /// a heal and uses healColor, while zero or negative shows as damage. The sign is dropped,
        /// so -35 and 35 both show 35, and the number is placed at the transform of the agent in
        /// slot 1.
        /// </summary>
        void OnChangeHP(object[] _params)
        {
            var attacker = _params[1] as ActionAgent;
            float HPChange = (float)_params[2];
            bool healHP = false;
            
            if (HPChange > 0)
                healHP = true;
                
            GenUI(_params[0] as EffectData, attacker.transform, Mathf.Abs(HPChange), healHP);
        }

        void Update()
        {
            // Expired entries are collected first and removed after the loop, because removing
            // from a Dictionary while enumerating it throws.
            var removeList = new ArrayList();
            foreach (var ui in map)
            {
                Vector3 screenPos = GetTargetPos(ui.Value.pos);
                // The rise is (duration - life) * velocity: with duration 1, velocity 100 and 0.25
                // life left, the label sits 75 units above its anchor.
                ui.Key.transform.localPosition = screenPos + new Vector3(0, ((duration - ui.Value.life) * velocity), 0);
                ui.Value.life -= Time.deltaTime;
                
                if (ui.Value.life <= 0)
                {
                    removeList.Add(ui.Key);
                }
            }
            
            foreach (GameObject ui in removeList)
            {
                OnMoveEnd(ui);
            }
        }
        
        Vector3 GetTargetPos(Vector3 _pos)
        {
            var screenPos = Camera.main.WorldToScreenPoint(_pos);
            // Maps pixels into a 1280x720 space centred on zero: on a 1920-wide screen, x 1440
            // gives (0.75 - 0.5) * 1280 = 320.
            screenPos = new Vector3((screenPos.x / Screen.width - 0.5f) * 1280f, (screenPos.y / Screen.height -0.5f) * 720f, 0);
            screenPos =  screenPos + startOffset;
        
            return screenPos;
        }
        
        void GenUI(EffectData _eff, Transform _target, float damage, bool _changeHealColor)
        {
            var obj = Object.Instantiate(prefab) as GameObject;
            Fensanix.Util.AttachToParent(parent, obj.transform);
            
            UILabel label = obj.GetComponentInChildren<UILabel>();
            // Casting truncates, so 12.7 shows as 12.
            label.text = ((int)damage).ToString();
            
            if (_changeHealColor)
            {
                label.color = healColor;
            }
            
            Transform posReference = _target;
            CustomTarget customTarget = _target.GetComponent<CustomTarget>();
            if (customTarget != null)
            {
                posReference = customTarget.target.transform;
            }
            
            obj.transform.localPosition = GetTargetPos(posReference.position);
            
            // The anchor is the world position at spawn time, so the label follows camera movement
            // through GetTargetPos but not later movement of the target.
            map.Add(obj, new UIInfo(posReference.position, duration));
        }

        void OnMoveEnd(GameObject _ui)
        {
            map.Remove(_ui);
            _ui.SetActive(false);
            Destroy(_ui);
        }
    }
}
