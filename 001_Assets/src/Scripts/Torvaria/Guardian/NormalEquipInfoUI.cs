/*
 * Shows a regular equipment slot's stat lines and buttons, and runs its level-up, limit-break and
 * grade-up through server requests. Show stores the gear, guardian and equipment slot and builds
 * the stat list; Refresh rebuilds it and the buttons from the stored gear. Limit break and grade
 * up first fill GuardianSystemMsgUI with a gold entry followed by material entries and pass
 * LimitBreak or GradeUp as its OK callback, which check materials and gold again and send the
 * request. Each response handler checks the server result, applies time, payment, guardian and
 * item data to the player data, then refreshes this panel and the parent guardian UI.
 */
using Fensanix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torvaria
{
    public class NormalEquipInfoUI : BaseSceneUI
    {
        public UILabel mGold;
        public GameObject mLimitBreakBtn;
        public GameObject mLevelBtn;
        public GameObject mGradeUpBtn;
        public UIGrid mGrid;
        public UIScrollView mScrollView;
        public GameObject mSlot;
        public UILabel mLevelUpBtnLabel;
        public UILabel mAllLevelUpBtnLabel;
        public UILabel mGradeUpBtnLabel;
        public UILabel mLimitBreakBtnLabel;
        public GameObject mLimitBreakEffect;
        public GameObject mLimitBreakEffectTrans;

        private ServantGear mServantGear;
        private Servant mGuardian;
        private EquipItemSlot mEquipItemSlot;
        /// <summary>
        /// Stat line slots under mGrid, reused between refreshes and destroyed by Clear.
        /// </summary>
        private List<GuardianSkillDescSlot> mSlots = new List<GuardianSkillDescSlot>();
        /// <summary>
        /// Materials of the last confirmation built by OnClickLimitBreak or GearGradeUp; the OK
        /// callback reads whichever was stored last.
        /// </summary>
        private GearMaterial[] mGearMaterials;
        private int mItemId;
        private int mDescCount;
        /// <summary>
        /// While true, stat slots created or refilled by SetOption play SetEffect; each setter
        /// clears it again after its refresh.
        /// </summary>
        private bool IsLevelUp;

        private void Clear()
        {
            // Destroys all grid children and resets the tracking, so the next SetOption creates
            // its slots anew.
            foreach (Transform t in mGrid.transform)
            {
                UnityEngine.Object.Destroy(t.gameObject);
            }
            mSlots.Clear();
            mDescCount = 0;
        }

        public void SetLabel()
        {
            mLevelUpBtnLabel.text = StringTable.Get("$$GearUpgrade");
            mAllLevelUpBtnLabel.text = StringTable.Get("$$AllEquipLevelUp");
            mLimitBreakBtnLabel.text = StringTable.Get("$$LimitBreak");
        }

        public void AddDescSlot(string _Title, string _Amount, string _UpAmount)
        {
            GameObject obj = Util.InstantiatePrefab(mSlot, mGrid.transform);
            GuardianSkillDescSlot slot = obj.GetComponent<GuardianSkillDescSlot>();
            slot.Init(_Title, _Amount, _UpAmount);
            if (IsLevelUp)
            {
                slot.SetEffect();
            }
            obj.SetActive(true);

            mSlots.Add(slot);
        }

        public void Show(ServantGear _ServantGear, Servant _Guardian, EquipItemSlot _Slot)
        {
            // The base Show runs first, then IsLevelUp is cleared so the opening build plays no
            // effect.
            Show(null);
            IsLevelUp = false;
            mServantGear = _ServantGear;
            mGuardian = _Guardian;
            mEquipItemSlot = _Slot;
            mItemId = mGuardian.GetGearItemId(_ServantGear.position);

            bool IsAvailable = SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipGradeUp);
            int avaLv = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipGradeUp);
            // The grade-up button depends only on the unlock level being reachable (at most the
            // player max level), not on being unlocked; GearGradeUp shows the locked message.
            mGradeUpBtn.SetActive(avaLv <= Define.Value.PlayerMaxLv);

            SetGear(_ServantGear, mItemId);

            SetBtn(_ServantGear);

            SetLabel();
        }

        private void Refresh()
        {
            SetGear(mServantGear, mItemId);
            SetBtn(mServantGear);
        }

        public void RefreshMaxLevel()
        {
            // Rebuilds stat lines and buttons with the level-up effect on, then turns it off.
            IsLevelUp = true;
            Refresh();
            IsLevelUp = false;
        }

        protected override void OnShow(object _param)
        {

        }

        private void SetBtn(ServantGear _ServantGear)
        {
            // Exactly one of the level-up and limit-break buttons shows: limit break at max level,
            // level up otherwise.
            mLevelBtn.SetActive(!_ServantGear.IsMaxLevel());
            mLimitBreakBtn.SetActive(_ServantGear.IsMaxLevel());
            // The cost comes from the stored gear, not the parameter; the shown callers pass the
            // same gear.
            mGold.text = String.Format("{0:N0}", mServantGear.LevelUpGold());
            if (mServantGear.grade >= GradeUpItemTableKey.max_grade)
            {
                mGradeUpBtnLabel.text = StringTable.Get("$$MaxGrade");
            }
            else
            {
                mGradeUpBtnLabel.text = StringTable.Get("$$NoramlEquipGreadeUp");
            }
        }

        private void SetGear(ServantGear _ServantGear, int _ItemId)
        {
            SetOption(_ServantGear);
        }

        public void SetOption(ServantGear _ServantGear)
        {
            for (int i = 0; i < mSlots.Count; i++)
            {
                mSlots[i].gameObject.SetActive(true);
            }

            // status and ustatus are parallel arrays indexed by stat element, holding current and
            // upgraded text; empty entries are skipped and shown lines are packed into slots in
            // order. With status of empty, 120, empty, 45, slot 0 gets element 1, slot 1 gets
            // element 3, and slots from 2 on are hidden.
            string[] status = ItemTable.GetItemStatDesc(_ServantGear, mGuardian, false);
            string[] ustatus = ItemTable.GetItemStatDesc(_ServantGear, mGuardian, true);
            int index = 0;
            for (int i = 0; i < status.Length; ++i)
            {
                if (!string.IsNullOrEmpty(status[i]))
                {
                    string title = StringTable.GetStat((Stat.Parameter.ElementIndex)i);
                    if (index + 1 > mSlots.Count)
                    {
                        AddDescSlot(title, status[i], ustatus[i]);
                    }
                    else
                    {
                        mSlots[index].Init(title, status[i], ustatus[i]);
                        if (IsLevelUp)
                        {
                            mSlots[index].SetEffect();
                        }
                    }

                    ++index;
                }
            }
            
            for (int i = index; i < mSlots.Count; ++i )
            {
                mSlots[i].gameObject.SetActive(false);
            }

            mGrid.Reposition();
            // The scroll view returns to its start after the grid is laid out.
            mScrollView.ResetPosition();
        }

        public void SetLimitBreakEffect()
        {
            // The effect is spawned at the anchor's world position with an all-zero quaternion and
            // moved, with its children, to the Default layer; it is not parented or tracked here.
            GameObject hitEffect = GameObject.Instantiate(mLimitBreakEffect, mLimitBreakEffectTrans.transform.position, new Quaternion()) as GameObject;
            References.ChangeLayersRecursively(hitEffect.transform, "Default");
        }

        public void OnClickLevelUp()
        {
            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp))
            {
                int avaLv = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + avaLv.ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }
            LevelUp();
        }

        public void LevelUp()
        {
            // Only gold is checked locally; the request names the guardian by table ID and the
            // gear by slot number, and nothing changes until the response arrives.
            if (!LobbySceneLogic.Inst.CheckGold(mServantGear.LevelUpGold()))
            {
                return;
            }
            Torvaria.Net.Request.Servant.SlotLevelUp _Request = new Torvaria.Net.Request.Servant.SlotLevelUp(mGuardian.tableID, mServantGear.GetSlotNum());
            NetworkProcessor.Inst.Request(_Request, OnResponseEquipLevelUp);
        }

        private void OnResponseEquipLevelUp(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            IsLevelUp = true;

            // The response must carry now and guardians keys; time and payment are applied before
            // the gear levels are updated and the panel refreshed.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            var servantsData = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearLevel(servantsData);

            // Refresh runs with IsLevelUp set, so rebuilt stat lines flash; the equipment slot and
            // guardian select UI are refreshed next.
            Refresh();
            mEquipItemSlot.Refresh();
            mEquipItemSlot.SetGearEffect();
            ReferencesSound.Inst.Play(GUIACType.snd_inventory_gold);
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            IsLevelUp = false;
        }

        public void OnClickLimitBreak()
        {
            // Limit break is gated by the same unlock type as level up.
            if (!SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipLevelUp))
            {
                int avaLv = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + avaLv.ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }

            // The gear's max level may not exceed the guardian's level.
            if (mServantGear.MaxLevel() > mGuardian.level)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$NotEnoughLevelLimit"));
                return;
            }
            mGearMaterials = mServantGear.GetLimitMaterialTableId();
            // Entry 0 is the gold cost; entries after it are materials with held and required
            // counts, so two materials make an array of three.
            AttendUI.AttendRewardData[] newData = new AttendUI.AttendRewardData[mGearMaterials.Length + 1];
            newData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, mServantGear.GetLimitBreakGold(), 0);
            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                int itemCount = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
                newData[i + 1] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, mGearMaterials[i].mTableId, itemCount, mGearMaterials[i].mCount);
            }
            // LimitBreak runs only when the player confirms, and reads mGearMaterials as stored
            // here.
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(newData, 0, StringTable.Get("$$LimitBreak"), StringTable.Get("$$SetGearLimiBreak"), LimitBreak);
        }

        public void LimitBreak()
        {
            // Materials are checked again at confirm time, before gold, against the current
            // inventory.
            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                int itemCount = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
                if (itemCount < mGearMaterials[i].mCount)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoMaterial"));
                    return;
                }
            }

            if (!LobbySceneLogic.Inst.CheckGold(mServantGear.GetLimitBreakGold()))
            {
                return;
            }

            Torvaria.Net.Request.Servant.SlotLimitBreak _Request = new Torvaria.Net.Request.Servant.SlotLimitBreak(mGuardian.tableID, mServantGear.GetSlotNum());
            NetworkProcessor.Inst.Request(_Request, OnResponseEquipLimitBreak);
        }

        private void OnResponseEquipLimitBreak(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            var servantsData = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearMaxLevel(servantsData);

            // This response also carries items, passed to Inven.AddItem. IsLevelUp stays false
            // here, so the stat lines refresh without the flash while the slot and panel effects
            // play.
            var itemData = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
            References._GamerData.Inven.AddItem(itemData);

            Refresh();
            mEquipItemSlot.SetGearLimitBreakEffect();
            SetLimitBreakEffect();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianEquipUI.RefreshNoramlEquip();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.CharCard);
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }

        public void OnClickGradeUp()
        {
            GearGradeUp();
        }

        public void GearGradeUp()
        {
            bool IsAvailable = true;
            int avaLv = 0;
            IsAvailable = SystemOpenTable.IsAvailable(SystemOpenTable.Type.NormalEquipGradeUp);
            avaLv = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipGradeUp);

            // An unlock level above the player max shows the update warning; otherwise a locked
            // feature shows the required team level.
            if(avaLv > Define.Value.PlayerMaxLv)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$UpdateWarning"));
                return;
            }

            if (!IsAvailable)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + avaLv.ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }

            // At max grade nothing happens and no message is shown; the button label already reads
            // max grade.
            if (mServantGear.grade >= GradeUpItemTableKey.max_grade)
            {
                return;
            }

            mGearMaterials = mServantGear.GetGradeUpItemId();
            AttendUI.AttendRewardData[] newData = new AttendUI.AttendRewardData[mGearMaterials.Length + 1];
            newData[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, mServantGear.GradeUpGold(), 0);
            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                int itemCount = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
                newData[i + 1] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, mGearMaterials[i].mTableId, itemCount, mGearMaterials[i].mCount);
            }

            // The confirmation text shows the gear's current and next percent side by side.
            float now = mGuardian.GetGearPercent(mServantGear.position, false);
            float next = mGuardian.GetGearNextPercent(mServantGear.position, false);

            string after = StringTable.Get("$$ItemGradeUp1") + " " + now + "% -> " + next + "% " + StringTable.Get("$$ItemGradeUp2");
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.
                Show(newData, 0, StringTable.Get("$$Awake"), StringTable.Get("$$ItemAwakeMsg") + "\n" + after, GradeUp);
        }

        public void GradeUp()
        {
            // Gold is checked before materials here, the reverse of LimitBreak, so when both fall
            // short the material message is not reached.
            if (!LobbySceneLogic.Inst.CheckGold(mServantGear.GradeUpGold()))
            {
                return;
            }

            for (int i = 0; i < mGearMaterials.Length; i++)
            {
                int itemCount = References._GamerData.Inven.GetItemCount(mGearMaterials[i].mTableId);
                if (itemCount < mGearMaterials[i].mCount)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoMaterial"));
                    return;
                }
            }

            Torvaria.Net.Request.Servant.SlotGredeUp _Request = new Torvaria.Net.Request.Servant.SlotGredeUp(mGuardian.tableID, mServantGear.GetSlotNum());
            NetworkProcessor.Inst.Request(_Request, OnResponseEquipGradeUp);
        }

        private void OnResponseEquipGradeUp(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            // Grade up also reads the items key, and plays the victory sound after IsLevelUp is
            // cleared.
            IsLevelUp = true;

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetPayment(_msg);

            var servantsData = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            References._GamerData.guardians.SetGuardianGearGrade(servantsData);

            var itemData = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
            References._GamerData.Inven.AddItem(itemData);

            Refresh();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianEquipUI.RefreshNoramlEquip();
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            IsLevelUp = false;

            ReferencesSound.Inst.Play(GUIACType.snd_Victory);
        }

        public override void Hide()
        {
            // Stat slots are destroyed on every hide, so the next Show rebuilds them.
            Clear();
            base.Hide();
        }
    }
}
