/*
 * Drives the guardian screen. A row of top tabs chooses which detail panel shows the selected
 * guardian. Two bottom tabs fill a reusable grid with either owned guardians or characters not yet
 * owned, filtered by class. Show records the requested tabs and passes the guardian to the base
 * Show. OnShow resets the grid state, builds the chosen bottom list and calls SetGuardianList,
 * which finds the guardian's position and runs SetGuardian to set up the tabs and panel. IsShow
 * gates the Refresh entry points, and Hide clears it and empties the lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;
//using Torvaria.GameData.User;
using System.Collections;

namespace Torvaria
{
    public class GuardianSelectUI : BaseSceneUI
    {
        /// <summary>
        /// Values double as mTabs indices. Friendly (6) and HeroEquip (7) share tab 6, so code that
        /// toggles tabs maps 7 to 6. Collection uses tab 8.
        /// </summary>
        public enum TabType
        {
            Info = 0,
            Skill,
            Equip,
            Level,
            Evolution,
            GradeUp,
            Friendly,
            HeroEquip,
            Collection
        }


        public Transform mGuardianUIView;

        public GuardianInfoUI mGuardianInfoUI;
        public GuardianSkillUI mGuardianSkillUI;
        public GuardianEquipUI mGuardianEquipUI;
        public GuardianPromotionGearUI mGuardianPromotionGearUI;
        public GuardianGredeUpInfoUI mGuardianGredeUpInfoUI;
        public GuardianHeroGearUI mGuardianHeroGearUI;
        public GuardianCollectionBuffUI mGuardianCollectionBuffUI;

        public GuardianSystemMsgUI mGuardianSystemMsgUI;
        public ServantStageStoneListUI mGuardianStageStoneListUI;
        public RandomOptionInfoUI mRandomOptionInfoUI;
        public GuardianSummonInfoUI mGuardianSummonInfoUI;

        public SkillDescUI mSkillDescUI;

        public ServantEffectUI mEffectUI;

        public UIReuseGrid mGuardianGrid;
        public GameObject mGuardianObj;

        public UITabSlot[] mTabs;
        public UITabSlot[] mGuardianTabs;


        public UILabel mCountLabel;
        public UILabel mGuardianCount;

        public UILabel mSortLabel;
        public UILabel[] mSortLabels;

        public GameObject mSortList;
        int mClassType;
        
        /// <summary>
        /// Table ids of every owned guardian in list order, rebuilt by ShowActiveGuardian. This
        /// includes guardians that the class filter hides from the grid.
        /// </summary>
        public int[] mGuardianIndexs = new int[0];

        /// <summary>
        /// Grid entries of the current bottom list, keyed by character table id. Add throws on a
        /// repeated id, so each build clears the map first.
        /// </summary>
        Dictionary<int, GuardianListSlot.SlotInfo> mBottomGuardian = new Dictionary<int, GuardianListSlot.SlotInfo>();

        /// <summary>
        /// Next grid index while a list is built; it counts only the entries actually added.
        /// </summary>
        int mCount;

        Servant mGuardian;
        /// <summary>
        /// Position of mGuardian in the owned guardian list, passed to the detail panels.
        /// </summary>
        int mIndex;

        TabType mTabType;
        /// <summary>
        /// Last top-tab index clicked, replayed by ChangeTab.
        /// </summary>
        int mTempTabType;

        /// <summary>
        /// Current bottom tab. The value -1 means none, so the next OnClickGaurdianTab call always
        /// rebuilds.
        /// </summary>
        int mGuardianTabType;
        /// <summary>
        /// Bottom tab requested by Show and applied in OnShow.
        /// </summary>
        int mTempGuardianTabType;

        public static bool IsPotinUse = false;

        /// <summary>
        /// True when the selected guardian's character_type is 0. It decides whether tab 6 is hero
        /// gear or Friendly.
        /// </summary>
        bool IsHero;

        /// <summary>
        /// Set by Show and ShowTuto and cleared by Hide. Most refresh methods return at once while
        /// it is false.
        /// </summary>
        bool IsShow;

        void Start()
        {
            SetLabel();
           
        }

        public void SetLabel()
        {
            mSortLabels[0].text = StringTable.Get("$$All");
            mSortLabels[1].text = StringTable.Get("$$Tanker");
            mSortLabels[2].text = StringTable.Get("$$Dealer");
            mSortLabels[3].text = StringTable.Get("$$Supporter");
           
        }

        void OnDisable()
        {
        }

        /// <summary>
        /// Registers Hide as the top menu's hide callback, so closing from the top menu also closes
        /// this screen.
        /// </summary>
        public void Show(Servant _Guardian, TabType _Type, int _GuardianTab)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, false, new TopMenuUpperObject.OnHide(Hide));

            LobbySceneLogic.Inst.IsGuardianShop = false;
            
            mTabType = _Type;

            IsShow = true;
            mTempGuardianTabType = _GuardianTab;
            Show(_Guardian);
        }

        /// <summary>
        /// Tutorial entry: it performs OnShow's setup inline and always opens the owned list
        /// (bottom tab 0). The build is not skipped because mGuardianTabType is reset to -1 just
        /// before.
        /// </summary>
        public void ShowTuto(Servant _Guardian, TabType _Type)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, false, new TopMenuUpperObject.OnHide(LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Hide));

            mTabType = _Type;
            mGuardian = _Guardian;
            IsShow = true;

            window.SetActive(true);

            mBottomGuardian.Clear();

            mGuardianTabs[0].Init(0, StringTable.Get("$$GuardianSlot"), OnClickGaurdianTab);
            mGuardianTabs[1].Init(1, StringTable.Get("$$NotSummonGuardian"), OnClickGaurdianTab);


            mBottomGuardian.Clear();

            // Sort before building, so the grid order and the index from SetGuardianList follow
            // the same list order.
            References._GamerData.guardians.SortGuadianList();
            mCount = 0;
            mGuardianTabType = -1;

            mClassType = 0;

            SetLabel(0);
            OnClickGaurdianTab(0);

            SetGuardianList();

           
        }

        public void SetLabel(int _ClassType)
        {
            if (_ClassType == 0)
                mSortLabel.text = StringTable.Get("$$All");
            else if (_ClassType == 1)
                mSortLabel.text = StringTable.Get("$$Tanker");
            else if (_ClassType == 2)
                mSortLabel.text = StringTable.Get("$$Dealer");
            else if (_ClassType == 3)
                mSortLabel.text = StringTable.Get("$$Supporter");
         
        }

        public void HideStoneList()
        {
            if (mGuardianStageStoneListUI != null && mGuardianStageStoneListUI.gameObject.activeSelf)
            {
                mGuardianStageStoneListUI.Hide();
            }
        }

        /// <summary>
        /// Refreshes only the panel of the current top tab; Info, Friendly and Collection are left
        /// as they are.
        /// </summary>
        public void RefreshRaid()
        {
            if (!IsShow)
                return;

            switch (mTabType)
            {
                case TabType.Skill:
                    mGuardianSkillUI.Refresh();
                    break;

                case TabType.Equip:
                    mGuardianEquipUI.RefreshSelect();
                    break;

                case TabType.Level:
                    mGuardianInfoUI.mGuardianLevelUpUI.Refresh();
                    break;

                case TabType.Evolution:
                    mGuardianPromotionGearUI.Refresh();
                    break;

                case TabType.GradeUp:
                    mGuardianGredeUpInfoUI.Show(mGuardian);
                    break;


                case TabType.Friendly:

                    break;

                case TabType.HeroEquip:
                    mGuardianHeroGearUI.Show(mGuardian);
                    break;


            }
        }

        /// <summary>
        /// The guardian arrives as the object parameter. A non-Servant gives null, and
        /// SetGuardianList then falls back to the first owned guardian.
        /// </summary>
        protected override void OnShow(object _param)
        {
            mGuardian = _param as Servant;

            mGuardianTabs[0].Init(0, StringTable.Get("$$GuardianSlot"), OnClickGaurdianTab);
            mGuardianTabs[1].Init(1, StringTable.Get("$$NotSummonGuardian"), OnClickGaurdianTab);


            mBottomGuardian.Clear();
            
                  References._GamerData.guardians.SortGuadianList();
            mCount = 0;
            mGuardianTabType = -1;

            mClassType = 0;

            SetLabel(0);
            OnClickGaurdianTab(mTempGuardianTabType);
            SetGuardianList();

        }

        /// <summary>
        /// Finds mGuardian's position by table id: with owned ids [5, 9, 12] and mGuardian 9, the
        /// loop stops at index 1. With no match, the index ends at the list length. With mGuardian
        /// null, the first owned guardian is taken at index 0, which needs a non-empty list.
        /// </summary>
        public void SetGuardianList()
        {
            mIndex = 0;
            if (mGuardian != null)
            {
                int index = 0;

                foreach (Servant guardian in References._GamerData.guardians.mGuardianList)
                {
                    if (mGuardian.tableID == guardian.tableID)
                    {
                        break;
                    }
                    index++;
                }

                mIndex = index;
            }
            else
            {
                mGuardian = References._GamerData.guardians.mGuardianList[0];
            }

           
            SetGuardian(mGuardian, mIndex);

        }

        public void SetGuardian(Servant _Guardian, int _Index)
        {

            // character_type 0 marks a hero here; RefreshTab repeats the same test.
            IsHero = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.character_type) == 0;



            mTabs[0].Init(0, StringTable.Get("$$Information"), OnClickTab);
            mTabs[1].Init(1, StringTable.Get("$$Skill"), OnClickTab);
            mTabs[2].Init(2, StringTable.Get("$$Equipment"), OnClickTab);
            mTabs[3].Init(3, StringTable.Get("$$Level"), OnClickTab);
            mTabs[4].Init(4, StringTable.Get("$$Evolution"), OnClickTab);
            mTabs[5].Init(5, StringTable.Get("$$GearGradeUp"), OnClickTab);

            // Keeps mTabType valid for this kind of guardian: a hero on Friendly moves to
            // HeroEquip, and any other guardian on HeroEquip moves to Equip. Tab 6 is relabelled
            // to match.
            if (IsHero)
            {
                if (mTabType == TabType.Friendly)
                { 
                    mTabType = TabType.HeroEquip;
                }

                mTabs[6].Init(6, StringTable.Get("$$HeroGear"), OnClickTab);

            }
            else
            {
                if (mTabType == TabType.HeroEquip)
                            {
                    mTabType = TabType.Equip;
                }

                mTabs[6].Init(6, StringTable.Get("$$Friendly"), OnClickTab);

            }

            

            // Tab 7 is not initialised here, because HeroEquip and Friendly both use tab 6.
            mTabs[8].Init(8, StringTable.Get("$$CollectionBuff"), OnClickTab);

            // Tab toggles and the grid selection come first. Then the panel is shown and the
            // new-badges are refreshed for this guardian.
            SetTabActive((int)mTabType);
            SelectGuardian(_Guardian, _Index);
            ShowView(mTabType);
            RefreshTab(_Guardian);
        }

        public void RefreshTab(Servant _Guardian)
        {
            // Each flag comes from the guardian itself: skill, gear, slot, evolution and, for
            // heroes only, hero gear.
            mTabs[1].SetNew(_Guardian.IsInfoSkillView());
            mTabs[2].SetNew(_Guardian.IsInfoGuardianEquipView());
            mTabs[4].SetNew(_Guardian.IsInfoSlotView());
            mTabs[5].SetNew(_Guardian.IsInfoEvolutionView());


            bool isHero = _Guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.character_type) == 0;
            if (isHero)
            {
                mTabs[6].SetNew(_Guardian.IsInfoHeroEquipView());
            }
            else
            {
                mTabs[6].SetNew(false);
            }

            
            // The owned-list tab starts false and is raised if any owned guardian has any of the
            // five flags set.
            mGuardianTabs[0].SetNew(false);

            foreach (Servant guardian in References._GamerData.guardians.mGuardianList)
            {
                bool isSkill = guardian.IsInfoSkillView();
                bool isEquip = guardian.IsInfoGuardianEquipView();
                bool isEquimplement = guardian.IsInfoSlotView();
                bool isGrade = guardian.IsInfoEvolutionView();
                bool isHeroEquip = guardian.IsInfoHeroEquipView();
                if (isSkill || isEquip || isEquimplement || isGrade || isHeroEquip)
                {
                    mGuardianTabs[0].SetNew(true);
                }
            }

            int totalCount = 0;
            int NotSummonCount = 0;

            // Counts characters with a nonzero view value toward the total. Among those not owned,
            // it counts the ones GuardiansSummon allows; any such character marks the unowned tab
            // as new.
            ANewGDR.AHandle Handle = GameDataRepository.GetHandleCharacter();
            Hashtable Table = GameDataRepository.Inst.GetCharacterTable();
            foreach (DictionaryEntry Elem in Table)
            {
                ANewGDR.AData Data = ANewGDR.Inst.GetData(Handle, Elem.Key as string);
                if (Data.GetValueInt(CharacterTableKey.view) == 0)
                {
                    continue;
                }

                totalCount++;
                int tableId = Data.GetValueInt(CharacterTableKey.id);



                if (References._GamerData.guardians.GetGuardianByTableID(tableId) != null)
                {
                    continue;
                }

                if (GuardiansSummon(tableId))
                {
                    NotSummonCount++;
                }
            }

            mGuardianTabs[1].SetNew(NotSummonCount > 0);            
      
            // Label reads owned/total, such as "12/40", where owned is the full owned-list length.
            mGuardianCount.text = References._GamerData.guardians.mGuardianList.Length + "/" + totalCount;
        }

        public void RefreshTab()
        {
            if (!IsShow)
                return;

            RefreshTab(mGuardian);
        }

        /// <summary>
        /// HeroEquip (7) maps onto tab 6; other values index mTabs directly.
        /// </summary>
        public void RefreshTab(TabType _TabType, bool _IsNew)
        {
            if (!IsShow)
                return;

            int index = (int)_TabType;
            if (_TabType == TabType.HeroEquip)
                index = 6;

            mTabs[index].SetNew(_IsNew);
        }

        /// <summary>
        /// Switches the selection to another guardian, and picking the current one does nothing.
        /// Otherwise the old grid entry is deselected and the grid repainted. SetGuardian then
        /// rebuilds the tabs and panel for the new guardian. Needs mGuardian already set.
        /// </summary>
        public void Refresh(Servant _Garudian, int _Index)
        {
            if (!IsShow)
                return;

            if (mGuardian.tableID == _Garudian.tableID)
            {
                return;
            }

            if (mBottomGuardian.Count > 0 && mBottomGuardian.ContainsKey(mGuardian.tableID))
            {
                mBottomGuardian[mGuardian.tableID].SetSelect(false);
            }

            mGuardianGrid.UpdateAllCellData();

            mGuardian = _Garudian;
            mIndex = _Index;

            SetGuardian(mGuardian, mIndex);
        }

        /// <summary>
        /// Repaints the grid and the badges for _Guardian without changing the selection or the
        /// panel.
        /// </summary>
        public void Refresh(int _Index, Servant _Guardian)
        {
            if (!IsShow)
                return;


            mGuardianGrid.UpdateAllCellData();
            RefreshTab(_Guardian);
        }

        /// <summary>
        /// Rebuilds the current bottom list with the current class filter, then refreshes the
        /// badges for the selected guardian.
        /// </summary>
        public void RefreshList()
        {
            if (!IsShow)
                return;


            SetGuardian(mGuardianTabType);

            RefreshTab(mGuardian);
        }

        public void Refresh()
        {
            if (!IsShow)
                return;

            mGuardianGrid.UpdateAllCellData();

            RefreshTab(mGuardian);
        }

        public void RefreshLevel(int _Level)
        {
            if (!IsShow)
                return;

      
            mGuardianGrid.UpdateAllCellData();

        }

        /// <summary>
        /// Marks the selected guardian's grid entry only when that entry is in the current list,
        /// then repaints. For example, no mark is set when the class filter or the unowned tab
        /// leaves the guardian out.
        /// </summary>
        public void SelectGuardian(Servant _Garudian, int _Index)
        {
            if (!IsShow)
                return;

            if (mBottomGuardian.Count > 0 && mBottomGuardian.ContainsKey(_Garudian.tableID))
            {
                mBottomGuardian[mGuardian.tableID].SetSelect(true);
            }

            mGuardianGrid.UpdateAllCellData();
        }

        public void ChangeTab()
        {
            OnClickTab(mTempTabType);
        }

        /// <summary>
        /// Friendly is resolved first: heroes go to HeroEquip, and others get a warning while the
        /// toggle goes back to the current tab so the clicked tab does not stay lit. Clicking the
        /// open tab does nothing. Otherwise open popups close before the panel changes.
        /// </summary>
        public void OnClickTab(int _TabType)
        {
            mTempTabType = _TabType;
            TabType type = (TabType)_TabType;

            if (type == TabType.Friendly)
            {

             
                if (IsHero)
                {
                    type = TabType.HeroEquip;
                }
                else
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$UpdateWarning"));
                    SetTabActive((int)mTabType);
                    return;
                }
               
            }
            
            if (mTabType == type)
            {
                return;
            }

            mTabType = type;
            ChildUIHide();
            
            SetTabActive((int)mTabType);
            ShowView(mTabType);
        }

        public void ChildUIHide()
        {
            mRandomOptionInfoUI.Hide();
            mGuardianSystemMsgUI.Hide();
            mGuardianStageStoneListUI.Hide();
            mGuardianSummonInfoUI.Hide();
            mSkillDescUI.Hide(); 
        }

        /// <summary>
        /// Rebuilds the grid only when the bottom tab actually changes. The selection mark is
        /// restored only on the owned list, where the selected guardian can appear.
        /// </summary>
        public void OnClickGaurdianTab(int _TabType)
        {
            if (mGuardianTabType == _TabType)
            {
                return;
            }

            mGuardianTabType = _TabType;

            SetGuardianTabActive(mGuardianTabType);
            SetGuardian(mGuardianTabType);

            if (_TabType == 0 && mGuardian != null)
            {
                SelectGuardian(mGuardian, mIndex);
            }

            ChildUIHide();
        }

        /// <summary>
        /// 0 builds the owned list and 1 the unowned list; any other value leaves the grid as it
        /// is. Passing 0 excludes only a guardian whose table id is 0.
        /// </summary>
        public void SetGuardian(int _TabType)
        {
            if (_TabType == 0)
            {
                ShowActiveGuardian(0);
            }
            else if (_TabType == 1)
            {
                ShowInActiveGuardian();
            }
        }

        public void OnClickSortList()
        {
            mSortList.SetActive(!mSortList.activeSelf);
        }

        /// <summary>
        /// Index 0 means all classes, and 1 to 3 the classes named by SetLabel. The list closes on
        /// every pick, and an unchanged class skips the rebuild.
        /// </summary>
        public void OnClickSort(int _Index)
        {
            mSortList.SetActive(false);

            if (mClassType == _Index)
                return;

            mClassType = _Index;

            SetLabel(_Index);

            SetGuardian(mGuardianTabType);

        }

        /// <summary>
        /// Hides every panel, then shows the one for _Type. The collection panel is hidden only
        /// when leaving it, so a newly selected guardian on that tab is shown in the already open
        /// panel. Friendly shows no panel.
        /// </summary>
        void ShowView(TabType _Type)
        {
            mGuardianInfoUI.Hide();
            mGuardianSkillUI.Hide();
            mGuardianEquipUI.Hide();
            mGuardianPromotionGearUI.Hide();
            mGuardianGredeUpInfoUI.Hide();
            mGuardianHeroGearUI.Hide();
            
      
           
           if ( _Type != TabType.Collection)
                mGuardianCollectionBuffUI.Hide();


            switch (_Type)
            {
                case TabType.Info:
                    mGuardianInfoUI.Show(mGuardian, mIndex, true);
                    break;

                case TabType.Skill:
                    mGuardianSkillUI.Show(mGuardian);
                    break;

                case TabType.Equip:
                    mGuardianEquipUI.Show(mGuardian, mIndex);
                    break;

                case TabType.Level:
                    mGuardianInfoUI.Show(mGuardian, mIndex, false);
                    break;

                case TabType.Evolution:
                    mGuardianPromotionGearUI.Show(mGuardian.tableID);
                    break;

                case TabType.GradeUp:
                    mGuardianGredeUpInfoUI.Show(mGuardian);
                    break;


                case TabType.Friendly:

                    break;

                case TabType.HeroEquip:
                    mGuardianHeroGearUI.Show(mGuardian);
                    break;

                case TabType.Collection:
                    mGuardianCollectionBuffUI.Show(mGuardian);
                    break;
            }
        }

        /// <summary>
        /// Turns on exactly one toggle. HeroEquip (7) lights tab 6: index 7 turns mTabs[6] on and
        /// all the others off.
        /// </summary>
        public void SetTabActive(int _Index)
        {
            int index = _Index;

            if (index == 7)
            {
                index = 6;
            }

            for (int i = 0; i < mTabs.Length; i++)
            {
                if (i == index)
                {
                    mTabs[i].SetToggle(true);
                }
                else
                {
                    mTabs[i].SetToggle(false);
                }
            }
        }

        public void SetGuardianTabActive(int _Index)
        {
            int index = _Index;

           

            for (int i = 0; i < mGuardianTabs.Length; i++)
            {
                if (i == index)
                {
                    mGuardianTabs[i].SetToggle(true);
                }
                else
                {
                    mGuardianTabs[i].SetToggle(false);
                }
            }
        }

  


        /// <summary>
        /// Adds one entry to the grid and to mBottomGuardian under the guardian's table id; the
        /// flags go into the slot info as given.
        /// </summary>
        void AddGuardian(int _Index, Servant _Guardian, bool _IsActive, bool _IsSummon, bool _IsNew)
        {
            GuardianListSlot.SlotInfo info = new GuardianListSlot.SlotInfo(_Index, _Guardian, _IsActive, _IsSummon, _IsNew);

            mGuardianGrid.AddItem(info, false);

            mBottomGuardian.Add(_Guardian.tableID, info);
        }

        void Clear()
        {
            mGuardianGrid.ClearPrefab();
        }

        void ShowActiveGuardian(int _NoAddCharID)
        {

           

            // An empty grid is initialised once before its first use.
            if (mGuardianGrid.transform.childCount == 0)
            { 
                mGuardianGrid.InitData(null, null, string.Empty);
            }

            mGuardianGrid.ClearItem(true);

            ArrayList list = new ArrayList();

            mBottomGuardian.Clear();
            mCount = 0;

          
            foreach (Servant guardian in References._GamerData.guardians.mGuardianList)
            {
                if (_NoAddCharID == guardian.tableID)
                {
                    continue;
                }

              
                // Class filter: mClassType 0 lets every guardian through. Otherwise class_type is
                // mapped through ServantTable.GetTypeByClassType and compared with mClassType. For
                // example, three owned guardians of which two match get grid indices 0 and 1.
                if (mClassType == 0 || ServantTable.GetTypeByClassType(guardian.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type)) == mClassType)
                {
                    AddGuardian(mCount, guardian, true, false, guardian.IsInfoNew());
                    mCount++;
                }

                // Added for every owned guardian that is not excluded, whether the filter showed
                // it or not.
                list.Add(guardian.tableID);
                
            }

            mGuardianIndexs = (int[])list.ToArray(typeof(int));
            mGuardianGrid.UpdateAllCellData();
            mGuardianGrid.ResetPosition();
        }

        /// <summary>
        /// Builds the unowned list in three passes over the character table, all filtered by class
        /// and skipping rows with view 0. First come unowned characters that GuardiansSummon
        /// allows, flagged active and summonable. Then come the remaining unowned rows with
        /// character_type 0, and then those with character_type 1. Within a pass, the order follows
        /// Hashtable enumeration, which is not defined.
        /// </summary>
        void ShowInActiveGuardian()
        {


            if (mGuardianGrid.transform.childCount == 0)
            { 
                mGuardianGrid.InitData(null, null, string.Empty);
            }

            mGuardianGrid.ClearItem(true);
            mBottomGuardian.Clear();
            mCount = 0;

            ANewGDR.AHandle Handle = GameDataRepository.GetHandleCharacter();
            Hashtable Table = GameDataRepository.Inst.GetCharacterTable();

            // Row values already listed in the first pass; the later passes skip them so no
            // character appears twice.
            ArrayList NotList = new ArrayList();

            foreach (DictionaryEntry Elem in Table)
            {
                ANewGDR.AData Data = ANewGDR.Inst.GetData(Handle, Elem.Key as string);

                if (mClassType == 0 || ServantTable.GetTypeByClassType(Data.GetValueInt(CharacterTableKey.class_type)) == mClassType)
                {
                    if (References._GamerData.GetServantByTableID(Data.GetValueInt(CharacterTableKey.id)) == null && GuardiansSummon(Data.GetValueInt(CharacterTableKey.id)))
                    {
                        if (Data.GetValueInt(CharacterTableKey.view) == 0)
                        {
                            continue;
                        }

                        Servant guardian = new Servant(Data.GetValueInt(CharacterTableKey.id));
                        AddGuardian(mCount, guardian, true, true, false);
                        NotList.Add(Elem.Value);
                        mCount++;
                    }
                }
            }

            foreach (DictionaryEntry Elem in Table)
            {
                ANewGDR.AData Data = ANewGDR.Inst.GetData(Handle, Elem.Key as string);
                
                if (NotList.Contains(Elem.Value))
                {
                    continue;
                }

                if (mClassType == 0 || ServantTable.GetTypeByClassType(Data.GetValueInt(CharacterTableKey.class_type)) == mClassType)
                {
                    if (References._GamerData.GetServantByTableID(Data.GetValueInt(CharacterTableKey.id)) == null && Data.GetValueInt(CharacterTableKey.character_type) == 0)
                    {
                        if (Data.GetValueInt(CharacterTableKey.view) == 0)
                        {
                            continue;
                        }

                        Servant guardian = new Servant(Data.GetValueInt(CharacterTableKey.id));
                        AddGuardian(mCount, guardian, false, false, false);
                        mCount++;
                    }
                }
            }

            foreach (DictionaryEntry Elem in Table)
            {
                ANewGDR.AData Data = ANewGDR.Inst.GetData(Handle, Elem.Key as string);

                if (NotList.Contains(Elem.Value))
                {
                    continue;
                }

                if (mClassType == 0 || ServantTable.GetTypeByClassType(Data.GetValueInt(CharacterTableKey.class_type)) == mClassType)
                {
                    if (References._GamerData.GetServantByTableID(Data.GetValueInt(CharacterTableKey.id)) == null && Data.GetValueInt(CharacterTableKey.character_type) == 1)
                    {
                        if (Data.GetValueInt(CharacterTableKey.view) == 0)
                        {
                            continue;
                        }

                        Servant guardian = new Servant(Data.GetValueInt(CharacterTableKey.id));
                        AddGuardian(mCount, guardian, false, false, false);
                        mCount++;
                    }
                }
            }

            mGuardianGrid.UpdateAllCellData();
            mGuardianGrid.ResetPosition();
        }

        /// <summary>
        /// True when the player's inventory stack for this character reaches the sum of
        /// CostTable.GetStoneMax over grades 1 to the character's grade. For example, grade 3 needs
        /// GetStoneMax(1) + GetStoneMax(2) + GetStoneMax(3). Grade 0 always gives false, and with
        /// no inventory item the count is 0.
        /// </summary>
        bool GuardiansSummon(int _servantId)
        {
            ANewGDR.AData data = GameDataRepository.Inst.GetCharacterTableData(_servantId);

            if (data.GetValueInt(CharacterTableKey.grade) == 0)
            {
                return false;
            }
            Inventory.Item item = References._GamerData.Inven.InInvenToCharacterID(_servantId);
            int count = item != null ? (int)item.stackCount : 0;
            int maxCount = 0;

            for (int i = 1; i <= data.GetValueInt(CharacterTableKey.grade); i++)
            {
                maxCount += CostTable.GetStoneMax(i);
            }

            if (count >= maxCount)
            { 
                return true; 
            }
            
            

            return false;
        }

        public override void Hide()
        {
            // IsShow is cleared as the panels close, so the Refresh methods return early from here
            // on.
            ChildUIHide();
            IsShow = false;
            mGuardianInfoUI.Hide();
            mGuardianSkillUI.Hide();
            mGuardianEquipUI.Hide();
            mGuardianPromotionGearUI.Hide();
            mGuardianGredeUpInfoUI.Hide();
            mGuardianHeroGearUI.Hide();
            References._GamerData.IsGuardianUpdate();

            LobbySceneLogic.Inst.ShowNotyifyServent();
            LobbySceneLogic.Inst.RefreshCharacterInfo();
            // Empties the grid and the entry map, so the next show rebuilds both from scratch.
            Clear();
            mBottomGuardian.Clear();
            // Reports the total guardian power through Unity's Social API; the callback only logs
            // whether the report succeeded.
            Social.ReportScore(References._GamerData.guardians.GetGuardiansPower(), "LEADERBOARD_ID_PLACEHOLDER", (bool success) =>
            {
                Debug.Log("guardian power leaderboard:" + success);
            });

            // Requests a PvP data update only when the player data flags one as pending.
            if (References._GamerData.IsPvPUpdate)
            {
                References._GamerData.RquestPvPDatUpdata(null);
            }

			// The base hide runs last, after the child panels and the lobby state are updated.
			base.Hide();
        }
    }
}
