/*
 * Lets the player aim an object-targeted ultimate skill at a single unit. On start it keeps the
 * caster's current target if targetable; otherwise it takes the collider nearest the caster on the
 * skill's target layers. Touches and drags are raycast onto terrain and switch to the unit nearest
 * the hit point. The chosen unit's HP bar is highlighted and the previous one cleared. On prepare,
 * the caster faces the target, its AI prioritizes it, and the highlight is hidden a second later.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using Lean;
using UnityEngine;

namespace Torvaria
{
	public class ObjectBasedUltimateSkillProcessor : AUltimateSkillProcessor
	{
		#region PROTECTED_MEMBERS
		protected override Vector3 GetDestPos()
		{
			if(target == null)
			{
				// With no target, the skill lands at the caster.
				return caster.transform.position;
			}
			return target.transform.position;
		}

		private static readonly float pickingRadius = 5.0f;

		private void UpdateFX()
		{
			if(target == null)
			{
				return;
			}
			HPBar hb = HPBar.Get(target);
			if(hb == null)
			{
				return;
			}
			hb.ShowHighlight(true);
			if(lastHPBar != null)
			{
				lastHPBar.ShowHighlight(false);
			}
			// lastHPBar remembers the single bar to clear at the next target change.
			lastHPBar = hb;
		}

		private void UpdateTarget(Collider[] _cols,Vector3 _point)
		{
			GameObject go = null;
			float dist = float.MaxValue;
			foreach(Collider col in _cols)
			{
				// Distance is measured to each collider's transform position. Example: colliders 2
				// and 4 units from the point pick the 2-unit one.
				float localDist = (col.transform.position - _point).magnitude;
				if(localDist < dist)
				{
					dist = localDist;
					go = col.gameObject;
				}
			}
			// Reselecting the same unit skips needless highlight toggling. An empty array leaves
			// go null, so target becomes null.
			if(target != null)
			{
				if(go == target)
				{
					return;
				}
			}
			target = go;
			UpdateFX();
		}

		private HPBar lastHPBar;

		#region INHERITED_METHOD
		protected override void OnStart()
		{
			Used(caster);
			AData ud = CharacterTable.GetUltimateSkill(caster.TableData);
			targetLayerMask = SkillTable.GetFirstEffectTargetLayerMask(caster.gameObject.layer,ud);
			
			if(caster.Target != null)
			{
				if(ActionAgent.IsTargetable(caster.Target))
				{
					target = caster.Target;
					lastHPBar = null;
					UpdateFX();
					return;
				}
			}

			// On start the search radius is 15, three times the 5 used for touch picking.
			Collider[] cols = Physics.OverlapSphere(caster.transform.position,pickingRadius*3.0f,targetLayerMask);
			target = null;
			lastHPBar = null;
			UpdateTarget(cols,caster.transform.position);
		}

		private LayerMask targetLayerMask;
		private GameObject target;

		protected override void ProcessInputDown(LeanFinger _finger)
		{
			Ray ray = Camera.main.ScreenPointToRay(_finger.LastScreenPosition);
			RaycastHit rh;
			if(!Physics.Raycast(ray,out rh,Mathf.Infinity,Util.ToLayerMask(Define.LayerName.Terrain)))
			{
				return;
			}
			Collider[] cols = Physics.OverlapSphere(rh.point,pickingRadius,targetLayerMask);
			// A pick that hits nothing keeps the previous target rather than clearing it.
			if(cols.Length == 0)
			{
				return;
			}
			UpdateTarget(cols,rh.point);
		}

		protected override void ProcessInputDrag(Vector3 _point)
		{
			Ray ray = Camera.main.ScreenPointToRay(_point);
			RaycastHit rh;
			if(!Physics.Raycast(ray,out rh,Mathf.Infinity,Util.ToLayerMask(Define.LayerName.Terrain)))
			{
				return;
			}
			Collider[] cols = Physics.OverlapSphere(rh.point,pickingRadius,targetLayerMask);
			if(cols.Length == 0)
			{
				return;
			}
			UpdateTarget(cols,rh.point);
		}

		private void OnHideHighlight(params object[] _params)
		{
			var hb = _params[0] as HPBar;
			if(hb != null)
			{
				hb.ShowHighlight(false);
			}
		}

		protected override void ProcessInputUp(Vector3 _point) 
		{
			References.Inst.ftc.distance = Define.Value.CameraDistUSViewEnd_Object;
		}
		
		protected override void OnPrepareUltimateSkill()
		{
			if(target != null)
			{
				caster.GetComponent<AIController>().PriorObject = ActionAgent.Get(target);
				Vector3 forward = target.transform.position - caster.transform.position;
				// Flattening the direction makes the caster turn only horizontally.
				forward.y = 0;
				caster.transform.rotation = Quaternion.LookRotation(forward.normalized);
			}
			if(lastHPBar != null)
			{
				HPBar hb = lastHPBar;
				// The bar is captured in a local, so the delayed callback hides exactly that bar.
				MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(1.0f,OnHideHighlight,hb);
			}
		}
		#endregion INHERITED_METHOD
		#endregion PROTECTED_MEMBERS
	}
}
