/*
 * Gauge event that drives the devil transformation. The gauge fills through the base hit and
 * damage handling and is mirrored into a UI sprite; when full, ready effects spawn at the
 * post-effect point. SetAction clears those effects and plays the ultimate skill. Agents with a
 * DevilTriggerSetup are locked in place; others lose the gauge and turn to their target. SetDevil
 * adds the devil parameter bonuses, spawns effects and voice, and applies option effects lasting a
 * full drain. While devil, Update drains the gauge; at zero OnEndDevil subtracts the same bonuses,
 * unlocks movement and raises the end event.
 */
using UnityEngine;

using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	// 魔人（終結技）
    public class DevilTrigger : ABaseGaugeEvent
    {
        /// <summary>
        /// Ready effect instance; at most one is tracked, and ReleaseFX destroys it.
        /// </summary>
        GameObject fx;
        Transform postEffectPos;
        
        /// <summary>
        /// Gets the post effect position.
        /// </summary>
        public override Transform PostEffectPos { get { return postEffectPos; } }
        UISprite skillGauge;

        public event Util.BaseDelegate eventOnStartDevil;
        public event Util.BaseDelegate eventOnEndDevil;

        /// <summary>
        /// 是否為魔人力量
        /// </summary>
        public bool Devil { get { return devil; } }
        /// <summary>
        /// While true, hits and damage add no gauge and the gauge drains in Update.
        /// </summary>
        bool devil = false;

        /// <summary>
        /// 是否停止時間流逝（倒數）
        /// </summary>
        public bool StopCountDown { get; set; }

        protected override void OnClear()
        {
            eventOnStartDevil = null;
            eventOnEndDevil = null;
            ReleaseFX();
        }

        /// <summary>
        /// Params: [0] gauge sprite, [2] post-effect point; [1] is not read here. With no params
        /// both stay null, so OnFillGauge and OnFullGauge do nothing.
        /// </summary>
        protected override void OnInit(object[] _params)
        {
            StopCountDown = false;
            if(_params.Length == 0)
                return;
            skillGauge = _params[0] as UISprite;
            skillGauge.fillAmount = 0f;
            if(_params.Length > 2)
            {
                postEffectPos = _params[2] as Transform;
            }
        }

        protected override void OnDamaged(object[] _params)
        {
            if(devil)
                return;
            base.OnDamaged(_params);
        }

        protected override void OnHit(object[] _params)
        {
            if(devil)
            {
                // In devil mode a hit only shakes the camera, and only when overpowered.
                if(agent.OverPowered)
                    GlobalFunctions.ShakeCamera(GlobalFunctions.CSO.overPoweredHit);
                return;
            }
            base.OnHit(_params);
        }

        protected override void OnFillGauge()
        {
            if(skillGauge == null)
                return;
            // Fill fraction; e.g. gauge 50 of max 100 gives 0.5.
            skillGauge.fillAmount = gauge / Define.Value.GaugeEventMax;
        }

        protected override void OnFullGauge()
        {
            // No ready effects without a post-effect point; the fx check stops a second spawn
            // while one is alive.
            if(postEffectPos == null)
                return;
            if(fx != null)
                return;
            string[] pathsFX = GetUltimateSkillFullFX();
            // The first path's instance is not tracked; only the second is kept in fx for later
            // release.
            Util.InstantiateResource(pathsFX[0], postEffectPos);
            fx = Util.InstantiateResource(pathsFX[1], postEffectPos);
        }

        void SetDevilFX(int _devilID)
        {
            AData dtd = GameDataRepository.Inst.GetDevilTriggerTableData(_devilID);
            Util.InstantiateResource(dtd.GetValue(DevilTriggerTableKey.fx_path), agent.transform, false);
            // The effect always spawns, but the voice plays only when effect sound is enabled.
            if(!References.Inst.settingData.IsEffectSound)
                return;
            AudioClip clip = Resources.Load<AudioClip>(dtd.GetValue(DevilTriggerTableKey.voice_path));
            agent.GetComponent<AudioSource>().PlayOneShot(clip);
        }

        /// <summary>
        /// 取得魔人能力持續時間
        /// </summary>
        /// <returns>持續時間</returns>
        float GetDevilTriggerDuration()
        {
            // Seconds for a full gauge to drain at the Update rate; e.g. max 100 and 20 per second
            // give 5 seconds.
            return Define.Value.GaugeEventMax / Define.Value.GaugeEventOnDec;
        }

        /// <summary>
        /// 設定魔族力量(全部效果)
        /// </summary>
        public void SetDevil()
        {
            int devilID = agent.TableData.GetValueInt(CharacterTableKey.devil_id);
            // The character must have a nonzero devil id.
            Util.CheckCondition(devilID != 0);
            SetDevilFX(devilID);
            AData skillData = CharacterTable.GetUltimateSkill(agent.TableData);
            AData devilTriggerData = GameDataRepository.Inst.GetDevilTriggerTableData(devilID);
            AData devilParamData = GameDataRepository.Inst.GetDevilParamTableData(devilID);
            float[] parameters = Stat.Parameter.CreateEmptyElements();
            // Attack speed feeds the attack interval and resistances feed defences; OnEndDevil
            // subtracts the same values with the same mapping, so any change here must be mirrored
            // there.
            parameters[(int)Stat.Parameter.ElementIndex.ATKINTERVAL] = Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.ATK_SPEED);
            parameters[(int)Stat.Parameter.ElementIndex.DMG_PHYSICAL] = Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.DMG_PHYSICAL);
            parameters[(int)Stat.Parameter.ElementIndex.DMG_MAGIC] = Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.DMG_MAGIC);
            parameters[(int)Stat.Parameter.ElementIndex.DEF_PHYSICAL] = Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.RES_PHYSICAL);
            parameters[(int)Stat.Parameter.ElementIndex.DEF_MAGIC] = Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.RES_MAGIC);
            Stat stat = agent._Stat as Stat;
            stat.SetAffect2Parameter(parameters);
            stat.UpdateParam();
            devil = true;
            DevilTriggerSetup devilTriggerSetup = agent.gameObject.GetComponent<DevilTriggerSetup>();
            if(devilTriggerSetup != null)
            {
                devilTriggerSetup.StartDevil();
                if(agent.OverPowered)
                    devilTriggerSetup.StartOverPowered();
            }
            if(eventOnStartDevil != null)
                eventOnStartDevil();
            // Option effects are forced to last one full drain, matching the devil duration.
            float tickLife = GetDevilTriggerDuration();
            for(int i = 1; i <= DevilTriggerTableKey.count_option_effect; ++i)
            {
                // Keys are option_effect_id joined with the index, from 1 up to
                // count_option_effect; the first zero id ends the list.
                int sid = devilTriggerData.GetValueInt(DevilTriggerTableKey.option_effect_id + Define.String.ArraySep + i);
                if(sid == 0)
                    break;
                AData sed = GameDataRepository.Inst.GetSkillEffectTableData(sid);
                EffectData ed = new EffectData(agent, skillData, sed);
                ed.forceTic = tickLife;
                agent.SetEffect(ed, null);
            }
            int skillActID = CharacterTable.GetUltimateSkill(agent.TableData).GetValueInt(SkillTableKey.act_id);
            TextFX.Inst.SetUltimateSkill(agent.transform, StringTable.GetSkillText(skillActID, SkillTableKey.name, CharacterTable.GetUltimateSkill(agent.TableData)));
        }

        /// <summary>
        /// 持續減段gauge
        /// </summary>
        public override void Update(float _delta)
        {
            if(!devil)
                return;
            // Drain scales with frame time; e.g. 0.1 s at 20 per second removes 2.
            DecGauge(_delta * Define.Value.GaugeEventOnDec);
        }

        protected override void DecGauge(float _amout)
        {
            // While StopCountDown is set, both the drain and the end check are frozen.
            if(StopCountDown)
                return;
            base.DecGauge(_amout);
            if(skillGauge != null)
                skillGauge.fillAmount = gauge / Define.Value.GaugeEventMax;
            CheckEndDevil();
        }

        void CheckEndDevil()
        {
            if(gauge > 0f)
                return;
            OnEndDevil();
        }

        /// <summary>
        /// 終止魔人力量
        /// </summary>
        public void ForceEndDevil()
        {
            OnEndDevil();
        }

        protected virtual void OnEndDevil()
        {
            // Gauge and StopCountDown are reset even outside devil mode, but bonuses are removed
            // only if devil was set, so they are never subtracted twice.
            if(agent == null || agent.gameObject == null)
                return;
            StopCountDown = false;
            gauge = 0f;
            if(!devil)
                return;
            // Undoes the movement lock applied in SetAction.
            agent.FixedMove = false;
            agent.Motor.SetFixed(false);
            int devilID = agent.TableData.GetValueInt(CharacterTableKey.devil_id);
            AData devilTriggerData = GameDataRepository.Inst.GetDevilTriggerTableData(devilID);
            // Plays the same effect path used when the transformation starts.
            Util.InstantiateResource(devilTriggerData.GetValue(DevilTriggerTableKey.fx_path), agent.transform, false);
            AData devilParamData = GameDataRepository.Inst.GetDevilParamTableData(devilID);
            float[] parameters = Stat.Parameter.CreateEmptyElements();
            parameters[(int)Stat.Parameter.ElementIndex.ATKINTERVAL] = -Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.ATK_SPEED);
            parameters[(int)Stat.Parameter.ElementIndex.DMG_PHYSICAL] = -Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.DMG_PHYSICAL);
            parameters[(int)Stat.Parameter.ElementIndex.DMG_MAGIC] = -Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.DMG_MAGIC);
            parameters[(int)Stat.Parameter.ElementIndex.DEF_PHYSICAL] = -Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.RES_PHYSICAL);
            parameters[(int)Stat.Parameter.ElementIndex.DEF_MAGIC] = -Stat.GetParameter(devilParamData, Stat.Parameter.ElementIndex.RES_MAGIC);
            Stat stat = agent._Stat as Stat;
            stat.SetAffect2Parameter(parameters);
            stat.UpdateParam();
            devil = false;
            DevilTriggerSetup devilTriggerSetup = agent.gameObject.GetComponent<DevilTriggerSetup>();
            if(devilTriggerSetup != null)
            {
                devilTriggerSetup.EndDevil();
            }
            if(eventOnEndDevil != null)
                eventOnEndDevil();
        }

        /// <summary>
        /// 執行動作（魔人需處理）
        /// </summary>
        /// <returns>The action.</returns>
        public DevilTriggerSetup SetAction()
        {
            ReleaseFX();
            DevilTriggerSetup res = agent.GetComponent<DevilTriggerSetup>();
            if(res != null)
            {
                agent.FixedMove = true;
                agent.Motor.SetFixed(true);
            }
            else
            {
                // Without a setup the gauge is spent at once; with one it is kept for the devil
                // drain.
                gauge = 0f;
                OnFillGauge();
                if(agent.Target != null)
                {
                    Vector3 dir = agent.Target.transform.position - agent.transform.position;
                    // Flattened so the agent turns only around the vertical axis.
                    dir.y = 0f;
                    agent.transform.forward = dir.normalized;
                }
            }
            int skillID = agent.TableData.GetValueInt(CharacterTableKey.ultimate_skill_id);
            AData skillData = GameDataRepository.Inst.GetSkillTableData(skillID);
            agent.GetAC().Play(skillData);
            // Null when the agent has no DevilTriggerSetup.
            return res;
        }

        /// <summary>
        /// 釋放魔族力量訊號
        /// </summary>
        void ReleaseFX()
        {
            if(fx == null)
                return;
            // Deactivated first so it disappears immediately, since Destroy completes at the end
            // of the frame.
            fx.SetActive(false);
            Object.Destroy(fx);
            fx = null;
        }
    }
}
