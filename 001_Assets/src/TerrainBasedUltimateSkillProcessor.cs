/*
 * Lets the player aim a ground-targeted ultimate skill. On start it spawns a range glyph matching
 * the skill's hit effect: a projectile glyph, or one of four area shapes scaled to the effect. The
 * glyph is registered under the caster in targetFXs and placed at the caster. Touches and drags
 * raycast onto terrain, store the hit as validPos, and move and turn the glyph there. On prepare
 * the caster stops and faces validPos, or uses its own position if nothing was picked.
 */
using System;
using Fensanix;
using Lean;
using UnityEngine;

namespace Torvaria
{
	public class TerrainBasedUltimateSkillProcessor : AUltimateSkillProcessor
	{
		#region PROTECTED_MEMBERS
		protected override Vector3 GetDestPos()
		{
			return validPos;
		}

		private Vector3 validPos = new Vector3();

		private void InstantiageUltimateSkillRangeFX(Vector3 _pos)
		{
			AnimEventTrigger aet = caster.GetComponent<AnimEventTrigger>();
			var ueho = aet.GetHitEffectInfo(CharacterTable.GetUltimateSkill(caster.TableData));
			GameObject fxGO = null;
			if(ueho.info.IsProjectile())
			{
				fxGO = Fensanix.Util.InstantiateResource(Define.EffectPath.CommonPTGlyph);
			}
			else
			{
				string fxPath = string.Empty;
				switch(ueho.info.areaType)
				{
					case Fensanix.Action.EffectAreaType.Circle:
					{
						fxPath = Define.EffectPath.CommonAreaCircleGlyph;
						break;
					}
					case Fensanix.Action.EffectAreaType.Sector:
					{
						fxPath = Define.EffectPath.CommonAreaSemiCircleGlyph;
						break;
					}
					case Fensanix.Action.EffectAreaType.Rectangle:
					{
						fxPath = Define.EffectPath.CommonAreaRectangleGlyph;
						break;
					}
					case Fensanix.Action.EffectAreaType.Semirectangle:
					{
						fxPath = Define.EffectPath.CommonAreaSemiRectangleGlyph;
						break;
					}
					default:
					{
						// Any other area type throws here, before a glyph is registered.
						throw new Exception();
					}
				}
				fxGO = Fensanix.Util.InstantiateResource(fxPath);
				EffectData.HitEffectInfo.ScaleObject(ueho,fxGO);
			}
			targetFXs.Add(caster,fxGO);
			UpdateUltimateSkillRangeFX(_pos);
		}

		private void UpdateUltimateSkillRangeFX(Vector3 _pos)
		{
			// Reads the glyph registered for this caster when aiming started.
			var fx = targetFXs[caster] as GameObject;
			if(fx == null)
			{
				return;
			}
			fx.transform.position = _pos;
			Vector3 forward = caster.transform.forward;
			// At the caster's own spot there is no direction, so the glyph keeps the caster's
			// facing; otherwise it points horizontally from caster to point.
			if(caster.transform.position != _pos)
			{
				forward = _pos-caster.transform.position;
				forward.y = 0;
			}
			fx.transform.forward = forward.normalized;
		}

		#region INHERITED_METHOD
		protected override void OnStart()
		{
			Used(caster);
			// Zero marks that nothing was picked, which OnPrepareUltimateSkill relies on.
			validPos = Vector3.zero;
			InstantiageUltimateSkillRangeFX(caster.transform.position);
		}
		
		protected override void ProcessInputDown(LeanFinger _finger)
		{
			Ray ray = Camera.main.ScreenPointToRay(_finger.LastScreenPosition);
			RaycastHit rh;
			if(!Physics.Raycast(ray,out rh,Mathf.Infinity,Util.ToLayerMask(Define.LayerName.Terrain)))
			{
				return;
			}
			validPos = rh.point;
			UpdateUltimateSkillRangeFX(validPos);
		}

		protected override void ProcessInputDrag(Vector3 _point)
		{
			Ray ray = Camera.main.ScreenPointToRay(_point);
			RaycastHit rh;
			if(!Physics.Raycast(ray,out rh,Mathf.Infinity,Util.ToLayerMask(Define.LayerName.Terrain)))
			{
				return;
			}
			validPos = rh.point;
			UpdateUltimateSkillRangeFX(validPos);
		}

		protected override void ProcessInputUp(Vector3 _point) 
		{
			// Sets the follow camera to the terrain ultimate end distance once the touch lifts.
			References.Inst.ftc.distance = Define.Value.CameraDistUSViewEnd_Terrain;
		}
		
		protected override void OnPrepareUltimateSkill()
		{
			caster.Motor.Stop();
			// A terrain hit exactly at the world origin is also read as no selection.
			if(validPos == Vector3.zero)// none selected, meaning use at self
			{
				validPos = caster.transform.position;
			}
			//rotate to valid pos
			else
			{
				Vector3 forward = validPos - caster.transform.position;
				forward.y = 0;
				caster.transform.rotation = Quaternion.LookRotation(forward.normalized);
			}
		}
		#endregion INHERITED_METHOD
		#endregion PROTECTED_MEMBERS
	}
}
