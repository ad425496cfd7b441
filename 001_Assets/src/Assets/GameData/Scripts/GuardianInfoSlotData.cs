/*
 * Draws a guardian slot's visuals: icon, name, frame color, star and class markers, and one of
 * three sub-panels (equipment icons, soul-stone progress or exp gauge). Each public Set method
 * first picks the panel through SetObject, then fills the shared parts through SetCracterSlot. The
 * ActiveType it passes decides the coloring and the level text. The owning slot drives the exp
 * gauge setters and the level-up effect while it animates experience, and mTime keeps overlapping
 * level-up effects from stacking.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Torvaria;
using Math = System.Math;
using System.Linq;

namespace Torvaria
{
	public class GuardianInfoSlotData : MonoBehaviour
	{
		public UIReuseSprite 			mIcon;

		public UISprite 			mFrame;

		public UIGrid 				mStarGird;

		public GameObject[] 				mStars;
		public GameObject[] mType;

		public UILabel 				mName;
		
		public UILabel 					mLv;

		public GameObject					mEquipObject;

		public GuardianInfoIcon[]			mInfoIcons;
		
		public GameObject					mStoneObject;

		public UILabel 						mStoneAmount;

		public UIProgressBar 				mStoneBar;

		public GameObject					mExpObject;

		public UILabel 					mExpAmount;
		public UISprite 				mSExpBar;
		public UIProgressBar 				mExpBar;
		public GameObject					mLevelEffect;		
		
		private GameObject					mRemainEffect;
		/// <summary>
		/// Non-zero while a level-up effect is running; SetCracterSlot resets it to 0.
		/// </summary>
		private float mTime;
		
		public void SetCracterSlot( Fensanix.ANewGDR.AData _CharTd, Servant _Guardian, ActiveType _ActiveType)
		{			
			mIcon.spriteName = _CharTd.GetValue(CharacterTableKey.character_icon);
			
			mName.text = StringTable.GetCharacterText( _Guardian.tableID, CharacterTableKey.character_name, _CharTd );
			
			// All stars and class markers are hidden first, so a reused slot shows none left from
			// its previous guardian.
			for (int i = 0; i < mStars.Length; i++)
			{
				mStars[i].SetActive(false);
			}
			for (int i = 0; i < mType.Length; i++)
			{
				mType[i].SetActive(false);
			}
			mStarGird.Reposition();
			
			ClassType temp = (ClassType)_CharTd.GetValueInt(CharacterTableKey.class_type);
			// Class marker index 0 is for tankers, 1 for dealers and 2 for supporters; other
			// classes show no marker.
			if (temp == ClassType.PhyiscalTanker || temp == ClassType.MagicTanker)
			{
				mType[0].SetActive(true);
			}
			else if (temp == ClassType.PhyiscalLongDealer || temp == ClassType.PhyiscalShortDealer || temp == ClassType.MagicDealer)
			{
				mType[1].SetActive(true);
			}
			else if (temp == ClassType.Supporter)
			{
				mType[2].SetActive(true);
			}
			
			if (_ActiveType == ActiveType.Active)
			{
				Fensanix.ANewGDR.AData srTable = GameDataRepository.Inst.GetServantRarityTableData(_Guardian.rarityId);
				int rarity = srTable.GetValueInt(ServantRarityTableKey.rarity_type);
				
				Color color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity);
				mFrame.color = color;
				mIcon.GrayScale(false);
			
				// In exp-item mode the level shown is the animated expWater level, not the saved
				// level.
				if (!References._GamerData.Inven.IsClickUse)
				{
					mLv.text = "Lv." + _Guardian.level.ToString();
				}
				else
				{
					mLv.text = "Lv." + _Guardian.expWater.Level.ToString();
				}
				// One star is enabled per grade point, then the grid is laid out again.
				for (int i = 0; i < _Guardian.grade; i++)
				{
					mStars[i].SetActive(true);
				}
				mStarGird.Reposition();
			}
			else if (_ActiveType == ActiveType.Summon)
			{
				mFrame.color = Color.white;
				mIcon.GrayScale(false);
				mLv.text = string.Empty;
			}
			else
			{
				mFrame.color = Color.white;
				mIcon.GrayScale(true);
				mLv.text = string.Empty;
			}

			mTime = 0f;
		}
		
		void SetObject(InfoSlot _Info)
		{
			mEquipObject.SetActive(false);
			mStoneObject.SetActive(false);
			mExpObject.SetActive(false);

			// Any value other than Select or SoulStone shows the exp panel.
			if (_Info == InfoSlot.Select)
			{
				mEquipObject.SetActive(true);
			}
			else if (_Info == InfoSlot.SoulStone)
			{
				mStoneObject.SetActive(true);
			}
			else
			{
				mExpObject.SetActive(true);
			}
		}

		public void SetGuardianSelect( Fensanix.ANewGDR.AData _CharTd, Servant _Guardian, int _Index )
		{
			SetObject(InfoSlot.Select);

			SetCracterSlot(_CharTd, _Guardian, ActiveType.Active );

			for (int i = 0; i < mInfoIcons.Length; i++)
			{
				// Icon types are numbered from 1, so icon i gets type i + 1.
				mInfoIcons[i].Init((GuardianInfoIcon.InfoIconType)(i + 1), _Guardian, _Index);
			}
		}
		
		public void SetGuardianSummon( Fensanix.ANewGDR.AData _CharTd, Servant _Guardian  )
		{
			SetObject(InfoSlot.SoulStone);

			ActiveType tempType = ActiveType.None;
			
			Inventory.Item stone = References._GamerData.Inven.InInvenToCharacterID(_CharTd.GetValueInt(CharacterTableKey.id));
			int stoneCount = (stone != null) ? stone.stackCount : 0;
			
			int stoneMax = 0;
			// The stone target is the sum of GetStoneMax over grades 1 up to the guardian's grade.
			// Grade 2 with 10 and 20 gives 30, and 15 stones shows "15/30" with a half bar and a
			// grayscale icon.
			for (int i = 1; i <= _CharTd.GetValueInt(CharacterTableKey.grade); i++)
			{
				stoneMax += CostTable.GetStoneMax(i);
			}
			
			float amount = (float)stoneCount / stoneMax;
			
			// Only a full stone count (ratio of 1 or more) marks the guardian as summonable;
			// otherwise it is drawn in grayscale.
			if (amount >= 1f)
			{
				tempType = ActiveType.Summon;
			}
			mStoneAmount.text = stoneCount.ToString() + "/" + stoneMax.ToString();
			mStoneBar.value = amount;
			
			SetCracterSlot(_CharTd, _Guardian, tempType);
		}

		public void SetGuardianExp( Fensanix.ANewGDR.AData _CharTd, Servant _Guardian)
		{
			SetObject(InfoSlot.Exp);
			SetCracterSlot(_CharTd, _Guardian, ActiveType.Active);
		}

		public void SetLevelUpEffect()
		{			
			// The effect is parented under the icon and moved, with its children, to the
			// TransparentFX layer.
			mRemainEffect = Fensanix.Util.InstantiatePrefab( mLevelEffect.gameObject, mIcon.transform );
			CallMessageUI.ChangeLayersRecursively(mRemainEffect.transform, "TransparentFX");
			LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianLevelUP);
		}

		public void SetLevelUpEffectTime(float _Time)
		{
			// Calls made while an effect is still running are ignored, so rapid level-ups spawn
			// one effect per window.
			if (mTime == 0f)
			{
				StartCoroutine(SetLevelUpEffect(_Time));
			}
		}

		IEnumerator SetLevelUpEffect(float _Time)
		{
			SetLevelUpEffect();
			mTime = _Time;
			yield return new WaitForSeconds(_Time);
			mTime = 0f;
		}

		public void SetGuardianExp( float _Exp )
		{
			// Values above 1 show as 100% and a full bar; the percent is truncated, so 0.456 shows
			// 45%.
			mExpAmount.text = _Exp > 1 ? "100%" : ((int)(_Exp * 100)).ToString() + "%";
			mExpBar.value = _Exp > 1 ? 1 : _Exp;
		}

		public void SetGuardianExp( float _Width,  float _Exp )
		{			
			mExpAmount.text = _Exp > 1 ? "100%" : ((int)(_Exp * 100)).ToString() + "%";
			// Sets the sprite's width directly, not a progress value.
			mSExpBar.width = (int)_Width;
		}
		
		/// <summary>
		/// Active shows rarity color, level and stars; Summon shows a white frame with no level;
		/// None is the same as Summon but grayscale.
		/// </summary>
		public enum ActiveType
		{
			Active,
			Summon,
			None,
		}
		private enum InfoSlot
		{
			Select,
			SoulStone,
			Exp,
		}
	}
}
