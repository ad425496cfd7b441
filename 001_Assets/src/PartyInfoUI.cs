/*
 * Runs the party-formation screen. It lists the player's heroes and guardians, lets the user put
 * them into party slots or take them out, and starts the game mode that matches the selected party
 * once that party passes validation. SetPanel rebuilds the screen in a fixed order: it reads the
 * selected party ID and team index, configures the enter and mode buttons, rebuilds the slot
 * state, snapshots the parties and fills the roster grid. Tap handlers edit the live party held in
 * References._GamerData through the SetPartyMember family and then refresh the view. Hide either
 * keeps those edits or restores the snapshot in mPerPartys, depending on IsTeamChange.
 * OnClickPvPGame and OnClickStartGame dispatch by party ID to server requests, and their response
 * handlers write stage data and load the battle scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

using LitJson;
using Torvaria;
using static Fensanix.ANewGDR;
using Torvaria.Msg;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request.LeagueUp;
using Torvaria.Net.Request.League;

namespace Torvaria
{
    public class PartyInfoUI : BaseSceneUI
    {
#region Public Variable
        /// <summary>
        /// Stage ID that OnResponseBegin writes into BeginStage and uses to look up the scene file
        /// after a bonus or training stage begins.
        /// </summary>
        public int eventStageId;
        /// <summary>
        /// Overwritten from References._GamerData.selectPartyID on every SetPanel, so the initial 1
        /// only matters before the first SetPanel call.
        /// </summary>
        public int partyId = 1;

        public GameObject servantListObj;
        public GameObject playButton;
        public GameObject superiorPvPBtn;
        public GameObject infiniteBtn;
        /// <summary>
        /// Slot widgets in slot order; RefreshParty fills them by position, and index 0 is the hero
        /// slot that OnClickHeroSelect and OnClickPartyHero use.
        /// </summary>
        public ServantSlotUI[] partyMembers;
        public UIReuseGrid heroGird;
        public UIReuseGrid gaurdianGird;
        public UIButtonLabel[] SuperiorPvPBtnLabel;
        public UIButtonLabel[] InfiniteBtnLabel;
        public UILabel PartyLabel;
        public UILabel BtnEnterLabel;
        public GameObject mClickEffect;
        /// <summary>
        /// Per-slot occupancy rebuilt by RefreshParty; the SetPartyMember methods read IsSlot to
        /// decide whether a tap writes a servant or clears the slot.
        /// </summary>
        PartySlot[] partySlots;
        /// <summary>
        /// Rebuilt by SetPanel from the sorted roster: entries with characterType 0 go here, keyed
        /// by tableID.
        /// </summary>
        Dictionary<int, Servant> heros;
        /// <summary>
        /// Rebuilt by SetPanel with every roster entry whose characterType is not 0, keyed by
        /// tableID.
        /// </summary>
        Dictionary<int, Servant> guardians;
        /// <summary>
        /// Table ID of the servant last tapped in the roster; the SetPartyMember variants write
        /// this value into a slot.
        /// </summary>
        int selectServantId;
        /// <summary>
        /// Zero-based index of the highlighted team button; SetEnterCount derives it as mTeamIndex
        /// - 1 and OnClickTeam sets it to the tapped index.
        /// </summary>
        int pvpIndex = 0;
        

        /// <summary>
        /// Set by SetFiltering and cleared by HideInfo; while true, SetPanel drops roster entries
        /// by class according to classType.
        /// </summary>
        bool IsFiltering = false;
        public bool IsFriendFight = false;
        public bool IsSubStage = false;
        /// <summary>
        /// Grid entries by servant tableID, filled with Dictionary.Add in SetPanel, so it must be
        /// cleared before SetPanel runs again or the first repeated key throws; HideInfo, NoSave
        /// and OnClickTeam clear it.
        /// </summary>
        Dictionary<int, PartyGuardianSlot.PartySlot> guardianInfos = new Dictionary<int, PartyGuardianSlot.PartySlot>();
        /// <summary>
        /// True after a team button is tapped outside team-setting mode; SetPanel then skips
        /// SetPerParty so the snapshot taken when the screen opened is kept.
        /// </summary>
        bool IsTeamBtn = false;
        public enum Class{Tanker = 0, Dealer = 1, Supporter = 2};
        /// <summary>
        /// Mode chosen by SetButtun and copied into each roster slot; IsPerPartyGaurdian reads it
        /// to decide which sibling parties to check.
        /// </summary>
        PartyCount partyType;
        int classType = 0;
        int tapIndex = 0;
        int mStageIndex;
        Fensanix.ABDR.TableData tdStage;
        GameObject stageInfoUIGameObject;
        public UILabel[] tabLabels;
        public GameObject mSortList;
        public UILabel mSortLabel;
        public UILabel mPower;
        public UILabel mPowerLabel;
        public UILabel mGuardianLabel;
        public UILabel mHeroLabel;

        public GameObject mShowMAtherBtn;
        public UILabel mShowMAtherBtnLabel;

        public GameObject mTeamSaveBtn;
        public UILabel mTeamSaveBtnLabel;

        public GameObject mEnterLeaf;
        public UILabel mEnterLeafCount;

        public MatchPlayerInfoUI mMatchPlayerInfoUI;
        public GameObject mConsecutivelyEnterBtn;
        /// <summary>
        /// When true, HideInfo keeps the live party edits; when false it calls PartyReset to
        /// restore the mPerPartys snapshot.
        /// </summary>
        bool IsTeamChange = false;
        /// <summary>
        /// Set by SetEnterCount when the contents table marks this party with new_interface == 1;
        /// it switches party reads and writes to the team-indexed overloads that take mTeamIndex.
        /// </summary>
        bool IsTeamSetting = false;
        bool IsSave = false;
        /// <summary>
        /// One-based team number; OnClickTeam stores _Index + 1 and SetEnterCount turns it back
        /// into the zero-based pvpIndex.
        /// </summary>
        int mTeamIndex = 0;

        /// <summary>
        /// Play action stored by NonPartyPlay or NonSuperiorPvPartyPlay while the no-guardian
        /// confirmation is open; YesPlay invokes it.
        /// </summary>
        ServantUpgadeEffectUI.DelegateRefresh mPlayMethod;
#endregion

        void Enable()
        {
            // Clears the team-button flag so the next SetPanel takes a fresh snapshot of the
            // party.
            IsTeamBtn = false;
        }

        void Start()
        {
            SetLabel();
        }

        protected override void OnShow(object _param)
        {

            // Registers Hide as the top menu's callback, so leaving through the top menu goes
            // through the save and restore checks in Hide.
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

                
            SetPanel();

           
        }

        private void SetPower(int _Power)
        {
            // Shows the combined power value the party reports through GetPower.
            mPower.text = _Power.ToString();
        }
    
        void RefreshGaurdianList(int _ClassType)
        {
            // Rebuilds the guardian grid from guardianInfos without reading the roster again, so
            // the slots created by SetPanel are reused. A class of 0 keeps every entry; any other
            // value keeps only servants whose class_type maps to that value through
            // ServantTable.GetTypeByClassType.
            gaurdianGird.ClearItem(true);

            foreach (KeyValuePair<int, PartyGuardianSlot.PartySlot> info in guardianInfos)
            {
                Servant guardian = info.Value.mGuardian;
                if (_ClassType == 0 || (int)ServantTable.GetTypeByClassType(guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type)) == _ClassType)
                {
                    gaurdianGird.AddItem( info.Value, false);
                }
            }

            gaurdianGird.UpdateAllCellData();
            gaurdianGird.ResetPosition();
        }

        /// <summary>
        /// Each step depends on the one before it: mTeamIndex feeds SetEnterCount, SetEnterCount
        /// sets IsTeamSetting and pvpIndex for SetButtun, SetButtun sets partyType for the slots
        /// built below, and RefreshParty needs IsTeamSetting to pick the right party.
        /// </summary>
        public void SetPanel()
        {
            tapIndex = 0;
            selectServantId = 0;
            IsTeamChange = false;
            heros = new Dictionary<int, Servant>();
            guardians = new Dictionary<int, Servant>();

            partyId = References._GamerData.selectPartyID;
            // In team-setting mode mTeamIndex is kept as OnClickTeam left it rather than reloaded
            // from the stored party index.
            if (!IsTeamSetting)
            {
                mTeamIndex = References._GamerData.GetPartyIndex(partyId);
            }
            SetEnterCount();
            SetButtun();
            RefreshParty();
            // Takes the restore snapshot only when the panel was not rebuilt by a team button tap
            // outside team-setting mode.
            if (!IsTeamBtn)
            {
                SetPerParty(References._GamerData.selectPartyID);
                
                IsTeamBtn = false;
            }

            Servant[] array = References._GamerData.guardians.mGuardianList;

            // Orders the roster by level, then rarity, then grade (all descending), then tableID
            // ascending, before it is split into heroes and guardians.
            BubbleSort(array); 

            foreach (Servant row in array)
            {
                if (IsFiltering)
                {
                    // The filter skips the classes named in each branch: classType 0 drops None
                    // and MagicTanker, 1 drops the three dealer types, 2 drops Supporter, and any
                    // other value keeps everything.
                    ClassType type = (ClassType)row.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type);

                    if (classType == 0 )
                    {
                        if (type == ClassType.None || type == ClassType.MagicTanker)
                        {
                            continue;
                        }
                    }
                    else if (classType == 1)
                    {
                        if (type == ClassType.PhyiscalLongDealer || type == ClassType.PhyiscalShortDealer ||
                            type == ClassType.MagicDealer)
                        {
                            continue;
                        }
                    }
                    else if (classType == 2)
                    {
                        if (type == ClassType.Supporter)
                        {
                            continue;
                        }
                    }
                }

                // A roster entry goes to heros only when its characterType is 0; every other value
                // is treated as a guardian.
                if (row.characterType == 0)
                    heros.Add(row.tableID, row);
                else
                    guardians.Add(row.tableID, row);
            }

            // Initializes the grid only the first time, when it has no child cells yet.
            if (gaurdianGird.transform.childCount == 0)
            {
                gaurdianGird.InitData(null, null, "");
            }

            gaurdianGird.ClearItem(true);
            // Heroes are added before guardians, so they come first in the grid. Hero cells call
            // OnClickHeroSelect and guardian cells call OnClickSelect on this object, by method
            // name.
            PartyGuardianSlot.PartySlot partySlot = new PartyGuardianSlot.PartySlot();
            foreach (KeyValuePair<int, Servant> hero in heros)
            {
                partySlot = new PartyGuardianSlot.PartySlot();
                partySlot.mGuardian = hero.Value;
                partySlot.mTarget = gameObject;
                partySlot.mFunction = "OnClickHeroSelect";
                partySlot.mPartyCount = partyType;
                partySlot.mTeamIndex = mTeamIndex;
                gaurdianGird.AddItem(partySlot, false);
                guardianInfos.Add(hero.Value.tableID, partySlot);
            }
            foreach (KeyValuePair<int, Servant> guardian in guardians)
            {
                partySlot = new PartyGuardianSlot.PartySlot();
                partySlot.mGuardian = guardian.Value;
                partySlot.mTarget = gameObject;
                partySlot.mFunction = "OnClickSelect";
                partySlot.mPartyCount = partyType;
                partySlot.mTeamIndex = mTeamIndex;
                gaurdianGird.AddItem(partySlot, false);
                guardianInfos.Add(guardian.Value.tableID, partySlot);

            }

            gaurdianGird.UpdateAllCellData();
            gaurdianGird.ResetPosition();

            // Resets the sort label to the "All" text to match tapIndex, which was reset to 0
            // above.
            SetLabel(0);
        }

        /// <summary>
        /// Tapping the tab that is already active does nothing; otherwise the grid is refiltered
        /// from guardianInfos and the sort dropdown is closed.
        /// </summary>
        public void OnClickTab(int _Index)
        {
            if (tapIndex == _Index)
            {
                return;
            }

            tapIndex = _Index;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);

            RefreshGaurdianList(tapIndex);
            SetLabel(_Index);
            mSortList.SetActive(false);
        }

        public void OnClickSortList()
        {
            mSortList.SetActive(!mSortList.activeSelf);
        }

        /// <summary>
        /// Maps the class index 0 to 3 onto the All, Tanker, Dealer and Supporter label text; any
        /// other value leaves the label unchanged.
        /// </summary>
        public void SetLabel(int _ClassType)
        {
            if(_ClassType == 0)
            {
                mSortLabel.text = StringTable.Get("$$All");

            }else if(_ClassType == 1)
            {
                mSortLabel.text = StringTable.Get("$$Tanker");
            }
            else if(_ClassType == 2)
            {
                mSortLabel.text = StringTable.Get("$$Dealer");    
            }
            else if(_ClassType == 3)
            {
                mSortLabel.text = StringTable.Get("$$Supporter");
            }
        }

        public void SetConsecutivelyEnterBtn(bool _Active)
        {
            mConsecutivelyEnterBtn.SetActive(_Active);
        }

#region Select PerParty

        /// <summary>
        /// Deep copies of the parties taken when the panel opens; PartyReset writes them back when
        /// the user leaves without saving, and Hide and OnClickTeam compare against element 0 to
        /// detect edits.
        /// </summary>
        List<Party> mPerPartys = new List<Party>();
        /// <summary>
        /// Snapshots every sibling party of a multi-party mode at once (IDs 16 to 17, the super PvP
        /// defend range, or the attack range), so switching between team buttons does not need a
        /// new snapshot. Single-party modes store one copy, taken from the team-indexed overload
        /// when IsTeamSetting is on.
        /// </summary>
        private void SetPerParty(int _PartyID)
        {
            if(_PartyID >= 16 && _PartyID <= 17)
            {
                for (int i = 0; i < ContentsInfoTableKey.infinite_party_count; i++)
                {
                    Party party = References._GamerData.GetPartyObject(ContentsInfoTableKey.InfiniteDungeon + i);
                    mPerPartys.Add(new Party(party));
                }

            }
            else if( _PartyID >= ContentsInfoTableKey.SuperPvPDefend && _PartyID < ContentsInfoTableKey.SuperPvPAttack)
            {
                for (int i = 0; i < ContentsInfoTableKey.superpvp_party_count; i++)
                {
                    Party party = References._GamerData.GetPartyObject(ContentsInfoTableKey.SuperPvPDefend + i);
                    mPerPartys.Add(new Party(party));
                }
            }
            else if (_PartyID >= ContentsInfoTableKey.SuperPvPAttack && _PartyID < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
            {
                for (int i = 0; i < ContentsInfoTableKey.superpvp_party_count; i++)
                {
                    Party party = References._GamerData.GetPartyObject(ContentsInfoTableKey.SuperPvPAttack + i);
                    mPerPartys.Add(new Party(party));
                }
            }
            else if(!IsTeamSetting)
            {
                Party party = References._GamerData.GetPartyObject(_PartyID);
                mPerPartys.Add(new Party(party));
            }
            else
            {
                Party party = References._GamerData.GetPartyObject(_PartyID, mTeamIndex);
                mPerPartys.Add(new Party(party));
            }
        }
#endregion

    /// <summary>
    /// Highlights the button at pvpIndex in the matching button row and sets partyType. The super
    /// PvP and infinite dungeon checks come after the team-setting block, so for a super PvP party
    /// ID, SuperiopPvP replaces SettingTeam.
    /// </summary>
    private void SetButtun()
        {
            if (IsTeamSetting)
            {
                for (int i = 0; i < SuperiorPvPBtnLabel.Length; i++)
                {
                    if (i == pvpIndex)
                    {
                        SuperiorPvPBtnLabel[i].SetSprite(true);
                    }
                    else
                    {
                        SuperiorPvPBtnLabel[i].SetSprite(false);
                    }
                }
                // For any other party ID this stays SettingTeam; outside team-setting mode
                // partyType keeps the value from the last HideInfo, which is Normal.
                partyType = PartyCount.SettingTeam;
                superiorPvPBtn.SetActive(true);
            }
            if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPDefend && References._GamerData.selectPartyID < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
            {
                for (int i = 0; i < SuperiorPvPBtnLabel.Length; i++)
                {
                    if (i == pvpIndex)
                    {
                        SuperiorPvPBtnLabel[i].SetSprite(true);
                    }
                    else
                    {
                        SuperiorPvPBtnLabel[i].SetSprite(false);
                    }
                }
                partyType = PartyCount.SuperiopPvP;
                superiorPvPBtn.SetActive(true);
            }
            else if (References._GamerData.selectPartyID >= ContentsInfoTableKey.InfiniteDungeon && References._GamerData.selectPartyID < ContentsInfoTableKey.InfiniteDungeon + ContentsInfoTableKey.infinite_party_count)
            {
                for (int i = 0; i < InfiniteBtnLabel.Length; i++)
                {
                    if (i == pvpIndex)
                    {
                        InfiniteBtnLabel[i].SetSprite(true);
                    }
                    else
                    {
                        InfiniteBtnLabel[i].SetSprite(false);
                    }
                }
                partyType = PartyCount.InfiniteDungeon;
                infiniteBtn.SetActive(true);
            }
        }

        /// <summary>
        /// Reads the contents table row for partyId to choose between direct play and team setting,
        /// then adjusts the enter button text and the opponent-info button for specific party IDs.
        /// </summary>
        public void SetEnterCount()
        {
            mShowMAtherBtn.SetActive(false);
            AData contentsData = GameDataRepository.Inst.GetContentsInfoTableData(partyId);
            int NewInterface = contentsData.GetValueInt(ContentsInfoTableKey.new_interface);
            // A new_interface value of 1 turns on team-setting mode; any other value keeps the
            // direct-play flow.
            IsTeamSetting = NewInterface == 1;
            if (!IsTeamSetting)
            {
                ((Fensanix.FunctionCollection.Param)playButton.GetComponent<UIClickEvent>().signalOnClick.functions[0]).param2 = "OnClickPvPGame";
                BtnEnterLabel.text = StringTable.Get("$$GameEnter");
            }
            else
            {
                ((Fensanix.FunctionCollection.Param)playButton.GetComponent<UIClickEvent>().signalOnClick.functions[0]).param2 = "OnClickSelectTeam";
                BtnEnterLabel.text = StringTable.Get("$$TeamSettingCommit");
                // Converts the one-based team number into a button index, for example mTeamIndex 2
                // gives pvpIndex 1, which highlights the second team button.
                pvpIndex = mTeamIndex - 1;
            }

            // The save button is shown only in team-setting mode.
            mTeamSaveBtn.SetActive(IsTeamSetting);

            if (partyId == 1)
            {

            }
            else if (partyId == 3)
            {
                BtnEnterLabel.text = StringTable.Get("$$TeamReorganization");
            }
            
            else if (partyId == 4)
            {
                // Party 4 and the super PvP attack range show the button that opens the opponent's
                // info through ShowMatcherInfo.
                mShowMAtherBtn.SetActive(true);
            }
           
            else if (partyId == 6)
            {
            }
            else if (partyId == 7)
            {
            }
            else if (partyId == 8)
            {
            }
            else if (partyId == 9)
            {
            }
            else if (partyId == 10)
            {
            }
            else if (partyId == 11)
            {
            }
            else if (partyId == 12)
            {
            }
            else if (partyId == 13)
            {
            }
            else if (partyId == 14)
            {
            }
            else if (partyId == 15)
            {
            }
            else if (partyId >= 16 && partyId <= 17)
            {

            }
            else if (partyId >= ContentsInfoTableKey.SuperPvPDefend && partyId < ContentsInfoTableKey.SuperPvPAttack)
            {
                // The super PvP defend range uses the same reorganize caption as party 3.
                BtnEnterLabel.text = StringTable.Get("$$TeamReorganization");
            }
            else if (partyId >= ContentsInfoTableKey.SuperPvPAttack && partyId < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
            {
                mShowMAtherBtn.SetActive(true);
            }
            else if (partyId == 24)
            {
            }
            else if (partyId == 25)
            {
            }
            else if (partyId == 27)
            {
            }
        }

        /// <summary>
        /// Shows the consecutive-entry button only when mStageIndex has a clear record.
        /// </summary>
        public void SetRefreshHardStageCount()
        {
            Stage.Clear clearStage = References._GamerData.StageData.GetStageInfo(mStageIndex);
            SetConsecutivelyEnterBtn(true);
            if (clearStage == null)
            {
                SetConsecutivelyEnterBtn(false);
            }

            // In hard mode the button is also hidden once no entries remain for this stage.
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {
                int max = References._GamerData.mVip.mResetCount.mHardMax;
                int count = References._GamerData.StageData.GetHardStageCount(mStageIndex);

                Stage.Clear hardStage = References._GamerData.StageData.GetClearHardStage(mStageIndex);
                if (count <= 0)
                {
                    SetConsecutivelyEnterBtn(false);
                }
                    
            }

        }

        /// <summary>
        /// Fills the fixed labels once from Start. Each team button is captioned with its one-based
        /// number followed by the localized suffix, for example "1" and "2" for two buttons.
        /// </summary>
        private void SetLabel()
        {
            PartyLabel.text = StringTable.Get("$$PartyMember");
            mShowMAtherBtnLabel.text = StringTable.Get("$$OppoentInfo");
            mPowerLabel.text = StringTable.Get("$$GuardianPower");
            mTeamSaveBtnLabel.text = StringTable.Get("$$TeamSettingMemory");
            mHeroLabel.text = StringTable.Get("$$HeroSlot");
            mGuardianLabel.text = StringTable.Get("$$GuardianSlot");

            for (int i = 0; i < SuperiorPvPBtnLabel.Length; i++)
            {
                SuperiorPvPBtnLabel[i].SetLabel((i+1).ToString() + StringTable.Get("$$SetTeam"));
            }

            for (int i = 0; i < InfiniteBtnLabel.Length; i++)
            {
                InfiniteBtnLabel[i].SetLabel((i + 1).ToString() + StringTable.Get("$$SetTeam"));
            }

            // Assumes tabLabels has at least four entries, in the order All, Tanker, Dealer,
            // Supporter.
            tabLabels[0].text = StringTable.Get("$$All");
            tabLabels[1].text = StringTable.Get("$$Tanker");
            tabLabels[2].text = StringTable.Get("$$Dealer");
            tabLabels[3].text = StringTable.Get("$$Supporter");
        }

		/// <summary>
		/// Only stores the filter; it takes effect on the next SetPanel, and HideInfo turns it off
		/// again.
		/// </summary>
		public void SetFiltering(int _classType)
		{
            IsFiltering = true;
			classType = _classType;
		}

        /// <summary>
        /// Redraws the grid cells and then rebuilds the slot state and widgets from the current
        /// party.
        /// </summary>
        public void Refresh()
        {
            RefreshGuardianList();
            RefreshParty();
        }

        /// <summary>
        /// Reads the party the same way the editors write it, plain or team-indexed, and rebuilds
        /// partySlots from it. If the party is missing it returns early and keeps the previous
        /// partySlots.
        /// </summary>
        public void RefreshParty()
        {
            Party party = null;
            if (!IsTeamSetting)
            {
                party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            }
            else
            {
                party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);
            }

            if (party == null)
            {
                return;
            }

            // Sized by slot_id_type_count while the loop runs over partyMembers, so partyMembers
            // must not have more entries than that count.
            partySlots = new PartySlot[ContentsInfoTableKey.slot_id_type_count];

            int index = new int();
            
            foreach (ServantSlotUI partyMember in partyMembers)
            {
                partySlots[index] = new PartySlot();
                // A filled slot records its servant's table ID and sets IsSlot, which the
                // SetPartyMember variants later read to decide between clearing and writing.
                if (!party.IsSlotEmpty(index))
                {
                    Servant servant = References._GamerData.GetServantByTableID(party.GetValue(index));
                    partyMember.Init(servant, false);
                    partySlots[index].mTableID = servant.tableID;
                    partySlots[index].IsSlot = true;
                }
                else
                {
                    partyMember.SetPartyActive(false);
                }

                index++;
            }
            SetPower(party.GetPower());

            party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
        }

        public void RefreshHeroList()
        {
            heroGird.UpdateAllCellData();
        }


        public void RefreshGuardianList()
        {
            gaurdianGird.UpdateAllCellData();
        }

        public void Reset()
        {
            Hide();
        }

        /// <summary>
        /// Writes the mPerPartys snapshot back over the live parties, covering the same ID groups
        /// as SetPerParty, so the snapshot must still be present; HideInfo clears it only after
        /// this call.
        /// </summary>
        void PartyReset()
        {
            int partyID = References._GamerData.selectPartyID;
            if (partyID >= 16 && partyID <= 17)
            {
                for (int i = 0; i < ContentsInfoTableKey.infinite_party_count; i++)
                {
                    References._GamerData.SetPartyObject(ContentsInfoTableKey.InfiniteDungeon + i, mPerPartys[i]);
                }
            }
            else if (partyID >= ContentsInfoTableKey.SuperPvPDefend && partyID < ContentsInfoTableKey.SuperPvPAttack)
            {
                for (int i = 0; i < ContentsInfoTableKey.superpvp_party_count; i++)
                {
                    References._GamerData.SetPartyObject(ContentsInfoTableKey.SuperPvPDefend + i, mPerPartys[i]);
                }
            }
            else if (partyID >= ContentsInfoTableKey.SuperPvPAttack && partyID < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
            {
                for (int i = 0; i < ContentsInfoTableKey.superpvp_party_count; i++)
                {
                    References._GamerData.SetPartyObject(ContentsInfoTableKey.SuperPvPAttack + i, mPerPartys[i]);
                }
            }
            else if (partyID == 3)
            {
                References._GamerData.SetPartyObject(partyID, mPerPartys[0]);

                // Party 3 also refreshes the normal PvP defend team display after the restore.
                LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mNomralPvP.SetDefendTeam();
            }
            else if (IsTeamSetting)
            {
                References._GamerData.SetPartyObject(partyID, mTeamIndex, mPerPartys[0]);
            }
            else
            {
                References._GamerData.SetPartyObject(partyID, mPerPartys[0]);
            }
            
        }

        /// <summary>
        /// Hides the base Hide and is the callback given to the top menu. In team-setting mode an
        /// invalid team keeps the panel open and re-registers the top menu; a team that differs
        /// from the snapshot asks whether to save first.
        /// </summary>
        public virtual new void Hide()
        {
            if(IsTeamSetting)
            {
                Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);
                
                 // A null play method means NonPartyPlay only reports a missing hero or an empty
                 // party and never opens the no-guardian prompt.
                 if(NonPartyPlay(party, null))
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.DelteUI();
                    LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
                    return;
                }
                else
                {
                    // Equals compares the edited team with the copy taken on open; the dialog
                    // answers go to YesSaveNoShow or NoSaveNoShow, and both end in HideInfo.
                    if(!party.Equals(mPerPartys[0]))
                    {
                        SaveTeam(new Fensanix.Util.BaseDelegateParams(YesSaveNoShow), new Fensanix.Util.BaseDelegateParams(NoSaveNoShow));
                        return;
                    }
                }
   
            }

            HideInfo();
        }

        /// <summary>
        /// Declining to save leaves IsTeamChange false, so HideInfo restores the snapshot.
        /// </summary>
        void NoSaveNoShow( params object[] _params)
        {
            IsTeamChange = false;
            HideInfo();
        }

        /// <summary>
        /// Accepting pushes the team into the active party when it is the active team, then sets
        /// IsTeamChange so HideInfo keeps the edits.
        /// </summary>
        void YesSaveNoShow( params object[] _params)
        {
            SetPartySettingInfo();
            IsTeamChange = true;
            HideInfo();
        }

        /// <summary>
        /// Resets all per-open state. PartyReset runs before mPerPartys.Clear because it reads the
        /// snapshot.
        /// </summary>
        void HideInfo()
        {
            IsFiltering = false;
            pvpIndex = 0;
            partyType = PartyCount.Normal;
            guardianInfos.Clear();
            superiorPvPBtn.SetActive(false);
            infiniteBtn.SetActive(false);
            IsTeamBtn = false;

            References._GamerData.IsConsecutivelyStage = false;

            if(!IsTeamChange)
             PartyReset();
            IsTeamChange = false;
            IsTeamSetting = false;
            mPerPartys.Clear();
            base.Hide();
        }

        /// <summary>
        /// Coroutine that waits _Time seconds and then starts a normal stage through PlayMainGame.
        /// </summary>
        IEnumerator TimePlayMainGame(float _Time)
        {
            yield return new WaitForSeconds(_Time);
            PlayMainGame();
        }

        void PlayMainGame()
        {
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
                StartGame();
        }

        /// <summary>
        /// Entry for normal stages. The consecutive flag is cleared first, so a manual start is
        /// never treated as an automatic repeat, and PlayMainGame is passed as the action for the
        /// no-guardian confirmation.
        /// </summary>
        public void OnClickStartGame()
        {
            References._GamerData.IsConsecutivelyStage = false;

            if (NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayMainGame))
            {
                return;
            }

            PlayMainGame();
        }

        /// <summary>
        /// Validates the team under edit and then asks whether to save it: YesSave persists it and
        /// NoSave rolls it back.
        /// </summary>
        public void OnClickSaveTeam()
        {
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);
            if(NonPartyPlay(party, null))
            {
                return;
            }
            References.Inst.sysMsgUI.SetFuncYes(YesSave);
            References.Inst.sysMsgUI.SetFuncNo(NoSave);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$TeamSetSave"), false);
        }

        /// <summary>
        /// Opens the save confirmation with caller-supplied answers, which lets Hide and
        /// OnClickTeam continue differently after the choice.
        /// </summary>
        void SaveTeam(Fensanix.Util.BaseDelegateParams _Yes, Fensanix.Util.BaseDelegateParams _No)
        {
            References.Inst.sysMsgUI.SetFuncYes(_Yes);
            References.Inst.sysMsgUI.SetFuncNo(_No);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$TeamSetSave"), false);
        }

        /// <summary>
        /// Bound to the play button in team-setting mode; a valid team becomes the active one
        /// through SetSelectTeam.
        /// </summary>
        public void OnClickSelectTeam()
        {
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);
            if (NonPartyPlay(party, null))
            {
                return;
            }

            SetSelectTeam();
        }

        /// <summary>
        /// Pushes the team into the active party when needed, takes a fresh snapshot so later
        /// restores return to the saved state, and writes the data.
        /// </summary>
        void YesSave(params object[] _params)
        {
            SetPartySettingInfo();

            mPerPartys.Clear();
            SetPerParty(References._GamerData.selectPartyID);
            References.Inst.WriteData();
        }

        void YesSelect(params object[] _params)
        {
            SetSelectTeam();
        }
        /// <summary>
        /// Drops the edits by restoring the snapshot and rebuilding the panel; guardianInfos is
        /// cleared first because SetPanel adds every entry again.
        /// </summary>
        void NoSave(params object[] _params)
        {
            guardianInfos.Clear();
            PartyReset();
            SetPanel();
        }

        /// <summary>
        /// Copies team mTeamIndex into the main party for the selected ID, records that index as
        /// the party's active team and persists. IsTeamChange is set so the later HideInfo does not
        /// undo the copy.
        /// </summary>
        void SetSelectTeam()
        {
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            party.SetParty(References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex));
    
            References._GamerData.SetPartyIndex(References._GamerData.selectPartyID, mTeamIndex);
            IsTeamChange = true;
            References.Inst.WriteData();

            if(LobbySceneLogic.Inst.mPartySettingInfoUI != null)
            {
                LobbySceneLogic.Inst.mPartySettingInfoUI.SetPanel();
            }

            IsTeamSetting = false;

            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();

            // Party 1 also flags the lobby to refresh its guardians.
            if (References._GamerData.selectPartyID == 1)
            {
                LobbySceneLogic.Inst.IsRefreshGaurdians = true;
            }
        }

        void LobbyDataRefresh()
        {
            if (References._GamerData.selectPartyID == 1)
                LobbySceneLogic.Inst.RefreshData();
        }

        void Close()
        {
            selectServantId = 0;
            window.SetActive(false);
        }

        /// <summary>
        /// Hero taps always go to slot 0. A hero already in the slot is ignored. Otherwise IsSlot
        /// is forced false so SetPartyMember writes instead of clearing; for example, with 101 in
        /// the slot, tapping 205 writes 205.
        /// </summary>
        public void OnClickHeroSelect(int _servantId, Vector3 _pos)
        {
            if (partySlots[0].mTableID == _servantId)
            {
                return;
            }
            else if (selectServantId != _servantId)
            {
                partySlots[0].IsSlot = false;
            }

            selectServantId = _servantId;
            // A hero already used in a sibling party of the same mode is rejected without
            // feedback.
            if (IsPerPartyGaurdian(_servantId))
            {
                return;
            }

            if (References._GamerData.selectPartyID >= ContentsInfoTableKey.InfiniteDungeon && References._GamerData.selectPartyID < ContentsInfoTableKey.InfiniteDungeon + ContentsInfoTableKey.infinite_party_count)
            {
                // In the infinite dungeon the chosen hero is written into slot 0 of every party
                // from 16 up to 16 + infinite_party_count - 1.
                for (int i = 0; i < ContentsInfoTableKey.infinite_party_count; i++)
                {
                    SetPartyMember(0, 16 + i);
                }
            }
            else
            {
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSelect);
                SetPartyMember(0);
            }
            Instantiate(mClickEffect, _pos, new Quaternion());
            Refresh();
        }

        /// <summary>
        /// Toggles a guardian: if it is already in the party, its slot is cleared; otherwise it
        /// goes into the first empty slot. Party 8 rejects guardians with a message, and a full
        /// party ignores new ones.
        /// </summary>
        public void OnClickSelect(int _servantId, Vector3 _pos)
        {
            if (References._GamerData.selectPartyID == 8)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoServentNeed"));
                return;
            }

            Party party = null;
            if (!IsTeamSetting)
            {
                party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            }
            else
            {
                party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);
            }

            if (!party.IsParty(_servantId) && party.IsFull())
            {
                return;
            }

            if (IsPerPartyGaurdian(_servantId))
            {
                return;
            }

            int index = 0;
            if (party.IsParty(_servantId))
            {
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianUnSelect);
                // IsSlot is true for the servant's own slot, so SetPartyMember below clears it
                // instead of writing.
                index = party.GetSlot(_servantId);
            }
            else
            {
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSelect);
                // The empty slot has IsSlot false in partySlots, so SetPartyMember writes
                // selectServantId there.
                index = party.GetEmptySlot();
            }
            selectServantId = _servantId;
            SetPartyMember(index);


            Instantiate(mClickEffect, _pos, new Quaternion());
            RefreshGuardianList();
            RefreshParty();
        }

        /// <summary>
        /// Returns true when the servant is already in another party of the same multi-party mode.
        /// The selected party is skipped; for example, with three super PvP parties and the second
        /// attack party selected, only the first and third are checked. Other modes always return
        /// false.
        /// </summary>
        bool IsPerPartyGaurdian(int _GaurdianId)
        {
            if(partyType == PartyCount.SuperiopPvP)
            {
                int partyId = ContentsInfoTableKey.SuperPvPAttack;
                if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPDefend && References._GamerData.selectPartyID < ContentsInfoTableKey.SuperPvPAttack)
                {
                    partyId = ContentsInfoTableKey.SuperPvPDefend;
                }

                for (int i = 0; i < ContentsInfoTableKey.superpvp_party_count; i++)
                {
                    if (partyId + i == References._GamerData.selectPartyID)
                    {
                        continue;
                    }
                    Party party = References._GamerData.GetPartyObject(partyId + i);
                    if(party.IsParty(_GaurdianId))
                    {
                        return true;
                    }
                }
            }
            else if(partyType == PartyCount.InfiniteDungeon)
            {
                int partyId = ContentsInfoTableKey.InfiniteDungeon;

                for (int i = 0; i < ContentsInfoTableKey.infinite_party_count; i++)
                {
                    if (partyId + i == References._GamerData.selectPartyID)
                    {
                        continue;
                    }
                    Party party = References._GamerData.GetPartyObject(partyId + i);
                    if (party.IsParty(_GaurdianId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Routes a slot edit to the plain party or to the team-indexed party, depending on
        /// IsTeamSetting.
        /// </summary>
        void SetPartyMember(int _slotId)
        {
            if (!IsTeamSetting)
            {
                SetNoSavePartyMember(_slotId);
            }
            else
            {
                SetSavePartyMember(_slotId);
            }
        }

        void SetPartyMember(int _slotId, int _partyId)
        {
            if (!IsTeamSetting)
            {
                SetNoSavePartyMember(_slotId, _partyId);
            }
            else
            {
                SetSavePartyMember(_slotId, _partyId);
            }
        }

        /// <summary>
        /// Toggles the slot: a slot marked empty in partySlots gets selectServantId, and an
        /// occupied one is set to 0. The power label is then recomputed from the party.
        /// </summary>
        void SetNoSavePartyMember(int _slotId)
        {
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            if (!partySlots[_slotId].IsSlot)
            {
                References._GamerData.SetPartyValue(_slotId, selectServantId);                
            }
            else
            {
                party.SetValue(_slotId, 0);
            }
            SetPower(party.GetPower());
        }

        /// <summary>
        /// Unconditionally writes selectServantId into the given slot of another party, as used for
        /// the shared infinite-dungeon hero.
        /// </summary>
        void SetNoSavePartyMember(int _slotId, int _partyId)
        {
            Party party = References._GamerData.GetPartyObject(_partyId);
            References._GamerData.SetPartyValue(_partyId, _slotId, selectServantId);
            SetPower(party.GetPower());
        }

        /// <summary>
        /// Same toggle as SetNoSavePartyMember, but on the team selected by mTeamIndex.
        /// </summary>
        void SetSavePartyMember(int _slotId)
        {
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);
            if (!partySlots[_slotId].IsSlot)
            {
                References._GamerData.SetPartyValue(party, _slotId, selectServantId);
            }
            else
            {
                party.SetValue(_slotId, 0);
            }
            SetPower(party.GetPower());
        }

        void SetSavePartyMember(int _slotId, int _partyId)
        {
            Party party = References._GamerData.GetPartyObject(_partyId, mTeamIndex);
            References._GamerData.SetPartyValue(_partyId, _slotId, selectServantId);
            SetPower(party.GetPower());
        }



        #region Select Team

        /// <summary>
        /// Switches selectPartyID to the tapped sibling within the current multi-party range and
        /// moves the button highlight. Outside team-setting mode it sets IsTeamBtn so SetPanel
        /// reuses the snapshot taken on open.
        /// </summary>
        public void OnClickTeam(int _Index)
        {
            guardianInfos.Clear();
            if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPDefend && References._GamerData.selectPartyID < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
            {
                if (References._GamerData.selectPartyID >= ContentsInfoTableKey.SuperPvPAttack)
                {
                    References._GamerData.selectPartyID = ContentsInfoTableKey.SuperPvPAttack + _Index;
                }
                else
                {
                    References._GamerData.selectPartyID = ContentsInfoTableKey.SuperPvPDefend + _Index;
                }
                for (int i = 0; i < SuperiorPvPBtnLabel.Length; i++)
                {
                    if (i == _Index)
                    {
                        SuperiorPvPBtnLabel[i].SetSprite(true);
                    }
                    else
                    {
                        SuperiorPvPBtnLabel[i].SetSprite(false);
                    }
                }
            }
            else if (References._GamerData.selectPartyID >= ContentsInfoTableKey.InfiniteDungeon && References._GamerData.selectPartyID < ContentsInfoTableKey.InfiniteDungeon + ContentsInfoTableKey.infinite_party_count)
            {
                References._GamerData.selectPartyID = ContentsInfoTableKey.InfiniteDungeon + _Index;
                for (int i = 0; i < InfiniteBtnLabel.Length; i++)
                {
                    if (i == _Index)
                    {
                        InfiniteBtnLabel[i].SetSprite(true);
                    }
                    else
                    {
                        InfiniteBtnLabel[i].SetSprite(false);
                    }
                }
            }
            // pvpIndex is updated before any save prompt, so YesNextTeamSave and NoNextTeamSave
            // can derive the new team number as pvpIndex + 1.
            pvpIndex = _Index;

            if (IsTeamSetting)
            {
                IsTeamBtn = false;
                Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex);

                    if(NonPartyPlay(party, null))
                    {
                        return;
                    }
                    else
                    {
                        
                        // Unsaved edits trigger a save prompt before switching teams. With no
                        // edits the old snapshot is dropped and SetPanel takes a new one for the
                        // newly selected team.
                        if(!party.Equals(mPerPartys[0]))
                        {
                            SaveTeam(new Fensanix.Util.BaseDelegateParams(YesNextTeamSave), new Fensanix.Util.BaseDelegateParams(NoNextTeamSave));
                            return;
                        }
                        mPerPartys.Clear();
                        mTeamIndex = _Index + 1;
                    }
       
                
            }
            else
            {
                IsTeamBtn = true;
            }

            SetPanel();
        }

        /// <summary>
        /// Acts only when the edited team is the party's active team: it refreshes the setting UI,
        /// flags the lobby refresh for party 1 and copies the team into the main party.
        /// </summary>
        void SetPartySettingInfo()
        {
            if (References._GamerData.GetPartyIndex(partyId) == mTeamIndex)
            {
                if (LobbySceneLogic.Inst.mPartySettingInfoUI != null)
                {
                    LobbySceneLogic.Inst.mPartySettingInfoUI.SetPanel();
                }
                if (References._GamerData.selectPartyID == 1)
                {
                    LobbySceneLogic.Inst.IsRefreshGaurdians = true;
                }

                Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
                party.SetParty(References._GamerData.GetPartyObject(References._GamerData.selectPartyID, mTeamIndex));
            }

        }

        void YesNextTeamSave(params object[] _params)
        {
            SetPartySettingInfo();
            mPerPartys.Clear();
            SetPartySettingInfo();
            mTeamIndex = pvpIndex + 1;
            References.Inst.WriteData();
            SetPanel();
        }

        /// <summary>
        /// Restores the old team from the snapshot before switching, then rebuilds the panel for
        /// team pvpIndex + 1.
        /// </summary>
        void NoNextTeamSave(params object[] _params)
        {
            PartyReset();
            mPerPartys.Clear();
            mTeamIndex = pvpIndex + 1;
            SetPanel();
        }

        #endregion

        /// <summary>
        /// Tapping a filled slot removes that member, since IsSlot makes SetPartyMember clear it;
        /// tapping an empty slot does nothing.
        /// </summary>
        public void OnClickPartyGuardian(int _SlotNum)
		{
            if (partySlots[_SlotNum].IsSlot)
            {
                Instantiate(mClickEffect, partyMembers[_SlotNum].transform.position, new Quaternion());
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianUnSelect);
                SetPartyMember(_SlotNum);
                Refresh();
            }
		}

        /// <summary>
        /// Removes the hero. For infinite-dungeon parties it also switches selectPartyID to the
        /// other party of the pair, rebuilds partySlots for it, clears its slot 0 and switches
        /// back; for example, from 16 it visits 17 and then returns to 16.
        /// </summary>
        public void OnClickPartyHero()
        {
            if (partySlots[0].IsSlot)
            {
                Instantiate(mClickEffect, partyMembers[0].transform.position, new Quaternion());
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianUnSelect);
                SetPartyMember(0);
                Refresh();
                if (partyId >= 16 && partyId <= 17)
                {
                    if (partyId == 16)
                    {
                        References._GamerData.selectPartyID = 17;
                    }
                    else if (partyId == 17)
                    {
                        References._GamerData.selectPartyID = 16;
                    }
                    RefreshParty();
                    SetPartyMember(0);
                    References._GamerData.selectPartyID = partyId;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Resets the begin-stage record, sends the non-zero member IDs of party 4 with the matched
        /// opponent's user number and rank, and continues in OnResponseSetPvPMatchPlayer.
        /// </summary>
        void PlayArena()
        {
            References._GamerData.StageData.BeginStage.StageID = 0;
            References._GamerData.StageData.BeginStage.dropsIDs.Clear();
            References._GamerData.StageData.BeginStage.uuID = string.Empty;

            List<int> tableIds = new List<int>();

            foreach (int tableId in References._GamerData.GetPartyTableIDs(4))
            {
                if (tableId != 0)
                    tableIds.Add(tableId);
            }
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.League.Fight(tableIds, References._GamerData.matchPlayer.mUserNum, References._GamerData.matchPlayer.mRank), OnResponseSetPvPMatchPlayer);
        }

        /// <summary>
        /// Friend battles send no server request; the arena scene is loaded directly with the
        /// friend battle stage ID.
        /// </summary>
        void PlayFriendArena()
        {
            References._GamerData.StageData.BeginStage.StageID = 0;
            References._GamerData.StageData.BeginStage.dropsIDs.Clear();
            References._GamerData.StageData.BeginStage.uuID = string.Empty;

            References._GamerData.selectStageID = Define.Value.ArenaFriendBattleID;
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Area_03_01);
        }

        void PlayContents()
        {
            RequestBegin();
        }
        /// <summary>
        /// Starts the chain OnResponseOpen, then OnResponseUDClean when a raid applies, then
        /// OnResponseUDBegin.
        /// </summary>
        void PlayDimensionDoor()
        {
            NetworkProcessor.Inst.Request(new Net.Request.Endless.Open(), OnResponseOpen);
        }
        void PlaySuperPvPDefend()
        {
            Hide();
        }
        void PlaySuperPvPAttack()
        {
            RequestSuperiorPVP();
        }
        void PlayWorldBoss()
        {

        }

        void PlayGuildDungeon()
        {

        }

        void PlayMission()
        {
            AData stageTable = GameDataRepository.Inst.GetStageTableData(References._GamerData.selectStageID);
            string sceneName = stageTable.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(sceneName);
        }

        /// <summary>
        /// The PvP team request sets IsTeamChange, so closing the panel afterwards keeps the
        /// submitted team.
        /// </summary>
        void PlayDefense()
        {
                RequestPvP();
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

        void PlaySuperiorDefense()
        {
            RequestSuperiorPvP();
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
        }

        /// <summary>
        /// Dispatches by partyId: each branch pins selectPartyID, sets the stage type where the
        /// server request needs one, validates the party and runs the matching play action either
        /// at once or through the no-guardian confirmation.
        /// </summary>
        public void OnClickPvPGame()
        {

            if (partyId == 3)
            {
                References._GamerData.selectPartyID = 3;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayDefense))
                {
                    return;
                }
                PlayDefense();
            }
            else if (partyId == 4)
            {
                if (!References._GamerData.IsFriendFight)
                {
                    References._GamerData.selectPartyID = 4;
                    if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayArena))
                    {
                        return;
                    }
                    PlayArena();
                }
                else
                {
                    References._GamerData.selectPartyID = 4;
                    if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayFriendArena))
                    {
                        return;
                    }
                    PlayFriendArena();
                }
            }

            if (partyId == 6)
            {
                References._GamerData.selectPartyID = 6;
                // IDs 6 to 8 start as bonus stages and IDs 9 to 15 as training stages;
                // RequestBegin picks the request from this stage type.
                References._GamerData.stageType = GamerData.StageType.Bonus;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 7)
            {
                References._GamerData.selectPartyID = 7;
                References._GamerData.stageType = GamerData.StageType.Bonus;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID),PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 8)
            {
                References._GamerData.selectPartyID = 8;
                References._GamerData.stageType = GamerData.StageType.Bonus;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }

            else if (partyId == 9)
            {
                References._GamerData.selectPartyID = 9;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 10)
            {
                References._GamerData.selectPartyID = 10;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 11)
            {
                References._GamerData.selectPartyID = 11;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();

            }
            else if (partyId == 12)
            {
                References._GamerData.selectPartyID = 12;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 13)
            {
                References._GamerData.selectPartyID = 13;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 14)
            {
                References._GamerData.selectPartyID = 14;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId == 15)
            {
                References._GamerData.selectPartyID = 15;
                References._GamerData.stageType = GamerData.StageType.Training;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayContents))
                {
                    return;
                }
                PlayContents();
            }
            else if (partyId >= 16 && partyId <= 17)
            {
                // Multi-party modes validate every party from a fixed first ID (16, 18 or 21)
                // across the mode's party count.
                References._GamerData.selectPartyID = 16;
                if(NonSuperiorPvPartyPlay(References._GamerData.selectPartyID, ContentsInfoTableKey.infinite_party_count , PlayDimensionDoor))
                {
                    return;
                }
                PlayDimensionDoor();
            }
            else if (partyId >= ContentsInfoTableKey.SuperPvPDefend && partyId < ContentsInfoTableKey.SuperPvPAttack)
            {
                References._GamerData.selectPartyID = 18;
                if(NonSuperiorPvPartyPlay(References._GamerData.selectPartyID, ContentsInfoTableKey.superpvp_party_count, PlaySuperiorDefense))
                {
                    return;
                }
                PlaySuperiorDefense();
            }
            else if (partyId >= ContentsInfoTableKey.SuperPvPAttack && partyId < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count )
            {
                References._GamerData.selectPartyID = 21;
                if(NonSuperiorPvPartyPlay(References._GamerData.selectPartyID, ContentsInfoTableKey.superpvp_party_count, PlaySuperPvPAttack))
                {
                    return;
                }
                PlaySuperPvPAttack();
            }
            else if (partyId == 24)
            {
                References._GamerData.selectPartyID = 24;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayWorldBoss))
                {
                    return;
                }
                PlayWorldBoss();
            }
            else if (partyId == 25)
            {
                References._GamerData.selectPartyID = 25;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayGuildDungeon))
                {
                    return;
                }
                PlayGuildDungeon();
            }
            else if (partyId == 27)
            {
                References._GamerData.selectPartyID = 27;
                if(NonPartyPlay(References._GamerData.GetPartyObject(References._GamerData.selectPartyID), PlayMission))
                {
                    return;
                }
                PlayMission();
            }
        }

        /// <summary>
        /// Loads the scene named in the guild stage table for selectStageID; CheckCondition is
        /// called on the lookup result before the scene name is read from it.
        /// </summary>
        void StartGuildDungeon()
        {
            
            AData stageTable = GameDataRepository.Inst.GetGuildStageTableData(References._GamerData.selectStageID);
            Fensanix.Util.CheckCondition(stageTable != null);
            string sceneName = stageTable.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(sceneName);
        }

        /// <summary>
        /// Marks the team as changed so HideInfo keeps it, then submits the league team;
        /// OnSetTeamResponse refreshes the defend team display.
        /// </summary>
        void RequestPvP()
        {
            IsTeamChange = true;
            PvPUI.RequestLeagueTeam(OnSetTeamResponse);
        }

        private void OnSetTeamResponse(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mNomralPvP.SetDefendTeam();
        }

        void RequestSuperiorPvP()
        {
            IsTeamChange = true;
            SuperiorPvPUI.RequestLeagueTeam(OnSetSuperiorTeamResponse);
        }

        private void OnSetSuperiorTeamResponse(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mSuperiorPvPUI.SetDefendTeam();
        }

        /// <summary>
        /// Sends the selected party's non-zero member IDs with the content slot. Only the Bonus and
        /// Training stage types send a request; any other type sends nothing.
        /// </summary>
        void RequestBegin()
        {
            List<int> tableIds = new List<int>();

            foreach (int tableId in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
            {
                if (tableId != 0)
                    tableIds.Add(tableId);
            }

            if (References._GamerData.stageType == GamerData.StageType.Bonus)
            {
                NetworkProcessor.Inst.Request(
                    new Torvaria.Net.Request.Daily.BounsStageBegin(References._GamerData.selectPartyID,
                        References._GamerData.contentSlot,
                        tableIds), OnResponseBegin);
            }
            else if (References._GamerData.stageType == GamerData.StageType.Training)
            {
                NetworkProcessor.Inst.Request(
                    new Torvaria.Net.Request.Daily.TrainingStageBegin(References._GamerData.selectPartyID,
                        References._GamerData.contentSlot,
                        tableIds), OnResponseBegin);
            }
        }

        void RequestGuildBegin()
        {
            NetworkProcessor.Inst.Request(
                new Torvaria.Net.Request.Guild.GuildDungeon.begin(References._GamerData.myGuild.mNum,
                    References._GamerData.selectGuildAreaID,
                    References._GamerData.selectStageID), OnResponseGuildBegin);
        }

        void RequestWorldBossBegin()
        {
            NetworkProcessor.Inst.Request(
                new Torvaria.Net.Request.Guild.WorldBoss.begin(References._GamerData.myGuild.mNum,
                    References._GamerData.selectGuildAreaID), OnResponseWroldBossBegin);
        }

        /// <summary>
        /// Builds one list per attack party, keyed "A", "B" and "C" from parties 21, 22 and 23,
        /// with empty slots dropped; for example, slots [5, 0, 9, 0] in party 21 give A = [5, 9].
        /// </summary>
        void RequestSuperiorPVP()
        {
            SuperiorPvPUI.Match match = References._GamerData.SuperiorMatchPlayer;
            List<int> tableIdsA = new List<int>();
            List<int> tableIdsB = new List<int>();
            List<int> tableIdsC = new List<int>();

            foreach (int tableId in References._GamerData.GetPartyTableIDs(21))
            {
                if (tableId != 0)
                    tableIdsA.Add(tableId);
            }

            foreach (int tableId in References._GamerData.GetPartyTableIDs(22))
            {
                if (tableId != 0)
                    tableIdsB.Add(tableId);
            }

            foreach (int tableId in References._GamerData.GetPartyTableIDs(23))
            {
                if (tableId != 0)
                    tableIdsC.Add(tableId);
            }

            Dictionary<string, List<int>> mTableIds = new Dictionary<string, List<int>>();
            mTableIds.Add("A", tableIdsA);
            mTableIds.Add("B", tableIdsB);
            mTableIds.Add("C", tableIdsC);

            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.LeagueUp.Fight(mTableIds, match.mUserNum, match.mRank), OnResponseSetSuperiorPvPMatchPlayer);
        }

        void RequestNormalBegin()
        {
            List<int> tableIds = new List<int>();

            foreach (int tableId in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
            {
                if (tableId != 0)
                    tableIds.Add(tableId);
            }

            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.Begin(mStageIndex, tableIds), OnResponseNormalBegin);
        }

        /// <summary>
        /// After the error check it syncs server time, updates the ticket count and refill time,
        /// reads the stage entry, records the begin stage and loads the stage scene.
        /// </summary>
        void OnResponseNormalBegin(ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            JsonData userJobj = _msg.data["user"];
            JsonData ticket = userJobj["ticket"];

            References._GamerData.GetTicket = int.Parse(ticket["count"].ToString());
            References._GamerData.ticketUTime = double.Parse(ticket["u_time"].ToString());

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            int jsonIndex = 0;
            // Picks the last stage entry that carries an "items" key; if none does, entry 0 is
            // used. For example, entries [{uuid}, {items, uuid}] select index 1.
            for (int i = 0; i < userJobj["stage"].Keys.Count; i++)
            {
                if (userJobj["stage"][i].Keys.Contains("items"))
                {
                    jsonIndex = i;
                }
            }

            List<int> drops = JsonMapper.ToObject<List<int>>(userJobj["stage"][jsonIndex]["items"].ToJson());
            string uuid = userJobj["stage"][jsonIndex]["uuid"].ToString();

            References._GamerData.StageData.BeginStage.StageID = mStageIndex;
            References._GamerData.StageData.BeginStage.SetDropItems(drops.ToArray());
            // Strips any surrounding double quotes from the uuid text.
            References._GamerData.StageData.BeginStage.uuID = uuid.Trim(new char[] { '"' });

            // Records mStageIndex as a started stage in the stored data.
            References.Inst.storageData.startStages.Add(mStageIndex);

            AData stageTable = GameDataRepository.Inst.GetStageTableData(mStageIndex);
            Fensanix.Util.CheckCondition(stageTable != null);
            string sceneName = stageTable.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(sceneName);
        }

        /// <summary>
        /// Sends the begin request only when IsNormalGame passes, and IsNormalGame reports any
        /// failure itself.
        /// </summary>
        public void StartGame()
        {
            if (IsNormalGame())
            {
                RequestNormalBegin();
            }
        }

        /// <summary>
        /// Asks for confirmation first; OnConsecutivelyEnter sets the repeat flag and begins the
        /// stage.
        /// </summary>
        public void OnClickConsecutivelyEnter()
        {
            if (!IsNormalGame())
            {
                return;
            }

            References.Inst.sysMsgUI.SetFuncYes(OnConsecutivelyEnter);
            References.Inst.sysMsgUI.SetFuncNo(Cancel);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$AutoContinueText"), false);
        }

        void OnConsecutivelyEnter(params object[] _params)
        {
            References._GamerData.IsConsecutivelyStage = true;
            RequestNormalBegin();
        }

        void Cancel(params object[] _params)
        {

        }

        /// <summary>
        /// Checks in order: the stage exists, the player has enough tickets and, in hard mode, the
        /// normal counterpart (mStageIndex - Stage.hardModeIndex) is cleared and entries remain.
        /// Failures other than a missing stage or an uncleared normal stage also end consecutive
        /// play and go back.
        /// </summary>
        public bool IsNormalGame()
        {
            AData stageTable = GameDataRepository.Inst.GetStageTableData(mStageIndex);
            if(stageTable  == null)
            {
                return false;
            }
            int needTicket = stageTable.GetValueInt(StageTableKey.need_enter_point);

            // For example, need_enter_point 6 with 5 tickets fails here.
            if (References._GamerData.ticket < needTicket)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NoLeaf"));
                if(References._GamerData.IsConsecutivelyStage)
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
                }
                References._GamerData.IsConsecutivelyStage = false;
                LobbySceneLogic.Inst.SetBack();
                return false;
            }

            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {
                if (References._GamerData.StageData.GetStageInfo(mStageIndex - Stage.hardModeIndex) == null)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$ClearNormalStage"));
                    return false;
                }

                int count = References._GamerData.StageData.GetHardStageCount(mStageIndex);

                if (count <= 0)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
                    if (References._GamerData.IsConsecutivelyStage)
                    {
                        LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
                    }
                    References._GamerData.IsConsecutivelyStage = false;
                    LobbySceneLogic.Inst.SetBack();
                    return false;
                }
            }
            return true;
        }



        /// <summary>
        /// Resets every ResultWins entry and marks index i as won when score entry i equals the
        /// player's user number, then loads the arena scene with the superior arena stage ID. The
        /// scores list must not be longer than ResultWins.
        /// </summary>
        private void OnResponseSetSuperiorPvPMatchPlayer(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }
            References._GamerData.SetAchievement(_msg.data["user"]);
            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
            References._GamerData.SetPvPInfo(_msg);
            List < int > scores = JsonMapper.ToObject<List<int>>(_msg.data["leagues"]["scores"].ToJson());
            for(int i = 0; i < ArenaLauncher.ResultWins.Length; i++)
            {
                ArenaLauncher.ResultWins[i] = false;
            }
            for(int i = 0; i < scores.Count; i++)
            {
                ArenaLauncher.ResultWins[i] = scores[i] == References._GamerData.userNum;
            }
            References._GamerData.selectStageID = Define.Value.SuperiorArenaStageID;
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Area_03_01);
        }

        /// <summary>
        /// Copies the server's guardians into party _Index of the superior match player, skipping
        /// entries with guardian_no 0 or less, then sets the remaining slots to null; for example,
        /// three valid guardians fill slots 0 to 2.
        /// </summary>
        private void SetSuperiorPvPMatchGuardian(int _Index, Dictionary<string, Torvaria.ServerDataScheme.Servant> _Guardians)
        {
            ArrayList guardians = new ArrayList();
            int index = 0;
            foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Servant> guardian in _Guardians)
            {
                if (guardian.Value.guardian_no <= 0)
                {
                    continue;
                }
                int guardianIndex = guardian.Value.guardian_no;
                Servant servant = new Servant();
                servant.tableID = guardianIndex;

                servant.exp = guardian.Value.exp;
                servant.level = guardian.Value.level;
                // A guardian missing from the character table gets rarity 1, grade 1 and
                // characterType 1, and no gear or skills.
                if (GameDataRepository.Inst.GetCharacterTableData(guardianIndex) == null)
                {
                    servant.rarityId = 1;
                    servant.grade = 1;
                    servant.characterType = 1;
                }
                else
                {
                    servant.rarityId = guardian.Value.rare;
                    servant.grade = guardian.Value.grade;
                    servant.characterType = GameDataRepository.Inst.GetCharacterTableData(guardianIndex).GetValueInt(CharacterTableKey.character_type);
                    servant.InitServantGear(); 
                    servant.SetServantGear(guardian.Value.equips);
                    servant.skillList = new Skill[0];
                    foreach (KeyValuePair<string, Torvaria.ServerDataScheme.Skill> skillPair in guardian.Value.skills)
                    {
                        int skillIndex = int.Parse(skillPair.Value.skill_no);
                        int level = skillPair.Value.level;
                        servant.CreateSkill(new Skill(skillIndex, level));
                    }
                }

                References._GamerData.SuperiorMatchPlayer.mPartys[_Index].mServants[index] = servant;

                index++;
            }

            for (int i = index; i < ContentsInfoTableKey.slot_id_type_count; i++)
            {
                References._GamerData.SuperiorMatchPlayer.mPartys[_Index].mServants[i] = null;
            }
        }


        private void OnResponseSetPvPMatchPlayer(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                // When the ranker changed, the menu is closed and the opponent list refreshed, so
                // the user can pick again.
                if(_msg.result == Define.ServerResult.ERR_FAILED_LEAGUE_RANKER_CHANGED)
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
                    LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mNomralPvP.OnClickRefreash();
                }
                return;
            }
            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
            References._GamerData.SetAchievement(_msg.data["user"]);

            NMatchPlayer mMyMatchPlayer = JsonMapper.ToObject<NMatchPlayer>(_msg.data["leagues"]["attacker"].ToJson());
            // Index 0 is a win when the attacker's returned rank is better (lower) than the stored
            // ranking; for example, rank 40 against 55 is a win.
            ArenaLauncher.ResultWins[0] = mMyMatchPlayer.rank_no < References._GamerData.MyRanking;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPvPInfo(_msg); 
            References._GamerData.selectStageID = Define.Value.ArenaStageID;
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Area_03_01);
        }

        /// <summary>
        /// Reads the uuid, drop items and guild points from stage entry 0 of this guild's dungeon
        /// for the selected area, then loads the scene. When another player is already inside, it
        /// reopens the dungeon list with a message and closes the panel.
        /// </summary>
        private void OnResponseGuildBegin(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if(_msg.result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST)
                {

                    LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.mGuildDungeonUI.OnShow();
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildDungeonOterEnter"));
                    Hide();
                }
                return;
            }

           int areaId = References._GamerData.selectGuildAreaID;
            References._GamerData.selectGuildStageuuID
                = _msg.data["guilds"][References._GamerData.myGuild.mNum.ToString()]["dungeons"][areaId.ToString()]["stage"][0]["uuid"].ToString();
            List<int> drops = JsonMapper.ToObject<List<int>>(_msg.data["guilds"][References._GamerData.myGuild.mNum.ToString()]["dungeons"][areaId.ToString()]["stage"][0]["items"].ToJson());
            References._GamerData.StageData.BeginStage.GuildPoint = int.Parse(_msg.data["guilds"][References._GamerData.myGuild.mNum.ToString()]["dungeons"][areaId.ToString()]["stage"][0]["g_point"].ToJson());
            References._GamerData.StageData.BeginStage.SetDropItems(drops.ToArray());

            StartGuildDungeon();
        }

        /// <summary>
        /// Takes the boss entry keyed by the selected area ID, stores its stage uuid and uses the
        /// area ID as the stage ID for the scene lookup.
        /// </summary>
        private void OnResponseWroldBossBegin(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if(_msg.result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST)
                {
                    LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.mWorldBossUI.OnShow();
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$WorldBossWait"));
                    Hide();
                }
                return;
            }
            int areaId = References._GamerData.selectGuildAreaID;
            Dictionary<string, Torvaria.ServerDataScheme.WorldBoss> worldBosses = JsonMapper.ToObject < Dictionary < string, Torvaria.ServerDataScheme.WorldBoss >> (_msg.data["boss"].ToJson());
                Torvaria.ServerDataScheme.WorldBoss worldBoss = worldBosses[areaId.ToString()];
                References._GamerData.selectGuildStageuuID = worldBoss.stage.uuid;
            References._GamerData.selectStageID = References._GamerData.selectGuildAreaID;
            AData worldBossData = GameDataRepository.Inst.GetStageTableData(References._GamerData.selectStageID);
            string sceneName = worldBossData.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(sceneName);
        }

        /// <summary>
        /// Works like OnResponseNormalBegin but records eventStageId and stores the contents entry
        /// data; a timeout error shows the daily-time message.
        /// </summary>
        private void OnResponseBegin(ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_TIMEOUT)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoDailyTime"));
                }
                return;
            }


            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            JsonData userJobj = _msg.data["user"];

            
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            int jsonIndex = 0;
            for (int i = 0; i < userJobj["stage"].Keys.Count; i++)
            {
                if (userJobj["stage"][i].Keys.Contains("items"))
                {
                    jsonIndex = i;
                }
            }

            List<int> drops = JsonMapper.ToObject<List<int>>(userJobj["stage"][jsonIndex]["items"].ToJson());
            string uuid = userJobj["stage"][jsonIndex]["uuid"].ToString();
            References._GamerData.SetContentsEnter(_msg);


            References._GamerData.StageData.BeginStage.StageID = eventStageId;
            References._GamerData.StageData.BeginStage.SetDropItems(drops.ToArray());
            References._GamerData.StageData.BeginStage.uuID = uuid.Trim(new char[] {'"'} ); 

            AData stageTable = GameDataRepository.Inst.GetStageTableData(eventStageId);
            Fensanix.Util.CheckCondition(stageTable != null);
            string sceneName = stageTable.GetValue(StageTableKey.SceneFile);
            References.Inst.sceneMgr.LoadLevel(sceneName);
        }

		/// <summary>
		/// Marks the endless mode as opened and stores the record. A pending raid is settled
		/// through Clean first; otherwise the next floor (floor + 1) begins at once.
		/// </summary>
		public void OnResponseOpen(ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

            References._GamerData.mServerEnter.OpenEndless = true;
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			EndlessData record = JsonMapper.ToObject<EndlessData>(_msg.data["endless"].ToJson());
			References._GamerData.infiniteRecord.SetRecord(record);

			if (References._GamerData.infiniteRecord.IsRaid)
			{
                NetworkProcessor.Inst.Request(new Net.Request.Endless.Clean(References._GamerData.infiniteRecord.mRaidPercent), OnResponseUDClean);
                return;
			}

			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Endless.Begin(References._GamerData.infiniteRecord.floor + 1), OnResponseUDBegin);
		}

		/// <summary>
		/// Adds the raid items to the inventory and updates payment and achievements before
		/// beginning the next floor from the updated record.
		/// </summary>
		public void OnResponseUDClean(ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
			EndlessData record = JsonMapper.ToObject<EndlessData>(_msg.data["endless"].ToJson());
			References._GamerData.infiniteRecord.SetRecord(record);

			Dictionary<string, NItem> items = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
			foreach (KeyValuePair<string, NItem> pair in items)
			{
                References._GamerData.Inven.AddItem(pair.Value);
			}

            References._GamerData.SetPayment(_msg);
            References._GamerData.SetAchievement(_msg.data["user"]);
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Endless.Begin(References._GamerData.infiniteRecord.floor + 1), OnResponseUDBegin);
        }

		/// <summary>
		/// Looks up floor + 1 in the unlimited dungeon table, sets its stage ID, pins the party to
		/// 16 and loads the floor's scene.
		/// </summary>
		public void OnResponseUDBegin(ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}
            AData floorTable = GameDataRepository.Inst.GetUDTableData(References._GamerData.infiniteRecord.floor + 1);
            References._GamerData.selectStageID = floorTable.GetValueInt(UnlimitedDungeonStageTableKey.stage_id);
            References._GamerData.selectPartyID = 16;
            string sceneName = floorTable.GetValue(UnlimitedDungeonStageTableKey.scene_name);
            References.Inst.sceneMgr.LoadLevel(sceneName);

		}

#region Button Play
        /// <summary>
        /// Returns true when play must not continue now: no hero, an empty party, or (outside party
        /// 8, and only when a play action is given) no guardians. In the last case the action is
        /// stored and runs only if the user confirms.
        /// </summary>
        bool NonPartyPlay(Party _Party, ServantUpgadeEffectUI.DelegateRefresh _PlayMethod)
        {
            if (_Party.IsHeroEmpty())
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonHero"), true);
                return true;
            }
            else if (_Party.IsEmpty())
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonParty"), true);
                return true;
            }
            if (References._GamerData.selectPartyID != 8 && _PlayMethod != null && _Party.IsGuardianEmpty())
            {
                mPlayMethod = _PlayMethod;
                References.Inst.sysMsgUI.SetFuncYes(YesPlay);
                References.Inst.sysMsgUI.SetFuncNo(NoPlay);
                References.Inst.sysMsgUI.Show(StringTable.Get("$$PvPNoneGuardian"), false);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same checks over _Count consecutive parties, done in three passes so that a missing hero
        /// in any party is reported before an empty party, and both before the no-guardian prompt.
        /// </summary>
        bool NonSuperiorPvPartyPlay(int _PartyID, int _Count, ServantUpgadeEffectUI.DelegateRefresh _PlayMethod)
        {
            for(int i = 0; i < _Count; i++)
            {
                Party party = References._GamerData.GetPartyObject(_PartyID + i);
                if (party.IsHeroEmpty())
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonHero"), true);
                    return true;
                }
            }
            for (int i = 0; i < _Count; i++)
            {
                Party party = References._GamerData.GetPartyObject(_PartyID + i);
                if (party.IsEmpty())
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NonParty"), true);
                    return true;
                }
            }
            if (_PlayMethod != null)
            {
                for (int i = 0; i < _Count; i++)
                {
                    Party party = References._GamerData.GetPartyObject(_PartyID + i);
                    if (party.IsGuardianEmpty())
                    {
                        mPlayMethod = _PlayMethod;
                        References.Inst.sysMsgUI.SetFuncYes(YesPlay);
                        References.Inst.sysMsgUI.SetFuncNo(NoPlay);
                        References.Inst.sysMsgUI.Show(StringTable.Get("$$PvPNoneGuardian"), false);
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Runs the action stored by the last validation prompt; mPlayMethod must have been set by
        /// NonPartyPlay or NonSuperiorPvPartyPlay.
        /// </summary>
        private void YesPlay(params object[] _params)
        {
            mPlayMethod();
        }

        private void NoPlay(params object[] _params)
        {

        }

#endregion
        public void RefreshIOne()
        {
            References.Inst.sysMsgUI.Show(StringTable.Get("$$NonParty"), true);
        }


        #region ServantSort
        /// <summary>
        /// Exchange sort: every position i is compared with each later j, and they are swapped when
        /// j ranks higher. For example, levels 3, 5, 5 with rarities r2 and r4 on the level-5 pair
        /// end as 5 r4, 5 r2, 3.
        /// </summary>
        void BubbleSort(Servant[] _Servants)
        {

            Servant temp = new Servant();
            for (int i = 0; i < _Servants.Length; i++)
            {
                for (int j = i + 1; j < _Servants.Length; j++)
                {
                    if (_Servants[i].level < _Servants[j].level)
                    {
                        GuardianSort(ref _Servants[i], ref _Servants[j]);
                    }
                    else if (_Servants[i].level == _Servants[j].level)
                    {
                        if (_Servants[i].rarityId < _Servants[j].rarityId)
                        {
                            GuardianSort( ref _Servants[i],  ref _Servants[j]);
                        }
                        else if (_Servants[i].rarityId == _Servants[j].rarityId)
                        {
                            if (_Servants[i].grade < _Servants[j].grade)
                            {
                                GuardianSort(ref _Servants[i], ref _Servants[j]);
                            }
                            else if (_Servants[i].grade == _Servants[j].grade)
                            {
                                if (_Servants[i].tableID < _Servants[j].tableID)
                                {
                                    GuardianSort(ref _Servants[i], ref _Servants[j]);
                                }
                     
                            }
                        }
                    }
                }
            }
     
        }

        /// <summary>
        /// Swaps the two array elements through their ref parameters.
        /// </summary>
        void GuardianSort( ref Servant _Source,  ref Servant _Dest)
        {
            Servant temp = new Servant();
            temp = _Source;
            _Source = _Dest;
            _Dest = temp;
        }

        /// <summary>
        /// True when the first servant sorts strictly before the second under the level, rarity,
        /// grade and ascending tableID order; equal servants give false.
        /// </summary>
        bool IsSortLeft(Servant _Guardian1, Servant _Guardian2)
        {
            if (_Guardian1.level > _Guardian2.level)
            {
                return true;
            }
            else if (_Guardian1.level == _Guardian2.level)
            {
                if (_Guardian1.rarityId > _Guardian2.rarityId)
                {
                    return true;
                }
                else if (_Guardian1.rarityId == _Guardian2.rarityId)
                {
                    if (_Guardian1.grade > _Guardian2.grade)
                    {
                        return true;
                    }
                    else if (_Guardian1.grade == _Guardian2.grade)
                    {
                        if (_Guardian1.tableID < _Guardian2.tableID)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Mirror of IsSortLeft: true when the first servant sorts strictly after the second.
        /// </summary>
        bool IsSortRight(Servant _Guardian1, Servant _Guardian2)
        {
            if (_Guardian1.level < _Guardian2.level)
            {
                return true;
            }
            else if (_Guardian1.level == _Guardian2.level)
            {
                if (_Guardian1.rarityId < _Guardian2.rarityId)
                {
                    return true;
                }
                else if (_Guardian1.rarityId == _Guardian2.rarityId)
                {
                    if (_Guardian1.grade < _Guardian2.grade)
                    {
                        return true;
                    }
                    else if (_Guardian1.grade == _Guardian2.grade)
                    {
                        if (_Guardian1.tableID > _Guardian2.tableID)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Quicksort with the first element as pivot: i scans right past elements that sort before
        /// the pivot, j scans left past those that sort after it, out-of-place pairs are swapped,
        /// and the pivot is finally moved to j before each side is sorted recursively.
        /// </summary>
        void quick_sort(Servant[] _Servants, int left, int right)
        {
            int i = left;
            int j = right + 1;
            Servant pivot = _Servants[left];

            if (left < right)
            {
                do
                {
                    do
                    {
                        i++;
                    } while (IsSortLeft(_Servants[i], pivot));

                    do
                    {
                        j--;
                    } while (IsSortRight(_Servants[j], pivot));

                    if (i < j)
                    {
                        GuardianSort(ref _Servants[i], ref _Servants[j]);
                    }
                    else
                    {
                        break;
                    }

                } while (i <= j);

                GuardianSort(ref _Servants[j], ref _Servants[left]);

                quick_sort(_Servants, left, j - 1);
                quick_sort(_Servants, j + 1, right);
            }

        }
        #endregion

        /// <summary>
        /// Per-slot state: the occupant's table ID and whether the slot is filled, built by
        /// RefreshParty.
        /// </summary>
        public class PartySlot
        {
            public int mTableID;
            public bool IsSlot = false;
        }

        /// <summary>
        /// Mode of the party screen; its value is copied into each roster slot and tested by
        /// IsPerPartyGaurdian.
        /// </summary>
        public enum PartyCount
        {
            Normal, 
            SuperiopPvP,
            InfiniteDungeon,
            SettingTeam,
        }

        /// <summary>
        /// Outside friend fights, party 4 shows the normal match opponent and the super PvP attack
        /// range shows the superior opponent; friend fights use this panel's own info UI.
        /// </summary>
        public void ShowMatcherInfo()
        {
            if (!References._GamerData.IsFriendFight)
            {
                if (partyId == 4)
                {
                    LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mMatchPlayerInfoUI.Show(References._GamerData.matchPlayer);
                }
                if (partyId >= ContentsInfoTableKey.SuperPvPAttack && partyId < ContentsInfoTableKey.SuperPvPAttack + ContentsInfoTableKey.superpvp_party_count)
                {
                    LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mMatchPlayerInfoUI.Show(References._GamerData.SuperiorMatchPlayer);
                }
            }
            else
            {
                mMatchPlayerInfoUI.Show(References._GamerData.matchPlayer);
            }
        }
    }
}
