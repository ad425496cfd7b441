/*
 * Builds a CSV of computed character stats for each character table ID in an inclusive range, once
 * at scene start. Start first loads characterInfo from record 1 of an imported table when import
 * is set. ExportData then builds one shared Servant from characterInfo. For each ID with table
 * data, it resets a reused Stat, applies base and level values, and attaches the Servant for
 * Servant and Guardian types. It then writes one row of 21 totals. CreateServant is public and
 * static so other exporters can turn a CharacterInfo into a Servant.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using Fensanix;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ExportCharacterStat : MonoBehaviour
	{		
		[Serializable]
		public class CharacterInfo
		{
			/// <summary>
			/// Column names and slot counts for the imported table; slot columns are looked up as
			/// base name + Define.String.ArraySep + a 1-based index.
			/// </summary>
			public static class DataKey {
				public static readonly int count_skill_lv_slot = 3;
				public static readonly int count_item_slot = 6;
				public static readonly string id = "id";
				public static readonly string lv = "lv";
				public static readonly string grade = "grade";
				public static readonly string rarity = "rarity";
				public static readonly string skill_lv_slot = "skill_lv_slot";
				public static readonly string item_slot = "item_slot";
				public static readonly string item_grade = "item_grade";
			}

			public int level;
			public int grade;
			public int rarity;
			public int[] skillLVs;
			public int[] equipLevels;
		}
		
		[Serializable]
		public class FileInfo
		{
			public bool import;
			public TextAsset importData;
			public string exportFilePath;
		}
		
		public ExportCharacterStat.FileInfo fileInfo;
		public CharacterInfo characterInfo;
		
		/// <summary>
		/// Inclusive first and last character table IDs; IDs without table data are skipped.
		/// </summary>
		public int[] idRange = new int[2];
		
		private void Start()
		{
			LoadData();
			ExportData();
		}
		
		private void LoadData()
		{
			if (fileInfo.import == false)
				return;
			
			int tableID = GameDataRepository.LoadCustomTable(fileInfo.importData.text, true, false);
			
			TableData td = GameDataRepository.GetCustomTableData(tableID, 1);
			
			characterInfo.level	= td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.lv);
			characterInfo.grade	= td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.grade);
			characterInfo.rarity	= td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.rarity);
			
			// Table slots are 1-based and the array is 0-based, so the column skill_lv_slot +
			// ArraySep + 1 lands in skillLVs[0].
			characterInfo.skillLVs	= new int[ExportCharacterStat.CharacterInfo.DataKey.count_skill_lv_slot];
			
			for (int i = 1; i <= ExportCharacterStat.CharacterInfo.DataKey.count_skill_lv_slot; ++i)
				characterInfo.skillLVs[i-1]	= td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.skill_lv_slot + Define.String.ArraySep + i);
			
			// Six equip levels are read from the item_grade columns; CreateServant copies at most
			// the first four into gear.
			characterInfo.equipLevels = new int[ExportCharacterStat.CharacterInfo.DataKey.count_item_slot];
			
			for (int i = 1; i <= ExportCharacterStat.CharacterInfo.DataKey.count_item_slot; ++i)
				characterInfo.equipLevels[i-1]	= td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.item_grade + Define.String.ArraySep + i);
		}
		
		private void WriteHeader(StreamWriter _sw)
		{
			string columns = "ID,PREFAB_NAME,LEVEL,GRADE,RARITY";
			
			// Names the 21 stat columns by casting 0 to 20 to ElementIndex, matching the 21
			// GetTotalValue calls in each row.
			for (int i = 0; i < 21; ++i)
			{
				columns	+= "," + ((Stat.Parameter.ElementIndex)i).ToString();
			}
			_sw.WriteLine(columns);
		}
		
		private void ExportData()
		{
			StreamWriter	sw	= new StreamWriter(fileInfo.exportFilePath);
			
			WriteHeader(sw);
	
			// One Stat and one Servant are reused for every ID. The Servant is built from table ID
			// 1 and only its tableID changes per row, so its skills come from ID 1's table data.
			Stat	stat	= new Stat();
			Servant	servant	= CreateServant(1, characterInfo);
			
			for (int id = idRange[0]; id <= idRange[1]; ++id)
			{
				AData td = GameDataRepository.Inst.GetCharacterTableData(id);
				
				if (td == null)
					continue;
				
				stat.TableData	= td;
				servant.tableID	= id;
				
				stat.Clear();
				
				ActionAgentHelper.SetBaseStat(id, stat);
				ActionAgentHelper.SetLevelParam(td, stat, characterInfo.level);
				
				CharacterType	charType	= CharacterTable.GetCharacterType(td);
				
				// Non-servant types get _Servant set to null, so the Servant attached for an
				// earlier row does not reach UpdateParam.
				if (charType == CharacterType.Servant || charType == CharacterType.Guardian)
				{
					ActionAgentHelper.SetServant(stat, servant);
				}
				else
				{
					stat._Servant	= null;
				}
				
				stat.UpdateParam();
				
				string line	= string.Empty;
				
				line	+= id + ",";
				line	+= td.GetValue(CharacterTableKey.prefab_name) + ",";
				line	+= characterInfo.level + ",";
				line	+= characterInfo.grade	+ ",";
				line	+= characterInfo.rarity;

				for (int p = 0; p < 21; ++p)
				{
					line	+= "," + stat.GetTotalValue(p);
				}
				
				sw.WriteLine(line);
			}
			sw.Close();
		}
		
		/// <summary>
		/// Level, grade and rarity are clamped to at least 1, so a blank 0 from the Inspector
		/// becomes 1.
		/// </summary>
		public static Servant CreateServant(int _tableID, CharacterInfo _ci)
		{
			Servant	servant	= new Servant();
			servant.tableID		= _tableID;
			servant.level				= Mathf.Max(1, _ci.level);
			servant.grade			= Mathf.Max(1, _ci.grade);
			servant.rarityId			= Mathf.Max(1, _ci.rarity);
			
			AData	td	= GameDataRepository.Inst.GetCharacterTableData(_tableID);
			Util.CheckCondition(td != null, "Invalid table ID: " + _tableID);
			
			//skillList
			ArrayList	siList	= new ArrayList();
			
			//ultimate skill
			siList.Add(new Skill(td.GetValueInt(CharacterTableKey.ultimate_skill_id), 1));
			
			//add skill for servant and boss
			int	count	= ServantRarityTable.GetRarityType(servant.rarityId);
			// Rarity type sets how many table skills follow the ultimate; a count of 2 adds
			// skill_id slots 1 and 2 after it.
			for (int i = 1; i <= count; ++i)
				siList.Add(new Skill(td.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + i), 1));
			
			servant.skillList	= (Skill[])siList.ToArray(typeof(Skill));
			
			// Levels map by position with the ultimate first, so skillLVs[0] sets the ultimate's
			// level. With three skillLVs and four skills, the fourth stays at level 1.
			for (int i = 0; i < servant.skillList.Length; ++i)
			{
				if (i < _ci.skillLVs.Length)
					servant.skillList[i].level	= _ci.skillLVs[i];
				else
					servant.skillList[i].level	= 1;
			}
			
			servant.InitServantGear();
			
			// InitServantGear must run first because this loop indexes servantGear; level and
			// maxLevel are both set, and with six equipLevels indices 4 and 5 are ignored.
			int	copySize	= Mathf.Min(4, _ci.equipLevels.Length);
			
			for (int i = 0; i < copySize; ++i)
				servant.servantGear[i].maxLevel	= servant.servantGear[i].level	= _ci.equipLevels[i];
			
			return servant;
		}
	}
}
