/*
 * Holds one mail on the client: sender, text, currency rewards, item rewards and gacha tickets. It
 * is filled either from a server mail record or from reward sources passed in later. Item maps are
 * keyed by the item number as a string and keep the first entry when a number repeats, while
 * ticket maps add up the counts for a repeated id. The XML overloads create fresh maps, but the
 * dictionary overloads add to existing ones, so the maps must already exist, for example through
 * SetRewardInit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace Torvaria 
{
    public class Mail
    {
        public enum EventType
        {
            /// <summary>
            /// None of the constructors sets mType, so a new Mail starts as TimeEvent, the first
            /// value, until a caller assigns it.
            /// </summary>
            TimeEvent, Normal, 
        }

        public int mIndex;
        public int mEventId;
        public int mVersionId;
        public string mMailId;
        public string mSenderId;
        public string mTitle;
        public string mBody;
        public int mLastmdified;
        public int mGold;
        public int mJewel;
        public int mLeaf;
        public int mPvPPoint;
        public int mSPvPPoint;
        public EventType mType;
        public Dictionary<string, Torvaria.ServerDataScheme.NItem> mItems;
        public Dictionary<string, int> mGachaTickets;

        public NoticeInfo mNoticeInfo = new NoticeInfo();
        public bool IsSelect;
        public bool IsNotice;

        public Mail()
        {
            IsSelect = false;
        }

        /// <summary>
        /// Only the id is set; mItems and mGachaTickets stay null, so the dictionary overloads
        /// would throw until SetRewardInit runs.
        /// </summary>
        public Mail(string _Id)
        {
            mMailId = _Id;
        }

        public Mail(Torvaria.ServerDataScheme.Mail _Mail)
        {
            mMailId = _Mail.mail_id;
            mSenderId = _Mail.sender_id;
            mTitle = _Mail.title;
            mBody = _Mail.body;
            mLastmdified = _Mail.lastmodified;
            mGold = _Mail.gold;
            mJewel = _Mail.jewel;
            // The dictionary is assigned by reference, so later additions through SetItem also
            // change the server record's map.
            mItems = _Mail.items;
            mLeaf = _Mail.ticket;
            mPvPPoint = _Mail.l_coin;
            mSPvPPoint = _Mail.u_coin;
            mGachaTickets = new Dictionary<string, int>();
        }

        public void SetItem(XmlNodeList _Items)
        {
            // Any earlier map is replaced. For two nodes with id 5 and counts 2 then 3, the map
            // ends with a single entry "5" of count 2.
            mItems = new Dictionary<string, Torvaria.ServerDataScheme.NItem>();

            foreach (XmlNode node in _Items)
            {
                // A node without an id or count attribute throws a NullReferenceException, and a
                // non-numeric value makes int.Parse throw, leaving the map partly filled.
                int key = int.Parse(node.Attributes["id"].Value);
                int value = int.Parse(node.Attributes["count"].Value);

                Torvaria.ServerDataScheme.NItem item;
                item = new Torvaria.ServerDataScheme.NItem();

                item.item_no = key;
                item.count = value;

                if (!mItems.ContainsKey(key.ToString()))
                {
                    mItems.Add(key.ToString(), item);
                }                
            }
        }

        public void SetGachaTicket(XmlNodeList _GachaTicket)
        {
            // This also replaces the previous map, but unlike items, repeated ids are summed here,
            // so counts 2 and 3 for the same id give 5.
            mGachaTickets = new Dictionary<string, int>();

            foreach (XmlNode node in _GachaTicket)
            {
                string key = node.Attributes["id"].Value;
                int value = int.Parse(node.Attributes["count"].Value);

                if (!mGachaTickets.ContainsKey(key))
                {
                    mGachaTickets.Add(key, value);
                }
                else
                {
                    mGachaTickets[key] += value;
                }
                
            }
        }

        /// <summary>
        /// Resets both reward maps to empty. Call it before the dictionary overloads, which add to
        /// the existing maps.
        /// </summary>
        public void SetRewardInit()
        {
            mItems = new Dictionary<string, Torvaria.ServerDataScheme.NItem>();
            mGachaTickets = new Dictionary<string, int>();
        }

        /// <summary>
        /// Merges into mItems without clearing it, keyed by item_no as a string; an item number
        /// that is already present keeps its existing entry and count.
        /// </summary>
        public void SetItem(Dictionary<string, Torvaria.ServerDataScheme.CrystalRewardItem> _Items)
        {
            foreach (var item in _Items.Values)
            {
                int key = item.item_no;
                int value = item.item_count;
                
                Torvaria.ServerDataScheme.NItem nitem;
                nitem = new Torvaria.ServerDataScheme.NItem();

                nitem.item_no = key;
                nitem.count = value;

                if (!mItems.ContainsKey(key.ToString()))
                {
                    
                    mItems.Add(key.ToString(), nitem);
                }
            }
        }

        /// <summary>
        /// Adds ticket counts onto the current map, summing them with counts already there,
        /// including counts set by an earlier call.
        /// </summary>
        public void SetGachaTicket(Dictionary<string, Torvaria.ServerDataScheme.BoxpaperReward> _GachaTicket)
        {
            foreach (var item in _GachaTicket.Values)
            {
                string key = item.id;
                int value = item.count;

                if (!mGachaTickets.ContainsKey(key))
                {
                    mGachaTickets.Add(key, value);
                }
                else
                {
                    mGachaTickets[key] += value;
                }
            }
        }
    }
}
