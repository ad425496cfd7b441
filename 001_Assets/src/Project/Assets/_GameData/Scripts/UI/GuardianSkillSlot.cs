/*
 * Shows one skill row of a servant. Init stores the servant and the row index, and SetData maps
 * the index to a skill column: 0 is the ultimate, 1 the support skill, and 2 and up are skill_id
 * array elements. A row whose skill id is 0 or less is hidden. A skill the servant owns shows its
 * level, gold cost and upgrade button; an unowned one is grayed out with the rarity that unlocks
 * it. OnClickSkillUpgrade spends a skill point after level, gold and point checks, and the press,
 * release and drag handlers show and hide a shared description popup.
 */
namespace Torvaria
{
	using static Fensanix.ANewGDR;

	public class GuardianSkillSlot : UnityEngine.MonoBehaviour 
	{
		public UIReuseSprite		icon;
		public UILabel				name;
		public UILabel				level;
		public UILabel				gold;
		
		public UnityEngine.GameObject		goldIcon;
		public UnityEngine.GameObject		plusButton;
		public UnityEngine.Transform		effectParticleSystem;
		public UnityEngine.Transform		effectTarget;
		
		private Servant servant;
		private int		index;
		
		public UILabel  skillDesc;

        public ServantSkillDescUI		servantSkillDescUI;

		private int		skillID;
		private Skill	skill;
		private bool	IsUltimate;
		private bool	IsHero;
		
		public void Init(Servant _servant, int _index)
		{
			servant = (Servant)_servant;
			index = _index;
		}

		/// <summary>
        /// 스킬 설정: 0, 1-전용 2-평타   
        /// 0번은 궁
		/// 1번은 전용 
		/// 2번부터는 필살기, 기본기1, 기본기2
		/// </summary>
        public void SetData()
		{
			IsUltimate = false;
			IsHero = false;

			if(index == 0)
			{
				IsUltimate = true;

				// characterType 0 marks a hero; the flag only changes the ultimate's description.
				if(servant.characterType == 0)
				{
					IsHero = true;
				}

				skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
			}
			else if(index == 1)
			{
				skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.support_skill_id);
			}
			else
			{
				// Index 2 reads skill_id element 1 and index 3 reads element 2.
				skillID = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + (index - 1));
			}
			
			if(skillID > 0)
			{
				gameObject.SetActive(true);
				
				// A null skill means the servant does not own it, so the row is shown grayed out
				// at level 1.
				skill = servant.GetDummySkill(skillID);
				AData std = GameDataRepository.Inst.GetSkillTableData(skillID);
				skillDesc.text = StringTable.GetSkillText(skillID, SkillTableKey.effect_desc, std);
				
				if(skill != null)
				{
					SetSkill(std, skill.level, true, index);
				}
				else
				{
					SetSkill(std, 1, false, index);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		private void SetSkill(AData _td, int _level, bool _ActiveSkill, int _index)
		{
			name.text = StringTable.GetSkillText(skillID, SkillTableKey.name, _td);
			icon.GrayScale(!_ActiveSkill);
			icon.spriteName = _td.GetValue(SkillTableKey.icon_path);
						
			goldIcon.SetActive(_ActiveSkill);
			plusButton.SetActive(_ActiveSkill);
			
			level.text = _level.ToString();
			
			if(_ActiveSkill)
			{
				// The cost depends on the row index and the skill's current level.
				int ResultGold = ServantTable.GetSkillGold(index, _level);
				
				// N0 adds group separators with no decimals, so 12500 is shown as "12,500" in an
				// English culture.
				gold.text = string.Format("{0:N0}", ResultGold);
			}
			else
			{
				int typeIndex = _index;
				
				// Indexes 0 and 1 keep their value, and higher indexes drop by one, so index 3
				// shows the name for rarity type 2.
				if(typeIndex > 1)
				{
					typeIndex--;
				}
				
				string ResultText = ServantTable.GetRarityColorName((ServantTable.RarityType)typeIndex);
				
				gold.text = ResultText + StringTable.Get("$$UnLockAt");
			}
		}
		
		private void Refresh()
		{
			if(servant != null)
			{
				SetData();
			}
		}
		
		public void OnClickSkillUpgrade()
		{
			// A skill's level may not exceed the servant's level.
			if(skill.level >= servant.level)
			{
				string sysMsg = StringTable.Get("ServantLevelOver");
				References.Inst.sysMsgUI.Show(sysMsg);
				
				return;
			}

			int skillGold = ServantTable.GetSkillGold(index, skill.level);
			
			if(!LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, skillGold))
			{
				return;
			}

			// At least one skill point is required.
			if(References._GamerData.skillPoint <= 0)
			{
				return;
			}

			UnityEngine.Object.Instantiate(effectParticleSystem, effectTarget.position, default(UnityEngine.Quaternion));
			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSkillUP);

			skill.level++;
			References._GamerData.skillPoint--;
			
			// If 9 or more points remain after spending one, the restore timer is reset to the
			// cost table's time; for example, 10 points drop to 9 and the timer restarts.
			if(References._GamerData.skillPoint >= 9)
            {
                int time;
                Fensanix.ANewGDR.AData tb = Torvaria.GameDataRepository.Inst.GetCostTableData(Torvaria.CostTable.ID.restore_skill_point);
                time = tb.GetValueInt(CostTableKey.time);

                References._GamerData.skillPointRTime = time;
            }
			
			// SetData runs again so the new level and cost are shown before the select UI and gold
			// display refresh.
			Refresh();
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
			
			LobbySceneLogic.Inst.SetGold(References._GamerData.tempGold);
		}
		
		/// <summary>
		/// Spawns the upgrade effect, sets skill points to 9 and restarts the restore timer. It
		/// then replaces the servant's skill list with only the ultimate at level 2.
		/// </summary>
		public void SetSkillUpgrade()
		{
			UnityEngine.Object.Instantiate(effectParticleSystem, effectTarget.position, default(UnityEngine.Quaternion));
			
			References._GamerData.skillPoint = 9;
			
			int time;
			Fensanix.ANewGDR.AData tb = Torvaria.GameDataRepository.Inst.GetCostTableData(Torvaria.CostTable.ID.restore_skill_point);
			time = tb.GetValueInt(CostTableKey.time);
			
			References._GamerData.skillPointRTime = time;
			
			servant.skillList = new Skill[0];
			
			// This loop body runs once.
			for(int i = 0; i < 1; i++)
			{
				int specialSkillId = servant.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
				int specialSkillLevel = 2;
			
				servant.CreateSkill(new Skill(specialSkillId, specialSkillLevel));
			}
			
			servant.dummySkillList = servant.skillList;
			
			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSkillUP);
			Refresh ();

			LobbySceneLogic.Inst.UpdatePlayerInfo();
		}
		
		//스킬 설명
		public void OnPress()
		{
			if(skill != null)
			{
				// The hero form of the description is used only for a hero's ultimate.
				if(IsHero && IsUltimate)
				{
					servantSkillDescUI.OnShow(skillID, skill.level, servant, true);
				}
				else
				{
					servantSkillDescUI.OnShow(skillID, skill.level, servant, false);
				}
				
			}
			else
			{
				// An unowned skill is described at level 1.
				servantSkillDescUI.OnShow(skillID, 1, servant, false);
			}
			
			// The popup is placed at this row, then moved 40 units down and 345 units left in its
			// local space.
			servantSkillDescUI.transform.position = transform.position;
			UnityEngine.Vector3 UIPos = servantSkillDescUI.transform.localPosition;
			UIPos.y -= 40f;
			UIPos.x -= 345f;
			servantSkillDescUI.transform.localPosition = UIPos;
		}
		
		public void OnRelease()
		{
			servantSkillDescUI.Hide();
		}
		
		/// <summary>
		/// Any drag hides the popup, just as releasing does.
		/// </summary>
		private void OnDrag(UnityEngine.Vector2 delta)
		{
			servantSkillDescUI.Hide();
		}
	}
	
}
