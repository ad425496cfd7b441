/*
 * Finds each stage whose drop slots list a given item by scanning every row of the stage table
 * through the shared Inst repository. Matching stage ids are collected in the table's enumeration
 * order.
 */
using Fensanix;
using static Fensanix.ANewGDR;
//using Sm;

// scriptName = "StageTable.cs"
// dataName   = "Stage.xls"
// tableName  = "Stage"
// startLine  = 5

// keyName    = "StageTableKey"
// rowName    = "Stage_row"
// tableDatabaseName = "StageTableDatabase"
// itemDatabaseName  = "StageItemDatabase"


namespace Torvaria
{
	// ------------------------------------------------------------
	/// 개체선언/할당
	
	public static class StageTable
	{
		public static System.Collections.ArrayList GetStageInfo(int _itemID, bool IsHeroGear)
		{
			System.Collections.ArrayList stageList = new System.Collections.ArrayList();

			var handle = GameDataRepository.GetHandleStage();
			var stageTable = Inst.GetTable(handle);

			foreach (System.Collections.DictionaryEntry iter in stageTable)
			{
				var data = Inst.GetData(handle, iter.Key as string);
				
				for (int i = 1; i <= StageTableKey.count_drop_item; ++i)
				{
					// The slot column name is the base name plus the separator and a 1-based
					// index.
					int item_id = data.GetValueInt(StageTableKey.drop_item_id + Define.String.ArraySep + i);
				
					// A zero id ends this row's slots, so slots after it are never read.
					if (item_id == 0)
						break;
				
					if (item_id == _itemID)
					{
						int id = data.GetValueInt(StageTableKey.id);

					// These continues go to the next slot, not the next row; since id is
					// unchanged, a skipped stage is never added.
					if (id == Stage.UnlimitDungeonIndex)
						continue;

					if (id > Stage.BossIndex)
						continue;

					if (id <= Stage.hardModeIndex && id >= Stage.FightSubIndex)
						continue;

						stageList.Add(data.GetValueInt(StageTableKey.id));
						// This break keeps each stage in the list at most once, even if several of
						// its slots hold the item.
						break;
					}
				}
			}

			return stageList;
		}
	};	
}
