/*
 * Side panel with a guardian's details: 3D model, name with rarity bonus, level and experience,
 * stars, status, and either the level-up sub-panel or the skill list. Show resets the sub-panels
 * each time. The model and info are rebuilt only when the panel is hidden or a different index is
 * requested. SetInfo stores the guardian and index that the Refresh and RefreshStatus overloads
 * reuse, and copies current gold into the shared tempGold. Hide destroys the model and clears
 * IsShow, so the next Show rebuilds.
 */
using UnityEngine;
//using TorvariaLib;

using AData = Fensanix.ANewGDR.AData;

namespace Torvaria
{
	/// <summary>
	/// 가디언 상세 정보 창 (가디언장비창 의 우측에 보여지는 사이드UI)
	/// </summary>	
	public class GuardianInfoUI : BaseSceneUI 
	{	
		public GuardianStatusUI 		mGuardianStatusUI;	
		public GuardianLevelUpUI		mGuardianLevelUpUI;

		public CharacterInfo 			mInfoUI;
		public GameObject				mSkillInfo;
		public SkillIconSlot			mClassSkill;
		public SkillIconSlot[]			mSkills;	
		public Transform 				mModelPos;
		public Transform				mModelCenterPos;
		public ServantStageStoneListUI	mStageStoneListUI;
		public GameObject				mStarGrid;

		public UILabel 					mName;
		public UISprite					mRarityCover;
		public UILabel					mLv;
		public UILabel					mExp;
		public UISprite					mExpBar;
		public UISprite					mClass;

		public UILabel					mSkillLabel;
		public UILabel					mLevelLabel;

		
		private Servant 				mGuardian;
		/// <summary>
		/// IsShow and mIndex together let Show skip rebuilding when the same index is already on
		/// screen.
		/// </summary>
		private bool 					IsShow 		= false;
		private GameObject				mGuaridanObject;
		private int						mIndex 		= -1;
		
		private void Start ()
		{
			SetLabel();
		}
		
		public void SetLabel()
		{
			mSkillLabel.text			= StringTable.Get("$$Skill");
		}
		

		public void Show (Servant _Gauridan, int _Index, bool _IsSkill)
		{
			mGuardianLevelUpUI.Hide();
			mSkillInfo.SetActive(false);
			// Only one of the level-up panel or the skill info is visible at a time; both were
			// hidden just above.
			if(!_IsSkill)
				mGuardianLevelUpUI.Show(_Gauridan);
			else
			{
				SetSkill(_Gauridan);
			}
			
			// When the same index is already shown, only the sub-panel above is updated.
			if(IsShow && mIndex == _Index)
				return;

			Show (null);
			
			// The created model is owned here; ReleaseGameObjects destroys it on Hide.
			mGuaridanObject 		= LobbySceneLogic.Inst.CreateCharacterGuardianUI(_Gauridan);
			
			mInfoUI.Show(mGuaridanObject, _Gauridan);
			mLevelLabel.text = "Lv." +_Gauridan.level.ToString();

			if(!_IsSkill)
				mGuardianLevelUpUI.Show(_Gauridan);
			
			SetInfo(_Gauridan, _Index);

			IsShow = true;
		}
				
		public void SetInfo (Servant _Gauridan, int _Index)
		{
			mGuardian	= _Gauridan;
			mIndex 		= _Index;
			
			// UpgradeEquipUI checks gold against tempGold, so this keeps that working copy equal
			// to current gold.
			References._GamerData.tempGold	= References._GamerData.mGold.mValue;

			SetGuardianInfo();
			SetName();
			SetExp();
			SetStar();

		}

		public void SetSkill(Servant _Gauridan)
		{
			mSkillInfo.SetActive(true);
			mClassSkill.Init(_Gauridan);
			for(int i = 0; i < mSkills.Length; ++i)
			{
				mSkills[i].Init(_Gauridan, i);
			}
	}

		private void ReleaseGameObjects()
		{			
			if(mGuaridanObject != null)
				Destroy(mGuaridanObject);
				
		}

		protected override void OnShow (object _param)
		{
			
		}

		public void Refresh()
		{
			SetInfo(mGuardian, mIndex);
		}

		public void Refresh(Servant _Guardian, int _Index)
		{
			SetInfo(_Guardian, _Index);
		}

		public void RefreshStatus()
		{
			mGuardianStatusUI.SetStatus(mGuardian);
		}

		/// <summary>
		/// Previews the stats at a given level and updates both level labels; mLv and experience
		/// are left as they are.
		/// </summary>
		public void RefreshStatus(int _Level)
		{
			mGuardianStatusUI.SetStatus(mGuardian, _Level);
			
			mInfoUI.level.text = "Lv." + _Level.ToString();
			mLevelLabel.text = "Lv." +_Level.ToString();
		}

		/// <summary>
		/// Same refresh as SetInfo but without the class icon, keeping the stored guardian and
		/// index.
		/// </summary>
		public void RefreshGardian()
		{
			References._GamerData.tempGold	= References._GamerData.mGold.mValue;
			
			// 가디언 정보
			SetName();
			SetExp();
			SetStar();	


			mGuardianStatusUI.SetPanel(mGuardian);
		}

		private void SetGuardianInfo()
		{
			mGuardianStatusUI.SetPanel(mGuardian);
			Guardians.SetClassIcon(mGuardian, mClass);
		}

		
		public void SetName()
		{
			AData guardianTableData = mGuardian.GetCharacterTableData();
			AData rarityTableData = mGuardian.GetServantRarityTableData();

			int rare = rarityTableData.GetValueInt(ServantRarityTableKey.rarity_level);
			// A positive rarity_level adds a suffix; for example, level 2 gives "name +2", and 0
			// gives the bare name.
			mName.text				= 
			StringTable.GetCharacterText(mGuardian.tableID, CharacterTableKey.character_name, 
			guardianTableData)
             + ((rare>0)?(" +"+rare.ToString()):string.Empty);


			// Sprite name comes from the rarity id, e.g. rarityId 3 gives "rarity3".
			mRarityCover.spriteName = "rarity" + mGuardian.rarityId;			
		}

		public void SetExp()
		{
			mLv.text = mGuardian.level.ToString();
			
			AData levelTable = mGuardian.GetLevelTableData();
			int max = levelTable.GetValueInt(LevelTableKey.exp);

			// The percentage is truncated toward zero: exp 45 of 200 gives 22.5, shown as "22%",
			// with the bar filled to 0.225.
			float per = (float)mGuardian.exp/(float)max;
			per *= 100f;
			int result = (int)per;
			
			mExp.text = result.ToString() + "%";
			mExpBar.fillAmount = (float)mGuardian.exp/(float)max;
		}

		public void SetExp(int _Level)
		{
			mLv.text = _Level.ToString();
		}
		
		/// <summary>
		/// Zero or negative experience shows an empty bar. The label is clamped to 0..100, but the
		/// bar uses the raw ratio, so 250 of 200 shows "100%".
		/// </summary>
		public void SetExp(float _Exp, float _MaxExp)
        {
            if(_Exp <= 0)
            {
                mExp.text		    = "0%";
                mExpBar.fillAmount	= 0f;
                return;
			}

			float per = _Exp/_MaxExp;
			per *= 100f;
			int result = (int)per;
			if(result >= 100)
				result = 100;
			else if(result <= 0)
				result = 0;
			mExp.text = result.ToString() + "%";
			mExpBar.fillAmount = _Exp/_MaxExp;
		}

		public void SetStar()
		{
			if(mStarGrid.gameObject.activeSelf)
			{
				foreach(Transform tr in mStarGrid.transform)
					tr.gameObject.SetActive(false);
				// Only the star child for the current grade is shown, e.g. grade 3 turns on child
				// index 2; grade must be between 1 and the child count.
				mStarGrid.transform.GetChild(mGuardian.grade-1).gameObject.SetActive(true);
			}
		}

		private void OnClickStageStoneList()
		{
			// Opens the stage list for the stone item that belongs to this guardian.
			AData servantStoneData = GameDataRepository.Inst.GetServantStone(mGuardian.tableID);
			int stoneId = servantStoneData.GetValueInt(ItemTableKey.id);
			
			mStageStoneListUI.Show(stoneId);
		}

		public void DeleteEffect()
		{
			// Destroys every object under the model centre, whatever created it.
			foreach(Transform tr in mModelCenterPos)
			{
				Destroy(tr.gameObject);
			}
		}

		public override void Hide ()
		{
			ReleaseGameObjects();
			mGuardianLevelUpUI.Hide();
			mGuaridanObject 		= null;
			IsShow					= false;

			base.Hide ();
		}
	}
}
