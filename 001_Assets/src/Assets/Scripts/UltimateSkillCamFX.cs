/*
 * Stages the ultimate-skill camera effect through static helpers. SetUltimateSkillCamFX hides
 * battle input, may freeze nearby agents, and registers renderers and 2D elements with the
 * usTexAnim camera. It also shows the animation, aims the follow camera at the caster and records
 * it as shooter. ReleaseUltimateSkillCamFX reverses these steps, unfreezes agents using the pairs
 * saved in inactivedMAs, and ends any back view. StartBackView and EndBackView save and restore
 * the follow camera's distance, offset and pivot in static fields, so they must be called in
 * pairs.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public static class UltimateSkillCamFX
	{
		/// <summary>
		/// Holds {agent, moving animation} pairs that SetFreeze deactivated. ReleaseFreeze
		/// re-enables and clears them, and the list must be empty when SetFreeze starts.
		/// </summary>
		private static ArrayList inactivedMAs = new ArrayList();
		/// <summary>
		/// Pauses the motor and animation of every agent whose collider lies within the check
		/// radius on any layer, except _ignore. Moving animations that are active get switched off
		/// and remembered.
		/// </summary>
		private static void SetFreeze(GameObject _ignore) {
			Util.CheckCondition(inactivedMAs.Count == 0);
			
			Collider[] colliders = Physics.OverlapSphere(_ignore.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetAllLayerMask());
			foreach(Collider iter in colliders) {
				if (iter.gameObject == _ignore) {
					continue;
				}

				ActionAgent target = ActionAgent.Get(iter.gameObject);
				if (target == null) {
					continue;
				}

				target.Motor.Pause();
				target.animation.Pause();
				IMovingAnimation ma = (target.GetAC() as ActionController)._MovingAnimation;
				if (ma.Active) {
					Util.CheckCondition(target.PlayingData == null);
					ma.SetActive(false);
					inactivedMAs.Add(new object[]{target, ma});
				}
			}
		}
		
		/// <summary>
		/// Resumes the agents found by a fresh sphere query at _ignore's current position, then
		/// re-enables the stored moving animations.
		/// </summary>
		private static void ReleaseFreeze(GameObject _ignore) {
			Collider[] colliders = Physics.OverlapSphere(_ignore.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetAllLayerMask());
			foreach(Collider iter in colliders) {
				if (iter.gameObject == _ignore) {
					continue;
				}
				
				ActionAgent target = ActionAgent.Get(iter.gameObject);
				if (target == null) {
					continue;
				}
				
		target.animation.Resume();
		target.Motor.Resume();
			}
			
			foreach(object[] iter in inactivedMAs) {
				ActionAgent aa = iter[0] as ActionAgent;
				// Unity's equality also treats a destroyed agent as null. Agents that are now
				// playing data keep their moving animation off.
				if (aa == null) {
					continue;
				}
				
				if (aa.PlayingData != null) {
					continue;
				}
				
				IMovingAnimation ma = iter[1] as IMovingAnimation;
				if (ma == null) {
					continue;
				}
				
				ma.SetActive(true);
			}
			
			inactivedMAs.Clear();
		}

		/// <summary>
		/// Runs only for ObjectTarget ultimates and hides all buff icons first. The first effect's
		/// target type picks the layers to query, and Self returns after the icons are hidden. Each
		/// hit object is inserted except the owner's Target, the owner itself, and the player
		/// character when USCamFX_ShowPC is set.
		/// </summary>
		public static void CheckTargetFX(ActionAgent _owner) {
			UltimateSkillType sType = CharacterTable.GetUltimateSkillType(_owner.TableData);
			if (sType != UltimateSkillType.ObjectTarget) {
				return;
			}

			BuffIconSorter.Inst.HideAllIconImmediately();
			AData sData = CharacterTable.GetUltimateSkill(_owner.TableData);

			SkillTable.TargetType tt = SkillTable.GetFirstEffectTarget(sData);
			Collider[] colliders = null;
			if (tt == SkillTable.TargetType.All) {
				colliders = Physics.OverlapSphere(_owner.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetAllLayerMask());
			}
			else if (tt == SkillTable.TargetType.Self) {
				return;
			}
			else if (  tt == SkillTable.TargetType.Friend) {
				colliders = Physics.OverlapSphere(_owner.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetAllyLayerMask());
			}
			else if (  tt == SkillTable.TargetType.Hostile) {
				colliders = Physics.OverlapSphere(_owner.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetEnemyLayerMask());
			}
			
			foreach(Collider i in colliders) {
				if (i.gameObject == _owner.Target) {
					continue;
				}

				if (i.gameObject == _owner.gameObject) {
					continue;
				}

				if (i.gameObject == References.Inst.owner.gameObject && Define.Value.USCamFX_ShowPC) {
					continue;
				}
				
				References2D.Inst.usTexAnim.usCam.InsertRenderer(i.gameObject);
				HPBar hb = HPBar.Get(i.gameObject);
				if (hb != null) {
					References2D.Inst.usTexAnim.usCam.Insert2D(hb.gameObject);
				}
			}
		}

		/// <summary>
		/// Freezes nearby agents first when pausing is enabled, so an All-target ultimate still
		/// freezes them even though it adds nothing. The query takes the opposite side to the
		/// target type: Friend adds enemies, Hostile adds allies and Self adds every layer. Each
		/// case also hides the matching buff icons.
		/// </summary>
		private static void AddTargetsForUSkillCamFX(ActionAgent _owner) {
			if (Define.Value.USCamFX_Pause) {
				SetFreeze(_owner.gameObject);
			}

			AData sData = CharacterTable.GetUltimateSkill(_owner.TableData);

			SkillTable.TargetType tt = SkillTable.GetFirstEffectTarget(sData);
			Collider[] colliders = null;
			if (tt == SkillTable.TargetType.All) {
				return;
			}
			else if (tt == SkillTable.TargetType.Self) {
				colliders = Physics.OverlapSphere(_owner.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetAllLayerMask());
				BuffIconSorter.Inst.HideIcons(Identifier.Instance.GetAllyLayerIndex(), _owner);
				BuffIconSorter.Inst.HideIcons(Identifier.Instance.GetEnemyLayerIndex(), null);
			}
			else if (  tt == SkillTable.TargetType.Friend) {
				colliders = Physics.OverlapSphere(_owner.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetEnemyLayerMask());
				BuffIconSorter.Inst.HideIcons(Identifier.Instance.GetEnemyLayerIndex(), null);
			}
			else if (  tt == SkillTable.TargetType.Hostile) {
				colliders = Physics.OverlapSphere(_owner.transform.position, Define.Value.USCamFX_CheckRadius, (int)Identifier.Instance.GetAllyLayerMask());
				BuffIconSorter.Inst.HideIcons(Identifier.Instance.GetAllyLayerIndex(), null);
			}
			
			foreach(Collider i in colliders) {
				if (i.gameObject == _owner.gameObject) {
					continue;
				}


				if (i.gameObject == References.Inst.owner.gameObject && Define.Value.USCamFX_ShowPC) {
					continue;
				}
				
				HPBar hb = HPBar.Get(i.gameObject);
				if (hb != null) {
					References2D.Inst.usTexAnim.usCam.Add2D(hb.gameObject);
				}

				References2D.Inst.usTexAnim.usCam.AddRenderer(i.gameObject);
			}
		}

		/// <summary>
		/// Holds the caster of the running effect. It is set last in SetUltimateSkillCamFX and
		/// cleared on release.
		/// </summary>
		private static ActionAgent shooter = null;
		public static ActionAgent Shooter {get {return shooter;}}
		
		public static void ReleaseUltimateSkillCamFX(params object[] _params) {
			// When usTexAnim is already inactive, the effect is treated as released, so a repeated
			// release does nothing.
			if (!References2D.Inst.usTexAnim.gameObject.activeSelf) {
				return;
			} 

			// _params[0] is the shooter object. When it is missing or not a GameObject, the stored
			// shooter is used, and it is read before shooter is cleared below.
			GameObject shooterGO = _params[0] as GameObject;
			if (shooterGO == null && shooter != null) {
				shooterGO = shooter.gameObject;
			}

			NewBattleInputSystem.Show(true);
			References2D.Inst.usTexAnim.gameObject.SetActive(false);
			References.Inst.ftc.GetComponent<AutoFTCameraModifier>().Resume();
			if (Define.Value.USCamFX_Pause) {
				ReleaseFreeze(shooterGO);
			}

			shooter = null;

			UltimateSkillProcessFacade.ReleaseFXs();

			EndBackView();

			// After the release, the camera follows the selected agent if there is one.
			if (NewBattleInputSystem.Selected != null) {
				References.Inst.ftc.target = NewBattleInputSystem.Selected.transform;
			}
		}

		/// <summary>
		/// Follow-camera state saved by StartBackView. A non-null orgPivot marks an active back
		/// view.
		/// </summary>
		private static float orgBackViewDist = 0;
		private static Vector3 orgBackViewOffset = new Vector3();
		private static Transform orgPivot = null;

		/// <summary>
		/// Pauses the camera modifier, saves the current distance, offset and pivot, then sets
		/// distance 5 and offset (0,2,0). The back-view pivot keeps its pitch and roll but takes
		/// its yaw from _dir, so _dir (1,0,0) gives yaw 90.
		/// </summary>
		public static void StartBackView(Vector3 _dir) {
			AutoFTCameraModifier af = References.Inst.ftc.GetComponent<AutoFTCameraModifier>();
			af.pause = true;
			orgBackViewDist = References.Inst.ftc.distance;
			References.Inst.ftc.distance = 5;
			orgBackViewOffset = References.Inst.ftc.absOffset;
			References.Inst.ftc.absOffset = new Vector3(0, 2, 0);

			orgPivot = References.Inst.ftc.pivot;


			Vector3 camRot = References.Inst.backViewPivot.rotation.eulerAngles;
			Vector3 tgtRot = Quaternion.LookRotation(_dir).eulerAngles;
			camRot.y = tgtRot.y;

			Transform camTrans = References.Inst.ftc.transform;
			Quaternion q = Quaternion.Euler(camRot);
			References.Inst.backViewPivot.rotation = q;
			camTrans.rotation = q;

			References.Inst.ftc.pivot = References.Inst.backViewPivot;
			References.Inst.ftc.transform.position = References.Inst.ftc.GetNewPos();
		}

		/// <summary>
		/// Does nothing when no back view is active. The camera rotation comes from the restored
		/// pivot, and clearing orgPivot makes a second call do nothing.
		/// </summary>
		public static void EndBackView() {
			if (orgPivot == null) {
				return;
			}
			AutoFTCameraModifier af = References.Inst.ftc.GetComponent<AutoFTCameraModifier>();
			af.pause = false;
			
			References.Inst.ftc.absOffset = orgBackViewOffset;

			References.Inst.ftc.pivot = orgPivot;
			References.Inst.ftc.transform.rotation = orgPivot.rotation;
			
			
			References.Inst.ftc.distance = orgBackViewDist;
			References.Inst.ftc.transform.position = References.Inst.ftc.GetNewPos();
			orgPivot = null;
		}

		/// <summary>
		/// Order matters: targets and any freeze are registered before usTexAnim.Show. The shooter
		/// is recorded last, and ReleaseUltimateSkillCamFX later reads it.
		/// </summary>
		public static void SetUltimateSkillCamFX(ActionAgent _owner) {
			NewBattleInputSystem.Show(false);

			AddTargetsForUSkillCamFX(_owner);

			
			if (Define.Value.USCamFX_HideController) {
				foreach(GameObject i in References2D.Inst.refInGameUI.fadeOutTargets) {
					References2D.Inst.usTexAnim.usCam.Add2D(i);
				}

				References2D.Inst.usTexAnim.usCam.AddParticleSystem(References2D.Inst.refInGameUI.nextCamera);
			}



			if (SceneInfo.Inst != null) {
				foreach(GameObject i in SceneInfo.Inst.Backgrounds) {
					References2D.Inst.usTexAnim.usCam.AddRenderer(i);
				}

				if (SceneInfo.Inst.SpawnInfos != null) {
					foreach(GameObject i in	SceneInfo.Inst.SpawnInfos) {
						GateFunction[] gateFunctions = i.GetComponentsInChildren<GateFunction>();
						foreach(GateFunction j in gateFunctions) {
							References2D.Inst.usTexAnim.usCam.AddRenderer(j.gameObject);
						}
					}
				}
			}  


			References2D.Inst.usTexAnim.Show(_owner);
			// AreaTarget ultimates also call SetTimeScale with the arguments 0.5 and 0.3, and show
			// the text overlay.
			if (CharacterTable.GetUltimateSkillType(_owner.TableData) == UltimateSkillType.AreaTarget) {
				TorvariaFunctions.Call("SetTimeScale", 0.5f, 0.3f);
				References2D.Inst.usTexAnim.ShowText(_owner);
			}

			References.Inst.ftc.target = _owner.transform;
			References.Inst.ftc.GetComponent<AutoFTCameraModifier>().Stop();
			
			References.Inst.ftc.distance = Define.Value.USCamFX_CamDist;
			shooter = _owner;
		}
	}
}
