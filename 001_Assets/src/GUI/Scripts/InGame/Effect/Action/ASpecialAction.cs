/*
 * Base component for scripted special attacks: a subclass sets effectInfo in the Inspector and
 * calls CreateEffectData, which takes the skill row from the overridable GetSkillTableData, reads
 * its first effect id and builds an EffectData owned by the configured owner object.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using System;
using UnityEngine;
namespace Torvaria
{
	public abstract class ASpecialAction : MonoBehaviour
	{
		[Serializable]
		public class EffectInfo
		{
			public GameObject owner;
			public int skillID;
			public EffectData.HitEffectInfo hitEffectInfo;
		}
		public ASpecialAction.EffectInfo effectInfo;
		protected virtual AData GetSkillTableData()
		{
			return GameDataRepository.Inst.GetSkillTableData(this.effectInfo.skillID);
		}
		protected EffectData CreateEffectData()
		{
			AData skillTableData = this.GetSkillTableData();
			// Only the first effect slot is read, under effect_id joined to 1 by the array
			// separator, and the id must be positive.
			int valueInt = skillTableData.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + 1);
			Util.CheckCondition(valueInt > 0);
			AData skillEffectTableData = GameDataRepository.Inst.GetSkillEffectTableData(valueInt);
			ActionAgent owner = ActionAgent.Get(this.effectInfo.owner);
			return new EffectData(owner, skillTableData, skillEffectTableData, this.effectInfo.hitEffectInfo);
		}
	}
}
