/*
 * Tallies the items a list of servants needs across rarity ids 1 up to a chosen rarity, plus the
 * lower materials those items break down into, and writes each tally to a text file. Init must run
 * first: it loads the seal creation, item and servant slot tables from the assigned text assets
 * and indexes slot rows by servant id, then rarity id. Verification walks each servant through
 * each rarity id, counts every slot item in mItemCount, and expands each item's creation recipe
 * recursively into mItemSealCount. SetLog writes both tallies with item names and then clears
 * them.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class VerificationEquipCount : Fensanix.ABDR
	{
		/// <summary>
		/// Servant ids to tally; each is looked up at every rarity id from 1 to rarity.
		/// </summary>
		public int[] servnatId;

		/// <summary>
		/// Highest rarity id included. A value above ServantTable.rarityIdMax stops Verification
		/// before counting; zero or less counts nothing but still writes files holding only the
		/// header line.
		/// </summary>
		public int rarity;

		public TextAsset itemTable;
		/// <summary>
		/// Index returned by LoadTable for the item table; GetItemTableData and VerifyItemTable
		/// read through it, so Init must have run.
		/// </summary>
		private int indexItemTable;

		public TextAsset servantSlotTable;

		public TextAsset sealCreationTable;
		private int indexSealCreationTable;

		/// <summary>
		/// Slot rows keyed by servant id, then rarity id, filled by Init for
		/// GetServantSlotTableData.
		/// </summary>
		private Dictionary<int, Dictionary<int, Fensanix.ABDR.TableData>> servantSlotTable2 = new Dictionary<int, Dictionary<int, Fensanix.ABDR.TableData>>();
		/// <summary>
		/// Item id to the number of slot entries using it; each slot entry adds one.
		/// </summary>
		private Dictionary<int, int> mItemCount = new Dictionary<int, int>();

		/// <summary>
		/// Lower material id to total quantity, summed through the recipe expansion in
		/// SetLowSealCount.
		/// </summary>
		private Dictionary<int, int> mItemSealCount = new Dictionary<int, int>();

		private void Start()
		{

		}

		public void Init()
		{
			indexSealCreationTable = LoadTable(sealCreationTable.text, true);

			indexItemTable = LoadTable(itemTable.text, true);

			int index = LoadTable(servantSlotTable.text, true, true);

			Hashtable hashtable = GetTable(index);

			// Clearing lets Init run again without the inner Add below meeting rarity ids it
			// already holds.
			servantSlotTable2.Clear();

			foreach (DictionaryEntry entry in hashtable)
			{
				Fensanix.ABDR.TableData tData = entry.Value as Fensanix.ABDR.TableData;

				int servantId = tData.GetValueInt(ServantSlotTableKey.servant_id);
				int rarityId = tData.GetValueInt(ServantSlotTableKey.rarity_id);

				Dictionary<int, Fensanix.ABDR.TableData> rarityData = null;

				if (!servantSlotTable2.ContainsKey(servantId))
				{
					servantSlotTable2.Add(servantId, rarityData = new Dictionary<int, Fensanix.ABDR.TableData>());
				}
				else
				{
					rarityData = servantSlotTable2[servantId];
				}

				// Dictionary.Add throws if two rows share both servant id and rarity id.
				rarityData.Add(rarityId, tData);
			}
		}

		public void Verification(string _FolderName)
		{
			if (rarity > ServantTable.rarityIdMax)
			{
				Debug.Log("Rarity 가 MAX치를 넘었습니다.");
				return;
			}

			foreach (int id in servnatId)
			{
				for (int i = 0; i < rarity; ++i)
				{
					// Rarity ids are one-based: with rarity 3, servant 101 is looked up at
					// (101,1), (101,2) and (101,3); a missing row comes back null and SetCount
					// skips it.
					Fensanix.ABDR.TableData tData = GetServantSlotTableData(id, i + 1);

					SetCount(tData);
				}
			}

			SetLog(_FolderName);
		}

		private void SetLog(string _FolderName)
		{
			Debug.Log("필요한 아이템 겟수");

			string count = string.Empty;

			List<string> Total = new List<string>();
			Total.Add("ID,Name,Count");
			count = "ID,Name,Count\n";

			foreach (KeyValuePair<int, int> entry in mItemCount)
			{
				string name = GetItemTableData(entry.Key).GetValue(ItemTableKey.name_kor);

				string all = entry.Key.ToString() + "," + name + "," + entry.Value.ToString();

				count += all + "\n";

				Total.Add(all);
			}

			Debug.Log(count);

			// The folder name is joined without a separator, so it must end in one for the file to
			// land inside that folder.
			string path = _FolderName + "필요한아이템갯수.txt";
			File.WriteAllLines(path, Total.ToArray());

			Debug.Log("필요한 하위 아이템 겟수");

			Total.Clear();
			Total.Add("ID,Name,Count");
			count = "ID,Name,Count\n";

			foreach (KeyValuePair<int, int> entry in mItemSealCount)
			{
				string name = GetItemTableData(entry.Key).GetValue(ItemTableKey.name_kor);

				string all = entry.Key.ToString() + "," + name + "," + entry.Value.ToString();

				count += all + "\n";

				Total.Add(all);
			}

			Debug.Log(count);

			path = _FolderName + "필요한하위아이템갯수.txt";
			File.WriteAllLines(path, Total.ToArray());

			// Emptied after writing, so the next Verification starts from zero counts.
			mItemCount.Clear();
			mItemSealCount.Clear();
		}

		/// <summary>
		/// Counts the six slot item ids as read, so a slot holding 0 is tallied under key 0, then
		/// expands each item's creation recipe; a null recipe row is ignored by SetSealCount.
		/// </summary>
		private void SetCount(Fensanix.ABDR.TableData _Td)
		{
			if (_Td == null)
			{
				return;
			}

			int item1_id = _Td.GetValueInt(ServantSlotTableKey.item1_id);
			int item2_id = _Td.GetValueInt(ServantSlotTableKey.item2_id);
			int item3_id = _Td.GetValueInt(ServantSlotTableKey.item3_id);
			int item4_id = _Td.GetValueInt(ServantSlotTableKey.item4_id);
			int item5_id = _Td.GetValueInt(ServantSlotTableKey.item5_id);
			int item6_id = _Td.GetValueInt(ServantSlotTableKey.item6_id);

			SetCount(item1_id);
			SetSealCount(GetServantSealCreationTableData(item1_id));

			SetCount(item2_id);
			SetSealCount(GetServantSealCreationTableData(item2_id));

			SetCount(item3_id);
			SetSealCount(GetServantSealCreationTableData(item3_id));

			SetCount(item4_id);
			SetSealCount(GetServantSealCreationTableData(item4_id));

			SetCount(item5_id);
			SetSealCount(GetServantSealCreationTableData(item5_id));

			SetCount(item6_id);
			SetSealCount(GetServantSealCreationTableData(item6_id));
		}

		private void SetCount(int _Id)
		{
			if (mItemCount.ContainsKey(_Id))
			{
				mItemCount[_Id]++;
			}
			else
			{
				mItemCount.Add(_Id, 1);
			}
		}

		private void SetSealCount(Fensanix.ABDR.TableData _Td)
		{
			if (_Td == null)
			{
				return;
			}

			int item1_id = _Td.GetValueInt(SealCreationTableKey.item1_id);
			int item2_id = _Td.GetValueInt(SealCreationTableKey.item2_id);
			int item3_id = _Td.GetValueInt(SealCreationTableKey.item3_id);
			int item4_id = _Td.GetValueInt(SealCreationTableKey.item4_id);

			int item1_count = _Td.GetValueInt(SealCreationTableKey.item1_count);
			int item2_count = _Td.GetValueInt(SealCreationTableKey.item2_count);
			int item3_count = _Td.GetValueInt(SealCreationTableKey.item3_count);
			int item4_count = _Td.GetValueInt(SealCreationTableKey.item4_count);

			SetLowSealCount(item1_id, item1_count);
			SetLowSealCount(item2_id, item2_count);
			SetLowSealCount(item3_id, item3_count);
			SetLowSealCount(item4_id, item4_count);
		}

		/// <summary>
		/// Adds one recipe ingredient. An ingredient with its own recipe is expanded once per unit;
		/// otherwise its count is added directly. Example: A needs 2 of B and 3 of C, B needs 1 of
		/// D, C has no recipe; expanding A adds 2 to D and 3 to C, and B itself is not counted.
		/// Recipe chains must end in items without a recipe for the recursion to stop.
		/// </summary>
		private void SetLowSealCount(int _Id, int _Count)
		{
			// An id or count of zero or less marks an empty ingredient slot.
			if (_Id <= 0 ||
				_Count <= 0)
			{
				return;
			}

			Fensanix.ABDR.TableData tData = GetServantSealCreationTableData(_Id);

			if (tData == null)
			{
				SetSealCount(_Id, _Count);
			}
			else
			{
				for (int i = 0; i < _Count; ++i)
				{
					SetSealCount(tData);
				}
			}
		}

		private void SetSealCount(int _Id, int _Count)
		{
			if (mItemSealCount.ContainsKey(_Id))
			{
				mItemSealCount[_Id] += _Count;
			}
			else
			{
				mItemSealCount.Add(_Id, _Count);
			}
		}

		public Fensanix.ABDR.TableData GetItemTableData(object _id)
		{
			return GetData(indexItemTable, _id);
		}

		public Fensanix.ABDR.TableData GetServantSealCreationTableData(object _id)
		{
			return GetData(indexSealCreationTable, _id);
		}

		/// <summary>
		/// Returns null when the servant id is unknown or has no row for that rarity id.
		/// </summary>
		public Fensanix.ABDR.TableData GetServantSlotTableData(int _charaterId, int _rarityId)
		{
			if (!servantSlotTable2.ContainsKey(_charaterId))
			{
				return null;
			}

			Fensanix.ABDR.TableData tData = null;
			servantSlotTable2[_charaterId].TryGetValue(_rarityId, out tData);
			return tData;
		}

		/// <summary>
		/// Logs an error for each item row whose icon column names no sprite in the Item atlas
		/// loaded from Resources.
		/// </summary>
		private void VerifyItemTable()
		{
			GameObject originalAtlasObject = Resources.Load<GameObject>("Atlases/_New/Item");

			UIAtlas atlas = originalAtlasObject.GetComponent<UIAtlas>();

			Hashtable hashtable = GetTable(indexItemTable);

			foreach (DictionaryEntry entry in hashtable)
			{
				Fensanix.ABDR.TableData tData = entry.Value as Fensanix.ABDR.TableData;

				string iconName = tData.GetValue(ItemTableKey.icon);

				if (atlas.GetSprite(iconName) == null)
				{
					Debug.LogError("Invalid item icon name: " + iconName + ", Table ID: " + tData.GetValueInt(ItemTableKey.id));
				}
			}
		}

		public override void OnVerify()
		{
		}

		/// <summary>
		/// Exposes the live tally rather than a copy; since SetLog clears it, it is empty once
		/// Verification has returned.
		/// </summary>
		public Dictionary<int, int> ItemCount
		{
			get { return mItemCount; }
		}
	}
}
