/*
 * Displays a popup listing up to two rewards for an achievement row. Show reads the reward type,
 * id and amount for each slot from the table data, and SetRewardString turns each one into a label
 * and switches on the one matching icon. A slot whose amount is 0 is hidden. When only the first
 * slot is shown it is moved down to y -35, and with two slots it sits at the origin. OnOK closes
 * the window.
 */
namespace Torvaria
{
    using UnityEngine;
    using Fensanix;

    public class AchieveConfirmUI : MonoBehaviour
    {
        /// <summary>
        /// Widgets for one reward slot: a root object, one icon per reward kind (SetRewardString
        /// enables at most one of them), an item slot for item rewards, and the text label.
        /// </summary>
        [System.Serializable]
        public class SecondReward
        {
            public GameObject   mParent;
            public GameObject   mExp;
            public GameObject   mCrtstal;
            public GameObject   mGold;
            public ShopItemSlot mItem;
            public GameObject   mTicket;
            public UILabel      mLable;
        }
        public GameObject                       window;
        public SecondReward                     mFristReward;
        public SecondReward                     mSecondReward;
        public UILabel                          mFristLable;
        public UILabel                          mBtnConfimLabel; 

        /// <summary>
        /// Achievement row passed to the latest Show call; the reward columns are read from it.
        /// </summary>
        private Fensanix.ABDR.TableData          TableData;

        public void Show(Fensanix.ABDR.TableData _Td)
        {
            this.window.SetActive(true);
            TableData = _Td;
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.MailSend);
            SetLabel();
            string NowText = string.Empty;
            int RewardType = TableData.GetValueInt(AchievementTableKey.reward_type_1);
            int RewardTypeId = TableData.GetValueInt(AchievementTableKey.reward_type_1_id);
            int RewardTypeValue = TableData.GetValueInt(AchievementTableKey.reward_type_1_value);
            if (RewardTypeValue != 0)
            {
                mFristReward.mParent.SetActive(true);
                mFristReward.mLable.text = SetRewardString(RewardType, RewardTypeId, RewardTypeValue, mFristReward);
            }
            else
            {
                mFristReward.mParent.SetActive(false);
            }


            RewardType = TableData.GetValueInt(AchievementTableKey.reward_type_2);
            RewardTypeId = TableData.GetValueInt(AchievementTableKey.reward_type_2_id);
            RewardTypeValue = TableData.GetValueInt(AchievementTableKey.reward_type_2_value);
            // This default position centers a lone first reward. It is reset to the origin below
            // only if a second reward is shown.
            mFristReward.mParent.transform.localPosition = new Vector3(0, -35, 0);
            if (RewardTypeValue != 0)
            {
                mSecondReward.mParent.SetActive(true);
                mFristReward.mParent.transform.localPosition = new Vector3(0, 0, 0);
                mSecondReward.mLable.text = SetRewardString(RewardType, RewardTypeId, RewardTypeValue, mSecondReward);
            }
            else
            {
                mSecondReward.mParent.SetActive(false);
            }
        }

        void SetLabel()
        {
            mBtnConfimLabel.text = StringTable.Get("$$Confirm");
        }

        /// <summary>
        /// Turns off every reward icon of a slot, so the caller can then enable only the one it
        /// needs.
        /// </summary>
        public void InactiveObject(SecondReward _Reward)
        {
            _Reward.mExp.SetActive(false);
            _Reward.mCrtstal.SetActive(false);
            _Reward.mItem.gameObject.SetActive(false);
            _Reward.mTicket.SetActive(false);
            _Reward.mGold.SetActive(false);
        }


        /// <summary>
        /// Builds the label for one reward and enables its icon: type 0 enables mGold, 1 mCrtstal,
        /// 2 mTicket, 3 or 4 mItem (initialised from the id), and 5 mExp. The bracketed hex tags
        /// are NGUI color markup that tint the amount and then switch color for the rest of the
        /// text. An unlisted type leaves all icons off and returns an empty string. Example: type 2
        /// with value 3 gives the amount 3 in its tint, followed by the localized count and suffix
        /// strings.
        /// </summary>
        string SetRewardString(int _RewardType, int _RewardTypeId, int _RewardTypeValue,SecondReward _Reward)
        {
            string NowText = string.Empty;
            InactiveObject(_Reward);
            // Type 0 has its own if. It matches none of the branches below, so its text is kept.
            if (_RewardType == 0)
            {
                _Reward.mGold.SetActive(true);
                NowText = "[FFA500]" + _RewardTypeValue + "[000000]" + StringTable.Get("$$RewardCount") + " " + StringTable.Get("$$RewardLast");
            }

            if (_RewardType == 1)
            {
                NowText = "[32B8FF]" + _RewardTypeValue + "[000000]" + StringTable.Get("$$RewardCount") + " " + StringTable.Get("$$RewardLast");
                _Reward.mCrtstal.SetActive(true);
            }
            else if (_RewardType == 2)
            {
                NowText = "[46BF00]" + _RewardTypeValue + "[000000]" + StringTable.Get("$$RewardCount") + " " + StringTable.Get("$$RewardLast");
                _Reward.mTicket.SetActive(true);
            }
            else if (_RewardType == 3 || _RewardType == 4)
            {
                NowText = "[7B68EE]" + _RewardTypeValue + "[000000]" + StringTable.Get("$$RewardCount") + " " + StringTable.Get("$$RewardLast");
                _Reward.mItem.InitData(_RewardTypeId, 0, false);
                _Reward.mItem.gameObject.SetActive(true);
            }
            else if (_RewardType == 5)
            {
                NowText = "[000000]" + _RewardTypeValue + "[000000]Exp " + StringTable.Get("$$RewardLast");
                _Reward.mExp.SetActive(true);
            }

            return NowText;
        }

        /// <summary>
        /// Closes the popup; the stored table data stays until the next Show.
        /// </summary>
        void OnOK()
        {
            this.window.SetActive(false);
        }
    }
}
