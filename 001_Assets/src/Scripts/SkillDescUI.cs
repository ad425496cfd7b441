/*
 * Fills a skill tooltip for a guardian from the skill table. The index selects which skill is
 * shown: 0 is the ultimate skill, a positive value selects a numbered skill entry in the character
 * table, and a negative value shows the class command skill. Show fills the labels first and opens
 * the window afterwards, so a slot without a skill leaves the tooltip closed.
 */
using UnityEngine;
using System;
using Fensanix;
using Torvaria;

namespace Torvaria
{
	public class SkillDescUI : BaseSceneUI
	{
		public UISprite mIcon;
		public UILabel mName;
		public UILabel mType;
		public UILabel mDesc;
		
		public void Show (Servant _Guardian, int _Index)
		{
			// A negative index is how SkillIconSlot's class-skill slot, which stores -1, asks for
			// the class skill.
			if (_Index >= 0)
			{
				int m_SkillID = 0;
				
				// Index 0 reads the ultimate skill id. Any other index builds a key from skill_id,
				// the array separator and the index.
				if (_Index == 0)
					m_SkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
				else
					m_SkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + _Index);
				
				// A skill id of 0 or less means the slot has no skill, so the method returns
				// before Show(null) and nothing opens.
				if (m_SkillID > 0)
				{
					ANewGDR.AData _SkillTable = GameDataRepository.Inst.GetSkillTableData(m_SkillID);
					Skill _Skill = _Guardian.GetSkill(m_SkillID);
					
					SetSkill(m_SkillID, _SkillTable);
				}
				else
				{
					return;
				}
			}
			else
			{
				SetSkill( _Guardian );
			}
			
			Show(null);
		}
		
		protected override void OnShow (object _param)
		{
			
		}
		
		/// <summary>
		/// Fills the icon, name, effect text and description from the given skill row and its
		/// localized strings.
		/// </summary>
		private void SetSkill(int _SkillID, ANewGDR.AData _td)
		{
			mIcon.spriteName    = _td.GetValue(SkillTableKey.icon_path);
			
			mName.text          = StringTable.GetSkillText(_SkillID, SkillTableKey.name, _td);
			mType.text  		= StringTable.GetSkillText(_SkillID, SkillTableKey.effect_desc, _td);
			mDesc.text      = StringTable.GetSkillText(_SkillID, SkillTableKey.desc, _td);
		}
		
		/// <summary>
		/// Chooses the command icon by class type; the two tanker classes share one icon, and so do
		/// the long dealer and magic dealer. An unlisted class throws. The class skill's name and
		/// description are then filled, and the type label is cleared.
		/// </summary>
		private void SetSkill(Servant _Guardian)
		{
			switch ((ClassType)_Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type))
			{		
			case ClassType.PhyiscalTanker:
			case ClassType.MagicTanker:
				mIcon.spriteName = Define.SpriteName.TankerCommandIcon;
				break;
				
			case ClassType.PhyiscalShortDealer:
				mIcon.spriteName = Define.SpriteName.ShortDealerCommandIcon;
				break;
				
			case ClassType.PhyiscalLongDealer:
			case ClassType.MagicDealer:
				mIcon.spriteName = Define.SpriteName.LongDealerCommandIcon;
				break;
				
			case ClassType.Supporter:
				mIcon.spriteName = Define.SpriteName.SupporterCommandIcon;
				break;
			default: 
				throw new Exception(string.Empty);
			}
			
			int _skillID = _Guardian.GetClassSkillId ();
			ANewGDR.AData _SkillTable = GameDataRepository.Inst.GetSkillTableData( _skillID );
			
			mName.text    = StringTable.GetSkillText( _skillID, SkillTableKey.name, _SkillTable );
			mDesc.text = StringTable.GetSkillText(_skillID, SkillTableKey.desc, _SkillTable);
			mType.text      = string.Empty;
		}
		
		public override void Hide ()
		{
			base.Hide ();
		}
	}
}
