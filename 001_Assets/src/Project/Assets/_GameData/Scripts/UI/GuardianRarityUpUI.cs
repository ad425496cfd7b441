/*
 * Shows the result popup after a rarity upgrade. Show resets the tracked effect list, registers
 * Hide as the back handler and opens the window. SetGuardian fills in the icon, the previous power
 * and the previous rarity color. LabelEffect then applies the new state: it spawns tracked
 * effects, recolors the cover and shows either the skill unlocked at the new rarity or the
 * no-skill panel, plus the new power. Hide destroys the tracked effects, restores UI state, lowers
 * the promotion screen's blocker, closes the window and stops coroutines.
 */
namespace Torvaria
{
	using U = Torvaria.Utility;
	using static Fensanix.ABDR;
	using static Fensanix.ANewGDR;
	using LitJson;
	
	public class GuardianRarityUpUI : UnityEngine.MonoBehaviour 
	{
		public UnityEngine.GameObject window;
		public UISprite[] mCharSprite;
		public UISprite mRareCover;
		public UILabel mPower;
		public UILabel mPowerUp;
        public UnityEngine.GameObject powerUpRoot;
        public UnityEngine.GameObject mSkillObject;
		public UnityEngine.GameObject mNoSkillObject;
		public UISprite mSkilIcon;
		public UILabel mSkillName;
		public UILabel mSkillDesc;
		public UILabel mLevel;
		public UILabel mTitle;
		public UILabel mPowerLabel;
		public UILabel mNoSkillLabel;
		public UnityEngine.GameObject mSkillEffect;
		
		public float delayEnableCol;
		public UnityEngine.Collider delayTargetCol;
		
		public UILabel charSubRariry;
		
		public UnityEngine.AudioClip mLevelUpAudio;
		public UnityEngine.GameObject mEffect;
		
		public UnityEngine.GameObject [] mPowerTrans;

		public UILabel			mSkillGetLabel;
		
		private System.Collections.ArrayList fxs = new System.Collections.ArrayList();

		private void Start()
		{
			SetLabel();
		}
		
		/// <summary>
		/// 팝업창을 열때 함수.
		/// </summary>
		/// <param name='_Guaridan'>
		/// _ guaridan.
		/// </param>
		public void Show(Servant _Guaridan, int _PerPower, int _RarityId)
		{
			// fxs only holds effects from the current showing; Hide destroys them before they are
			// cleared.
			fxs.Clear();
			
			References.SetUIHide(References.UIBack.RarityInfoUI, Hide);
			
			// The power-up group stays hidden until LabelEffect fills it in.
			powerUpRoot.SetActive(false);
			window.SetActive(true);
			SetLabel();
			SetGuardian(_Guaridan, _PerPower, _RarityId);
		}
		
		private void SetPanel(Servant _Guaridan, int _PerPower, int _RarityId)
		{
		}

		private void SetSkill(int _SkillId, AData _Td, UnityEngine.Color RarityColor)
		{
			mSkillName.text = StringTable.GetSkillText(_SkillId, SkillTableKey.name, _Td);
			mSkillName.color = RarityColor;
			mSkilIcon.spriteName = _Td.GetValue(SkillTableKey.icon_path);
			// The skill effect is spawned at the icon's world position.
			UnityEngine.Object.Instantiate(mSkillEffect, mSkilIcon.transform.position, default(UnityEngine.Quaternion));
        }
		
		private System.Collections.IEnumerator DelayUpLabel(Servant _Guardian, float _Time)
		{
			yield return new UnityEngine.WaitForSeconds(_Time);

			LabelEffect(_Guardian);
		}
		
		private void LabelEffect(Servant _Guardian)
		{
			NGUITools.PlaySound(mLevelUpAudio);
			
			foreach(UnityEngine.GameObject obj in mPowerTrans)
			{
				UnityEngine.GameObject pinkFx = UnityEngine.Object.Instantiate(mEffect, obj.transform.position, default(UnityEngine.Quaternion)) as UnityEngine.GameObject;
				// Each spawned effect is moved to the "FadeOutFX" layer and recorded in fxs so
				// Hide can destroy it.
				References.ChangeLayersRecursively(pinkFx.transform, "FadeOutFX");
                fxs.Add(pinkFx);
			}

			AData data = _Guardian.GetServantRarityTableData();
			int rare = data.GetValueInt(ServantRarityTableKey.rarity_type);
			mRareCover.color = ServantTable.GetRarityColor((ServantTable.RarityType)rare);
			
			int plusValue = data.GetValueInt(ServantRarityTableKey.rarity_level);
            // A positive rarity_level is a step within a tier, so no skill is shown. Level 0 shows
            // the skill for the new tier instead, read from the column built from skill_id, the
            // separator and the rarity type.
            if (plusValue > 0)
            {
                charSubRariry.text = "+" + plusValue.ToString();
                mSkillObject.SetActive(false);
                mNoSkillObject.SetActive(true);
            }
            else
            {
                charSubRariry.text = string.Empty;
                mSkillObject.SetActive(true);
                mNoSkillObject.SetActive(false);

                int nSkillID = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + rare);
                AData tb = GameDataRepository.Inst.GetSkillTableData(nSkillID);
                // When no skill record exists, the skill object stays active but its icon and name
                // are not updated.
                if (tb != null)
                {
                    SetSkill(nSkillID, tb, mRareCover.color);
                }
            }
			// The guardian has already been updated, so this is the post-upgrade power.
			mPowerUp.text = _Guardian.GetPower().ToString() + " ▲";
			powerUpRoot.SetActive(true);
		}

		/// <summary>
		/// 용병을 교체하는 함수
		/// </summary>
		/// <param name='_Guaridan'>
		/// _ guardian.
		/// </param>
		private void SetGuardian(Servant _Guaridan, int _Power, int _RarityId)
		{
			AData data = _Guaridan.GetCharacterTableData();
			
			foreach(UISprite sprite in mCharSprite)
			{
				sprite.spriteName = data.GetValue(CharacterTableKey.character_icon);
			}

			// _Power is the value saved before the upgrade; mPowerUp later shows the new one.
			mPower.text = _Power.ToString();
			
			// The cover is first tinted with the previous rarity's color; LabelEffect recolors it
			// with the new rarity at the end of this method.
			AData servantRarityTable = GameDataRepository.Inst.GetServantRarityTableData(_RarityId);
			int rarityType = servantRarityTable.GetValueInt(ServantRarityTableKey.rarity_type);

			UnityEngine.Color RarityColor = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
			mRareCover.color = RarityColor;
			
			servantRarityTable = _Guaridan.GetServantRarityTableData();
			rarityType = servantRarityTable.GetValueInt(ServantRarityTableKey.rarity_type);
			
			// Both panels start hidden; LabelEffect turns exactly one of them on.
			mSkillObject.SetActive(false);
			mNoSkillObject.SetActive(false);
			
			int plusValue = servantRarityTable.GetValueInt(ServantRarityTableKey.rarity_level);
			mLevel.text = "Lv." + _Guaridan.level;
			if (plusValue > 0)
			{
				charSubRariry.text = "+" + plusValue;
			}
			else
			{
                charSubRariry.text = string.Empty;
            }

            LabelEffect(_Guaridan);
		}

		private void SetLabel()
		{
			mPowerLabel.text = StringTable.Get("$$GuardianPower");
			mNoSkillLabel.text = StringTable.Get("$$NoRaritySkill");
			mSkillGetLabel.text = StringTable.Get("$$GetSkill");
		}
		
		public void Hide()
		{
			foreach(UnityEngine.GameObject fx in fxs)
			{
				if(fx != null)
				{
					UnityEngine.Object.Destroy(fx);
				}
			}
			
			References.SetUIStatue();
			
			fxs.Clear();
					
			// Lowers the blocker raised by GuardianPromotionGearUI, reached through the lobby
			// singleton.
			LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.mBack.SetActive(false);
			window.SetActive(false);
			// Also stops any pending DelayUpLabel coroutine.
			StopAllCoroutines();
		}
	}
	
}
