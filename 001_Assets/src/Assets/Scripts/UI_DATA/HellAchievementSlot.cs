/*
 * Shows one achievement row with up to two rewards read from the achievement table, and a lock
 * over the claim button until the achievement is done. Init stores the achievement, fills reward
 * slots 0 and 1 and sets the lock. The claim button sends a request keyed by the achievement's
 * table id. The response handler applies the new server time, quest state, payment and inventory
 * to the gamer data, then refreshes the player info, the world map and the hell stage list. Init
 * must run before the claim button is used.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

using Torvaria.Msg;
using System;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class HellAchievementSlot : MonoBehaviour
    {
        public UIGrid mRewardGrid;
        public AttendRewardSlot[] mItemReward;
        public GameObject mLockBtn;

        public UILabel mBtnLabel;

        private Achievement mAchievement;
        private AData tdAchievement;

        private void SetLabel()
        {
            mBtnLabel.text = StringTable.Get("$$Get");
        }

        public void Init(Achievement _Achievement)
        {
            mAchievement = _Achievement;

            // Every reward and the goal value below come from this single table row.
            tdAchievement = mAchievement.GetAchievementTableData();

            int rewardType = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1);
            int rewardTypeID = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1_id);
            int rewardTypeValue = tdAchievement.GetValueInt(AchievementTableKey.reward_type_1_value);

            // Reward columns 1 and 2 go to mItemReward slots 0 and 1, so the array needs at least
            // two entries.
            SetReward(0, rewardType, rewardTypeID, rewardTypeValue);

            rewardType = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2);
            rewardTypeID = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2_id);
            rewardTypeValue = tdAchievement.GetValueInt(AchievementTableKey.reward_type_2_value);

            SetReward(1, rewardType, rewardTypeID, rewardTypeValue);

            int achievementValue = tdAchievement.GetValueInt(AchievementTableKey.achievement_value);
            // The lock stays up while progress is short, e.g. DoneCnt 3 against an
            // achievement_value of 5.
            mLockBtn.SetActive(mAchievement.DoneCnt < achievementValue);

            SetLabel();
            mRewardGrid.Reposition();
        }

        /// <summary>
        /// A value of zero or less hides the slot and returns null. Otherwise the table reward type
        /// is mapped to a slot reward type: Cash shows as Crystal and Ticket as Leaf. Item and
        /// Stone both become Item with their id, while the other kinds get id 0. A type not listed
        /// in the switch leaves rewardData as constructed.
        /// </summary>
        private AttendUI.AttendRewardData SetReward(int _index, int _rewardType, int _rewardTypeId, int _rewardTypeValue)
        {
            if (_rewardTypeValue <= 0)
            {
                mItemReward[_index].gameObject.SetActive(false);
                return null;
            }

            AchievementTable.RewardType rewardType = (AchievementTable.RewardType)_rewardType;

            AttendUI.AttendRewardData rewardData = new AttendUI.AttendRewardData();
            
            switch (rewardType)
            {

                case AchievementTable.RewardType.Gold:
                    rewardData.SetData(AttendRewardSlot.RewardType.Gold, 0, _rewardTypeValue);
                    break;
                case AchievementTable.RewardType.Cash:
                    rewardData.SetData(AttendRewardSlot.RewardType.Crystal, 0, _rewardTypeValue);
                    break;
                case AchievementTable.RewardType.Ticket:
                    rewardData.SetData(AttendRewardSlot.RewardType.Leaf, 0, _rewardTypeValue);
                    break;
                case AchievementTable.RewardType.Item:
                    rewardData.SetData(AttendRewardSlot.RewardType.Item, _rewardTypeId, _rewardTypeValue);
                    break;
                case AchievementTable.RewardType.Stone:
                    rewardData.SetData(AttendRewardSlot.RewardType.Item, _rewardTypeId, _rewardTypeValue);
                    break;
                case AchievementTable.RewardType.TeamExp:
                    rewardData.SetData(AttendRewardSlot.RewardType.TeamExp, 0, _rewardTypeValue);
                    break;
            }

            mItemReward[_index].Init(rewardData);

            return rewardData;

        }

        public void OnClickGetAchievement()
        {
            // The claim request carries the achievement's tableID as a string; the reply comes
            // back through OnResponseGetNormalReward.
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Achievement.Normal(mAchievement.tableID.ToString())
                , new NetworkProcessor.DelegateOnResponse(OnResponseGetNormalReward));
        }

        private void OnResponseGetNormalReward(ResultRequestServer _msg)
        {
            // Any error reported by the server ends handling here and leaves local data untouched.
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
                return;

            var user = _msg.data["user"];
            // The same "now" value is read twice: as JSON text for NowTimePass and as plain text
            // for nowTime.
            References._GamerData.NowTimePass(Double.Parse(_msg.data["now"].ToJson()));

            // The user's quest block is deserialised into a dictionary of Normal entries keyed by
            // string, then applied for this achievement's table id.
            Dictionary<string, Normal> quest = JsonMapper.ToObject<Dictionary<string, Normal>>(user["quest"].ToJson());
            References._GamerData.SetAchievement(quest, mAchievement.tableID);

            References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());

            References._GamerData.SetPayment(_msg);
            References._GamerData.Inven.AddItem(_msg);

            // The refreshes run after all gamer data is updated, so the rebuilt hell stage list
            // reflects the claim.
            LobbySceneLogic.Inst.UpdatePlayerInfo();
            LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.StageViewWorldMap();
            LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.mStageUI.SetHellStage();
        }
    }
}
