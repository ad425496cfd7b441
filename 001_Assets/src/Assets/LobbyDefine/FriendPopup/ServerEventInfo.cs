/*
 * Reads the server's event data out of a response message and turns it into in-game event state:
 * crystal purchase bonuses, crystal use and buy reward tiers, attendance-style reward events,
 * timed event mails and hot-time rewards. SetEvent must run first, because it builds the key
 * prefix that every other method puts in front of its top-level keys, and mGUID starts empty. Most
 * sections follow the same pattern: find the prefixed section, work out an entry count, then parse
 * "sub_1" to "sub_N" as JSON into typed reward objects. Results go either into this object's
 * public fields or into the shared References._GamerData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Torvaria;
using Torvaria.ServerDataScheme;
//using Torvaria.DataDefine;

namespace Torvaria
{
public class ServerEventInfo
{
    public CrystalParchasePercentInfo mCrystalParchasePercentInfo = null;
    public CrystalEventInfo mCrystalUseEventInfo = null;
    public CrystalEventInfo mCrystalBuyEventInfo = null;
    public HotTimeEvent mHotTimeEvent = null;

    string mGUID = string.Empty;
    public ServerEventInfo()
    {
    }


    public void SetEvent(Torvaria.Msg.ResultRequestServer _msg)
    {
        // For a server GUID of 7 the prefix is "GID:7|", so the bonus section is looked up as
        // "GID:7|bonus_buy_jewel".
        mGUID = "GID:" + References.serverGUID + "|";
        SetCrystalParchasePercentInfo(_msg);
        mCrystalUseEventInfo = GetCrystalEventInfo(_msg, "jewel_use_reward", true);
        mCrystalBuyEventInfo = GetCrystalEventInfo(_msg, "jewel_buy_reward", false);
        // Each attendance-style event is written into its own AttendInfo on the gamer data,
        // updated in place through ref.
        SetAchievementEvent(_msg, "server_open_reward", ref References._GamerData.mServerOpenInfo);
        SetAchievementEvent(_msg, "serial_open_reward", ref References._GamerData.mAccessInfo);
        SetEventMail(_msg);
        SetHotTime(_msg);
    }

    public void SetCrystalParchasePercentInfo(Torvaria.Msg.ResultRequestServer _msg)
    {        
        // A new object is stored on every call, so when the section is absent the previous bonus
        // data is discarded and only the new object's defaults remain.
        mCrystalParchasePercentInfo = new CrystalParchasePercentInfo();
        if (_msg.data.Keys.Contains(mGUID + "bonus_buy_jewel"))
        {
            mCrystalParchasePercentInfo.mBonusCrystals = new List<int>();
            int index = 1;
            // The keys themselves are only counted. Values are read in numeric order "no_1",
            // "no_2" and so on, so the result does not depend on key enumeration order.
            foreach (string k in _msg.data[mGUID + "bonus_buy_jewel"].Keys)
            {
                if (k.Contains("no_"))
                {
                    int buyCrystal = -1;
                    if (!int.TryParse(_msg.data[mGUID + "bonus_buy_jewel"]["no_" + index].ToString(), out buyCrystal))
                        buyCrystal = -1;
                    // The index advances even when a value is rejected, so a bad "no_2" does not
                    // shift "no_3" into its place.
                    index++;
                    // A value that fails to parse stays at -1 and is dropped here, along with any
                    // negative amount.
                    if (buyCrystal >= 0)
                    {
                        mCrystalParchasePercentInfo.mBonusCrystals.Add(buyCrystal);
                    }
                }
            }
            // int.Parse throws a FormatException if the end or begin time is not integer text.
            mCrystalParchasePercentInfo.mEventTimeInfo.mEndTime = 
                int.Parse(_msg.data[mGUID + "bonus_buy_jewel"]["end_time"].ToString());
            mCrystalParchasePercentInfo.mEventTimeInfo.mBeginTime =
                int.Parse(_msg.data[mGUID + "bonus_buy_jewel"]["begin_time"].ToString());
        }
    }

    /// <summary>
    /// Always returns a new CrystalEventInfo. It stays empty when the section is missing. _IsUse
    /// chooses the JSON shape: the "use" schema fills mValue from its use amount, the "buy" schema
    /// from its buy amount.
    /// </summary>
    public CrystalEventInfo GetCrystalEventInfo(Torvaria.Msg.ResultRequestServer _msg, string _Key, bool _IsUse)
    {
        CrystalEventInfo eventInfo = new CrystalEventInfo();
        if (_msg.data.Keys.Contains(mGUID + _Key))
        {
            int subCount = 0;
            // An explicit "sub_count" wins. Otherwise keys containing "sub_" are counted.
            // "sub_count" itself would match, but this branch only runs when it is absent. For
            // keys sub_1, sub_2 and event_no the count is 2.
            if (_msg.data[mGUID + _Key].Keys.Contains("sub_count"))
            {
                subCount = int.Parse(_msg.data[mGUID + _Key]["sub_count"].ToString());
            }
            else
            {
                foreach (string k in _msg.data[mGUID + _Key].Keys)
                {
                    if (k.Contains("sub_"))
                    {
                        subCount++;
                    }
                }
            }

            // Entries are read as "sub_1" to "sub_N" by index, so rewards are added in tier order.
            for (int i = 1; i <= subCount; i++)
            {
                string subKey = "sub_" + i.ToString();

                CrystalEventReward reward = new CrystalEventReward();
                if (_IsUse)
                {
                    // The sub entry is turned back into JSON text and mapped onto the typed use
                    // schema.
                    CrystalRewardInfoUse use = LitJson.JsonMapper.ToObject<CrystalRewardInfoUse>(
                        new LitJson.JsonReader(_msg.data[mGUID + _Key][subKey].ToString()));

                    reward.mId = use.no;
                    reward.mGold = use.reward.gold;
                    reward.mValue = use.use;
                    // Each item in the reward's item map adds its item number and count to the
                    // reward.
                    if (use.reward.items != null)
                    {
                        foreach (var v in use.reward.items)
                        {
                            int itemId = v.Value.item_no;
                            int itemCount = v.Value.item_count;

                            reward.mItems.Add(itemId, itemCount);
                        }
                    }
                }
                else
                {
                    CrystalRewardInfoBuy buy = LitJson.JsonMapper.ToObject<CrystalRewardInfoBuy>(
                        new LitJson.JsonReader(_msg.data[mGUID + _Key][subKey].ToString()));

                    reward.mId = buy.no;
                    reward.mGold = buy.reward.gold;
                    reward.mValue = buy.buy;
                    if (buy.reward.items != null)
                    {
                        foreach (var v in buy.reward.items)
                        {
                            int itemId = v.Value.item_no;
                            int itemCount = v.Value.item_count;

                            reward.mItems.Add(itemId, itemCount);
                        }
                    }
                }
                eventInfo.mEventRewards.Add(reward);
            }
            // The event number and the time window are read only after all tiers parse.
            eventInfo.mEventId = 
                int.Parse(_msg.data[mGUID + _Key]["event_no"].ToString());
            eventInfo.mEventTimeInfo.mEndTime =
                int.Parse(_msg.data[mGUID + _Key]["end_time"].ToString());
            eventInfo.mEventTimeInfo.mBeginTime =
                int.Parse(_msg.data[mGUID + _Key]["begin_time"].ToString());
        }
        return eventInfo;
    }

    /// <summary>
    /// For each "sub_" entry, builds a list of reward rows in a fixed order: gold, crystal (jewel),
    /// leaf (ticket), then items. Only positive currency amounts make a row.
    /// </summary>
    public void SetAchievementEvent(Torvaria.Msg.ResultRequestServer _msg, string _Key,ref GamerData.AttendInfo _Info)
    {
        if (_msg.data.Keys.Contains(mGUID + _Key))
        {
            int subCount = 0;
            if (_msg.data[mGUID + _Key].Keys.Contains("sub_count"))
            {
                subCount = int.Parse(_msg.data[mGUID + _Key]["sub_count"].ToString());
            }
            else
            {
                foreach (string k in _msg.data[mGUID + _Key].Keys)
                {
                    if (k.Contains("sub_"))
                    {
                        subCount++;
                    }
                }
            }
            for (int i = 1; i <= subCount; i++)
            {
                string subKey = "sub_" + i.ToString();

                List<AttendUI.AttendRewardData> reward = new List<AttendUI.AttendRewardData>();

                EventRewardInfo server = LitJson.JsonMapper.ToObject<EventRewardInfo>(
                    new LitJson.JsonReader(_msg.data[mGUID + _Key][subKey].ToString()));

                if (server.reward.gold > 0)
                {
                    int Value = server.reward.gold;
                    var rewarddata = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold, 0, Value);
                    reward.Add(rewarddata);
                }
                if (server.reward.jewel > 0)
                {
                    int Value = server.reward.jewel;
                    var rewarddata = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Crystal, 0, Value);
                    reward.Add(rewarddata);
                }
                if (server.reward.ticket > 0)
                {
                    int Value = server.reward.ticket;
                    var rewarddata = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Leaf, 0, Value);
                    reward.Add(rewarddata);
                }
                if (server.reward.items != null)
                {
                    foreach (var v in server.reward.items.Values)
                    {
                        int itemId = v.item_no;
                        int itemCount = v.item_count;
                        var rewarddata = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Item, itemId, itemCount);
                        reward.Add(rewarddata);
                    }
                }
                // The first list stored for a given reward number is kept. Later entries with the
                // same number, in this call or a later one, are ignored.
                if (!_Info.mRewardDatas.ContainsKey(server.no))
                {
                    _Info.mRewardDatas.Add(server.no, reward);
                }
            }
            _Info.mEndTime = int.Parse(_msg.data[mGUID + _Key]["end_time"].ToString());
            _Info.mBeginTime = int.Parse(_msg.data[mGUID + _Key]["begin_time"].ToString());

            // A stored ID of 0 counts as no previous event. For example, stored 5 and new 6 clears
            // the attendance list and sets IsFrist, while stored 0 and new 6 only records 6.
            var id = int.Parse(_msg.data[mGUID + _Key]["event_no"].ToString());
            if(_Info.mID > 0 && _Info.mID != id)
            {
                _Info.mAttends.Clear();
                _Info.IsFrist = true;
            }
            _Info.mID = id;
        }
    }

    /// <summary>
    /// Builds time-event mails from every top-level key that contains the prefixed
    /// "event_open_reward" text, so several such sections can be processed in one pass.
    /// </summary>
    public void SetEventMail(Torvaria.Msg.ResultRequestServer _msg)
    {
        foreach (var value in _msg.data.Keys)
        {
            if (value.Contains(mGUID + "event_open_reward"))
            {
                int subCount = 0;
                if (_msg.data[value].Keys.Contains("sub_count"))
                {
    				subCount = int.Parse(_msg.data[value]["sub_count"].ToString());
    			}
    			else
    			{
    				foreach (string k in _msg.data[value].Keys)
    				{
    					if (k.Contains("sub_"))
    					{
    						subCount++;
    					}
    				}
    			}

				var Time = new NoticeInfo
				{
					mETime = int.Parse(_msg.data[value]["end_time"].ToString()),
					mBTime = int.Parse(_msg.data[value]["begin_time"].ToString())
				};

				// The whole section is skipped when its own begin/end window is not open at the
				// current game time, before any mail is parsed.
				if(!Time.IsOpen((int)References._GamerData.nowTime))
					continue;

                var eventID = int.Parse(_msg.data[value]["event_no"].ToString());

				for (int i = 1; i <= subCount; i++)
				{
					string subKey = "sub_" + i.ToString();

					MailEventInfo server = LitJson.JsonMapper.ToObject<MailEventInfo>(
						new LitJson.JsonReader(_msg.data[value][subKey].ToString()));

					NoticeInfo info = new NoticeInfo();
					info.mETime = server.end_time;
					info.mBTime = server.begin_time; 

					// Each mail also carries its own window and is skipped when IsOpenEndTime is
					// false for the current time.
					if(!info.IsOpenEndTime((int)References._GamerData.nowTime))
						continue;
					
					var mail = new Mail();
					mail.mType = Mail.EventType.TimeEvent;
					mail.mNoticeInfo = info;
					mail.mMailId = server.no.ToString();
					mail.mTitle = server.name;
					mail.mBody = server.desc;
                    mail.mEventId = eventID;

					if (server.reward.gold > 0)
					{
						mail.mGold = server.reward.gold;
					}
					if (server.reward.jewel > 0)
					{
		    			mail.mJewel = server.reward.jewel;
					}
					if (server.reward.ticket > 0)
					{
		    			mail.mLeaf = server.reward.ticket;
					}
		     		// SetRewardInit is called after the three currency amounts are set and before
		     		// items and gacha tickets are added.
		     		mail.SetRewardInit();
		    	
					if (server.reward.items != null)
					{
		    			mail.SetItem(server.reward.items);
					}
		    		if (server.reward.boxpaper != null)
					{
                        mail.SetGachaTicket(server.reward.boxpaper);
					}
                    // Mails are keyed by event and mail number, e.g. event 12 mail 3 gives "12_3".
                    // An existing entry is kept, so re-reading the same response adds no
                    // duplicates.
                    if (!References._GamerData.mEventMails.ContainsKey(eventID.ToString() + "_" + mail.mMailId))
						References._GamerData.mEventMails.Add(eventID.ToString() + "_" + mail.mMailId, mail);
				}
			}
        }
        // Runs after every call, even when no event mail section was found.
        References._GamerData.DeletTimeEvnet();
    }

    public void SetHotTime(Torvaria.Msg.ResultRequestServer _msg)
    {
        // Replaced on every call, so hot-time data from an earlier response does not survive a
        // response without this section.
        mHotTimeEvent = new HotTimeEvent();
        string key = mGUID + "hot_time_reward";
        if (_msg.data.Keys.Contains(key))
        {
            int subCount = 0;
            if (_msg.data[key].Keys.Contains("sub_count"))
            {
                subCount = int.Parse(_msg.data[key]["sub_count"].ToString());
            }
            else
            {
                foreach (string k in _msg.data[key].Keys)
                {
                    if (k.Contains("sub_"))
                    {
                        subCount++;
                    }
                }
            }
            for (int i = 1; i <= subCount; i++)
            {
                string subKey = "sub_" + i.ToString();

                HotTimeEventInfo hotTime = LitJson.JsonMapper.ToObject<HotTimeEventInfo>(
                    new LitJson.JsonReader(_msg.data[key][subKey].ToString()));

                // Each sub entry is handed to the hot-time event in index order.
                mHotTimeEvent.SetEvent(hotTime);
            }
            // The "time" value is parsed as a list of integer arrays and passed as a whole to
            // SetTime.
            List<int[]> time = LitJson.JsonMapper.ToObject<List<int[]>>(
                    new LitJson.JsonReader(_msg.data[key]["time"].ToString()));
            mHotTimeEvent.SetTime(time);
            mHotTimeEvent.mEventTimeInfo.mEndTime =
                int.Parse(_msg.data[key]["end_time"].ToString());
            mHotTimeEvent.mEventTimeInfo.mBeginTime =
                int.Parse(_msg.data[key]["begin_time"].ToString());
        }        
	}
}
}
