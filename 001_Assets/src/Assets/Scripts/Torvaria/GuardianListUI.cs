/*
 * Runs the guardian list screen, which has class tabs and fills a reusable grid with character
 * table IDs. Owned guardians come first, then unowned ones the player can summon, then unowned
 * rows with character_type 0 and then those with character_type 1; rows whose view column is 0 are
 * left out. Class type 0 means all classes. When Inven.IsClickUse is set, the screen works in
 * exp-potion mode: it lists only owned guardians, hides the tabs, and on Close sends the pending
 * potion use to the server. The reply's exp, levels and items are then applied to the player's
 * data. Separate tutorial entry points build the list in other orders and show the window
 * directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

using Fensanix;
using Torvaria.Net.Request;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
	public class GuardianListUI : BaseSceneUI
    {
        public UIToggle[] tabs;

        public UIReuseGrid mGuardianGrid;

        public DummyServnat[] dummyServnat;

        public class DummyServnat
        {
            public string mName;
            public string mSpriteName;
            public int mStoneMax;
        }

        public UILabel[] mTabs;
        public UILabel[] mTabOns;
        public UILabel mUIName;

        /// <summary>
        /// classType is the current class filter (0 = all). tapIndex is the last tab chosen and is
        /// used to ignore a click on the tab already shown.
        /// </summary>
        private int classType;
        private int tapIndex;

		/// <summary>
		/// Table IDs of all owned guardians, whatever the class filter. ShowActiveGuardian rebuilds
		/// this array, except in exp-potion mode.
		/// </summary>
		public int[] servantIDs = new int[0];

        private bool IsSort;

        protected override void OnShow(object _param)
        {
            // The grid is initialised only while it has no children; later showings reuse its
            // cells.
            if (mGuardianGrid.transform.childCount == 0)
            {
                mGuardianGrid.InitData(null, null, string.Empty);
            }

            // The show parameter must be a boxed int class type; it also becomes the selected tab
            // index.
            classType = (int)_param;
            tapIndex = classType;

            SetLabel();
            mGuardianGrid.ClearItem();

            // Sorting the roster first sets the order in which owned guardians are added.
            References._GamerData.guardians.SortGuadianList();

            ShowActiveGuardian(0);
            // In exp-potion mode ShowActiveGuardian has already refreshed the grid and hidden the
            // tabs, so no unowned guardians are added.
            if (!References._GamerData.Inven.IsClickUse)
            {
                ShowInActiveGuardian();
                GridReset();
            }
        }

        /// <summary>
        /// Tutorial variant that puts _TableId first. ShowActiveGuardian is then told to skip that
        /// ID so it appears only once. The roster is not re-sorted here.
        /// </summary>
        public void ShowTutorialList(object _param, int _TableId)
        {
            window.SetActive(true);

            if (mGuardianGrid.transform.childCount == 0)
            {
                mGuardianGrid.InitData(null, null, string.Empty);
            }

            classType = (int)_param;
            tapIndex = classType;

            SetLabel();
            mGuardianGrid.ClearItem();

            ShowServantInfoBoxUI(_TableId);
            ShowActiveGuardian(_TableId);
            ShowInActiveGuardian();
            GridReset();
        }

        /// <summary>
        /// Tutorial variant that lists unowned guardians before owned ones and shows every owned
        /// guardian.
        /// </summary>
        public void ShowTutorialAddList(object _param)
        {
            window.SetActive(true);

            if (mGuardianGrid.transform.childCount == 0)
            {
                mGuardianGrid.InitData(null, null, string.Empty);
            }

            classType = (int)_param;
            tapIndex = classType;

            SetLabel();
            mGuardianGrid.ClearItem();

            ShowInActiveGuardian();
            ShowActiveGuardian(0);

            GridReset();
        }

        /// <summary>
        /// Only appends items. The caller must clear the grid first and refresh it afterwards.
        /// </summary>
        public void SetGuardiananList(int _NoAddCharID)
        {
            ShowActiveGuardian(_NoAddCharID);
            ShowInActiveGuardian();
        }

        private void ShowActiveGuardian(int _NoAddCharID)
        {
            ArrayList list = new ArrayList();

            foreach (Servant servant in References._GamerData.guardians.mGuardianList)
            {
                // The excluded ID is skipped entirely, both in the grid and in servantIDs; callers
                // pass 0 when they want every guardian.
                if (_NoAddCharID == servant.tableID)
                {
                    continue;
                }

                if (classType == 0 || ServantTable.GetTypeByClassType(servant.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type)) == classType)
                {
                    ShowServantInfoBoxUI(servant.tableID);
                }

                // Every owned ID is recorded here even when the class filter kept it out of the
                // grid.
                list.Add(servant.tableID);
            }

            // In exp-potion mode the grid is refreshed and the tabs hidden here, and the early
            // return leaves servantIDs as it was.
            if (References._GamerData.Inven.IsClickUse)
            {
                GridReset();
                TabActive(false);
                return;
            }

            TabActive(true);

            servantIDs = (int[])list.ToArray(typeof(int));
        }

        private void ShowInActiveGuardian()
        {
            // Makes three passes over the whole character table, so each unowned character is
            // placed by the first rule it matches. Order within a pass follows Hashtable
            // enumeration, which has no defined order.
            Fensanix.ANewGDR.AHandle _characterHandle = GameDataRepository.GetHandleCharacter();
            System.Collections.Hashtable _characterTable = GameDataRepository.Inst.GetCharacterTable();
            ArrayList preEnableCharTd = new ArrayList();
            foreach (System.Collections.DictionaryEntry _entry in _characterTable)
            {
                Fensanix.ANewGDR.AData _tableData = Fensanix.ANewGDR.Inst.GetData(_characterHandle, _entry.Key as string);

                if (classType == 0 || ServantTable.GetTypeByClassType(_tableData.GetValueInt(CharacterTableKey.class_type)) == classType)
                {
                    // First pass: unowned characters that can be summoned. They are recorded in
                    // preEnableCharTd so the later passes skip them.
                    if (References._GamerData.GetServantByTableID(_tableData.GetValueInt(CharacterTableKey.id)) == null && ServantSummon(_tableData.GetValueInt(CharacterTableKey.id)))
                    {
                        if (_tableData.GetValueInt(CharacterTableKey.view) == 0)
                        {
                            continue;
                        }

                        ShowServantInfoBoxUI(_tableData.GetValueInt(CharacterTableKey.id));
                        preEnableCharTd.Add(_entry.Value);
                    }
                }
            }

            // Second pass: unowned, not summonable, character_type 0. The third pass does the same
            // for character_type 1, so unowned characters of any other type are never listed.
            foreach (System.Collections.DictionaryEntry _entry in _characterTable)
            {
                Fensanix.ABDR.TableData _tableData = _entry.Value as Fensanix.ABDR.TableData;

                if (preEnableCharTd.Contains(_entry.Value))
                {
                    continue;
                }

                if (classType == 0 || ServantTable.GetTypeByClassType(_tableData.GetValueInt(CharacterTableKey.class_type)) == classType)
                {
                    if (References._GamerData.GetServantByTableID(_tableData.GetValueInt(CharacterTableKey.id)) == null && _tableData.GetValueInt(CharacterTableKey.character_type) == 0)
                    {
                        if (_tableData.GetValueInt(CharacterTableKey.view) == 0)
                        {
                            continue;
                        }

                        ShowServantInfoBoxUI(_tableData.GetValueInt(CharacterTableKey.id));
                    }
                }
            }

            foreach (System.Collections.DictionaryEntry _entry in _characterTable)
            {
                Fensanix.ABDR.TableData _tableData = _entry.Value as Fensanix.ABDR.TableData;

                if (preEnableCharTd.Contains(_entry.Value))
                {
                    continue;
                }

                if (classType == 0 || ServantTable.GetTypeByClassType(_tableData.GetValueInt(CharacterTableKey.class_type)) == classType)
                {
                    if (References._GamerData.GetServantByTableID(_tableData.GetValueInt(CharacterTableKey.id)) == null && _tableData.GetValueInt(CharacterTableKey.character_type) == 1)
                    {
                        if (_tableData.GetValueInt(CharacterTableKey.view) == 0)
                        {
                            continue;
                        }

                        ShowServantInfoBoxUI(_tableData.GetValueInt(CharacterTableKey.id));
                    }
                }
            }
        }

		/// <summary>
		/// Rebinds the cells already in the grid without rebuilding the item list.
		/// </summary>
		public void RefreshList()
		{
			mGuardianGrid.UpdateAllCellData();
		}

        private void TabActive(bool _Active)
        {
            foreach (UIToggle _tap in tabs)
            {
                _tap.gameObject.SetActive(_Active);
            }
        }

        private void SetLabel()
        {
            mUIName.text = StringTable.Get("$$GuardianSlot");
            mTabs[0].text = StringTable.Get("$$All");
            mTabs[1].text = StringTable.Get("$$Tanker");
            mTabs[2].text = StringTable.Get("$$Dealer");
            mTabs[3].text = StringTable.Get("$$Supporter");

            mTabOns[0].text = StringTable.Get("$$All");
            mTabOns[1].text = StringTable.Get("$$Tanker");
            mTabOns[2].text = StringTable.Get("$$Dealer");
            mTabOns[3].text = StringTable.Get("$$Supporter");
        }

        /// <summary>
        /// Rebinds all cells and scrolls the grid back to its start.
        /// </summary>
        public void GridReset()
        {
            mGuardianGrid.UpdateAllCellData();
            mGuardianGrid.ResetPosition();
        }

        /// <summary>
        /// Shows the screen again with the current class filter, which rebuilds the list.
        /// </summary>
        public void Refresh()
        {
            Show(classType);
        }

        /// <summary>
        /// The tab index is used directly as the class type: 0 all, 1 tanker, 2 dealer, 3
        /// supporter, in the order SetLabel labels them. Clicking the tab already shown does
        /// nothing.
        /// </summary>
        public void OnClickTab(int _Index)
        {
            if (tapIndex == _Index)
            {
                return;
            }

            tapIndex = _Index;

            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);

            Show(_Index);
        }

        public void ListReset()
        {
            mGuardianGrid.ClearPrefab();
        }

        public void Close()
        {
            tabs[0].value = true;
            UIToggle _actiTab = UIToggle.GetActiveToggle(tabs[0].group);

            if (_actiTab != null)
            {
                _actiTab.value = false;
            }

            // Cached grid prefabs are cleared on every close path, so the next showing starts from
            // an empty grid.
            mGuardianGrid.ClearPrefab();

            LobbySceneLogic.Inst.ShowNotify();

            // In exp-potion mode the pending potion use is sent to the server. Otherwise guardian
            // state is refreshed, PvP data is re-requested when flagged, and the new-quest flag
            // follows the achievement check.
            if (References._GamerData.Inven.IsClickUse)
            {
                RequestExpWaterUse();
            }
            else
            {
                References._GamerData.IsGuardianUpdate();

                if(References._GamerData.IsPvPUpdate)
                {
                    References._GamerData.RquestPvPDatUpdata(null);
                }

                if (LobbySceneLogic.Inst.IsNewAchievement())
                {
                    References.Inst.IsNewQuest = true;
                }
                else
                {
                    References.Inst.IsNewQuest = false;
                }

            }

            // The potion mode flag is cleared before any server reply arrives; the reply handler
            // clears it again.
            References._GamerData.Inven.IsClickUse = false;

            base.Hide();
        }

        /// <summary>
        /// Same tab and grid reset as Close, but without potion requests or player-data updates.
        /// </summary>
        public void TutirialClose()
        {
            tabs[0].value = true;
            UIToggle _actiTab = UIToggle.GetActiveToggle(tabs[0].group);

            if (_actiTab != null)
            {
                _actiTab.value = false;
            }

            mGuardianGrid.ClearPrefab();

            LobbySceneLogic.Inst.ShowNotify();
            base.Hide();
        }

        public void UIHide()
        {
            tabs[0].value = true;
            UIToggle _actiTab = UIToggle.GetActiveToggle(tabs[0].group);

            if (_actiTab != null)
            {
                _actiTab.value = false;
            }

            mGuardianGrid.ClearPrefab();

            // Only the window object is deactivated here; base.Hide is not called.
            window.SetActive(false);
        }

        public void UIClose()
        {
            Close();
        }

        /// <summary>
        /// Collects each owned guardian with pending potions (expWater.TotalCount &gt; 0), marks it
        /// for update and sends all of them in one request using the inventory's ExpTableId. When
        /// nothing is pending, every guardian's potion counter is reset and the inventory reopens
        /// on its Item tab without a request.
        /// </summary>
        void RequestExpWaterUse()
        {
            List<UseExpPotion> _GuardianExpWaterCount = new List<UseExpPotion>();

            foreach (Servant servant in References._GamerData.guardians.mGuardianList)
            {
                if (servant.expWater.TotalCount > 0)
                {
                    UseExpPotion useExpPotion = new UseExpPotion();
                    useExpPotion.guardian_no = servant.tableID;
                    useExpPotion.count = servant.expWater.TotalCount;
                    servant.IsUpdata = true;
                    _GuardianExpWaterCount.Add(useExpPotion);
                }
            }

            if (_GuardianExpWaterCount.Count > 0)
            {
                NetworkProcessor.Inst.Request(new Net.Request.Inventory.Potion(References._GamerData.Inven.ExpTableId, _GuardianExpWaterCount), OnExpWaterUseResponse);
            }
            else
            {
                foreach (Servant item in References._GamerData.guardians.mGuardianList)
                {
                    ExpWater _Ew = new ExpWater();
                    item.expWater = _Ew;
                }
                LobbySceneLogic.Inst.invenUpperObject.mInventoryUI.Show(InventoryUI.InventoryTab.Item);
                References._GamerData.Inven.IsClickUse = false;
            }
        }

        /// <summary>
        /// On an error result, every guardian's pending potion counter is discarded and the handler
        /// returns without reopening the inventory.
        /// </summary>
        public void OnExpWaterUseResponse(Torvaria.Msg.ResultRequestServer _msg)
        {
			if (!Net.Response.CheckErrorMsg( _msg.error, _msg.result ))
			{
                
				foreach (Servant item in References._GamerData.guardians.mGuardianList)
                {
                    ExpWater _Ew = new ExpWater();
                    item.expWater = _Ew;
                }
				return;
			}
            
			References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());
			// The guardians object is keyed by table ID as a string. Each listed guardian takes
			// the server's exp and level and has its pending potion counter reset.
			Dictionary< string, ServantExp > _Exps = JsonMapper.ToObject< Dictionary<string, ServantExp> >( _msg.data["guardians"].ToJson() );


            foreach (var _exp in _Exps)
            {
                Servant _servant = References._GamerData.GetServantByTableID(int.Parse(_exp.Key));
                _servant.exp = _exp.Value.exp;
                _servant.level = _exp.Value.level;
                ExpWater _Ew = new ExpWater();
                _servant.expWater = _Ew;
            }

            // Items returned by the server, such as the updated potion stacks, are merged into the
            // inventory.
            Dictionary<string, NItem> _NItem = JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
            References._GamerData.Inven.AddItem(_NItem);

            References._GamerData.IsGuardianUpdate();

            if (References._GamerData.IsPvPUpdate)
            {
                References._GamerData.RquestPvPDatUpdata(null);
            }
            LobbySceneLogic.Inst.invenUpperObject.mInventoryUI.Show(InventoryUI.InventoryTab.Item);
            References._GamerData.Inven.IsClickUse = false;
        }
		#region List

        /// <summary>
        /// Grid items are plain character table IDs; each cell looks up its own data from the ID.
        /// </summary>
        private void ShowServantInfoBoxUI(int _servantId)
        {
            mGuardianGrid.AddItem(_servantId);
        }

        /// <summary>
        /// Uses the same summon rule as CollectionBuffSlot.GuardiansSummon: held stones must reach
        /// the summed GetStoneMax values for grades 1 to the character's grade, and grade 0 never
        /// qualifies.
        /// </summary>
        bool ServantSummon(int _servantId)
        {
            Fensanix.ANewGDR.AData _charTd = GameDataRepository.Inst.GetCharacterTableData(_servantId);

            if (_charTd.GetValueInt(CharacterTableKey.grade) == 0)
            {
                return false;
            }

            Inventory.Item _item = References._GamerData.Inven.InInvenToCharacterID(_servantId);

            int _Count = _item != null ? _item.stackCount : 0;
            int _StoneMax = 0;

            for (int i = 1; i <= _charTd.GetValueInt(CharacterTableKey.grade); i++)
            {
                _StoneMax += CostTable.GetStoneMax(i);
            }

            if (_Count >= _StoneMax)
            {
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills entries 0 to 9 with fixed names, sprite names and stone maxima, so the array needs
        /// at least ten elements, each already created.
        /// </summary>
        private void SetDummyServnat()
        {
            dummyServnat[0].mName = "붉은돼지";
            dummyServnat[0].mSpriteName = "MB4";
            dummyServnat[0].mStoneMax = 10;

            dummyServnat[1].mName = "엘리스";
            dummyServnat[1].mSpriteName = "hara1";
            dummyServnat[1].mStoneMax = 30;

            dummyServnat[2].mName = "바이킹스";
            dummyServnat[2].mSpriteName = "toto4";
            dummyServnat[2].mStoneMax = 10;

            dummyServnat[3].mName = "토르";
            dummyServnat[3].mSpriteName = "thor4";
            dummyServnat[3].mStoneMax = 10;

            dummyServnat[4].mName = "티프";
            dummyServnat[4].mSpriteName = "baron3";
            dummyServnat[4].mStoneMax = 80;
            
            dummyServnat[5].mName = "휴고";
            dummyServnat[5].mSpriteName = "caca2";
            dummyServnat[5].mStoneMax = 10;

            dummyServnat[6].mName = "타르트";
            dummyServnat[6].mSpriteName = "popo4";
            dummyServnat[6].mStoneMax = 10;

            dummyServnat[7].mName = "철가면무사";
            dummyServnat[7].mSpriteName = "thor1";
            dummyServnat[7].mStoneMax = 30;

            dummyServnat[8].mName = "특수부대원";
            dummyServnat[8].mSpriteName = "Kang_Attacker_Babarian";
            dummyServnat[8].mStoneMax = 50;

            dummyServnat[9].mName = "메데이아";
            dummyServnat[9].mSpriteName = "hara4";
            dummyServnat[9].mStoneMax = 30;
        }
	#endregion
	}
}
