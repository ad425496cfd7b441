/*
 * Applies a skill's effects once to each object found inside a rectangle around this transform,
 * then deactivates itself, so every enable acts as a single hit. OnEnable gathers the targets on
 * layerMask using size. SetEffect builds one effect for each effect id in the skill table, pairing
 * each with a hit-effect key in order, and CheckKnockback can tween the target to a fixed
 * position.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria
{
	using Fensanix;
	using Fensanix.Action;
	using static Fensanix.ANewGDR;
	
	public class SetEffectOnRectangle : MonoBehaviour
	{
		public LayerMask layerMask;
		public Vector2 size;

		public AnimEventTrigger animEventTrigger;

		public int skillID;
		public string[] hitEffectKeys;

		public Transform knockbackPos;
		public float knockbackDuration;

		public AActionAgent OwnerAgent;

		void SetEffect(AActionAgent _owner, GameObject _go)
		{
			AData skillTable = GameDataRepository.Inst.GetSkillTableData(skillID);
            int hitEffectCount = 0;

			for (int i=1; i <= SkillTableKey.count_effect; ++i)
			{
				// The key is effect_id, the array separator, then the 1-based index; the first
				// zero id ends the list.
				int skillEffectId = skillTable.GetValueInt (SkillTableKey.effect_id + Define.String.ArraySep + i);
				
				if (skillEffectId == 0)
					break;

				AData skillEffectTable = GameDataRepository.Inst.GetSkillEffectTableData (skillEffectId);

				EffectData effectData = new EffectData(
					_owner, 
					skillTable, 
					skillEffectTable, 
                    animEventTrigger.GetHitEffectInfo(hitEffectKeys[hitEffectCount++]).info
				);

				Fensanix.Action.ActionEffectManager.Instance.ApplyEffectImmediately (effectData, transform, _go);
			}

			CheckKnockback (_go);
		}

		void CheckKnockback(GameObject _target)
		{
			if (knockbackPos == null)
				return;

			// Existing tweens on the target are stopped before the new move starts.
			iTween.Stop (_target);
			iTween.MoveTo(_target, knockbackPos.position, knockbackDuration);
		}

		void OnEnable()
		{
			if (OwnerAgent != null)
			{
				ArrayList hitTargetList = ActionEffectManager.GetInsideRectangle (layerMask, transform, size.x, size.y, false, null);

				foreach (GameObject go in hitTargetList)
				{
					SetEffect (OwnerAgent, go);
				}
			}

			// This runs even when OwnerAgent is null, so enabling the object again fires another
			// hit.
			gameObject.SetActive (false);
		}
		
		void OnDrawGizmos()
		{
			ActionEffectManager.DrawWireCubeWithRectArgs (size.x, size.y, transform, 20, Color.cyan);
		}
	}
}
