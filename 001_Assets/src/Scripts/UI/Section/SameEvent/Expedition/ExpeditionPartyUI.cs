/*
 * Party builder for an expedition. It lists the player's guardians in a reusable grid, lets taps
 * add them to or remove them from party 28, shows the members in mPartyMembers and shows the
 * estimated success rate against the expedition's required power. OnShow takes an
 * ExpeditionUI.ExpeditionData and resets party 28. SetGuardian then sorts the guardians and caches
 * them in mGuardianInfos, leaving out those listed in mDisableGuardain, and RefreshParty draws the
 * slots. Tab clicks rebuild the grid from that cache by class, selection changes write to the
 * party and redraw, and ExpeditionSelectUI opens once the party is not empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Torvaria;
using Fensanix;

namespace Torvaria
{
    public class ExpeditionPartyUI : BaseSceneUI
    {
        public ExpeditionSelectUI mExpeditionSelectUI;
        public ServantSlotUI[] mPartyMembers;
        public UIReuseGrid mGuardianGird;
        public UILabel mEnemyPower;
        public UILabel mMyPower;
        public UILabel mSuccss;
        public UILabel mEnemyPowerLabel;
        public UILabel mMyPowerLabel;
        public UILabel mSuccssLabel;
        public UILabel mGuardianSlotLabel;
        public UILabel mPartyLabel;
        public UILabel mBtnEnterLabel;
        public UILabel mPowerDesc;
        public GameObject mSortList;
        public UILabel mSortLabel;
        public UILabel[] mTabLabels;        
        public GameObject mClickEffect;

        /// <summary>
        /// Snapshot of the party slots taken by RefreshParty, indexed by slot id from 1;
        /// RefreshParty does not fill index 0. SetPartyMember reads IsSlot from it to choose
        /// between adding and removing.
        /// </summary>
        private PartyInfoUI.PartySlot[] mPartySlots;
        private int[] mParty;
        /// <summary>
        /// Current class tab: 0 all, 1 tanker, 2 dealer, 3 supporter, matching the labels in
        /// SetLabel.
        /// </summary>
        private int mTabIndex;
        private int mSelectServantId;
        private int mNeedPower;
        private float mSuccessPer;

        private ExpeditionUI.ExpeditionData mExpeditionData;
        /// <summary>
        /// Slot data for every listed guardian, keyed by tableID. SetGuardian fills it, and the tab
        /// filter reuses it without reading the guardian list again.
        /// </summary>
        private Dictionary<int, PartyGuardianSlot.PartySlot> mGuardianInfos = new Dictionary<int, PartyGuardianSlot.PartySlot>();
        /// <summary>
        /// Guardians left out of the list, keyed and valued by tableID. Set it through
        /// ResetDisableGuardian and SetDisableGuardian before the list is built.
        /// </summary>
        private Dictionary<int, int> mDisableGuardain = new Dictionary<int, int>();

        private void Start()
        {
            SetLabel();
        }

        private void SetLabel()
        {
            mGuardianSlotLabel.text = StringTable.Get("$$GuardianSlot");
            mPartyLabel.text = StringTable.Get("$$PartyMember");
            mBtnEnterLabel.text = StringTable.Get("$$ExpeditionGo");

            mEnemyPowerLabel.text = StringTable.Get("$$SuggestLevel");
            mMyPowerLabel.text = StringTable.Get("$$ExpeditionPower");
            mSuccssLabel.text = StringTable.Get("$$SuccssePercent");
            mPowerDesc.text = StringTable.Get("$$SuggestMsg");

            mTabLabels[0].text = StringTable.Get("$$All");
            mTabLabels[1].text = StringTable.Get("$$Tanker");
            mTabLabels[2].text = StringTable.Get("$$Dealer");
            mTabLabels[3].text = StringTable.Get("$$Supporter");
        }

        protected override void OnShow(object _param)
        {
            LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);

            mExpeditionData = _param as ExpeditionUI.ExpeditionData;
            // Party 28 is reset before the list and slots are drawn.
            Party _Party = References._GamerData.GetPartyObject(28);
            mExpeditionSelectUI.Hide();
            _Party.InitParty();
            SetLabel(0);
            SetExpeditionPanel();
            SetGuardian();            
        }

        #region Public

        public void Refresh()
        {
            RefreshGuardianList();
            RefreshParty();
        }

        public void SetGuardian()
        {
            Servant[] _Servants = References._GamerData.guardians.mGuardianList;
            Dictionary<int, Servant> _SortDic = new Dictionary<int,Servant>();

            // Selects party 28. RefreshParty, SetPower and the click handlers read it back through
            // selectPartyID.
            References._GamerData.selectPartyID = 28;

            // Sorts the shared guardian array in place before any slot is created.
            BubbleSort(_Servants);

            foreach (Servant _Servant in _Servants)
            {
                // Entries with characterType 0 are skipped, as are disabled guardians.
                if (_Servant.characterType == 0)
                    continue;
                if (mDisableGuardain.ContainsKey(_Servant.tableID))
                    continue;

                _SortDic.Add(_Servant.tableID, _Servant);
            }

            // The grid is initialised only while it has no children; later calls just clear it.
            if (mGuardianGird.transform.childCount == 0)
                mGuardianGird.InitData(null, null, string.Empty);

            mGuardianGird.ClearItem(true);

            PartyGuardianSlot.PartySlot partySlot = new PartyGuardianSlot.PartySlot();

            foreach (KeyValuePair<int, Servant> _kv in _SortDic)
            {
                partySlot = new PartyGuardianSlot.PartySlot();
                partySlot.mGuardian = _kv.Value;
                partySlot.mTarget = this.gameObject;
                // Each slot names OnClickSelect on this object as its tap handler.
                partySlot.mFunction = "OnClickSelect";
                partySlot.mPartyCount = PartyInfoUI.PartyCount.Normal;

                mGuardianGird.AddItem(partySlot, false);
                // Dictionary.Add throws if the tableID is already present, so mGuardianInfos must
                // be empty when this runs; Hide clears it.
                mGuardianInfos.Add(_kv.Value.tableID, partySlot);
            }

            mGuardianGird.UpdateAllCellData();
            mGuardianGird.ResetPosition();

            RefreshParty();
        }

        public void SetPower()
        {
            Servant[] _Servants = References._GamerData.GetPartyArray(References._GamerData.selectPartyID);

            int _Power = Guardians.ClassPower(_Servants);

            Debug.Log(_Power);

            // Ratio of the party's class power to the required power, capped at 1. For example,
            // 3000 against 4000 shows "75%". 1500 against 4000 gives 0.375 and shows a red "37%"
            // because the cast truncates. Any power at or above the requirement shows 100%.
            float _Percent = (float)_Power / (float)mNeedPower;
            _Percent = _Percent > 1.0f ? 1.0f : _Percent;

            string _sColor = string.Empty;

            // Below 50% the text gets a red colour tag.
            if (_Percent < 0.5)
                _sColor = "[FF0000]";

            mSuccss.text = _sColor + ((int)(_Percent * 100)).ToString() + "%";
        }

        #region Set Expedition Panel

        public void SetExpeditionPanel()
        {
            // Stores the needed power for SetPower and shows the expedition level as the suggested
            // figure.
            mNeedPower = mExpeditionData.GetNeedPower();
            mEnemyPower.text = mExpeditionData.GetLevel().ToString();            
        }

        #endregion

        #region Tab & Guardian List

        #region UI Event

        public void OnClickTab(int _Index)
        {
            // Tapping the current tab again does nothing. Otherwise the list is rebuilt for the
            // new class and the sort dropdown closes.
            if (mTabIndex == _Index)
                return;

            mTabIndex = _Index;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
            RefreshGuardianList(mTabIndex);
            SetLabel(_Index);
            mSortList.SetActive(false);
        }

        public void OnClickSortList()
        {
            mSortList.SetActive(!mSortList.activeSelf);
        }

        #endregion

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

        /// <summary>
        /// Redraws the existing cells without changing which guardians are listed.
        /// </summary>
        public void RefreshGuardianList()
        {
            mGuardianGird.UpdateAllCellData();
        }

        private void RefreshGuardianList(int _ClassType)
        {
            mGuardianGird.ClearItem(true);

            foreach (KeyValuePair<int, PartyGuardianSlot.PartySlot> _kv in mGuardianInfos)
            {
                Servant _Servant = _kv.Value.mGuardian;

                // Class 0 lets every guardian through. Otherwise the guardian's class_type from
                // its character table is mapped through ServantTable.GetTypeByClassType and
                // compared with the tab index.
                if (_ClassType == 0 || ServantTable.GetTypeByClassType(_Servant.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type)) == _ClassType)
                {
                    if (mDisableGuardain.ContainsKey(_kv.Value.mGuardian.tableID))
                        continue;

                    mGuardianGird.AddItem(_kv.Value, false);
                }
            }

            mGuardianGird.UpdateAllCellData();
            mGuardianGird.ResetPosition();
        }

        #endregion

        #region Party

        public void RefreshParty()
        {
            Party _Party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            if (_Party == null)
                return;

            // Sized by slot_id_type_count and filled from index 1, one slot per mPartyMembers
            // entry, so that count must be greater than the number of member widgets.
            mPartySlots = new PartyInfoUI.PartySlot[ContentsInfoTableKey.slot_id_type_count];

            // Slot ids start at 1, so member widget k shows slot k + 1.
            int _slotId = 1;
            foreach (ServantSlotUI _servant in mPartyMembers)
            {
                mPartySlots[_slotId] = new PartyInfoUI.PartySlot();
                if (!_Party.IsSlotEmpty(_slotId))
                {
                    Servant _Servant = References._GamerData.GetServantByTableID(_Party.GetValue(_slotId));
                    _servant.Init(_Servant, false);
                    mPartySlots[_slotId].mTableID = _Servant.tableID;
                    mPartySlots[_slotId].IsSlot = true;
                }
                else
                {
                    _servant.SetPartyActive(false);
                }

                ++_slotId;
            }

            SetPower();
        }

        #region UI Event

        public void OnClickSelect(int _servantId, Vector3 _pos)
        {
            Party _Party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            // A guardian not yet in the party cannot be added when the party is full. Tapping one
            // already in the party removes it even when the party is full.
            if (!_Party.IsParty(_servantId) && _Party.IsFull())
            {
                return;
            }

            int _slotId = 0;

            if (_Party.IsParty(_servantId))
            {
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianUnSelect);
                _slotId = _Party.GetSlot(_servantId);
            }
            else
            {
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianSelect);
                // Adding uses the empty slot that the party reports.
                _slotId = _Party.GetEmptySlot();
            }

            mSelectServantId = _servantId;
            // SetPartyMember chooses add or remove from mPartySlots, which reflects the party as
            // of the last RefreshParty. The refresh after this call keeps the two in step.
            SetPartyMember(_slotId);

            Instantiate(mClickEffect, _pos, new Quaternion());

            RefreshGuardianList();
            RefreshParty();
        }

        public void OnClickPartyGuardian(int _SlotNum)
        {
            if (mPartySlots[_SlotNum].IsSlot)
            {
                // Slot numbers start at 1 while mPartyMembers starts at 0, hence the -1.
                Instantiate(mClickEffect, mPartyMembers[_SlotNum - 1].transform.position, new Quaternion());
                LobbySceneLogic.Inst.PlayAudio(LobbyAudio.GuardianUnSelect);
                SetPartyMember(_SlotNum);
                Refresh();
            }
        }

        #endregion

        private void SetPartyMember(int _slotId)
        {
            Party _Party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            // An empty slot receives mSelectServantId through the gamer data; an occupied slot is
            // cleared by writing 0.
            if (!mPartySlots[_slotId].IsSlot)
            {
                References._GamerData.SetPartyValue(_slotId, mSelectServantId);
            }
            else
            {
                _Party.SetValue(_slotId, 0);
            }
        }

        #endregion

        #region Sort Util

        /// <summary>
        /// In-place exchange sort ordering by level descending, then by rarityId, grade and
        /// tableID, each descending. For example, two level-30 guardians with rarity 3 and 5 end
        /// with the rarity-5 one first.
        /// </summary>
        private void BubbleSort(Servant[] _Servants)
        {
            Servant temporary = new Servant();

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
                            GuardianSort(ref _Servants[i], ref _Servants[j]);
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

        #endregion

        public override void Hide()
        {        
            // Clearing the cache lets the next SetGuardian add every guardian again.
            mGuardianInfos.Clear();
            mExpeditionSelectUI.Hide();
            base.Hide();
        }

        /// <summary>
        /// Swaps the two array elements through their ref parameters.
        /// </summary>
        private void GuardianSort(ref Servant _Source, ref Servant _Dest)
        {
            Servant _temp = new Servant();
            _temp = _Source;
            _Source = _Dest;
            _Dest = _temp;
        }

        #region UI Event

        public void OnClickSelectTime()
        {
            Party _Party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
         
            // An empty party shows a message instead of opening the time selection.
            if (_Party.IsEmpty())
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NonParty"), true);
                return;
            }

            mExpeditionSelectUI.Show(mExpeditionData);
        }

        #endregion

        #region Disable Guardian

        /// <summary>
        /// Call before SetDisableGuardian to drop the previous exclusions.
        /// </summary>
        public void ResetDisableGuardian()
        {
            if (mDisableGuardain == null)
                mDisableGuardain = new Dictionary<int, int>();
            else
                mDisableGuardain.Clear();
        }

        public void SetDisableGuardian(List<int> _Guardians)
        {
            for (int i = 0; i < _Guardians.Count; i++)
            {
                // Ids already present are skipped, so a repeated id does not throw.
                if (!mDisableGuardain.ContainsKey(_Guardians[i]))
                    mDisableGuardain.Add(_Guardians[i], _Guardians[i]);
            }            
        }

        #endregion        

        #endregion
    }
}
