/*
 * Drives a player character from keyboard keys to test actions. Each frame Update checks the dodge
 * key, then combo keys, equipment keys and animation keys, and handles only the first match before
 * returning. Dodge and combo keys look up a skill ID on the character's table data and play it
 * through the action agent. Equipment keys equip attachment sets through ObjectSetup, and
 * animation keys cross-fade a named clip. EnableTrail switches weapon trails on and schedules them
 * off.
 */
using UnityEngine;
using System.Collections;
using System;
using Torvaria;

namespace Test
{
	public class TestActionSystem : MonoBehaviour
	{
		[Serializable]
		public class AttachmentInfo
		{
			public int				index;
			public GameObject[]	attachments;
		}
		
		[Serializable]
		public class EquipControlInfo
		{
			public KeyCode					keycode;
			public AttachmentInfo[]	attachments;
		}
		
		[Serializable]
		public class AnimControlInfo
		{
			public KeyCode		keycode;
			public string		anim;
		}
		
		[Serializable]
		public class SkillInfo
		{
			public KeyCode	keycode;
			public int		skillIndex;
		}
		
		public PlayerController			pc;
		
		public EquipControlInfo[]	equipController;
		public AnimControlInfo[]	animController;
		
		public KeyCode				dodgeKey;
		
		public SkillInfo[]			comboInfos;
		
		/// <summary>
		/// After _time seconds, turns off emission on every MeleeWeaponTrail under this object.
		/// </summary>
		private IEnumerator CoroutineDisableTrail(float _time)
		{
			yield return new WaitForSeconds(_time);
			
			MeleeWeaponTrail[]	mwts = GetComponentsInChildren<MeleeWeaponTrail>();
			
			foreach (MeleeWeaponTrail mwt in mwts)
			{
				mwt.Emit	= false;
			}
		}
		
		private void EnableTrail(float _disableTime)
		{
			// Stopping by name before restarting means only the latest call's delay ends the
			// trails; it relies on both calls using the string form.
			StopCoroutine("CoroutineDisableTrail");
			
			MeleeWeaponTrail[]	mwts	= GetComponentsInChildren<MeleeWeaponTrail>();
			
			foreach (MeleeWeaponTrail mwt in mwts)
			{
				mwt.Emit	= true;
			}
			
			StartCoroutine("CoroutineDisableTrail", _disableTime);
		}
		
		private void Update()
		{
			Transform	player	= pc.PlayerGameObject.transform;
			
			if (Input.GetKeyDown(dodgeKey))
			{
				ActionAgent	aa	= ActionAgent.Get(player);
				
				Fensanix.ANewGDR.AData	td	= aa.TableData;
				Fensanix.ANewGDR.AData	pd	= aa.PlayingData;
				
				// Dodge is refused while the playing data is one of the character's active skills.
				if (pd != null && CharacterTable.HasActiveSkill(td, pd))
					return;

				int		skillID	= td.GetValueInt(CharacterTableKey.dodge);
				
				// A zero dodge ID plays nothing.
				if (skillID == 0)
					return;
				
				Fensanix.ANewGDR.AData	skill	= GameDataRepository.Inst.GetSkillTableData(skillID);

				aa.GetAC().Play(skill);

				return;
			}
			
			foreach (SkillInfo si in comboInfos)
			{
				if (Input.GetKeyDown(si.keycode))
				{
					ActionAgent	aa	= ActionAgent.Get(player);

					Fensanix.ANewGDR.AData	td		= aa.TableData;

					// Combo skill column is combo_id + ArraySep + skillIndex, and a zero ID plays
					// nothing.
					int	skillID	= td.GetValueInt(CharacterTableKey.combo_id + Define.String.ArraySep + si.skillIndex);
						
					if (skillID == 0)
						return;
					
					Fensanix.ANewGDR.AData	skill	= GameDataRepository.Inst.GetSkillTableData(skillID);

					aa.GetAC().Play(skill);

					return;
				}
			}

			foreach (EquipControlInfo ec in equipController)
			{
				if (Input.GetKeyDown(ec.keycode))
				{
					ObjectSetup	os	= player.GetComponent<ObjectSetup>();
					
					// Every attachment set listed for the key is equipped, each at its own index.
					foreach (AttachmentInfo ai in ec.attachments)
					{
						os.EquipItem(ai.index, ai.attachments);
					}

					return;
				}
			}
			
			foreach (AnimControlInfo ac in animController)
			{
				if (Input.GetKeyDown(ac.keycode))
				{
					ActionAgent.Get(player).animation.CrossFade(ac.anim);

					return;
				}
			}
			
			return;
		}
	}
}
