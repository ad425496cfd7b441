/*
 * Drives a guardian's skill screen. When it is shown, it snapshots the player's skill points and
 * refill time, builds the skill slots and the class-skill slot, and shows the details of the
 * selected slot. Spending points is batched: each SetServerSkillData call adds to a per-skill
 * count in mSpoints and sets IsSkillPlus. The batch goes out as one upgrade request when the
 * player's points reach zero or the screen hides. A failed reply restores the snapshot; a
 * successful one applies the server's guardian, payment and point data and clears the batch.
 * Buying points goes through a confirmation dialog that is refused while a batch is pending.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria
{
    public class GuardianSkillUI : BaseSceneUI
    {
        public GuardianSkillInfoUI mGuardianSkillInfoUI;
        /// <summary>
        /// Maps a skill table ID to the number of points added locally but not yet sent. It is
        /// cleared after a successful upgrade reply or a point purchase.
        /// </summary>
        public Dictionary<int, int> mSpoints;
        /// <summary>
        /// True while mSpoints holds unsent points. It decides whether RequsetUpgradeSkill sends
        /// anything, and it blocks BuySkillPoint.
        /// </summary>
        public bool IsSkillPlus;
        /// <summary>
        /// Snapshot of the player's skill points, taken in SetSkill and written back if the upgrade
        /// request fails.
        /// </summary>
        public int mSkillPoint;
        public double mSkillRtime;
        public ClassSkillSlot mClassSkill;
        public SkillSlot[] mSkills;
        public UILabel mTitle;

        private Servant mGuardian;
        private Skill mSkill;
        /// <summary>
        /// Index of the selected slot in mSkills, or -1 when the class skill is selected.
        /// </summary>
        private int mIndex;

        // 스킬포인트 리필 비용
        private int[] mValue;
        
        public void Start()
        {
            SetLabel();
        }

        protected override void OnShow(object _param)
        {
            mGuardian = _param as Servant;

            SetSkill(mGuardian);
        }

        public void SetSkill(Servant _Guaridan)
        {
            mGuardian = _Guaridan;

            // The snapshot is taken before any spending, so a rejected batch can roll back to it.
            mSkillPoint = References._GamerData.skillPoint;
            mSkillRtime = References._GamerData.skillPointRTime;
            References._GamerData.tempGold = References._GamerData.mGold.mValue;

            mGuardian.SetDummySkill();

            mSpoints = new Dictionary<int, int>();
            IsSkillPlus = false;
            
            // The cost row is chosen by how many refills the player has already done.
            mValue = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.skillPoint,References._GamerData.mRefreshCount.mSPoint);
            
            SetLabel();
            SetData();

            // The screen always opens with the first slot selected, which matches mIndex 0.
            mGuardianSkillInfoUI.Init(mGuardian, mSkills[0]);
            mSkills[0].Select();
            mIndex = 0;
        }

        public void Refresh(SkillSlot _SkillSlot)
        {
            // Clicking the slot that is already selected does nothing.
            if (mIndex == _SkillSlot.index)
                return;

            // The class skill is unselected unconditionally, because the previous selection may
            // have been it (mIndex -1).
            mClassSkill.Unselect();

            // Skipped when mIndex is -1, since no entry of mSkills is selected then.
            if (mIndex >= 0)
                mSkills[mIndex].Unselect();

            mIndex = _SkillSlot.index;

            mGuardianSkillInfoUI.Init(mGuardian, _SkillSlot);
        }

        public void RefreshClassSkill()
        {
            // Returns when the class skill is already selected.
            if (mIndex < 0)
                return;

            mSkills[mIndex].Unselect();

            mClassSkill.Select();
            mIndex = -1;

            mGuardianSkillInfoUI.Init(mGuardian, mClassSkill);
        }

        private void SetLabel()
        {
            mTitle.text = StringTable.Get("$$Skill");
        }

        private void SetData()
        {
            if (mGuardian != null)
            {
                int i = 0;
                foreach (SkillSlot skill_slot in mSkills)
                {
                    // Each slot gets its position i and this screen, which lets a click call
                    // Refresh(SkillSlot).
                    skill_slot.Init(mGuardian, i, this);
                    skill_slot.Unselect();

                    i++;
                }

                mClassSkill.Init(mGuardian.GetClassSkillId(), (ClassType)mGuardian.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type), false, false);
            }
        }

        public void Refresh()
        {
            if (mGuardian != null)
                SetData();
        }

        public bool SetServerSkillData(Skill _Skill)
        {
            IsSkillPlus = true;
            // Adding a point to skill 101 twice leaves {101: 2}.
            if (!mSpoints.ContainsKey(_Skill.tableID))
                mSpoints.Add(_Skill.tableID, 1);
            else
                ++mSpoints[_Skill.tableID];
            
			// Once the player's points run out, the pending batch is sent at once.
			if (References._GamerData.skillPoint <= 0)
				RequsetUpgradeSkill();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            return true;
        }
        public bool SetServerSkillData(Skill _Skill, int _Count)
        {
            IsSkillPlus = true;
            // Same as the single-point overload but adds _Count; for example, {101: 2} plus 3
            // becomes {101: 5}.
            if (!mSpoints.ContainsKey(_Skill.tableID))
                mSpoints.Add(_Skill.tableID, _Count);
            else
                mSpoints[_Skill.tableID] += _Count;

            if (References._GamerData.skillPoint <= 0)
                RequsetUpgradeSkill();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            return true;
        }

        public void RequsetUpgradeSkill()
        {
            // With nothing pending, only the player info is refreshed.
            if (!IsSkillPlus)
            {
                LobbySceneLogic.Inst.UpdatePlayerInfo();
                return;
            }

            List<ServerDataScheme.SkillPoint> list = new List<ServerDataScheme.SkillPoint>();

            // For example, {101: 2, 205: 1} becomes two SkillPoint entries sent for this
            // guardian's table ID.
            foreach (KeyValuePair<int, int> item in mSpoints)
            {
                ServerDataScheme.SkillPoint s;
                s = new ServerDataScheme.SkillPoint();
                s.skill_no = item.Key;
                s.point = item.Value;
                list.Add(s);
            }

            NetworkProcessor.Inst.Request(
                new Net.Request.Servant.SPoint(mGuardian.tableID, list),
                OnResponseUpgradeSkill);
        }

        private void OnResponseUpgradeSkill(Msg.ResultRequestServer _msg)
        {
            // On failure, points and refill time return to the snapshot. mSpoints and IsSkillPlus
            // are left as they were.
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                References._GamerData.skillPoint = mSkillPoint;
                References._GamerData.skillPointRTime = mSkillRtime;       
                return;
            }
            
            //표시용
            LitJson.JsonData goldData = _msg.data["user"]["gold"];
            LitJson.JsonData pointData = _msg.data["user"]["spoint"];

            // The guardians object is serialized back to JSON and mapped into a dictionary of
            // servant records keyed by string.
            Dictionary<string, ServerDataScheme.Servant> Servants = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
            
            References._GamerData.guardians.SetGuardianSkill(Servants);
            
            References._GamerData.SetPayment(_msg);
            References._GamerData.tempGold = References._GamerData.mGold.mValue;

            int resetTime = GameDataRepository.Inst.GetCostTableData(CostTable.ID.restore_skill_point).GetValueInt(CostTableKey.time);
            // The server's count and u_time replace the local point state.
            References._GamerData.GetskillPoint = int.Parse(pointData["count"].ToString());
            References._GamerData.skillPointUTime = double.Parse(pointData["u_time"].ToString());
            
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetAchievement(_msg.data["user"]);
            
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            
            // The batch is cleared only after a successful reply.
            IsSkillPlus = false;
            mSpoints.Clear();
        }

        public void RequsetBuySkillPoint()
        {
            int MinTotalGold = 0;
            // Stops if the crystal check for the current refill cost fails.
            if (!LobbySceneLogic.Inst.CheckCrystal(mValue[0]))
            {
                return;
            }

            int maxCount = References._GamerData.mVip.mResetCount.mSkill;
            // Refills are limited by the VIP reset count; at or past the limit, a message is shown
            // instead of a request.
            if (References._GamerData.mRefreshCount.mSPoint >= maxCount)
            {
                LobbySceneLogic.Inst.ShowCheckCountMsg(StringTable.Get("$$NoReset") + " (" + (maxCount - References._GamerData.mRefreshCount.mSPoint).ToString() + "/" + maxCount + ")");
                return;
            }

            NetworkProcessor.Inst.Request(
                new Net.Request.Charge.AddSkillPoint(),
                OnResponseBuySkillPoint);
        }

        public void OnClickBuySkillPoint()
        {
            BuySkillPoint(false);
        }

        public bool BuySkillPoint(bool _IsSkillSlot)
        {
            // Returns false while unsent points are pending, so a purchase cannot start with a
            // batch outstanding.
            if (IsSkillPlus)
            { return false; }

            AttendUI.AttendRewardData[] Rewards = new AttendUI.AttendRewardData[1];
            Rewards[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, mValue[0], 0);

            int maxCount = References._GamerData.mVip.mResetCount.mSkill;
            // Remaining refills equal the maximum minus those used; with a maximum of 5 and 5
            // used, this shows "(0/5)" with the no-reset text. Both branches pass
            // RequsetBuySkillPoint as the confirm action.
            if (maxCount - References._GamerData.mRefreshCount.mSPoint <= 0)
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(Rewards, 0, StringTable.Get("$$Skill"),
                StringTable.Get("$$NoReset") + " (" + (maxCount - References._GamerData.mRefreshCount.mSPoint).ToString() + "/" + maxCount + ")",
                RequsetBuySkillPoint);
            }
            else
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(Rewards, 0, StringTable.Get("$$Skill"),
                StringTable.Get("$$BuySkillPoint") + " (" + (maxCount - References._GamerData.mRefreshCount.mSPoint).ToString() + "/" + maxCount + ")",
                RequsetBuySkillPoint);
            }

            return true;
        }

        private void OkBuySkillPoint(params object[] _params)
        {
            RequsetBuySkillPoint();
        }

        private void Cancel(params object[] _params)
        {

        }

        private void OnResponseBuySkillPoint(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            // Pending counts are dropped after a successful purchase.
            mSpoints.Clear();

            LitJson.JsonData goldData = _msg.data["user"]["spoint"];
            References._GamerData.SetPayment(_msg);


            // The cost is looked up again from the refill count as it stands after the payment
            // data is applied.
            mValue = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.skillPoint, References._GamerData.mRefreshCount.mSPoint);

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            // Marks the guardian as needing an update after the purchase.
            mGuardian.IsUpdata = true;
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            ReferencesSound.Inst.Play(GUIACType.snd_Fill);
        }

        public override void Hide()
        {
            // Any pending batch is sent before the screen closes.
            if (IsSkillPlus)
                RequsetUpgradeSkill();

            IsSkillPlus = false;

            base.Hide();
        }
    }
}
