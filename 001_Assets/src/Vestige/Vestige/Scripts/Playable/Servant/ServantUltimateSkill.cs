/*
 * Drives a servant's ultimate-skill gauge UI. OnInit takes the gauge sprite from the first
 * parameter and an effect anchor from the third, and OnFillGauge shows gauge as a fraction of the
 * event maximum. When the gauge is full, two effects are spawned at the anchor, and the second is
 * kept in fx until UsedSkill or OnClear removes it.
 */
using System;
using UnityEngine;
namespace Torvaria
{
	public class ServantUltimateSkill : ABaseGaugeEvent
	{
		private Transform postEffectPos;
		private UISprite skillGauge;
		private GameObject fx;
		public override Transform PostEffectPos
		{
			get
			{
				return this.postEffectPos;
			}
		}
		protected override void OnInit(params object[] _params)
		{
			if (_params.Length == 0)
			{
				return;
			}
			this.skillGauge = (_params[0] as UISprite);
			this.skillGauge.fillAmount = 0f;
			if (_params.Length > 2)
			{
				this.postEffectPos = (_params[2] as Transform);
			}
		}
		protected override void OnFillGauge()
		{
			if (this.skillGauge == null)
			{
				return;
			}
			// With a maximum of 100, for example, a gauge of 50 fills half the sprite.
			this.skillGauge.fillAmount = base.gauge / Define.Value.GaugeEventMax;
		}
		private void OnComplete()
		{
		}
		protected override void OnFullGauge()
		{
			if (this.postEffectPos == null)
			{
				return;
			}
			// An fx that still exists means the earlier full effect was never released; the method
			// warns and spawns nothing.
			if (this.fx != null)
			{
				Debug.LogWarning("fx != null");
				return;
			}
			string[] ultimateSkillFullFX = base.GetUltimateSkillFullFX();
			Fensanix.Util.InstantiateResource(ultimateSkillFullFX[0], this.postEffectPos);
			this.fx = Fensanix.Util.InstantiateResource(ultimateSkillFullFX[1], this.postEffectPos);
		}
		private void ReleaseFX()
		{
			if (this.fx == null)
			{
				return;
			}
			this.fx.SetActive(false);
			UnityEngine.Object.Destroy(this.fx);
			this.fx = null;
		}
		public void UsedSkill()
		{
			this.ReleaseFX();
			base.gauge = 0f;
			this.OnFillGauge();
		}
		protected override void OnClear()
		{
			this.ReleaseFX();
		}
	}
}
