/*
 * Draws one skill icon on a guardian screen and opens or closes the shared skill tooltip on press
 * and release. Init with an index looks up the ultimate or numbered skill, labels the slot as
 * passive, wake-up or active by index, and grays the icon when the guardian lacks the skill.
 * InitNoGray does the same but never grays. Init with only a guardian shows the class command icon
 * and stores index -1, which SkillDescUI reads as the class skill. The press handlers for the
 * guardian select screen and the soul stone shop each position their own tooltip above the slot.
 */
using UnityEngine;
using System;
using Fensanix;
using Torvaria;

namespace Torvaria
{
	public class SkillIconSlot : MonoBehaviour
	{
		public UIReuseSprite mIconGray;
		public UISprite mIcon;
		public UILabel mName;
		public GameObject mLock;
		
		/// <summary>
		/// Skill index passed to SkillDescUI.Show: 0 for ultimate, a positive value for a numbered
		/// skill, or -1 for the class skill.
		/// </summary>
		private int mIndex;
		private Servant mGuardian;
		
		/// <summary>
		/// Clears the lock first, so a reused slot does not keep a lock from an earlier guardian.
		/// </summary>
		public void Init(Servant _Guardian, int _index)
		{ 
			mIndex = _index;
			
			mGuardian = _Guardian;
			
			mLock.SetActive(false);
			
			int m_SkillID = 0;
			
			if (_index == 0)
				m_SkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
			else
				m_SkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + _index);
			
			// The label depends only on the index: 2 is passive, 4 is wake-up, and every other
			// index, including 0, is labelled active.
			if (_index == 2)
				mName.text = StringTable.Get("$$PassiveSkillName");
			else if (_index == 4)
				mName.text = StringTable.Get("$$WakeUpSkillName");
			else
				mName.text = StringTable.Get("$$ActiveSkillName");
			
			// With no skill id, only the lock is shown, and the icon sprite keeps whatever it held
			// before.
			if (m_SkillID > 0)
			{
				ANewGDR.AData _SkillTable = GameDataRepository.Inst.GetSkillTableData(m_SkillID);
				Skill _Skill = _Guardian.GetSkill(m_SkillID);
				
				// A skill the guardian has (GetSkill is not null) is drawn in colour; one it lacks
				// is drawn grayscale.
				if(_Skill != null)
				{
					SetSkill(_SkillTable, true, _index);
				}
				else
				{
					SetSkill(_SkillTable, false, _index);
				}
			}
			else
			{
				mLock.SetActive(true);
			}
		}
		/// <summary>
		/// Same lookup and labelling as Init, but the icon is always drawn in colour, whether or
		/// not the guardian has the skill.
		/// </summary>
		public void InitNoGray(Servant _Guardian, int _index)
		{ 
			mIndex = _index;
			
			mGuardian = _Guardian;
			
			mLock.SetActive(false);
			
			int m_SkillID = 0;
			
			if (_index == 0)
				m_SkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.ultimate_skill_id);
			else
				m_SkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + _index);
			
			if (_index == 2)
				mName.text = StringTable.Get("$$PassiveSkillName");
			else if (_index == 4)
				mName.text = StringTable.Get("$$WakeUpSkillName");
			else
				mName.text = StringTable.Get("$$ActiveSkillName");
			
			if (m_SkillID > 0)
			{
				ANewGDR.AData _SkillTable = GameDataRepository.Inst.GetSkillTableData(m_SkillID);
				Skill _Skill = _Guardian.GetSkill(m_SkillID);
				
				SetSkill(_SkillTable, true, _index);
			}
			else
			{
				mLock.SetActive(true);
			}
		}
		
		
		/// <summary>
		/// Sets the icon from the row's icon path and applies grayscale when the skill is not
		/// active. The index argument is not read.
		/// </summary>
		private void SetSkill(ANewGDR.AData _td, bool _ActiveSkill, int _index)
		{
			mIconGray.spriteName    = _td.GetValue(SkillTableKey.icon_path);
			
			mIconGray.GrayScale(!_ActiveSkill);
		}
		
		/// <summary>
		/// The class slot stores -1 so that a press opens the class-skill description. The icon
		/// follows the class; an unlisted class throws.
		/// </summary>
		public void Init(Servant _Guardian)
		{ 
			mIndex = -1;
			
			mGuardian = _Guardian;
			
			switch ((ClassType)_Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type))
			{		
			case ClassType.PhyiscalTanker:
				mIconGray.spriteName = Define.SpriteName.TankerCommandIcon;
				break;
				
			case ClassType.MagicTanker:
				mIconGray.spriteName = Define.SpriteName.TankerCommandIcon;
				break;
				
			case ClassType.PhyiscalShortDealer:
				mIconGray.spriteName = Define.SpriteName.ShortDealerCommandIcon;
				break;
				
			case ClassType.PhyiscalLongDealer:
				mIconGray.spriteName = Define.SpriteName.LongDealerCommandIcon;
				break;
				
			case ClassType.MagicDealer:
				mIconGray.spriteName = Define.SpriteName.LongDealerCommandIcon;
				break;
				
			case ClassType.Supporter:
				mIconGray.spriteName = Define.SpriteName.SupporterCommandIcon;
				break;
			default: 
				throw new Exception(string.Empty);
			}
			
			mName.text    = StringTable.Get("$$ClassSkillName");
		}
		
		/// <summary>
		/// Shows the tooltip first, then moves it to this slot's world position, then raises its
		/// local y by 80 so it sits above the slot.
		/// </summary>
		public void OnPressGuardian()
		{
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mSkillDescUI.Show(mGuardian, mIndex);
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mSkillDescUI.transform.position = transform.position;
			
			Vector3 lo_Pos = LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mSkillDescUI.transform.localPosition;
			lo_Pos.y += 80.0f;
			
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mSkillDescUI.transform.localPosition = lo_Pos;
		}
		
		public void OnReleseGuardian()
		{
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mSkillDescUI.Hide();
		}
		
		/// <summary>
		/// Same placement as OnPressGuardian, but on the soul stone shop's own tooltip instance.
		/// </summary>
		public void OnPressSoulStone()
		{
			LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.mSkillDescUI.Show(mGuardian, mIndex);
			LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.mSkillDescUI.transform.position = transform.position;
			
			Vector3 lo_Pos = LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.mSkillDescUI.transform.localPosition;
			lo_Pos.y += 80.0f;
			
			LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.mSkillDescUI.transform.localPosition = lo_Pos;
		}
		
		public void OnReleseSoulStone()
		{
			LobbySceneLogic.Inst.shopUpperObject.mShopSoulStoneUI.mSkillDescUI.Hide();
		}
	}
}
