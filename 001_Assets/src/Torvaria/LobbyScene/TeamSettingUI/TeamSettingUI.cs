/*
 * Fills a row of servant icons with one numbered super-PvP defence team, either the player's own
 * or an opponent's from match data, and shows its power and team number. Each setup first hides
 * every icon with Clear and then fills them from the start.
 */
using UnityEngine;
using static Fensanix.ANewGDR;
using Fensanix;

namespace Torvaria
{
    public class TeamSettingUI :  MonoBehaviour{

        public ServantSlotUI[] mServentIcons;
        public UILabel mPower;
        public UILabel mTeamLabel;

        private int mIndex;

        /// <summary>
        /// _Index is 1-based: team 2 reads party ContentsInfoTableKey.SuperPvPDefend + 1.
        /// </summary>
        public void SetDefendTeam(int _Index)
        {
            Clear();
            mIndex = _Index;
            int i = 0;
            int power = 0;
            power = References._GamerData.GetPartyPower(ContentsInfoTableKey.SuperPvPDefend + _Index - 1);
            foreach (Servant servant in References._GamerData.GetParty(ContentsInfoTableKey.SuperPvPDefend + _Index - 1))
            {                
                // i moves only for filled party places, so servants fill the first icons in order.
                // An empty place hides icon i, and the next servant then takes that icon.
                if (servant != null)
                {
                    mServentIcons[i].Init(servant, false);
                    servant.IsUpdata = false;
                }
                else
                {
                    mServentIcons[i].SetPartyActive(false);
                    continue;
                }
                ++i;
            }
            // The player's identity and this team's party array and power are copied into
            // PvPUserData, with team _Index stored at mPartys[_Index-1].
            References._GamerData.PvPUserData.mNickName = References._GamerData.userId;
            References._GamerData.PvPUserData.mUserNum = References._GamerData.userNum;
            References._GamerData.PvPUserData.mTeamLevel = References._GamerData.teamLevel;

            References._GamerData.PvPUserData.mPartys[_Index -1].Init(References._GamerData.GetPartyArray(ContentsInfoTableKey.SuperPvPDefend + _Index - 1), power);
            
            mPower.text = power.ToString() + " " + StringTable.Get("$$Power");
            mTeamLabel.text = _Index.ToString() + " " + StringTable.Get("$$SetTeam");
        }

        /// <summary>
        /// Shows an opponent's team from the match data, using its stored power rather than working
        /// it out.
        /// </summary>
        public void SetDefendTeam(int _Index, SuperiorPvPUI.Match _MatchPlayer)
        {
            Clear();
            mIndex = _Index;
            int i = 0;
            int power =0 ;
            power = _MatchPlayer.mPartys[mIndex-1].mPower; 
            foreach (Servant _servant in _MatchPlayer.mPartys[mIndex - 1].mServants)
            {
                // A tableID of 0 or less marks an empty place, which is handled like a null
                // servant in the other overload.
                if (_servant.tableID > 0)
                    mServentIcons[i].Init(_servant, false);
                else
                {
                    mServentIcons[i].SetPartyActive(false);
                    continue;
                }
                ++i;
            }
            mPower.text = power.ToString() + " " + StringTable.Get("$$Power");
            mTeamLabel.text = _Index.ToString() + " " + StringTable.Get("$$SetTeam"); 
        }

        public void Clear()
        {
            foreach (ServantSlotUI servant in mServentIcons)
            {
                servant.SetPartyActive(false);
            }
        }
	}
}
