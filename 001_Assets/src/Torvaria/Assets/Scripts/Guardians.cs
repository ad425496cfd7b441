/*
 * Holds the player's owned guardians as an array of Servant objects and keeps it in step with
 * server responses. Server records arrive either as ServerDataScheme.Servant or as
 * Torvaria.Servant dictionaries. The Add methods append new Servant objects, while the Set methods
 * find an existing entry by table ID and overwrite chosen fields such as rarity, grade, skills or
 * gear. Collection buffs are loaded from a table into mGuardianCollectionInfos, and every add
 * re-checks which collections are now fully owned, recording their ids in mColltionIds for the
 * buff and listing methods.
 */
using Fensanix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using Torvaria.Msg;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    [Serializable]
	public class Guardians
	{
        /// <summary>
        /// Every add builds a new array and assigns it here, so a reference taken before an add
        /// will not see the new guardians. Lookups by table ID scan it in order and return the
        /// first match.
        /// </summary>
        public Servant[] mGuardianList = new Servant[0];
        /// <summary>
        /// Stays null until SetGuardianCollectionInfos runs. SetAddGuardianCollectionInfos reads it
        /// directly, so that method must run first.
        /// </summary>
        public Dictionary<int, GuardianCollectionInfo> mGuardianCollectionInfos;
		/// <summary>
		/// Ids of collections whose guardians are all owned. The code in this class only appends to
		/// it and never removes an id.
		/// </summary>
		public List<int> mColltionIds = new List<int> ();
		public Guardians(){}

		/// <summary>
		/// Rebuilds the dictionary from scratch from the collection buff table. Rows whose info
		/// reports UseBuff() as false are left out. Dictionary.Add throws if two rows give the same
		/// id.
		/// </summary>
		public void SetGuardianCollectionInfos(){
			mGuardianCollectionInfos = new Dictionary<int, GuardianCollectionInfo> ();
			var data = GameDataRepository.GetHandleCollectionBuff ();
			Hashtable table = ANewGDR.Inst.GetTable (data);
			foreach ( DictionaryEntry ds in table ) {
				var CollectionTable = ANewGDR.Inst.GetData (data, ds.Key as string);
				int id = CollectionTable.GetValueInt (CollectionBuffTableKey.id);
				var info = new GuardianCollectionInfo (id);
				if (!info.UseBuff ())
					continue;
				mGuardianCollectionInfos.Add (id, info);
			}
		}

		/// <summary>
		/// Adds the id of each collection that is now complete and not yet recorded. Already
		/// recorded ids are skipped first, so repeated calls after each add do not duplicate ids.
		/// </summary>
		public void SetAddGuardianCollectionInfos(){
			var infos = mGuardianCollectionInfos.Values;
			foreach(var info in infos){
				if (mColltionIds.Contains (info.mId))
					continue;
				if (IsGuardianCollection (info))
					mColltionIds.Add (info.mId);
			}
		}

		/// <summary>
		/// Returns null for an id not in the dictionary instead of throwing.
		/// </summary>
		public GuardianCollectionInfo GetGuardianCollectionInfo(int _Id){
			if (mGuardianCollectionInfos.ContainsKey (_Id))
				return mGuardianCollectionInfos [_Id];
			return null;
		}

		/// <summary>
		/// Follows mColltionIds order and drops ids with no matching info. It gives the same result
		/// as GetCollectionBuffInfos.
		/// </summary>
		public GuardianCollectionInfo[] GetGuardianCollectionInfos(){
			var list = new List<GuardianCollectionInfo> ();
			for (int i = 0; i < mColltionIds.Count; i++) {
				var info = GetGuardianCollectionInfo (mColltionIds[i]);
				if (info == null)
					continue;
				list.Add (info);
			}
			return list.ToArray ();
		}

		/// <summary>
		/// A collection is complete only when GetGuardianByTableID finds every listed table ID in
		/// mGuardianList. A collection with an empty guardian list counts as complete.
		/// </summary>
		private bool IsGuardianCollection(GuardianCollectionInfo _Info){
			for (int i = 0; i < _Info.mGuardians.Count; i++) {
				if (GetGuardianByTableID (_Info.mGuardians [i]) == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Starts from an empty stat array and adds each completed collection's option values
		/// element by element, for indexes 0 to _GuardianParams.Length - 1. For example, two
		/// collections giving 5 and 3 at index 0 produce 8 there.
		/// </summary>
		public float[] ColleciontBuffStatus(float[] _GuardianParams){
			var buffs = Stat.Parameter.CreateEmptyElements ();
			for (int i = 0; i < mColltionIds.Count; i++) {
				var info = GetGuardianCollectionInfo (mColltionIds[i]);
				if (info == null)
					continue;
				var values = info.GetOption (_GuardianParams);
				for (int j = 0; j < _GuardianParams.Length; j++) {
					buffs [j] = buffs [j] + values [j];
				}
			}
			return buffs;
		}

		public Torvaria.GuardianCollectionInfo[] GetCollectionBuffInfos(){
			var list = new List<GuardianCollectionInfo> ();
			for (int i = 0; i < mColltionIds.Count; i++) {
				var info = GetGuardianCollectionInfo (mColltionIds[i]);
				if (info == null)
					continue;
				list.Add (info);
			}
			return list.ToArray ();
		}

        /// <summary>
        /// Table ID 0 returns null at once without scanning the list.
        /// </summary>
        public Servant GetGuardianByTableID(int _tableID)
        {
            if(_tableID == 0)
            {
                return null;
            }

            foreach (Servant sv in mGuardianList)
            {
                if (sv.tableID == _tableID)
                {
                    return sv;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the characterType field stored on each Servant. Value 0 marks a hero.
        /// </summary>
        public Servant[] GetHeroList()
        {
            List<Servant> list = new List<Servant>();
            foreach (Servant sv in mGuardianList)
            {
                if (sv.characterType == 0)
                    list.Add(sv);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Unlike GetHeroList, reads character_type from the character table for every entry. Value
        /// 1 is kept.
        /// </summary>
        public Servant[] GetGuardianList()
        {
            List<Servant> list = new List<Servant>();
            foreach (Servant sv in mGuardianList)
            {
                if (sv.GetCharacterTableData().GetValueInt(CharacterTableKey.character_type) == 1)
                    list.Add(sv);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Overwrites every field of _Guardian from one server record. The table ID comes from
        /// guardian_no, and characterType is read from the character table. Slots and gear are
        /// initialised before the server equips are applied, and the skill list is rebuilt from
        /// scratch. int.Parse throws on a skill_no that is not numeric.
        /// </summary>
        public void SetGuardian(Servant _Guardian, KeyValuePair<string, ServerDataScheme.Servant> _Data, bool _IsUpdata)
        {
            int id = _Data.Value.guardian_no;
			_Guardian.tableID 		= id;
			_Guardian.exp 			= _Data.Value.exp;
			_Guardian.level 		= _Data.Value.level;
			_Guardian.rarityId = _Data.Value.rare;
            _Guardian.characterType = GameDataRepository.Inst.GetCharacterTableData(id).GetValueInt(CharacterTableKey.character_type);
			_Guardian.grade 		= _Data.Value.grade;
            _Guardian.IsUpdata = _IsUpdata;
            _Guardian.InitServantSlot();
            _Guardian.InitServantGear();
            _Guardian.SetServantSlot(_Data.Value.p_equips);
            _Guardian.SetServantGear(_Data.Value.equips);
			_Guardian.skillList	= new Skill[0];
			foreach (KeyValuePair<string, ServerDataScheme.Skill>pair in _Data.Value.skills)
			{
				int SkillId	= int.Parse(pair.Value.skill_no);
				int SkillUpgradeLevel = pair.Value.level;
				_Guardian.CreateSkill(new Skill(SkillId, SkillUpgradeLevel));
			}
        }
        /// <summary>
        /// Records with guardian_no of 0 or less are skipped. CheckCondition checks that each
        /// remaining ID exists in the character table. The existing list is copied into an
        /// ArrayList, each new Servant is appended, and the result is turned back into an array.
        /// Collection completion is re-checked afterwards, because new guardians may finish a
        /// collection.
        /// </summary>
        public void AddGuardian(Dictionary<string, ServerDataScheme.Servant> _Guardians)
        {
            //Servant 개체 생성
            if (mGuardianList == null)
                mGuardianList = new Servant[0];

            ArrayList sList = new ArrayList(mGuardianList);
            foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
            {
                if (pair.Value.guardian_no <= 0)
                    continue;
                int characterTableID = pair.Value.guardian_no;
                var tbData = GameDataRepository.Inst.GetCharacterTableData(characterTableID);
                Fensanix.Util.CheckCondition(tbData != null, "Invalid Character Table ID: " + characterTableID);
                Servant sv = new Servant();
                SetGuardian(sv, pair, false);
                // 기물을 일렬로 더한다.
                sList.Add(sv);
            }
            mGuardianList = (Servant[])sList.ToArray(typeof(Servant));
			SetAddGuardianCollectionInfos ();
        }
        /// <summary>
        /// Acts only when the response has a "guardians" key. That JSON is re-read as a
        /// ServerDataScheme.Servant dictionary and appended. After that, the leaderboard score and
        /// the count achievement are reported.
        /// </summary>
        public void AddGuardian(ResultRequestServer _msg)
        {
            if (_msg.data.Keys.Contains("guardians"))
            {
                var guardians_list = JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
                this.AddGuardian(guardians_list);

				string id = string.Empty;

				// The reported score is the count from References._GamerData.guardians, not from
				// this instance's array.
				Social.ReportScore(References._GamerData.guardians.GetGuardiansCount()
					, "LEADERBOARD_GUARDIAN_COUNT_ID"
					, (bool success) => {
						Debug.Log("guardian leaderboard:" + success);
					});

                // Integer division picks the achievement tier. For example, 25 guardians gives 2,
                // which selects the 20-count id. Fewer than 10 returns before any achievement is
                // reported, and 40 or more all use the 40-count id.
                switch (mGuardianList.Length / 10)
                {
                    case 0:
                        return;
                    case 1:
                        id = "ACHIEVEMENT_GUARDIAN_COUNT_10_ID";
                        break;
                    case 2:
                        id = "ACHIEVEMENT_GUARDIAN_COUNT_20_ID";
                        break;
                    case 3:
                        id = "ACHIEVEMENT_GUARDIAN_COUNT_30_ID";
                        break;
                    case 4:
                        id = "ACHIEVEMENT_GUARDIAN_COUNT_40_ID";
                        break;
                    default:
                        id = "ACHIEVEMENT_GUARDIAN_COUNT_40_ID";
                        break;
                }
					Social.ReportProgress(id, 100, (bool success) => {
						Debug.Log("guardian achievement:" + success);
					});
            }
        }
        /// <summary>
        /// Only updates guardians already in the list; unknown IDs are skipped after the table
        /// check. The current IsUpdata flag is passed back in so it survives the full overwrite.
        /// </summary>
        public void SetGuardian(Dictionary<string, ServerDataScheme.Servant> _Guardians)
        {
            foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
            {
                if (pair.Value.guardian_no <= 0)
                    continue;

                int characterTableID = pair.Value.guardian_no;
                var tbData = GameDataRepository.Inst.GetCharacterTableData(characterTableID);
                Fensanix.Util.CheckCondition(tbData != null, "Invalid Character Table ID: " + characterTableID);

                Servant sv = GetGuardianByTableID(characterTableID);
                if (sv == null)
                    continue;
                SetGuardian(sv, pair, sv.IsUpdata);
            }
        }

        /// <summary>
        /// Partial update: replaces rarity, slots and skills, and refreshes characterType. Exp,
        /// level, grade and gear are left as they were.
        /// </summary>
        public void SetGuardianRare(Dictionary<string, ServerDataScheme.Servant> _Guardians)
        {
            foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
            {
                if (pair.Value.guardian_no <= 0)
                    continue;

                int characterTableID = pair.Value.guardian_no;
                var tbData = GameDataRepository.Inst.GetCharacterTableData(characterTableID);
                Fensanix.Util.CheckCondition(tbData != null, "Invalid Character Table ID: " + characterTableID);

                Servant sv = GetGuardianByTableID(characterTableID);
                if (sv == null)
                    continue;

                sv.tableID 	    = characterTableID;
                sv.rarityId = pair.Value.rare;
                sv.characterType = GameDataRepository.Inst.GetCharacterTableData(characterTableID).GetValueInt(CharacterTableKey.character_type);
                // The slots are reinitialised before the server p_equips are applied, as in the
                // full SetGuardian.
                sv.InitServantSlot();
                sv.SetServantSlot(pair.Value.p_equips);
                sv.skillList	= new Skill[0];
                foreach (KeyValuePair<string, ServerDataScheme.Skill>spair in pair.Value.skills)
                {
                    int SkillId = int.Parse(spair.Value.skill_no);
                    int SkillUpgradeLevel = spair.Value.level;
                    sv.CreateSkill(new Skill(SkillId, SkillUpgradeLevel));
                }
            }
        }

		/// <summary>
		/// Partial update for grade only, plus refreshing characterType from the table.
		/// </summary>
		public void SetGuardianGrade(Dictionary<string, ServerDataScheme.Servant> _Guardians)
		{
			foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
			{
				if (pair.Value.guardian_no <= 0)
					continue;

				int characterTableID = pair.Value.guardian_no;
				var tbData = GameDataRepository.Inst.GetCharacterTableData(characterTableID);
				Fensanix.Util.CheckCondition(tbData != null, "Invalid Character Table ID: " + characterTableID);

				Servant sv = GetGuardianByTableID(characterTableID);
				if (sv == null)
					continue;

				sv.tableID 	    = characterTableID;
				sv.grade 	    = pair.Value.grade;
				sv.characterType = GameDataRepository.Inst.GetCharacterTableData(characterTableID).GetValueInt(CharacterTableKey.character_type);
            }
        }

		/// <summary>
		/// Here the guardian's table ID comes from the dictionary key, not from guardian_no.
		/// int.Parse throws on a non-numeric key. After the skills are rebuilt, SetDummySkill runs
		/// on each updated guardian.
		/// </summary>
		public void SetGuardianSkill(Dictionary<string, ServerDataScheme.Servant> _Guardians){
			foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
			{
				int characterTableID 	= int.Parse(pair.Key);
				Servant sv 				= GetGuardianByTableID(characterTableID);
				if (sv == null)
					continue;
				sv.skillList	= new Skill[0];
				foreach (KeyValuePair<string, ServerDataScheme.Skill>spair in pair.Value.skills)
				{
					int SkillId = int.Parse(spair.Value.skill_no);
					int SkillUpgradeLevel = spair.Value.level;
					sv.CreateSkill(new Skill(SkillId, SkillUpgradeLevel));				
					}
				sv.SetDummySkill  ();
			}
		}
        /// <summary>
        /// Passes the record's equips to the guardian found by guardian_no. The result of the
        /// lookup is used without a null check.
        /// </summary>
        public void SetGuardianGearLevel(Dictionary<string, ServerDataScheme.Servant> _Guardians)
        {
            foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
            {
                if (pair.Value.guardian_no <= 0)
                    continue;

                int characterTableID = pair.Value.guardian_no;
                Servant sv = GetGuardianByTableID(characterTableID);
                sv.SetServantGearLevel(pair.Value.equips);
            }
        }
        /// <summary>
        /// Same lookup as SetGuardianGearLevel, but the equips go to SetServantGearMaxLevel.
        /// </summary>
        public void SetGuardianGearMaxLevel(Dictionary<string, ServerDataScheme.Servant> _Guardians)
        {
            foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
            {
                if (pair.Value.guardian_no <= 0)
                    continue;

                int characterTableID = pair.Value.guardian_no;
                Servant sv = GetGuardianByTableID(characterTableID);
                sv.SetServantGearMaxLevel(pair.Value.equips);
            }
        }
		/// <summary>
		/// Same lookup pattern; the equips go to SetServantGearGrade.
		/// </summary>
		public void SetGuardianGearGrade(Dictionary<string, ServerDataScheme.Servant> _Guardians)
		{
			foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
			{
				if (pair.Value.guardian_no <= 0)
					continue;

				int characterTableID = pair.Value.guardian_no;
				Servant sv = GetGuardianByTableID(characterTableID);
				sv.SetServantGearGrade(pair.Value.equips);
			}
		}
		/// <summary>
		/// Same lookup pattern; the equips go to SetServantGearOption.
		/// </summary>
		public void SetGuardianGearOption(Dictionary<string, ServerDataScheme.Servant> _Guardians)
		{
			foreach (KeyValuePair<string, ServerDataScheme.Servant> pair in _Guardians)
			{
				if (pair.Value.guardian_no <= 0)
					continue;

				int characterTableID = pair.Value.guardian_no;
				Servant sv = GetGuardianByTableID(characterTableID);
				sv.SetServantGearOption(pair.Value.equips);
			}
		}

        #region 서버 응답을 Torvaria.Servant 로 읽은 것 (키 = 가디언 번호): 위의 ServerDataScheme.Servant 판과 같은 일을 한다
        /// <summary>
        /// Prefers a positive tableID inside the value, and otherwise parses the dictionary key.
        /// For example, key "1203" with a tableID of 0 gives 1203, while a key that is not numeric
        /// gives 0. Callers skip 0, or pass it to GetGuardianByTableID, which returns null for 0.
        /// </summary>
        static int GetGuardianNo(KeyValuePair<string, Servant> _pair)
        {
            if (_pair.Value != null && _pair.Value.tableID > 0)
                return _pair.Value.tableID;

            int no;
            return int.TryParse(_pair.Key, out no) ? no : 0;
        }

        /// JSON 을 Torvaria.Servant 로 읽으면 이름이 같은 값(exp, level, grade)만 들어 있다: 들어 있는 것만 옮기고 나머지는 그대로 둔다
        public void SetGuardian(Servant _Guardian, int _TableId, Servant _Data, bool _IsUpdata)
        {
            // Exp, level and grade are always overwritten. A rarity of 0 or less in _Data keeps
            // the current rarity.
            _Guardian.tableID = _TableId;
            _Guardian.exp = _Data.exp;
            _Guardian.level = _Data.level;
            if (_Data.rarityId > 0)
                _Guardian.rarityId = _Data.rarityId;
            _Guardian.characterType = GameDataRepository.Inst.GetCharacterTableData(_TableId).GetValueInt(CharacterTableKey.character_type);
            _Guardian.grade = _Data.grade;
            _Guardian.IsUpdata = _IsUpdata;
            // Slots and gear are created only when missing, so an existing guardian keeps entries
            // that the incoming data does not mention.
            if (_Guardian.servantSlot == null)
                _Guardian.InitServantSlot();
            if (_Guardian.servantGear == null)
                _Guardian.InitServantGear();
            if (_Data.servantSlot != null)
            {
                // Slot positions are 1-based: position 3 writes index 2. Positions outside 1 to
                // the slot count are ignored.
                foreach (ServantSlot slot in _Data.servantSlot)
                {
                    if (slot != null && slot.position >= 1 && slot.position <= _Guardian.servantSlot.Length)
                        _Guardian.servantSlot[slot.position - 1].tableID = slot.tableID;
                }
            }
            // Level and max level are copied first; CopyGearGrade then copies grade and the super
            // and hero gear options.
            CopyGearLevel(_Guardian, _Data, true, true);
            CopyGearGrade(_Guardian, _Data);
            // An empty or missing skill list in _Data leaves the current skills as they are,
            // instead of clearing them.
            if (_Data.skillList != null && _Data.skillList.Length > 0)
            {
                _Guardian.skillList = new Skill[0];
                foreach (Skill skill in _Data.skillList)
                {
                    if (skill != null)
                        _Guardian.CreateSkill(new Skill(skill.tableID, skill.level));
                }
            }
        }

        /// <summary>
        /// The two flags choose which of level and maxLevel are copied. Gear positions are 1-based,
        /// and null or out-of-range entries are skipped.
        /// </summary>
        static void CopyGearLevel(Servant _Guardian, Servant _Data, bool _Level, bool _MaxLevel)
        {
            if (_Data.servantGear == null || _Guardian.servantGear == null)
                return;
            foreach (ServantGear gear in _Data.servantGear)
            {
                if (gear == null || gear.position < 1 || gear.position > _Guardian.servantGear.Length)
                    continue;
                if (_Level) _Guardian.servantGear[gear.position - 1].level = gear.level;
                if (_MaxLevel) _Guardian.servantGear[gear.position - 1].maxLevel = gear.maxLevel;
            }
        }

        /// <summary>
        /// After the regular gear grades, it always calls CopyGearOption with grade copying on for
        /// the super and hero gear arrays.
        /// </summary>
        static void CopyGearGrade(Servant _Guardian, Servant _Data)
        {
            if (_Data.servantGear != null && _Guardian.servantGear != null)
            {
                foreach (ServantGear gear in _Data.servantGear)
                {
                    if (gear != null && gear.position >= 1 && gear.position <= _Guardian.servantGear.Length)
                        _Guardian.servantGear[gear.position - 1].grade = gear.grade;
                }
            }
            CopyGearOption(_Guardian, _Data, true);
        }

        /// <summary>
        /// Treats the super gear and hero gear arrays alike. Each has its own first position, taken
        /// from ServantSlotTableKey.
        /// </summary>
        static void CopyGearOption(Servant _Guardian, Servant _Data, bool _Grade)
        {
            CopyGearOption(_Guardian.servantSuperGear, _Data.servantSuperGear, ServantSlotTableKey.super_gear_postion, _Grade);
            CopyGearOption(_Guardian.heroGear, _Data.heroGear, ServantSlotTableKey.hero_gear_postion, _Grade);
        }

        /// 장비 위치(position - _firstPosition)가 같은 칸에 등급(_Grade 일 때)과 옵션을 옮긴다
        static void CopyGearOption(ServantSuperGear[] _Dest, ServantSuperGear[] _Src, int _firstPosition, bool _Grade)
        {
            if (_Src == null || _Dest == null)
                return;
            foreach (ServantSuperGear gear in _Src)
            {
                int index = gear == null ? -1 : gear.position - _firstPosition;
                if (index < 0 || index >= _Dest.Length)
                    continue;
                if (_Grade) _Dest[index].grade = gear.grade;
                _Dest[index].options = gear.options;
                _Dest[index].FakeOptions = gear.FakeOptions;
            }
        }

        /// <summary>
        /// Same flow as the ServerDataScheme version: skip invalid IDs and null values, check the
        /// table, append a new Servant, then re-check collection completion.
        /// </summary>
        public void AddGuardian(Dictionary<string, Servant> _Guardians)
        {
            if (mGuardianList == null)
                mGuardianList = new Servant[0];

            ArrayList sList = new ArrayList(mGuardianList);
            foreach (KeyValuePair<string, Servant> pair in _Guardians)
            {
                int characterTableID = GetGuardianNo(pair);
                if (characterTableID <= 0 || pair.Value == null)
                    continue;
                var tbData = GameDataRepository.Inst.GetCharacterTableData(characterTableID);
                Fensanix.Util.CheckCondition(tbData != null, "Invalid Character Table ID: " + characterTableID);
                Servant sv = new Servant();
                SetGuardian(sv, characterTableID, pair.Value, false);
                sList.Add(sv);
            }
            mGuardianList = (Servant[])sList.ToArray(typeof(Servant));
            SetAddGuardianCollectionInfos();
        }

        /// <summary>
        /// Only guardians already owned are updated, and each one keeps its current IsUpdata flag.
        /// </summary>
        public void SetGuardian(Dictionary<string, Servant> _Guardians)
        {
            foreach (KeyValuePair<string, Servant> pair in _Guardians)
            {
                int characterTableID = GetGuardianNo(pair);
                if (characterTableID <= 0 || pair.Value == null)
                    continue;
                var tbData = GameDataRepository.Inst.GetCharacterTableData(characterTableID);
                Fensanix.Util.CheckCondition(tbData != null, "Invalid Character Table ID: " + characterTableID);

                Servant sv = GetGuardianByTableID(characterTableID);
                if (sv == null)
                    continue;
                SetGuardian(sv, characterTableID, pair.Value, sv.IsUpdata);
            }
        }

        /// <summary>
        /// Copies gear level only, leaving maxLevel unchanged. Missing guardians or null values are
        /// skipped here, unlike in the ServerDataScheme version.
        /// </summary>
        public void SetGuardianGearLevel(Dictionary<string, Servant> _Guardians)
        {
            foreach (KeyValuePair<string, Servant> pair in _Guardians)
            {
                Servant sv = GetGuardianByTableID(GetGuardianNo(pair));
                if (sv != null && pair.Value != null)
                    CopyGearLevel(sv, pair.Value, true, false);
            }
        }

        /// <summary>
        /// Copies maxLevel only, leaving level unchanged.
        /// </summary>
        public void SetGuardianGearMaxLevel(Dictionary<string, Servant> _Guardians)
        {
            foreach (KeyValuePair<string, Servant> pair in _Guardians)
            {
                Servant sv = GetGuardianByTableID(GetGuardianNo(pair));
                if (sv != null && pair.Value != null)
                    CopyGearLevel(sv, pair.Value, false, true);
            }
        }

        /// <summary>
        /// Copies the regular gear grade plus the super and hero gear grade and options.
        /// </summary>
        public void SetGuardianGearGrade(Dictionary<string, Servant> _Guardians)
        {
            foreach (KeyValuePair<string, Servant> pair in _Guardians)
            {
                Servant sv = GetGuardianByTableID(GetGuardianNo(pair));
                if (sv != null && pair.Value != null)
                    CopyGearGrade(sv, pair.Value);
            }
        }

        /// <summary>
        /// Passes false, so only the super and hero gear options are copied. Grades and regular
        /// gear are untouched.
        /// </summary>
        public void SetGuardianGearOption(Dictionary<string, Servant> _Guardians)
        {
            foreach (KeyValuePair<string, Servant> pair in _Guardians)
            {
                Servant sv = GetGuardianByTableID(GetGuardianNo(pair));
                if (sv != null && pair.Value != null)
                    CopyGearOption(sv, pair.Value, false);
            }
        }
        #endregion

		/// <summary>
		/// True as soon as any guardian reports IsInfoNew.
		/// </summary>
		public bool GuardianInfoNew(){
			foreach (var guardian in mGuardianList) {
				if (guardian.IsInfoNew ())
					return true;
			}
			return false;
		}
		/// <summary>
		/// Sorts a copy of the list and assigns the sorted array back, replacing the field's array.
		/// </summary>
		public void SortGuadianList(){
			var list = mGuardianList.ToList ();
			list.Sort (new sortOnGuardian());
			mGuardianList = list.ToArray ();
		}
		public class sortOnGuardian : IComparer<Servant>{
			/// <summary>
			/// Order: characterType ascending (heroes, type 0, first), then level descending, grade
			/// descending, and finally tableID ascending. Two guardians compare equal only when all
			/// four values match.
			/// </summary>
			public int Compare(Servant a, Servant b){
				if (a.characterType > b.characterType)
					return 1;
				else if (a.characterType < b.characterType)
					return -1;
				if (a.level > b.level)
					return -1;
				else if (a.level < b.level)
					return 1;
				if (a.grade > b.grade)
					return -1;
				else if (a.grade < b.grade)
					return 1;
				if (a.tableID > b.tableID)
					return 1;
				else if(a.tableID < b.tableID)
					return -1;
				return 0;
			}
		}
		public int GetGuardiansCount(){
			int count = mGuardianList.Length;
			return count;
		}
		/// <summary>
		/// Sum of GetPower over the whole owned list.
		/// </summary>
		public int GetGuardiansPower(){
			int value = 0;
			for (int i = 0; i < mGuardianList.Length; i++) {
				value += mGuardianList [i].GetPower ();
			}
			return value;
		}

		/// 테두리 없이 클래스 아이콘만
		public static void SetClassIcon(Servant _Guardian, UISprite _ClassIcon){
			SetClassIcon(_Guardian, _ClassIcon, null);
		}

		/// <summary>
		/// Uses the frame sprite ending in "C" for heroes (character_type 0) and the plain one
		/// otherwise, only when a frame is given. A class type other than 1 to 3 leaves the icon
		/// sprite as it was but still resizes it: 35 pixels for heroes, 30 for others.
		/// </summary>
		public static void SetClassIcon(Servant _Guardian, UISprite _ClassIcon, UISprite _Frame){
			var servantTableData = _Guardian.GetCharacterTableData ();
			var type = ServantTable.GetTypeByClassType (servantTableData.GetValueInt(CharacterTableKey.class_type));
			bool bIsHero = _Guardian.GetCharacterTableData ().GetValueInt (CharacterTableKey.character_type) == 0;
			if (_Frame != null) {
				if (bIsHero) {
					_Frame.spriteName = "Icon_back_CaseC";
				} else {
					_Frame.spriteName = "Icon_back_Case";
				}
			}
			if (_ClassIcon == null)
				return;
			if (bIsHero) {
				if (type == 1) {
					_ClassIcon.spriteName = Define.SpriteName.HeroServantType1;
				} else if (type == 2) {
					_ClassIcon.spriteName = Define.SpriteName.HeroServantType2;
				} else if (type == 3) {
					_ClassIcon.spriteName = Define.SpriteName.HeroServantType3;
				} 
				_ClassIcon.width = 35;
				_ClassIcon.height = 35;
			} else {
				if (type == 1) {
					_ClassIcon.spriteName = Define.SpriteName.ServantType1;
				} else if (type == 2) {
					_ClassIcon.spriteName = Define.SpriteName.ServantType2;
				} else if (type == 3) {
					_ClassIcon.spriteName = Define.SpriteName.ServantType3;
				} 
				_ClassIcon.width = 30;
				_ClassIcon.height = 30;
			}
		}
		/// <summary>
		/// Sums GetClassPower over the given array, skipping null entries and entries whose tableID
		/// is 0 or less, such as empty slots.
		/// </summary>
		public static int ClassPower(Servant[] _Guardians){
			int value = 0;
			for (int i = 0; i < _Guardians.Length; i++) {
				if (_Guardians [i] == null)
					continue;
				if (_Guardians [i].tableID <= 0)
					continue;
				value += _Guardians [i].GetClassPower ();
			}
			return value;
		}
	}
}
