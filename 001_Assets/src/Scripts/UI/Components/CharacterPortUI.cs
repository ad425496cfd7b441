/*
 * Party portrait for one ActionAgent. Init fills the icon, class, level and a full HP gauge,
 * subscribes to the agent's HP and death events, and hands mpGauge to the supplied gauge event.
 * CheckSelect is called with the chosen agent on each portrait: the matching one lights its select
 * effect and becomes the selected agent, owner and ftc target, and the rest turn their effect off.
 */
using UnityEngine;

using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    public class CharacterPortUI : MonoBehaviour
    {
        public UISprite characterIcon;
        public GameObject characterLock;
        public UISprite classIcon;
        public UILabel level;
        public UISprite hpGauge;
        public UISprite mpGauge;
        public GameObject selectFX;
        
        ActionAgent agent;
        
        public void Init(ActionAgent _agent, ABaseGaugeEvent _gaugeEvent)
        {
            agent = _agent;
            characterIcon.spriteName = _agent.TableData.GetValue(CharacterTableKey.character_icon);
            characterIcon.color = Color.white;
            characterLock.SetActive(false);
            classIcon.spriteName = RefInGameUI.GetClassIcon(_agent.TableData);
            level.text = "Lv." + _agent._Servant.level;
            // The gauge starts full and is afterwards driven by OnChangeHP through HPRate.
            hpGauge.fillAmount = 1f;
        
            SetHPEvents();
            _gaugeEvent.Init(_agent, mpGauge);
        }
        
        public void CheckSelect(ActionAgent _agent)
        {
            if (agent != _agent)
            {
                selectFX.SetActive(false);
            }
            else
            {
                selectFX.SetActive(true);
                
                NewBattleInputSystem.Selected = _agent;
                
                References.Inst.owner = _agent;
                References.Inst.ftc.target = _agent.transform;
            }
        }
        
        void SetHPEvents()
        {
            agent._Stat.eventOnChangeHP += this.OnChangeHP;
            agent._Stat.eventOnDie += this.OnDied;
        }
        
        void ReleaseHPEvents()
        {
            agent._Stat.eventOnChangeHP -= this.OnChangeHP;
            agent._Stat.eventOnDie -= this.OnDied;
        }
        
        void OnChangeHP(object[] _params)
        {
            hpGauge.fillAmount = agent._Stat.HPRate;
        }
        
        /// <summary>
        /// Death handling waits one frame and rechecks HP. If HP is above zero by then, the
        /// portrait stays as it is; otherwise it is tinted with the death colour and stops
        /// listening to HP and death events.
        /// </summary>
        System.Collections.IEnumerator CoroutineCheckDeath(object[] _params)
        {
            yield return null;
            
            if (agent._Stat.HP > 0)
            {
                yield break;
            }
            
            characterIcon.color = Define.Value.DeathPortColor;
            
            ReleaseHPEvents();
        }
        
        void OnDied(object[] _params)
        {
            StartCoroutine(CoroutineCheckDeath(_params));
        }
    }
}
