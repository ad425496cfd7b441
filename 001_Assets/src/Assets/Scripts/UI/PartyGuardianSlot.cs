/*
 * Displays one character in a party or expedition selection list: icon, level, grade stars, rarity
 * colour and suffix, and class icon. It also shows a selection marker when the character already
 * belongs to the relevant party. As a reusable scroll cell it receives a PartySlot through
 * UpdateData. The star objects are kept in a pool and reused across cells, so each Init must reset
 * every visual it touches. Click handlers pass the character's table id and icon position to the
 * lobby's party or expedition UI, choosing hero or guardian selection by character type.
 */
using UnityEngine;
using Fensanix;
//using Fensanix.GDR;
using System.Collections.Generic;

namespace Torvaria
{
    /** \ingroup _GP_ClassDescriptions_
     *  \par Class Description: 
     *  \par PartyGuardianSlot.cs
     *  \par Created Date: 2013.07.04
     */
    public class PartyGuardianSlot : UIReuseScrollViewCell
    {
        /// <summary>
        /// Party Character Icon Sprite
        /// </summary>
        public UISprite mIcon;
        /// <summary>
        /// Optional; every use checks for null first.
        /// </summary>
        public UIReuseSprite mGrayIcon;

        /// <summary>
        /// Party Character RarityType Sprite
        /// </summary>
        public UISprite mRarity;

        /// <summary>
        /// Party Character Grade Label
        /// </summary>
        public UILabel mLv;

        /// <summary>
        /// Optional rarity suffix label; it is cleared on each Init and filled only for rarity
        /// levels above 0.
        /// </summary>
        public UILabel mRarityPlus;

        /// <summary>
        /// Party Character Star Grid
        /// </summary>
        public UIGrid mStarGird;
        /// <summary>
        /// Star Prefab
        /// </summary>
        public GameObject mStar;
        public GameObject[] mStars;
        /// <summary>
        /// Star Object Array
        /// </summary>
        List<GameObject> mStarObjs = new List<GameObject>();

        /// <summary>
        /// 슬롯 정보
        /// </summary>
        PartySlot mGuardianInfo;
        
        /// <summary>
        /// Turned on when the character is found in the party or parties chosen by the slot's
        /// PartyCount mode.
        /// </summary>
        public GameObject mSelect;

        /// <summary>
        /// Party Character Icon Collider
        /// </summary>
        public Collider mCollider;

        /// <summary>
        /// Class Type Icon 색을 거기에 맞게 나타내기 위해 추가한다
        /// </summary>
        public UISprite mClassIcon;
        
        int mStoneId;

        /// <summary>
        /// 스킬 매니져에서 사용하는 슬롯인지
        /// </summary>
        bool IsActive;

        /// <summary>
        /// The cell data must be a PartySlot; any other type becomes null and Init then throws on
        /// the first field access.
        /// </summary>
        public override void UpdateData(object CellData, int index)
        {
            mGuardianInfo = CellData as PartySlot;

            Init(mGuardianInfo);
        }

        void AddStar(Transform _slot)
        {
            // Each new star is forced to 20 by 20 and stays in mStarObjs for reuse by later
            // SetStar calls.
            GameObject o = Util.InstantiatePrefab(mStar, _slot);
            UISprite sprite = o.GetComponent<UISprite>();
            sprite.height = 20;
            sprite.width = 20;

            o.SetActive(true);
            mStarObjs.Add(o);
        }

        public void SetPartyActive(bool _active)
        {
            mIcon.gameObject.SetActive(_active);
            mStarGird.gameObject.SetActive(_active);
            mLv.gameObject.SetActive(_active);
            mRarity.gameObject.SetActive(_active);
        }

        /// <summary>
        /// Party Character Init
        /// </summary>
        public void Init(PartySlot _guardianInfo)
        {
            mGuardianInfo = _guardianInfo;

            Fensanix.ANewGDR.AData slotData = GameDataRepository.Inst.GetCharacterTableData(_guardianInfo.mGuardian.tableID);

            Fensanix.ANewGDR.AData rarityData = GameDataRepository.Inst.GetServantRarityTableData(_guardianInfo.mGuardian.rarityId);

            IsActive = true;
            mIcon.spriteName = slotData.GetValue(CharacterTableKey.character_icon);
            mLv.text = "Lv." + _guardianInfo.mGuardian.level.ToString();
            SetStar( mGuardianInfo.mGuardian);

            // The selection marker is refreshed only for the four listed modes; for any other mode
            // it keeps whatever state the reused cell had before.
            if (mGuardianInfo.mPartyCount == PartyInfoUI.PartyCount.Normal)
            {
                Party tempParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

                if (tempParty.IsParty(_guardianInfo.mGuardian.tableID))
                {
                    mSelect.SetActive(true);
                }
                else
                {
                    mSelect.SetActive(false);
                }
            }
            else if (mGuardianInfo.mPartyCount == PartyInfoUI.PartyCount.SuperiopPvP)
            {
                int pvPParty = ContentsInfoTableKey.SuperPvPAttack;

                // Super PvP normally checks the attack parties, but a selected id in the range
                // from SuperPvPDefend up to SuperPvPAttack switches the check to the defend
                // parties.
                if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPDefend && References._GamerData.selectPartyID < ContentsInfoTableKey.SuperPvPAttack)
                {
                    pvPParty = ContentsInfoTableKey.SuperPvPDefend;
                }

                // Each miss turns the marker off and a hit turns it on and stops the loop, so it
                // ends on if any party holds the character. If the count is 0, the marker is left
                // as it was.
                for (int i = 0; i < ContentsInfoTableKey.superpvp_party_count; i++)
                {
                    Party tempParty = References._GamerData.GetPartyObject(pvPParty + i);

                    if (tempParty.IsParty(_guardianInfo.mGuardian.tableID))
                    {
                        mSelect.SetActive(true);
                        break;
                    }
                    else
                    {
                        mSelect.SetActive(false);
                    }
                }
            }
            else if (mGuardianInfo.mPartyCount == PartyInfoUI.PartyCount.InfiniteDungeon)
            {
                int infiniteParty = ContentsInfoTableKey.InfiniteDungeon;
                for (int i = 0; i < ContentsInfoTableKey.infinite_party_count; i++)
                {
                    Party tempParty = References._GamerData.GetPartyObject(infiniteParty + i);

                    if (tempParty.IsParty(_guardianInfo.mGuardian.tableID))
                    {
                        mSelect.SetActive(true);
                        break;
                    }
                    else
                    {
                        mSelect.SetActive(false);
                    }
                }
            }
            else if (mGuardianInfo.mPartyCount == PartyInfoUI.PartyCount.SettingTeam)
            {
                // Team setting mode looks up one team of the selected party by the slot's team
                // index.
                Party tempParty = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mGuardianInfo.mTeamIndex);

                if (tempParty.IsParty(_guardianInfo.mGuardian.tableID))
                {
                    mSelect.SetActive(true);
                }
                else
                {
                    mSelect.SetActive(false);
                }
            }
            // The collider is re-enabled on each Init so a reused cell is always clickable.
            mCollider.enabled = true;
            if (mRarityPlus != null)
            {
                mRarityPlus.text = string.Empty;     
            }

            mRarity.color = Color.white;
            // The rarity colour stays white for rarity id 0; otherwise it comes from the rarity
            // type, and a rarity_level of 2 shows " +2" while 0 shows nothing.
            if (_guardianInfo.mGuardian.rarityId > 0)
            {
                int rarityStar = rarityData.GetValueInt(ServantRarityTableKey.rarity_level);
                if (mRarityPlus != null)
                {
                    mRarityPlus.text = rarityStar > 0 ? " +" + rarityStar.ToString() : string.Empty;
                }
                int rarityType = rarityData.GetValueInt(ServantRarityTableKey.rarity_type);
                Color color = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
                mRarity.color = color;
            }
            SetClassIcon(_guardianInfo.mGuardian);
        }

        /// <summary>
        /// Unlike the PartySlot overload, this one leaves mGuardianInfo, the selection marker and
        /// the collider untouched, so the click handlers still use the last PartySlot.
        /// </summary>
        public void Init(Servant _Guardian)
        {
            Fensanix.ANewGDR.AData slotData = GameDataRepository.Inst.GetCharacterTableData(_Guardian.tableID);

            Fensanix.ANewGDR.AData rarityData = GameDataRepository.Inst.GetServantRarityTableData(_Guardian.rarityId);

            IsActive = true;
            if (mIcon != null)
            {
                mIcon.spriteName = slotData.GetValue(CharacterTableKey.character_icon);
            }

            if (mGrayIcon != null)
            {
                mGrayIcon.spriteName = slotData.GetValue(CharacterTableKey.character_icon);
            }

            mLv.text = "Lv." + _Guardian.level.ToString();
            SetStar( _Guardian);

            if (mRarityPlus != null)
            {
                mRarityPlus.text = string.Empty;
            }

            mRarity.color = Color.white;
            if (_Guardian.rarityId > 0)
            {
                int rarityStar = rarityData.GetValueInt(ServantRarityTableKey.rarity_level);
                if (mRarityPlus != null)
                {
                    mRarityPlus.text = rarityStar > 0 ? " +" + rarityStar.ToString() : string.Empty;
                }
                  
                int rarityType = rarityData.GetValueInt(ServantRarityTableKey.rarity_type);
                Color color = ServantTable.GetRarityColor((ServantTable.RarityType)rarityType);
                mRarity.color = color;
            }
            SetClassIcon(_Guardian);
        }
        
        private void SetClassIcon(Servant _Guardian)
        {
            Guardians.SetClassIcon(_Guardian, mClassIcon, mRarity);
        }

        private void SetStar(Servant _Guardian)
        {
            // Grid columns and cell width come from ServantTable so a full row holds the maximum
            // grade.
            mStarGird.maxPerLine = ServantTable.gradeMax;
            mStarGird.cellWidth = ServantTable.cellWidth;

            for (int i = 0; i < mStarObjs.Count; i++)
            {
                mStarObjs[i].SetActive(true);
            }

            // Stars are added only while the pool is smaller than the grade; with 5 pooled and
            // grade 6, one star is created.
            for (int i = 0; i < _Guardian.grade; i ++)
            {
                if (i + 1 > mStarObjs.Count)
                {
                    AddStar(mStarGird.transform);
                }
            }

            bool active = false;
            // Pooled stars beyond the grade are hidden; with 5 pooled and grade 3, stars 3 and 4
            // are hidden and hideInactive lets Reposition close the gap.
            for (int i = _Guardian.grade; i < mStarObjs.Count; i++)
            {
                mStarObjs[i].SetActive(false);
                active = true;
            }
            
            mStarGird.hideInactive = active;
            mStarGird.Reposition();
        }

        public void SetLevel(int _Level)
        {
            mLv.text = "Lv." + _Level.ToString();
        }
        
        /// <summary>
        /// Party Character Click
        /// </summary>
        public void OnClickGuardian()
        {
            // Character type 0 is routed to hero selection and every other type to guardian
            // selection.
            if(mGuardianInfo.mGuardian.characterType == 0)
            {
                LobbySceneLogic.Inst.partyInfoUI.OnClickHeroSelect(mGuardianInfo.mGuardian.tableID, mIcon.transform.position);
            }
            else
            {
                LobbySceneLogic.Inst.partyInfoUI.OnClickSelect(mGuardianInfo.mGuardian.tableID, mIcon.transform.position);
            }
            
        }

        public void OnClickExpedtionGuardian()
        {
            LobbySceneLogic.Inst.contentUpperObject.mExpeditionUI.mExpeditionPartyUI.OnClickSelect(mGuardianInfo.mGuardian.tableID, mIcon.transform.position);
        }

        public void OnClickHero()
        {
            if (!IsActive)
                return;

            LobbySceneLogic.Inst.partyInfoUI.OnClickHeroSelect(mGuardianInfo.mGuardian.tableID, mIcon.transform.position);
        }

        public void InitToTableID(int TableID)
        {
            // Sets only the icon and clears the level text; stars, rarity and class icon keep
            // their previous values.
            Fensanix.ANewGDR.AData slotData = GameDataRepository.Inst.GetCharacterTableData(TableID);
            mIcon.spriteName = slotData.GetValue(CharacterTableKey.character_icon);
            IsActive = true;

            mLv.text = string.Empty;
        }

        /// <summary>
        /// Set Color
        /// </summary>
        public void SetColor(Color _Color)
        {
            // Tints both the gray icon and the main icon when present, so either icon variant
            // shows the same colour.
            if (mGrayIcon != null)
            {
                mGrayIcon.color = _Color;
            }

            if (mIcon != null)
            {
                mIcon.color = _Color;
            }
        }

        /// <summary>
        /// Per-cell data passed to UpdateData: the servant shown, the PartyCount mode that picks
        /// which parties mark it selected, and the team index used in SettingTeam mode.
        /// </summary>
        public class PartySlot
        {
            public Servant mGuardian;
            public GameObject mTarget;
            public string mFunction;
            public PartyInfoUI.PartyCount mPartyCount;
            public bool IsExpendition;
            public int mTeamIndex;
        }
    }
}
