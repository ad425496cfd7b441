/*
 * Sets up arena battles for testing. The ally and enemy lists come from the inspector arrays, from
 * rows of a loaded spreadsheet, or from simulation mode. In simulation mode each ally character
 * fights every eligible enemy battleCount times in a round robin. Init toggles scene objects and
 * picks the first ally and enemy; SetNextBattle runs after each battle, records the result in
 * simulationLogs, and picks the next opponent or ally. allyList and enemyList are queues of
 * character table ids taken from the front, and remainderSimul counts the rounds left for the
 * current ally.
 */
using System.Collections;
using UnityEngine;
using Fensanix;
using static Fensanix.Util;
using static Fensanix.ANewGDR;
using static Fensanix.ABDR;
using System.IO;
using System.Text;
using CharacterInfo = Torvaria.ExportCharacterStat.CharacterInfo;
using System;

namespace Torvaria
{
	public class TestArenaPlay : MonoBehaviour
	{
		ArrayList allyList = new ArrayList();
		ArrayList enemyList = new ArrayList();
		/// <summary>
		/// Adds the character table id to the exported stats, so GetServants knows which character
		/// to create for each entry.
		/// </summary>
		[System.Serializable]
		public class CharInfoExt : ExportCharacterStat.CharacterInfo
		{
			public int tableID;
		}
		public GameObject[] enableObjects;
		public GameObject[] disableObjects;

		public CharInfoExt[] ally;
		public CharInfoExt[] enemy;

		/// <summary>
		/// When active and holding a data asset, CheckReplaceData replaces ally and enemy with the
		/// rows whose group_id matches allyGroupID or enemyGroupID.
		/// </summary>
		public ExcelDataInfo replaceData;
		public string exportFileName;

		private float timeStamp;
		private int remainderSimul;
		private StreamWriter sw;
		private static class DataKey
		{
			public static readonly string group_id = "group_id";
		}

		[System.Serializable]
		public class ExcelDataInfo
		{
			public bool active = true;
			public TextAsset data;
			public int allyGroupID;
			public int enemyGroupID;
		}

		public bool test;
		public SimulationInfo simulationInfo;
		[System.Serializable]
		public class SimulationInfo
		{
			public bool simulation;
			public int testID;
			public int grade;
			public int rarityType;
			public int battleCount;
			public float speed;
			public int forceTargetID;

			/// <summary>
			/// PrintSimulationInfos writes one "&lt;ally id&gt;.CSV" into this folder per ally, and
			/// CollectAlly checks the folder for that file when skipExistingFile is set.
			/// </summary>
			public string resultCSV;

			public ClassType[] ignoreClasses;
			public bool mergeClasses = false;
			public bool skipLog = false;
			public bool skipExistingFile = false;		// 이미 전투한 캐릭터 건너뛰기

			/// <summary>
			/// Indexed by rarityType to pick the level and rarity id given to both simulated
			/// characters.
			/// </summary>
			public RarityInfo[] rarityInfos;
			[System.Serializable]
			public class RarityInfo
			{
				public int rarityID;
				public int level;
			}
		}
		
		/// <summary>
		/// Maps an enemy table id to an ArrayList of object[] { win, ally HP rate, enemy HP rate },
		/// one entry per battle against that enemy. It is cleared after each ally's CSV is written.
		/// </summary>
		Hashtable simulationLogs = new Hashtable();

		void SetLog(string _s)
		{
			if (simulationInfo.skipLog)
				return;

			UnityEngine.Debug.Log(_s);
		}

		#region public
		public ArrayList GetServants(CharInfoExt[] _infos)
		{
			ArrayList servants = new ArrayList();
			foreach (var info in _infos)
			{
				servants.Add(ExportCharacterStat.CreateServant(info.tableID, info));
				SetLog("GetServant: " + info.tableID + " [" + Time.frameCount + "]");
			}
			return servants;
		}

		/// <summary>
		/// All four skill levels and all four equipment levels take the rarity entry's level, so
		/// level 30 gives {30,30,30,30} for both.
		/// </summary>
		void SetSimulData(CharInfoExt _ci, int _tableID)
		{
			_ci.tableID = _tableID;
			int level = simulationInfo.rarityInfos[simulationInfo.rarityType].level;
			_ci.level = level;
			_ci.grade = simulationInfo.grade;
			_ci.rarity = simulationInfo.rarityInfos[simulationInfo.rarityType].rarityID;
			_ci.skillLVs = new int[4];
			for (int i = 0; i < 4; ++i)
				_ci.skillLVs[i] = level;
			_ci.equipLevels = new int[4];
			for (int i = 0; i < 4; ++i)
				_ci.equipLevels[i] = level;
		}

		/// <summary>
		/// Starting an ally resets the round counter to battleCount and resets the clock that
		/// GetTime reads. The id is removed from the front of allyList, so each ally is used once.
		/// </summary>
		int ChooseAlly()
		{
			remainderSimul = simulationInfo.battleCount;
			timeStamp = Time.time;

			int idx = (int)allyList[0];
			allyList.Remove(idx);
			SetLog("===> " + idx);
			return (ally[0].tableID = idx);
		}
		

		void SetSimulAlly()
		{
			// testID 0 tests every eligible character in turn; any other value tests only that
			// one.
			if (simulationInfo.testID == 0)
				CollectAlly();
			else
			{
				allyList.Clear();
				allyList.Add(simulationInfo.testID);
			}

			ally = new CharInfoExt[1];
			var _ci = ally[0] = new CharInfoExt();
			SetSimulData(_ci, ChooseAlly());
		}


		bool CheckClassType(AData _td)
		{
			if (simulationInfo.ignoreClasses == null)
				return true;

			var classType = CharacterTable.GetClassType(_td);
			foreach (var type in simulationInfo.ignoreClasses)
				if (classType == type)
					return false;
			return true;
		}

		/// <summary>
		/// Keeps characters that are visible, not in ignoreClasses, and of Hero or Guardian type,
		/// in the table's enumeration order.
		/// </summary>
		void CollectAlly()
		{
			allyList.Clear();
			AHandle handleC = GameDataRepository.GetHandleCharacter();
			foreach (DictionaryEntry kvp in GameDataRepository.Inst.GetCharacterTable())
			{
				AData td = GameDataRepository.Inst.GetData(handleC, kvp.Key as string);
				
				// 가시성(view) 1 미만이면 제외.
				if (td.GetValueInt(CharacterTableKey.view) < 1)
					continue;
				
				if (! CheckClassType(td))
					continue;

				switch (CharacterTable.GetCharacterType(td))
				{
				case CharacterType.Hero:
				case CharacterType.Guardian:
					break;
				default:
					continue;
				}

				int key = td.GetValueInt(CharacterTableKey.id);

				// 이미 csv 파일이 있는 캐릭터 제외.
				if (simulationInfo.skipExistingFile)
				{
					if (System.IO.File.Exists(simulationInfo.resultCSV + "/" + key.ToString() + ".CSV"))
						continue;
				}
				allyList.Add(key);
			}
		}

		/// <summary>
		/// If forceTargetID is above 0, the pool is that single id. Otherwise it holds visible Hero
		/// or Guardian characters other than the ally itself, limited to the ally's class_type
		/// unless mergeClasses is set. ignoreClasses is not applied here.
		/// </summary>
		void CollectEnemy(int _standard)
		{
			enemyList.Clear();
			if (simulationInfo.forceTargetID > 0)
			{
				enemyList.Add(simulationInfo.forceTargetID);
			}
			else
			{
				AData baseTD = GameDataRepository.Inst.GetCharacterTableData(_standard);
				AHandle handle = GameDataRepository.GetHandleCharacter();

				int standardClassType = baseTD.GetValueInt(CharacterTableKey.class_type);

				foreach (DictionaryEntry kvp in GameDataRepository.Inst.GetCharacterTable())
				{
					AData td = GameDataRepository.Inst.GetData(handle, kvp.Key as string);

					// variation
					if (baseTD == td)
						continue;

					// 가시성(view) 1 미만이면 제외.
					if (td.GetValueInt(CharacterTableKey.view) < 1)
						continue;

					switch (CharacterTable.GetCharacterType(td))
					{
					case CharacterType.Hero:
					case CharacterType.Guardian:
						break;
					default:
						continue;
					}

					// class_type 제한
					if (! simulationInfo.mergeClasses)
					{
						if (td.GetValueInt(CharacterTableKey.class_type) != standardClassType)
							continue;
					}

					enemyList.Add(td.GetValueInt(CharacterTableKey.id));
				}
			}

			string sss = "Enemies: " + enemyList.Count + ", {";
			foreach (var i in enemyList)
				sss += " " + i.ToString();
			SetLog(sss + "}");
		}

		void SetSimulEnemy()
		{
			CollectEnemy(ally[0].tableID);

			int idx = ChooseEnemy();
			enemy = new CharInfoExt[1];
			var _ci = enemy[0] = new CharInfoExt();
			SetSimulData(_ci, idx);
		}

		int ChooseEnemy()
		{
			int idx = (int)enemyList[0];
			enemyList.Remove(idx);
			return idx;
		}

		/// <summary>
		/// runInBackground is set even outside simulation. Time.timeScale is only raised, when
		/// speed exceeds CorrectMoveSpeed.
		/// </summary>
		void InitSimul()
		{
			// unity
			Application.runInBackground = true;

			if (! simulationInfo.simulation)
				return;

			SetSimulAlly();
			SetSimulEnemy();
			simulationLogs.Clear();

			if (simulationInfo.speed > Torvaria.Define.Value.CorrectMoveSpeed)
				Time.timeScale = simulationInfo.speed;
		}

		void ResetGame()
		{
			BaseAppLauncher.LastInst.hookOnTimeOver = OnTimeOver;
		}

		#region ReplaceData
		/// <summary>
		/// The OnTimeOver hook is installed before the early returns, so it is in place whether or
		/// not replacement data is used.
		/// </summary>
		public void CheckReplaceData()
		{
			// 시간 초과 
			ResetGame();

			if (replaceData.data == null)
			{
				return;
			}

			if (! replaceData.active)
			{
				return;
			}

			Fensanix.Util.CheckCondition(replaceData.allyGroupID > 0);
			Fensanix.Util.CheckCondition(replaceData.enemyGroupID > 0);

			ArrayList sec_ally = new ArrayList();
			ArrayList sec_enemy = new ArrayList();

			// 바꿀 data 들 삽입하기
			int tableId = GameDataRepository.LoadCustomTable(replaceData.data.text, true, true);
			Hashtable innerTable = GameDataRepository.GetCustomInnerTable(tableId);

			foreach (DictionaryEntry kv in innerTable)
			{
				TableData td = kv.Value as TableData;
				int group_id = td.GetValueInt(DataKey.group_id);

				if (group_id == replaceData.allyGroupID)
					sec_ally.Add(td);
				else if (group_id == replaceData.enemyGroupID)
					sec_enemy.Add(td);
			}

			ReplaceData(ref ally, sec_ally);
			ReplaceData(ref enemy, sec_enemy);
		}

		/// <summary>
		/// The first row whose character is a Hero is chosen; a group with no Hero row throws.
		/// </summary>
		TableData GetHeroData(ArrayList _tableDatas)
		{
			foreach (TableData td in _tableDatas)
			{
				int id = td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.id);
				AData charTableData = GameDataRepository.Inst.GetCharacterTableData(id);

				if (charTableData.GetValueInt(CharacterTableKey.character_type) == (int)CharacterType.Hero)
					return td;
			}

			throw new System.Exception();
		}

		/// <summary>
		/// The array is sized to the group's row count. The hero row fills index 0 and the
		/// remaining rows follow from index 1 in list order. The list passed in loses its hero row.
		/// </summary>
		void ReplaceData(ref TestArenaPlay.CharInfoExt[] _dest, ArrayList _tableDatas)
		{
			_dest = new TestArenaPlay.CharInfoExt[_tableDatas.Count];
			TableData main_heroTD = GetHeroData(_tableDatas);
			var _ci = _dest[0] = new TestArenaPlay.CharInfoExt();
			ReplaceData(_ci, main_heroTD);
			_tableDatas.Remove(main_heroTD);

			int index = 0;
			foreach (TableData td in _tableDatas)
			{
				var ci = _dest[++index] = new TestArenaPlay.CharInfoExt();
				ReplaceData(ci, td);
			}
		}

		/// <summary>
		/// Per-slot columns are read as the base key, then ArraySep, then a 1-based index, so slot
		/// i = 0 reads the key ending in 1.
		/// </summary>
		void ReplaceData(TestArenaPlay.CharInfoExt _ci, TableData _data)
		{
			_ci.tableID = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.id);
			_ci.level = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.lv);
			_ci.grade = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.grade);
			_ci.rarity = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.rarity);
			_ci.skillLVs = new int[ExportCharacterStat.CharacterInfo.DataKey.count_skill_lv_slot];
			for (int i = 0; i < ExportCharacterStat.CharacterInfo.DataKey.count_skill_lv_slot; ++i)
				_ci.skillLVs[i] = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.skill_lv_slot + Define.String.ArraySep + (i + 1));

			_ci.equipLevels = new int[ExportCharacterStat.CharacterInfo.DataKey.count_item_slot];
			for (int i = 0; i < ExportCharacterStat.CharacterInfo.DataKey.count_item_slot; ++i)
				_ci.equipLevels[i] = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.item_grade + Define.String.ArraySep + (i + 1));
		}
		#endregion

		/// <summary>
		/// Print writes through the stream opened here, so PrintStart must run before it; PrintEnd
		/// closes the stream.
		/// </summary>
		public void PrintStart()
		{
			sw = new StreamWriter(exportFileName);
		}
		public void PrintEnd()
		{
			if (sw == null)
				return;
			sw.Close();
		}

		/// <summary>
		/// Writes 21 lines per agent: table id, level, stat element name and total value. Nothing
		/// is written when exportFileName is empty.
		/// </summary>
		public void Print(ArrayList _agents)
		{
			if (exportFileName == string.Empty)
				return;

			foreach (var agent in _agents)
			{
				int tableID = (agent as ActionAgent).TableData.GetValueInt(CharacterTableKey.id);
				Stat stat = (agent as ActionAgent)._Stat as Stat;

				for (int i = 0; i < 21; ++i)
				{
					float val = stat.GetTotalValue(i);
					sw.WriteLine(tableID.ToString() + "," + stat.LV + "," + ((Stat.Parameter.ElementIndex)i).ToString() + "," + val.ToString());
				}
			}
		}

		#endregion
		#region private
		public void Init(DelegateArena _da)
		{
			foreach (var obj in enableObjects)
				obj.SetActive(true);
			foreach (var obj in disableObjects)
				obj.SetActive(false);

			da = _da;
			InitSimul();
		}
		#endregion

		#region Battle
		DelegateArena da;

		/// <summary>
		/// Records the time-over as a lost battle. funcLose runs only while SetNextBattle reports
		/// that more battles remain; true is returned either way.
		/// </summary>
		public bool OnTimeOver()
		{
			SetLog("TimeOver");
			if (SetNextBattle(false, da.ally, da.enemy))
				da.funcLose();
			return true;
		}
		bool OnTimeOver4Dummy()
		{
			// disable 시키는 것처럼.
			return true;
		}

		public class DelegateArena
		{
			public readonly ArrayList ally;
			public readonly ArrayList enemy;
			public readonly BaseDelegate funcLose;

			public DelegateArena(ArrayList _ally, ArrayList _enemy, BaseDelegate _funcLose)
			{
				ally = _ally;
				enemy = _enemy;
				funcLose = _funcLose;
			}
		}
		
		/// <summary>
		/// Returns false only when the simulation has used up every ally, and true otherwise,
		/// including outside simulation.
		/// </summary>
		public bool SetNextBattle(bool _win, ArrayList _ally, ArrayList _enemy)
		{
			// 다른 전투가 이루어지는 동안 timeover 체크를 막아준다.
			BaseAppLauncher.LastInst.hookOnTimeOver = OnTimeOver4Dummy;
			InfoAgent.Inst.PauseTimer();

			if (simulationInfo.simulation)
			{
				int enemyTableID = (_enemy[0] as ActionAgent)._Servant.tableID;

				ArrayList logs = null;
				if (simulationLogs.Contains(enemyTableID))
				{
					logs = simulationLogs[enemyTableID] as ArrayList;
				}
				else
				{
					logs = new ArrayList();
					simulationLogs.Add(enemyTableID, logs);
				}

				logs.Add(new object[] { _win, (_ally[0] as ActionAgent)._Stat.HPRate, (_enemy[0] as ActionAgent)._Stat.HPRate });
				SetLog(enemyTableID + ": " + logs.Count + ", " + enemy[0].tableID + " [" + Time.frameCount + "]");

				// A round ends when enemyList is empty. With battleCount 3 and 5 enemies, an ally
				// fights 15 battles, three per enemy, before its CSV is written and the next ally
				// is chosen. The enemy list is refilled at the end of every round.
				if (enemyList.Count == 0)
				{
					remainderSimul -= 1;
					if (remainderSimul <= 0)
					{
						PrintSimulationInfos();

						// 전투가 끝난 경우 다음 캐릭터를 추가하도록 한다.
						if (allyList.Count == 0)
						{
							Time.timeScale = Torvaria.Define.Value.CorrectMoveSpeed;
							return false;
						}
						ChooseAlly();
					}
					CollectEnemy(ally[0].tableID);
				}

				enemy[0].tableID = ChooseEnemy();
				SetLog("ChooseEnemy: " + enemy[0].tableID + " [" + Time.frameCount + "]");
			}

			return true;
		}

		/// <summary>
		/// Formats to one decimal with no trailing zero, so 12.34 gives "12.3" and 40 gives "40".
		/// Values that round to zero, such as 0.04, format as empty and become "0".
		/// </summary>
		string ToString(float _v)
		{
			if (_v == 0)
				return _v.ToString();
			string str = _v.ToString("#.#");
			return str == string.Empty ? "0" : str;
		}

		/// <summary>
		/// Minutes, to one decimal, since ChooseAlly picked the current ally.
		/// </summary>
		string GetTime()
		{
			return ((Time.time - timeStamp) / 60).ToString("#.#");
		}

		/// <summary>
		/// Writes the ally's header block, then one row per enemy. Each row holds the win rate over
		/// all battles, the average HP rate for each side over battles where that side ended above
		/// zero HP, the time-over count, and every battle's HP pair.
		/// </summary>
		void PrintSimulationInfos()
		{
			StreamWriter sw = new StreamWriter(simulationInfo.resultCSV + "/" + ally[0].tableID + ".CSV", false, Encoding.Default);

			AData td = GameDataRepository.Inst.GetCharacterTableData(ally[0].tableID);

			sw.WriteLine("TestID," + ally[0].tableID);
			sw.WriteLine("Name," + StringTable.GetCharacterText(ally[0].tableID, CharacterTableKey.character_name, td));
			sw.WriteLine("Prefab," + td.GetValue(CharacterTableKey.prefab_name));
			sw.WriteLine("Class," + CharacterTable.GetClassType(td));
			sw.WriteLine("Grade," + simulationInfo.grade);
			sw.WriteLine("Level," + simulationInfo.rarityInfos[simulationInfo.rarityType].level);
			sw.WriteLine("RarityType," + simulationInfo.rarityType);
			sw.WriteLine("RarityID," + simulationInfo.rarityInfos[simulationInfo.rarityType].rarityID);
			sw.WriteLine(string.Empty);

			sw.WriteLine("Speed," + simulationInfo.speed);
			sw.WriteLine("Repeat," + simulationInfo.battleCount);
			sw.WriteLine("Minutes," + GetTime());
			sw.WriteLine(string.Empty);

			string header = "ENEMY_ID,NAME,WIN_RATE,AVR_HPRATE,ENMY_AVR_HPRATE,TIMEOVER";
			for (int i = 1; i <= simulationInfo.battleCount; ++i)
				header += ",HPRATE_" + i + ",ENEMY_HPRATE_" + i;
			sw.WriteLine(header);

			SetLog("Print: " + simulationLogs.Count);

			foreach (DictionaryEntry kv in simulationLogs)
			{
				int enmy_tableID = (int)kv.Key;
				ArrayList logs = kv.Value as ArrayList;
				int win = 0;
				int timeover = 0;
				int validCount = 0;
				float sum_win_hprate = 0;
				int valid_enemyCount = 0;
				float sum_enemy_hprate = 0;

				string test = string.Empty;
				foreach (object[] log in logs)
				{
					bool b = (bool)log[0];
					float hprate = (float)log[1];
					float enemy_hprate = (float)log[2];

					// invalid
					if (hprate > 0)
					{
						sum_win_hprate += hprate;
						validCount++;
					}

					// timeover
					if (enemy_hprate > 0)
					{
						sum_enemy_hprate += enemy_hprate;
						valid_enemyCount++;
					}

					// A loss in which the ally still has HP counts as a time-over. Logs (win, 0.5,
					// 0), (loss, 0, 0.3) and (loss, 0.2, 0.6) give a win rate of 33.3, an ally
					// average of 35, an enemy average of 45 and one time-over.
					if (!b)
					{
						if (hprate > 0)
							timeover++;
					}
					else
						win += 1;

					test += "," + ToString(hprate * 100) + "," + ToString(enemy_hprate * 100);
				}
				float winRate = (float)win / logs.Count * 100f;
				float avr_win_hprate = validCount == 0 ? 0f : sum_win_hprate / validCount * 100;
				float avr_enemy_hprate = valid_enemyCount == 0 ? 0f : sum_enemy_hprate / valid_enemyCount * 100;
				string str = StringTable.GetCharacterText(enmy_tableID, CharacterTableKey.character_name, GameDataRepository.Inst.GetCharacterTableData(enmy_tableID));
				string str0 = enmy_tableID + "," + str + "," + ToString(winRate) + "," + ToString(avr_win_hprate) + "," + ToString(avr_enemy_hprate) + "," + timeover + test;

				sw.WriteLine(str0);
			}
			simulationLogs.Clear();

			sw.Close();

			SetLog("Wrote > " + simulationInfo.resultCSV + "/" + ally[0].tableID + ".CSV");
		}

		#endregion
	}
}
