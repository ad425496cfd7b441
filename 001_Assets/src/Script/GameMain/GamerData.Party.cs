/*
 * Keeps the player's parties as a map from party id, which is a content number, to a list of
 * teams, plus a map from party id to its chosen team index. GetPartyObject creates any missing
 * list or team on demand, and most other methods read and write through it. A slot holds a servant
 * table id, with 0 for empty. Every slot change recomputes the powers of the superior league
 * defence teams and raises IsPvPUpdate when one differs; RquestPvPDatUpdata copies those teams
 * into PvPUserData and lowers the flag.
 */
using System.Collections;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
    /// <summary>
    /// 플레이어의 데이터: 파티(팀)와 수호신
    /// 파티 번호는 콘텐츠 번호(ContentsInfo 테이블)이고, 한 파티 번호에 팀이 여럿 있을 수 있다.
    /// </summary>
    public partial class GamerData
    {
        /// 기본 파티
        public const int MainPartyID = 1;

        /// 파티 목록을 처음으로
        public void InitPartyList()
        {
            parties.Clear();
            partyIndexes.Clear();
            // Creates the main party's first team, so the list is not empty after a reset.
            GetPartyObject(MainPartyID);
            selectPartyID = MainPartyID;
        }

        /// 기기에 저장된 파티들로 채운다 (없으면 빈 기본 파티)
        public void SetParty()
        {
            // Passing nulls skips both loops and only ensures the main party exists.
            SetParty(null, null);
        }

        public void SetParty(Party[] _parties, Party[] _teams)
        {
            if (_parties != null)
            {
                foreach (Party p in _parties)
                {
                    if (p == null) continue;
                    // Each loaded party overwrites the chosen team of its own party id.
                    GetPartyObject(p.tableId).SetParty(p);
                }
            }

            if (_teams != null)
            {
                foreach (Party p in _teams)
                {
                    if (p == null) continue;
                    List<Party> list = GetTeams(p.tableId);
                    Party team = new Party(p);
                    // Teams are appended, so loading the same array twice adds every team twice.
                    list.Add(team);
                }
            }

            GetPartyObject(MainPartyID);
        }

        /// 저장할 파티들 (팀마다 하나)
        public Party[] GetPartyList()
        {
            List<Party> list = new List<Party>();
            foreach (KeyValuePair<int, List<Party>> pair in parties)
            {
                // Only the chosen team of each party id is saved. Example: party 16 with three
                // teams and index 2 saves only its third team; ids with no teams are skipped.
                if (pair.Value.Count > 0) list.Add(new Party(pair.Value[GetPartyIndex(pair.Key)]));
            }
            return list.ToArray();
        }

        List<Party> GetTeams(int _partyID)
        {
            List<Party> list;
            if (!parties.TryGetValue(_partyID, out list))
            {
                list = new List<Party>();
                parties.Add(_partyID, list);
            }
            return list;
        }

        /// 파티 번호의 고른 팀
        public Party GetPartyObject(int _partyID)
        {
            return GetPartyObject(_partyID, GetPartyIndex(_partyID));
        }

        /// 파티 번호의 _teamIndex 번째 팀 (없으면 만든다)
        public Party GetPartyObject(int _partyID, int _teamIndex)
        {
            if (_teamIndex < 0) _teamIndex = 0;

            List<Party> list = GetTeams(_partyID);
            // Pads the list with empty teams up to the index. Example: with one team and index 3,
            // it adds three teams and returns the fourth.
            while (list.Count <= _teamIndex)
            {
                Party p = new Party();
                p.tableId = _partyID;
                list.Add(p);
            }
            return list[_teamIndex];
        }

        public void SetPartyObject(int _partyID, Party _party)
        {
            SetPartyObject(_partyID, GetPartyIndex(_partyID), _party);
        }

        public void SetPartyObject(int _partyID, int _teamIndex, Party _party)
        {
            Party p = GetPartyObject(_partyID, _teamIndex);
            // A null party resets the team; the id is written afterwards so the team keeps this
            // party id whatever the source held.
            if (_party != null) p.SetParty(_party);
            else p.InitParty();
            p.tableId = _partyID;
        }

        /// 파티 번호의 고른 팀 번호
        public int GetPartyIndex(int _partyID)
        {
            int index;
            if (partyIndexes.TryGetValue(_partyID, out index)) return index;
            // An id that was never chosen reads as team 0.
            return 0;
        }

        public void SetPartyIndex(int _partyID, int _teamIndex)
        {
            partyIndexes[_partyID] = _teamIndex < 0 ? 0 : _teamIndex;
            // Creates the chosen team at once, so later lookups find it.
            GetPartyObject(_partyID, _teamIndex);
        }

        /// 파티의 _slotID 칸에 수호신을 넣는다 (0 이면 뺀다)
        public void SetPartyValue(int _partyID, int _slotID, int _servantID)
        {
            SetPartyValue(GetPartyObject(_partyID), _slotID, _servantID);
        }

        public void SetPartyValue(Party _party, int _slotID, int _servantID)
        {
            if (_party == null) return;

            // 같은 수호신은 한 파티에 한 번만
            if (_servantID != 0)
            {
                int old = _party.GetSlot(_servantID);
                // A servant already in another slot leaves it first: moving a servant from slot 1
                // to slot 3 sets slot 1 to 0.
                if (old >= 0 && old != _slotID) _party.SetValue(old, 0);
            }
            _party.SetValue(_slotID, _servantID);
            // Runs on every slot change, including clearing a slot.
            IsGuardianUpdate();
        }

        /// 고른 파티의 칸
        public void SetPartyValue(int _slotID, int _servantID)
        {
            SetPartyValue(selectPartyID, _slotID, _servantID);
        }

        /// 주인공만 있는 빈 파티들에 기본 파티를 옮긴다
        public void SetSettingParty()
        {
            Party main = GetPartyObject(MainPartyID);
            foreach (KeyValuePair<int, List<Party>> pair in parties)
            {
                if (pair.Key == MainPartyID) continue;
                foreach (Party p in pair.Value)
                {
                    // Only empty teams take the main party's chosen team; other teams keep their
                    // own.
                    if (p.IsEmpty())
                    {
                        p.SetParty(main);
                        p.tableId = pair.Key;
                    }
                }
            }
        }

        /// 파티의 수호신 번호들 (빈 칸 제외)
        public int[] GetPartyTableIDs(int _partyID)
        {
            List<int> list = new List<int>();
            foreach (int id in GetPartyObject(_partyID).party)
            {
                if (id != 0) list.Add(id);
            }
            return list.ToArray();
        }

        /// 고른 파티의 수호신 번호들
        public int[] GetPartyTableIDs()
        {
            return GetPartyTableIDs(selectPartyID);
        }

        /// 파티의 주인공 외 수호신 번호들
        public int[] GetPartyTableGaurdianIDs(int _partyID)
        {
            List<int> list = new List<int>();
            foreach (int id in GetPartyObject(_partyID).party)
            {
                if (id == 0) continue;
                Servant s = GetServantByTableID(id);
                // Drops servants with characterType 0; ids with no owned servant are kept.
                if (s != null && s.characterType == 0) continue;
                list.Add(id);
            }
            return list.ToArray();
        }

        /// 파티의 수호신들 (빈 칸 제외)
        public Servant[] GetPartyArray(int _partyID)
        {
            List<Servant> list = new List<Servant>();
            foreach (int id in GetPartyObject(_partyID).party)
            {
                if (id == 0) continue;
                Servant s = GetServantByTableID(id);
                // Ids with no owned servant are dropped here, unlike in GetPartyTableIDs.
                if (s != null) list.Add(s);
            }
            return list.ToArray();
        }

        public ArrayList GetParty(int _partyID)
        {
            return new ArrayList(GetPartyArray(_partyID));
        }

        /// 고른 파티의 수호신들
        public ArrayList GetParty()
        {
            return GetParty(selectPartyID);
        }

        /// 파티의 주인공 (영웅)
        public Servant GetHeroInParty(int _partyID)
        {
            foreach (Servant s in GetPartyArray(_partyID))
            {
                // Returns the first servant with characterType 0, in slot order.
                if (s.characterType == 0) return s;
            }
            return null;
        }

        public Servant GetHeroInParty()
        {
            // Reads the main party, not the selected one, unlike GetParty and GetPartyTableIDs.
            return GetHeroInParty(MainPartyID);
        }

        public int GetPartyPower(int _partyID)
        {
            int power = 0;
            foreach (Servant s in GetPartyArray(_partyID))
            {
                // Missing servants add nothing, since GetPartyArray has already dropped them.
                power += s.GetPower();
            }
            return power;
        }

        /// 가진 수호신
        public Servant GetServantByTableID(int _tableID)
        {
            if (guardians == null) return null;
            // Gives null while no guardian list is loaded.
            return guardians.GetGuardianByTableID(_tableID);
        }

        /// 전투에 나가는 수호신 (가진 것)
        public Servant GetServantInGameByTableID(int _tableID)
        {
            return GetServantByTableID(_tableID);
        }

        /// 수호신이 바뀌었다: 상위 리그 방어 팀들의 힘이 바뀌었으면 서버에 알려야 한다
        public void IsGuardianUpdate()
        {
            // One power per defence team, read from party ids SuperPvPDefend, SuperPvPDefend + 1,
            // and so on.
            int count = ContentsInfoTableKey.superpvp_party_count;
            int[] powers = new int[count];
            for (int i = 0; i < count; i++)
            {
                powers[i] = GetPartyPower(ContentsInfoTableKey.SuperPvPDefend + i);
            }

            // When the number of powers differs, the new powers are only stored and no update is
            // flagged.
            if (pvpPowers.Length != powers.Length)
            {
                pvpPowers = powers;
                return;
            }

            for (int i = 0; i < powers.Length; i++)
            {
                // The flag is only raised here; RquestPvPDatUpdata clears it.
                if (powers[i] != pvpPowers[i]) IsPvPUpdate = true;
            }
            pvpPowers = powers;
        }

        /// 리그에 올린 내 팀 정보를 지금 파티로 고친다
        public void RquestPvPDatUpdata(Util.BaseDelegate _onEnd)
        {
            PvPUserData.mUserNum = userNum;
            PvPUserData.mTeamLevel = teamLevel;
            PvPUserData.mNickName = userId;
            PvPUserData.mIcon = iconName;
            for (int i = 0; i < PvPUserData.mPartys.Length; i++)
            {
                int partyID = ContentsInfoTableKey.SuperPvPDefend + i;
                // An empty entry gets a new party before Init fills it from the defence team.
                if (PvPUserData.mPartys[i] == null) PvPUserData.mPartys[i] = new SuperiorPvPUI.Match.Party();
                PvPUserData.mPartys[i].Init(GetPartyArray(partyID), GetPartyPower(partyID));
            }

            // Cleared before _onEnd runs, so the callback already sees no pending update.
            IsPvPUpdate = false;

            if (_onEnd != null) _onEnd();
        }
    }
}
