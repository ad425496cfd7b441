/*
 * Draws one reward slot as an item slot, a gacha-ticket counter or a currency icon with a count,
 * and lets the slot for the current attendance day claim its reward. The Init variants store the
 * reward data and choose which child object is active. InitAttend and the guild variants also set
 * a day label and a check mark. OnClickReward sends an attend request only when the slot's day
 * matches the player's last attend day and GetAttendReward returns true. OnResponseReward then
 * merges the returned time, items, payment and attend info into the gamer data and refreshes the
 * lobby views.
 */
using Torvaria;
using Torvaria.Msg;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Torvaria
{
    public class AttendRewardSlot : MonoBehaviour
    {
        /// <summary>
        /// Item is 0 and each later member is one more than the one before it, so GachaTicket is 8
        /// and GuildPoint is 9.
        /// </summary>
        public enum RewardType
        {
            Item = 0,
            Crystal,
            Gold,
            Leaf,
            GuildShopPoint,
            PvPShopPoint,
            SPvPShopPoint,
            TeamExp,
            GachaTicket,
            GuildPoint,
        }

        public ShopItemSlot mItem;
        public GameObject mAnotherRewards;
        public UISprite mAnotherReward;
        public UILabel mAnotherCount;
        /// <summary>
        /// Every access to the gacha objects is null-checked, so a slot without them still works
        /// for the other reward types.
        /// </summary>
        public GameObject mGachaRewards;
        public UILabel mGachaCount;

        public GameObject mCheck;
        public GameObject mNull;

        public UILabel mDay;
        public GameObject mSelect;

        /// <summary>
        /// Set only by InitAttend and the day-taking InitGuildAttned; the other initializers leave
        /// it at its previous value, which is 0 on a fresh slot. OnClickReward compares it with the
        /// last attend day.
        /// </summary>
        private int mAttendDay;
        /// <summary>
        /// Kept so OnResponseReward can show the claimed reward in the reward popup.
        /// </summary>
        private AttendUI.AttendRewardData mAttendRewardData;

        /// <summary>
        /// The three views are exclusive: each branch turns off the other children, so a reused
        /// slot shows only the current reward.
        /// </summary>
        public void Init(AttendUI.AttendRewardData _Data)
        {
            mAttendRewardData = _Data;

            if (_Data.mType == RewardType.Item)
            {
                mItem.gameObject.SetActive(true);
                mAnotherRewards.SetActive(false);

                if (mGachaRewards != null)
                {
                    mGachaRewards.SetActive(false);
                }

                mItem.InitData(_Data.mItemId, _Data.mCount, false);
            }
            else if (_Data.mType == RewardType.GachaTicket)
            {
                mItem.gameObject.SetActive(false);
                mAnotherRewards.SetActive(false);

                if (mGachaRewards != null)
                {
                    mGachaRewards.SetActive(true);
                }

                if (mGachaCount != null)
                {
                    // A count of 5 shows "x5".
                    mGachaCount.text = "x" + _Data.mCount;
                }
            }
            else
            {
                SetRewardIcon(_Data.mType, _Data.mCount);
            }
        }

        /// <summary>
        /// This variant has no gacha branch, so a GachaTicket goes through SetRewardIcon. Its item
        /// branch leaves mGachaRewards as it was and passes _IsDown on to the item slot.
        /// </summary>
        public void Init(AttendUI.AttendRewardData _Data, bool _IsDown)
        {
            mAttendRewardData = _Data;

            if (_Data.mType == RewardType.Item)
            {
                mItem.gameObject.SetActive(true);
                mAnotherRewards.SetActive(false);

                mItem.InitData(_Data.mItemId, _Data.mCount, _IsDown);
            }
            else
            {
                SetRewardIcon(_Data.mType, _Data.mCount);
            }
        }

        /// <summary>
        /// Used for cost display. Items go through InitSlotData with the max count. Currencies go
        /// through SetNeedRewardIcon, which shows the free-cost text when the count is 0 or less.
        /// </summary>
        public void InitNeedItem(AttendUI.AttendRewardData _Data)
        {
            mAttendRewardData = _Data;

            if (_Data.mType == RewardType.Item)
            {
                mItem.gameObject.SetActive(true);
                mAnotherRewards.SetActive(false);

                mItem.InitSlotData(_Data.mItemId, _Data.mCount, _Data.mMaxCount);
            }
            else
            {
                SetNeedRewardIcon(_Data.mType, _Data.mCount);
            }
        }

        /// <summary>
        /// Draws the reward with the _IsDown variant, then stores the day that OnClickReward checks
        /// and ticks the mark when the day is already attended.
        /// </summary>
        public void InitAttend(AttendUI.AttendRewardData _Data, int _Day, bool _IsAttend, bool _IsDown, bool _IsNull)
        {

            mNull.SetActive(_IsNull);

            Init(_Data, _IsDown);

            mAttendDay = _Day;
            mDay.text = _Day.ToString();
            mCheck.SetActive(_IsAttend);
        }

        /// <summary>
        /// Draws through the one-argument Init, so gacha tickets get their own counter, then stores
        /// the day and the check state.
        /// </summary>
        public void InitGuildAttned(AttendUI.AttendRewardData _Data, int _Day, bool _Select, bool _IsAttend)
        {
            Init(_Data);

            mAttendDay = _Day;
            mDay.text = _Day.ToString();
            mCheck.SetActive(_IsAttend);
        }

        /// <summary>
        /// Reuses the day label to show a count and always clears the check mark; mAttendDay keeps
        /// whatever value it had.
        /// </summary>
        public void InitGuildAttned(AttendUI.AttendRewardData _Data, int _Count)
        {
            Init(_Data);

            mDay.text = _Count.ToString();
            mCheck.SetActive(false);
        }

        /// <summary>
        /// Switches to the icon view and picks a sprite by type. Types with no case, such as Item
        /// or GachaTicket, keep the sprite already on mAnotherReward.
        /// </summary>
        private void SetRewardIcon(RewardType _Type, int _Count)
        {
            mItem.gameObject.SetActive(false);
            mAnotherRewards.SetActive(true);

            if (mGachaRewards != null)
            {
                mGachaRewards.SetActive(false);
            }

            switch (_Type)
            {
                case RewardType.Crystal:
                    mAnotherReward.spriteName = "IconCryolite";
                    break;

                case RewardType.Gold:
                    mAnotherReward.spriteName = "IconGold";
                    break;

                case RewardType.Leaf:
                    mAnotherReward.spriteName = "IconLeaf";
                    break;

                case RewardType.GuildShopPoint:
                    mAnotherReward.spriteName = "IconGold_GU";
                    break;

                case RewardType.PvPShopPoint:
                    mAnotherReward.spriteName = "IconGold_G";
                    break;

                case RewardType.SPvPShopPoint:
                    mAnotherReward.spriteName = "IconGold_HG";
                    break;

                case RewardType.TeamExp:
                    mAnotherReward.spriteName = "img_book";
                    break;

                case RewardType.GuildPoint:
                    mAnotherReward.spriteName = "IconLcMark";
                    break;
            }

            // Gold gets group separators from the current culture, so 12345 shows as 12,345 under
            // a culture that uses commas. For every type, a count of 0 or less clears the label
            // instead of showing 0.
            if (_Type == RewardType.Gold)
            {
                if (_Count > 0)
                {
                    mAnotherCount.text = string.Format("{0:N0}", _Count);
                }
                else
                {
                    mAnotherCount.text = string.Empty;
                }
            }
            else
            {
                if (_Count > 0)
                {
                    mAnotherCount.text = _Count.ToString();
                }
                else
                {
                    mAnotherCount.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Uses the same sprite mapping as SetRewardIcon. The only difference is that a count of 0
        /// or less shows the free-cost string.
        /// </summary>
        private void SetNeedRewardIcon(RewardType _Type, int _Count)
        {
            mItem.gameObject.SetActive(false);
            mAnotherRewards.SetActive(true);

            if (mGachaRewards != null)
            {
                mGachaRewards.SetActive(false);
            }

            switch (_Type)
            {
                case RewardType.Crystal:
                    mAnotherReward.spriteName = "IconCryolite";
                    break;

                case RewardType.Gold:
                    mAnotherReward.spriteName = "IconGold";
                    break;

                case RewardType.Leaf:
                    mAnotherReward.spriteName = "IconLeaf";
                    break;

                case RewardType.GuildShopPoint:
                    mAnotherReward.spriteName = "IconGold_GU";
                    break;

                case RewardType.PvPShopPoint:
                    mAnotherReward.spriteName = "IconGold_G";
                    break;

                case RewardType.SPvPShopPoint:
                    mAnotherReward.spriteName = "IconGold_HG";
                    break;

                case RewardType.TeamExp:
                    mAnotherReward.spriteName = "img_book";

                    break;

                case RewardType.GuildPoint:
                    mAnotherReward.spriteName = "IconLcMark";
                    break;
            }

            if (_Type == RewardType.Gold)
            {
                if (_Count > 0)
                {
                    mAnotherCount.text = string.Format("{0:N0}", _Count);
                }
                else
                {
                    mAnotherCount.text = StringTable.Get("$$FreeCost");
                }
            }
            else
            {
                if (_Count > 0)
                {
                    mAnotherCount.text = _Count.ToString();
                }
                else
                {
                    mAnotherCount.text = StringTable.Get("$$FreeCost");
                }
            }
        }

        /// <summary>
        /// Builds the slot straight from type, count and item id without storing reward data, so
        /// mAttendRewardData stays as before.
        /// </summary>
        public void InitReward(RewardType _Type, int _Count, int _ItemId)
        {
            if (_Type == RewardType.Item)
            {
                mItem.gameObject.SetActive(true);
                mAnotherRewards.SetActive(false);

                mItem.InitData(_ItemId, _Count, false);
            }
            else
            {
                SetRewardIcon(_Type, _Count);
            }
        }

        public void OnClickReward()
        {
            if(References._GamerData == null)
            {
                return;
            }

            // 오늘꺼가 아닌경우 PASS
            if (References._GamerData.LastAttend(References._GamerData.mAttendInfo) != mAttendDay)
            {
                return;
            }

            // When GetAttendReward is false, no request is sent and only the already-attended
            // message appears.
            if (References._GamerData.GetAttendReward(References._GamerData.mAttendInfo))
            {
                NetworkProcessor.Inst.Request(new Net.Request.Event.Attend(),
                                                new NetworkProcessor.DelegateOnResponse(OnResponseReward));
            }
            else
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
            }
        }

        /// <summary>
        /// On failure, the already-rewarded result shows the same message as the local check. Any
        /// other failed result returns with no change to the gamer data.
        /// </summary>
        private void OnResponseReward(ResultRequestServer _msg)
        {
            if(Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false)
            {
                if (_msg.result == Define.ServerResult.ERR_FAILED_ALREADY_REWARD)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$AlreadyAttend"));
                }
                return;
            }

            // The server time is read from the JSON text of "now" and applied first. Items,
            // payment and attend info follow, and the popup and lobby views refresh only after all
            // of this state is updated.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // The items object maps string keys to NItem; the keys are not used, and each value is
            // added to the inventory.
            Dictionary<string, ServerDataScheme.NItem> items = JsonMapper.ToObject< Dictionary<string, ServerDataScheme.NItem> >(_msg.data["items"].ToJson());
            foreach (KeyValuePair<string, ServerDataScheme.NItem> item in items)
            {
                References._GamerData.Inven.AddItem(item.Value);
            }
            References._GamerData.SetPayment(_msg);
            References._GamerData.SetAttendInfo(_msg);

            // The popup takes an array, so the single stored reward is wrapped in a one-element
            // array.
            AttendUI.AttendRewardData[] tagData = new AttendUI.AttendRewardData[1];
            tagData[0] = mAttendRewardData;
            LobbySceneLogic.Inst.rewardInfoUI.Show(tagData, StringTable.Get("$$GetRewardDesc"));
            LobbySceneLogic.Inst.attendUI.Refresh();
            LobbySceneLogic.Inst.UpdatePlayerInfo();
        }
    }
}
