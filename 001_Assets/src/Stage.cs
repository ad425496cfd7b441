/*
 * Keeps the player's cleared-stage records in lists chosen by stage ID range: normal, hard,
 * fight-sub, rest-sub and hell. It also keeps star reward IDs per chapter. SetStage fills these
 * from the server's chapter JSON, and the other methods read or change entry counts, stars and
 * perfect flags. The ID ranges come from the static thresholds, but each method tests them itself,
 * some with > and some with >=, so an ID exactly on a threshold goes wherever that method's test
 * sends it. Hard-stage records get their Count reset to enter_limit from contents table entry 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Fensanix;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
	[System.Serializable]
	public class Stage
	{
		[System.Serializable]
		public class Begin{
			public int HeroID;
			public int StageID;
			public string uuID;
			public Dictionary<int, int> dropsIDs = new Dictionary<int, int>();
			public int[] ServentIDs = new int[0];
			public int exp;
			public int sTime;
			public int GuildPoint;

			/// <summary>
			/// Turns a list of drop IDs into counts, e.g. [5, 7, 5] becomes {5: 2, 7: 1}. Clearing
			/// first means repeated calls replace the counts rather than add to them.
			/// </summary>
			public void SetDropItems(int[] _Drops){
				this.dropsIDs.Clear();
				for(int i = 0; i < _Drops.Length; i++)
				{
					if(this.dropsIDs.ContainsKey(_Drops[i]))
					{
						this.dropsIDs[_Drops[i]]++;
					}
					else 
					{
						this.dropsIDs.Add(_Drops[i], 1);
					}
				}
			}
		}

		[System.Serializable]
		public class Clear{
			public int StageID;
			/// <summary>
			/// Remaining entries for hard and hell stages, lowered by SetHardStageCount and
			/// SetHellStageCount and refilled from enter_limit.
			/// </summary>
			public int Count;
			public int RefreshCount;
			/// <summary>
			/// Copied from the server's complete field for the stage.
			/// </summary>
			public int StarCount;
			public bool IsPerfect;
		}

		/// <summary>
		/// Thresholds that split stage IDs into the list groups; hardModeIndex is also used by
		/// RaidEndUI.
		/// </summary>
		public static int FightSubIndex 	= 3000;
		public static int RestSubIndex 		= 6000;
		public static int hardModeIndex 	= 10000;
		public static int UnlimitDungeonIndex 	= 1001;
		public static int BossIndex 		= 99800;
		public static int guildDungeonIndex	= 50000;
		public static int guildDungeonIndexEnd = 59999;
		public static int HellModeIndex     = 9000;

		public Begin BeginStage;
		public List<Clear> ClearStages;
		public List<Clear> ClearHardStages;
		public List<Clear> ClearFightSubStages;
		public List<Clear> ClearRestSubStages;
		public List<Clear> ClearHellStages;

		/// <summary>
		/// Chapter ID to the reward IDs listed under that chapter's reward key, read by
		/// IsStarReward.
		/// </summary>
		Dictionary<int, List<int>> StarGetRewards;

		public Stage(){
			this.BeginStage 			= new Begin();
			this.ClearStages 			= new List<Clear>();
			this.ClearHardStages 		= new List<Clear>();
			this.ClearFightSubStages 	= new List<Clear>();
			this.ClearRestSubStages 	= new List<Clear>();
			this.ClearHellStages 		= new List<Clear>();

			this.StarGetRewards 		= new Dictionary<int, List<int>>();
		}

		/// <summary>
		/// Stages not yet recorded are added through SetClearStage, which routes them by ID; stages
		/// already recorded only get a new StarCount.
		/// </summary>
		public void SetStage(Torvaria.Msg.ResultRequestServer _msg){
			
			if(_msg.data["user"].Keys.Contains("chapter"))
			{
				for(int i= 0; i < _msg.data["user"]["chapter"].Keys.Count; i++)
				{
					Dictionary<string, Torvaria.ServerDataScheme.Stage> stage = JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Stage>>(_msg.data["user"]["chapter"][i]["stage"].ToJson());

					foreach(var pair in stage){
						if(!IsClearStage(int.Parse(pair.Key)))
						{
							Clear clear = new Clear();
							clear.StageID 	= int.Parse(pair.Key);
							clear.StarCount = pair.Value.complete;
							SetClearStage(clear);
						}
						else
						{
							Clear _Clear = GetClearStage(int.Parse(pair.Key));
							_Clear.StarCount = pair.Value.complete;
						}
					}
				}

				// The second pass walks the chapter keys and keeps a running index, so the nth key
				// is paired with the nth chapter element.
				int index = 0;
				foreach(var pair in _msg.data["user"]["chapter"].Keys)
				{
					if(_msg.data["user"]["chapter"][index].Keys.Contains("reward"))
					{
						int chapterId = int.Parse(pair);
						List<int> reward = JsonMapper.ToObject<List<int>>(_msg.data["user"]["chapter"][index]["reward"].ToJson());

						SetStarReward(chapterId, reward);
					}
					index++;
				}
			}
		}

		void SetStarReward(int _ChapterId, List<int> _Rewards){
			if(StarGetRewards.ContainsKey(_ChapterId))
			{
				// A repeated chapter replaces its reward list rather than merging.
				StarGetRewards[_ChapterId] = _Rewards; 
			}
			else
			{
				StarGetRewards.Add(_ChapterId, _Rewards);
			}
		}

		public bool IsStarReward(int _ChapterId, int _RewardId){
			if(!StarGetRewards.ContainsKey(_ChapterId))	
				return false;

			if(!StarGetRewards[_ChapterId].Contains(_RewardId))
				return false;

			return true;
		}

		/// <summary>
		/// A hard ID not found in ClearHardStages falls through to the else branch and is then
		/// searched in ClearStages. IDs below HellModeIndex, fight-sub and rest-sub included, are
		/// searched only in ClearStages.
		/// </summary>
		public Clear GetStageInfo(int _stage)
		{
			if (_stage >= hardModeIndex)
			{
				foreach (var pair in ClearHardStages)
				{	
					if (pair.StageID == _stage)
					{
						return pair;
					}
				}
			}
			if ((_stage >= HellModeIndex) && (_stage < hardModeIndex))
			{
				foreach (var pair in ClearHellStages)
				{	
					if (pair.StageID == _stage)
					{
						return pair;
					}
				}
			}
			else
			{
				foreach (var pair in ClearStages)
				{	
					if (pair.StageID == _stage)
					{
						return pair;
					}
				}
			}


			return null;
		}

		public int CurrentStageID
		{
			get
			{
				// A zero or negative ID is rewritten to 1 on read, so the first call also changes
				// BeginStage.
				if (BeginStage.StageID <= 0)
				{
					BeginStage.StageID = 1;
				}
				return BeginStage.StageID;
			}
		}

		/// <summary>
		/// Gives every normal record the same enter_limit value, read again on each iteration.
		/// </summary>
		public void ResetCountStage(){
			foreach(Clear pair in ClearStages)
			{
				Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetContentsInfoTableData(2);
				int resetLimitCount = infoStage.GetValueInt(ContentsTableKey.enter_limit);
				pair.Count = resetLimitCount;
			}
		}

		/// <summary>
		/// Sorts every list by ascending StageID and replaces it with a new list. The per-chapter
		/// star counts below depend on this order.
		/// </summary>
		public void SetStageSort(){
			Clear[] temp = ClearStages.ToArray();
			Quick_Sort (temp, 0, ClearStages.Count - 1);
			ClearStages = new List<Clear> (temp);

			Clear[] temp2 = ClearHardStages.ToArray();
			Quick_Sort (temp2, 0, ClearHardStages.Count - 1);
			ClearHardStages = new List<Clear> (temp2);

			Clear[] temp3 = ClearFightSubStages.ToArray();
			Quick_Sort (temp3, 0, ClearFightSubStages.Count - 1);
			ClearFightSubStages = new List<Clear> (temp3);

			Clear[] temp4 = ClearRestSubStages.ToArray();
			Quick_Sort (temp4, 0, ClearRestSubStages.Count - 1);
			ClearRestSubStages = new List<Clear> (temp4);

			Clear[] temp5 = ClearHellStages.ToArray();
			Quick_Sort (temp5, 0, ClearHellStages.Count - 1);
			ClearHellStages = new List<Clear>(temp5);
		}

		public void SetClearStage(Clear _Stage)
		{
			// Lists may arrive null after deserialization, so each one is created on demand before
			// use.
			if (ClearStages == null)
			{
				ClearStages = new List<Clear>();
			}
			if (ClearHardStages == null)
			{
				ClearHardStages = new List<Clear>();
			}
			if (ClearFightSubStages == null)
			{
				ClearFightSubStages = new List<Clear>();
			}
			if (ClearRestSubStages == null)
			{
				ClearRestSubStages = new List<Clear>();
			}
			if (ClearHellStages == null)
			{
				ClearHellStages = new List<Clear>();
			}
				
			Igaw.FirstClearStage(_Stage.StageID);

			// Routing uses >, so 3000, 6000 and 9000 all land in ClearStages; e.g. 6000 fails 6000
			// < 6000 and 6000 > 6000.
			if (_Stage.StageID >= hardModeIndex)
			{
				Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetContentsInfoTableData(2);
				int resetLimitCount = infoStage.GetValueInt(ContentsTableKey.enter_limit);
				_Stage.Count = resetLimitCount;
				
				ClearHardStages.Add(_Stage);
			}
			else if ((_Stage.StageID > FightSubIndex) && (_Stage.StageID < RestSubIndex))
			{
				ClearFightSubStages.Add(_Stage);
			}
			else if ((_Stage.StageID > RestSubIndex) && (_Stage.StageID < HellModeIndex))
			{
				ClearRestSubStages.Add(_Stage);
			}
			else if (_Stage.StageID > HellModeIndex)
			{
				ClearHellStages.Add(_Stage);
			}
			else
			{
				ClearStages.Add(_Stage);
			}
		}

		/// <summary>
		/// Marks an existing record as perfect; an ID with no record is ignored.
		/// </summary>
		public void SetClearStage(int _StageID)
		{
			if (_StageID >= hardModeIndex)
			{
				Clear _Clear = GetClearHardStage(_StageID);
				if (_Clear != null)
				{
					_Clear.IsPerfect = true;
				}
			}
			else if ((_StageID >= FightSubIndex) && (_StageID < RestSubIndex))
			{
				Clear _Clear = GetFightSubStage(_StageID);
				if (_Clear != null)
				{
					_Clear.IsPerfect = true;
				}
			}
			else if ((_StageID >= RestSubIndex) && (_StageID < HellModeIndex))
			{
				Clear _Clear = GetRestSubStage(_StageID);
				if (_Clear != null)
				{
					_Clear.IsPerfect = true;
				}
			}
			else if ((_StageID >= HellModeIndex) && (_StageID < hardModeIndex))
			{
				Clear _Clear = GetHellStage(_StageID);
				if (_Clear != null)
				{
					_Clear.IsPerfect = true;
				}
			}
			else
			{
				Clear _Clear = GetClearStage(_StageID);
				if (_Clear != null)
				{
					_Clear.IsPerfect = true;
				}
			}
		}

		/// <summary>
		/// Subtracts with no lower bound, e.g. Count 3 minus 5 leaves -2.
		/// </summary>
		public void SetHardStageCount(int _StageID, int _Count){
			Clear _Clear = GetClearHardStage(_StageID);
			if(_Clear != null)
				_Clear.Count -=_Count;
		}

		public void SetHardStageCount(int _StageID, int _Count, int _RefreshCount){
			Clear _Clear = GetClearHardStage(_StageID);
			if(_Clear != null)
			{
				_Clear.Count -=_Count;
				_Clear.RefreshCount = _RefreshCount;
			}
		}

		public void SetHardStageCount(int _StageID)
		{
			Clear _Clear = GetClearHardStage(_StageID);
			if (_Clear != null)
			{
				_Clear.Count--;
			}
		}

		public void SetHellStageCount(int _StageID)
		{
			Clear _Clear = GetHellStage(_StageID);
			if (_Clear != null)
			{
				_Clear.Count--;
			}
		}

		/// <summary>
		/// Fight-sub and rest-sub stars are not part of the total.
		/// </summary>
		public int GetAllStarCount(){
			int stagecount = 0;
			stagecount += GetStarCount();
			stagecount += GetHardStarCount();
			stagecount += GetHellStarCount();
			return stagecount;
		}

		public int GetStarCount()
		{
			int stagecount = 0;
			for(int i=0; i<ClearStages.Count;i++)
			{
				stagecount += ClearStages[i].StarCount;
			}
			return stagecount;
		}

		public int GetHardStarCount()
		{
			int stagecount = 0;
			for(int i=0;i<ClearHardStages.Count;i++)
			{
				stagecount += ClearHardStages[i].StarCount;
			}
			return stagecount;
		}

		public int GetHellStarCount()
		{
			int stagecount = 0;
			for (int i = 0; i < ClearHellStages.Count; i++)
			{
				stagecount += ClearHellStages[i].StarCount;
			}
			return stagecount;
		}

        /// <summary>
        /// Sums up to 10 consecutive IDs from _StageId while walking the list in order. For
        /// example, with the list 1, 2, 3, 5 and a start of 1, IDs 1 to 3 are counted, then 5 never
        /// matches the expected 4. If the list were unsorted, 2 before 1 would count only 1.
        /// </summary>
        public int GetStarCount(int _StageId)
        {
            int stagecount = 0;
            int count = 0;
            for (int i = 0; i < ClearStages.Count; i++)
            {
                if (count >= 10)
                    break;
                if (_StageId + count == ClearStages[i].StageID)
                {
                    stagecount += ClearStages[i].StarCount;
                    ++count;
                }
            }
            return stagecount;
        }


        public int GetHardStarCount(int _StageId)
        {
            int stagecount = 0;
            int count = 0;
            for (int i = 0; i < ClearHardStages.Count; i++)
            {
                if (count >= 10)
                    break;
                if (_StageId + count == ClearHardStages[i].StageID)
                {
                    stagecount += ClearHardStages[i].StarCount;
                    ++count;
                }
            }
            return stagecount;
        }

        public int GetHellStarCount(int _StageId)
        {
            int stagecount = 0;
            int count = 0;
            for (int i = 0; i < ClearHellStages.Count; i++)
            {
                // Hell chapters are bounded by Define.Value.HellStageCount instead of 10.
                if (count >= Define.Value.HellStageCount)
                    break;
                if (_StageId + count == ClearHellStages[i].StageID)
                {
                    stagecount += ClearHellStages[i].StarCount;
                    ++count;
                }
            }
            return stagecount;
        }

        /// <summary>
        /// The nested loops make this independent of list order: it counts perfect records whose
        /// IDs fall in start to start+9.
        /// </summary>
        public int GetPerfactStage(int _StartStageId)
		{
			int perfactCount = 0;

			for (int i = 0; i < 10; ++i)
			{
				for (int j = 0; j < ClearStages.Count; j++) {
					if (ClearStages[j].StageID == _StartStageId + i && ClearStages[j].IsPerfect)
					{
						++perfactCount;
					}
				}
			}

			return perfactCount;
		}

		public int GetPerfactHardStage(int _StartStageId)
		{
			int perfactCount = 0;

			for (int i = 0; i < 10; ++i)
			{
				for (int j = 0; j < ClearHardStages.Count; j++) {
					if (ClearHardStages[j].StageID == _StartStageId + i && ClearHardStages[j].IsPerfect)
					{
						++perfactCount;
					}
				}
			}

			return perfactCount;
		}

		/// <summary>
		/// Unlike SetClearStage, skips IDs already recorded, routes with &gt;= and does not create
		/// null lists.
		/// </summary>
		public void AddClearStage(Clear _Stage)
		{
			if (!IsClearStage(_Stage.StageID))
			{
				if (_Stage.StageID >= hardModeIndex)
				{
					Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetContentsInfoTableData(2);
					int resetLimitCount = infoStage.GetValueInt(ContentsTableKey.enter_limit);
					_Stage.Count = resetLimitCount;

					ClearHardStages.Add(_Stage);
				}
				else if((_Stage.StageID >= FightSubIndex) && (_Stage.StageID < RestSubIndex))
				{
					ClearFightSubStages.Add(_Stage);
				}
				else if((_Stage.StageID >= RestSubIndex) && (_Stage.StageID < HellModeIndex))
				{
					ClearRestSubStages.Add(_Stage);
				}
				else if ((_Stage.StageID >= HellModeIndex) && (_Stage.StageID < hardModeIndex))
				{
					ClearHellStages.Add(_Stage);
				}
				else
				{
					ClearStages.Add(_Stage);
				}
			}
		}

		/// <summary>
		/// A hard stage with no record reports the full enter_limit.
		/// </summary>
		public int GetHardStageCount(int _StageID){
			int _Count = 0;
			Clear _Clear = GetClearHardStage(_StageID);
			if(_Clear != null)
			{
				_Count = _Clear.Count;
			}
			else
			{
				Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetContentsInfoTableData(2);
				int resetLimitCount = infoStage.GetValueInt(ContentsTableKey.enter_limit);
				_Count = resetLimitCount;
			}
			return _Count;
		}

		public void SetHardStageCountRest(int _StageID){
			Clear _Clear = GetClearHardStage(_StageID);
			if(_Clear != null)
			{
				Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetContentsInfoTableData(2);
				int resetLimitCount = infoStage.GetValueInt(ContentsTableKey.enter_limit);
				_Clear.Count = resetLimitCount;
			}
		}

		/// <summary>
		/// Starts after the last record in the list, which is the highest ID only after sorting. It
		/// follows NextStage while the stage is cleared and returns the first uncleared ID, or 0
		/// when the chain ends. With no records it returns 1.
		/// </summary>
		public int GetNormalLastStage(){
			
			int count = 0;
			if(ClearStages.Count > 0)
			{
				count = NextStage(ClearStages[ClearStages.Count-1].StageID);
				while(IsNormalClearStage(count))
					count = NextStage(count);
			}
			else
			{
				count = 1;
			}
			return count;
		}

		public int GetHardLastStage(){
			int count = 0;
			if(ClearHardStages.Count > 0)
			{
				count = NextStage(ClearHardStages[ClearHardStages.Count-1].StageID);
				while(IsClearHardStage(count))
					count = NextStage(count);
			}
			else
			{
				// With no hard records this returns 10001.
				count = 1 + hardModeIndex;
			}
			return count;
		}

		public int GetHellLastStage()
		{
			int count = 0;
			if (ClearHellStages.Count > 0)
			{
				count = NextStage(ClearHellStages[ClearHellStages.Count - 1].StageID);
				while (IsClearHellStage(count))
				{
					count = NextStage(count);
				}
			}
			else
			{
				// With no hell records this returns 9001.
				count = 1 + HellModeIndex;
			}
			return count;
		}

		public bool IsClearStage(int _stage)
		{
			bool IsClear = false;
			if(IsNormalClearStage(_stage) || IsClearHardStage(_stage) || IsClearHellStage(_stage))
				IsClear = true;
			return IsClear;
		}

		/// <summary>
		/// Scans the whole stage table for a row whose need_clear_stage_id is _StageId and returns
		/// that row's id. Hashtable order is unspecified, so if several rows match, any one may be
		/// returned. Returns 0 when none match.
		/// </summary>
		public int NextStage(int _StageId){
			Fensanix.ANewGDR.AHandle _handle = GameDataRepository.GetHandleStage();
			System.Collections.Hashtable tables = Fensanix.ANewGDR.Inst.GetTable(_handle);
			foreach(System.Collections.DictionaryEntry _entry in tables)
			{
				Fensanix.ANewGDR.AData _data = Fensanix.ANewGDR.Inst.GetData(_handle, _entry.Key as string);
				int _needClearStageId = _data.GetValueInt(StageTableKey.need_clear_stage_id);
				if(_StageId == _needClearStageId)
				{
					return _data.GetValueInt(StageTableKey.id);
				}
			}
			return 0;	
		}

		/// <summary>
		/// IDs strictly between 3000 and 6000 are checked in the fight-sub list. Every ID above
		/// 6000, hell and hard included, is checked only in the rest-sub list; e.g. 10005 looks
		/// only there.
		/// </summary>
		public bool IsNormalClearStage(int _stage){
			if((_stage > FightSubIndex) && (_stage < RestSubIndex))
			{
				return IsClearFightSubStage(_stage);
			}
			else 
			if(_stage > RestSubIndex)
			{
				return IsClearRestSubStage(_stage);
			}
			else
			{
				foreach(var pair in ClearStages) 
				{ 
					if(pair.StageID == _stage) 
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool IsClearHellStage(int _stage)
		{
			foreach(var pair in ClearHellStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return true;
				}
			}
			return false;
		}
		
		public bool IsClearHardStage(int _stage){
			foreach(var pair in ClearHardStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return true;
				}
			}
			return false;
		}

		public bool IsClearFightSubStage(int _stage){
			foreach(var pair in ClearFightSubStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return true;
				}
			}
			return false;
		}

		public bool IsClearRestSubStage(int _stage){
			foreach(var pair in ClearRestSubStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Routes with &gt;=, so 3000 is looked up in the fight-sub list even though
		/// SetClearStage(Clear) stores it in ClearStages.
		/// </summary>
		public Clear GetClearStage(int _stage){
			Clear _Clear = null;
			if(_stage >= hardModeIndex)
			{
				_Clear = GetClearHardStage(_stage);
			}
			else if((_stage >= FightSubIndex) && (_stage < RestSubIndex))
			{
				_Clear = GetFightSubStage(_stage);
			}
			else if((_stage >= RestSubIndex) && (_stage < HellModeIndex))
			{
				_Clear = GetRestSubStage(_stage);
			}
			else if ((_stage >= HellModeIndex) && (_stage < hardModeIndex))
			{
				_Clear = GetHellStage(_stage);
			}
			else
			{
				_Clear = GetClearNormalStage(_stage);
			}
			return _Clear;
		}

		public Clear GetClearNormalStage(int _stage)
		{
			foreach (var pair in ClearStages) 
			{
				if (pair.StageID == _stage) 
				{
					return pair;
				}
			}
			return null;
		}

		public Clear GetClearHardStage(int _stage){
			foreach(var pair in ClearHardStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return pair;
				}
			}
			return null;
		}

		public Clear GetFightSubStage(int _stage){
			foreach(var pair in ClearFightSubStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return pair;
				}
			}
			return null;
		}

		public Clear GetRestSubStage(int _stage){
			foreach(var pair in ClearRestSubStages) 
			{ 
				if(pair.StageID == _stage) 
				{
					return pair;
				}
			}
			return null;
		}

		public Clear GetHellStage(int _stage)
		{
			foreach (var pair in ClearHellStages) 
			{ 
				if (pair.StageID == _stage) 
				{
					return pair;
				}
			}
			return null;
		}

		public bool IsPerfactClear(int _stage){
			Clear clearStage = GetStageInfo(_stage);
			if(clearStage != null)
			{
				return clearStage.IsPerfect;
			}
			return false;
		}

		void Swap(ref Clear x, ref Clear y)
		{
			Clear temp = x;
			x = y;
			y = temp;
		}

		/// <summary>
		/// Partitions around the first element as pivot: smaller IDs are swapped forward, then the
		/// pivot is moved to its final slot, and each side is sorted recursively. An empty list
		/// passes right = -1 and does nothing.
		/// </summary>
		void Quick_Sort(Clear[] arr, int left, int right)
		{
			if (right > left)
			{
				Clear temp1 = arr[left];
				int lessptr = left;

				for (int i = left + 1; i <= right; i++)
				{
					if (arr[i].StageID < temp1.StageID)
					{
						lessptr++;
						Swap(ref arr[i], ref arr[lessptr]);
					}
				}
				Swap(ref arr[left], ref arr[lessptr]);
				Quick_Sort(arr, left, lessptr - 1);
				Quick_Sort(arr, lessptr + 1, right);
			}
		}

	}
}
