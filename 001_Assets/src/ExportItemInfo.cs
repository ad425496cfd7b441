/*
 * Captures item icons to JPG files and writes a tab-separated name, description and icon list,
 * running as a coroutine from Start. Items with all six none_ flags positive are skipped, and so
 * are soul cards. Each remaining item gets an ItemSlot instance on a ten-wide grid under parent.
 * Every 60 items, and once at the end, Print reads each slot's pixels from rt, saves the JPG and
 * the list line, and destroys the slot.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using System.IO;
using static Fensanix.ANewGDR;
using static Fensanix.ABDR;

namespace Torvaria
{
	public class ExportItemInfo : MonoBehaviour
	{
		public Transform parent;
		public GameObject prefab;
		public RenderTexture rt;
		
		/// <summary>
		/// Reads from RenderTexture.active, set here to rt, at the grid cell matching the placement
		/// order: entry 13 with interval 110 reads from (330, 110).
		/// </summary>
		private void Print(ArrayList _itemInfos, int _interval, int _texSize, StreamWriter _sw)
		{
			RenderTexture.active	= rt;
			
			for (int i = 0; i < _itemInfos.Count; ++i)
			{
				// Each entry is {id, name, desc, slot GameObject}, as built in Start.
				object[]	objArr	= (object[])_itemInfos[i];
				int		id		= (int)objArr[0];
				string	name	= (string)objArr[1];
				string	desc	= (string)objArr[2];
				
				int		x	= (i%10) * _interval;
				int		y	= (i/10) * _interval;
				
				// Each texture is destroyed right after encoding, so textures do not pile up
				// across a batch.
				Texture2D	tex	= new Texture2D(_texSize, _texSize, TextureFormat.RGB24, false);
				tex.ReadPixels(new Rect(x, y, _texSize, _texSize), 0, 0);
				byte[]		jpg	= tex.EncodeToJPG();
				GameObject.Destroy(tex);
				
				File.WriteAllBytes(Application.dataPath + "../../../Test/" + id + ".jpg", jpg);
				_sw.WriteLine(name + "\t" + desc + "\t" + id + ".jpg");

				GameObject.Destroy(objArr[3] as GameObject);
			}
		}
		
		/// <summary>
		/// grade is the ID's hundreds and thousands digits and sub is its last digit. The method
		/// returns the names at fixed ID offsets followed by the MaterialOf string. Any unlisted
		/// grade and sub pair throws, which ends the Start coroutine.
		/// </summary>
		private string GetUpgradeMatDesc(int _itemID, AData _td)
		{
			int	grade	= _itemID/100%100;
			int	sub		= _itemID%10;
			
			if (grade == 1)
			{
				if (sub == 1)
				{
					return StringTable.GetItemText(_itemID -1, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
			}
			else if (grade == 2)
			{
				if (sub == 1)
				{
					// For 10201 (grade 2, sub 1) this names items 10200 and 10300.
					return StringTable.GetItemText(_itemID - 1, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 99, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 2)
				{
					return StringTable.GetItemText(_itemID + 98, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
			}
			else if (grade == 4)
			{
				if (sub == 1)
				{
					return StringTable.GetItemText(_itemID - 1, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 99, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 199, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 2)
				{
					return StringTable.GetItemText(_itemID + 98, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 198, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 3)
				{
					return StringTable.GetItemText(_itemID + 197, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
			}
			else if (grade == 7)
			{
				if (sub == 1)
				{
					return StringTable.GetItemText(_itemID - 1, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 99, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 199, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 299, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 2)
				{
					return StringTable.GetItemText(_itemID + 98, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 198, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 298, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 3)
				{
					return StringTable.GetItemText(_itemID + 197, ItemTableKey.name_str, _td) + ", "
							+ StringTable.GetItemText(_itemID + 297, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 4)
				{
					return StringTable.GetItemText(_itemID + 296, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
			}
			else if (grade == 11)
			{
				// Grade 11 names the single item at ID minus sub, e.g. 11103 names 11100.
				if (sub == 1)
				{
					return StringTable.GetItemText(_itemID - 1, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 2)
				{
					return StringTable.GetItemText(_itemID - 2, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 3)
				{
					return StringTable.GetItemText(_itemID - 3, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
				else if (sub == 4)
				{
					return StringTable.GetItemText(_itemID - 4, ItemTableKey.name_str, _td)
							+ StringTable.Get("MaterialOf");
				}
			}
			
			throw new System.Exception("Ivalid Material ID: " + _itemID + ", " + grade + ", " + sub);
		}
		
		/// <summary>
		/// The writer stays open across all batches and is closed only after the last one, when the
		/// coroutine finishes.
		/// </summary>
		private IEnumerator Start()
		{
			StreamWriter	sw	= new StreamWriter(Application.dataPath + "../../../ItemList.txt");
			sw.WriteLine("Name\tDesc\tIcon");
			
			yield return new WaitForSeconds(1);
			
			float	interval	= 110;
			// 60 slots per batch, six rows of ten.
			int		max			= 20*3;
			
			References.Inst.uiRoot.SetActive(false);
			
			ArrayList	itemInfos	= new ArrayList();
			int		count		= 0;
			
			Hashtable	table	= GameDataRepository.Inst.GetItemTable();
			AHandle		hItem	= GameDataRepository.GetHandleItem();
			
			foreach (DictionaryEntry	de in table)
			{
				AData		td		= Inst.GetData(hItem, (string)de.Key);
				
				// One zero flag among the six is enough to keep the item.
				if (td.GetValueInt(ItemTableKey.none_random_shop_01) > 0
					&& td.GetValueInt(ItemTableKey.none_random_shop_02) > 0
					&& td.GetValueInt(ItemTableKey.none_random_shop_03) > 0
					&& td.GetValueInt(ItemTableKey.none_guild_shop) > 0
					&& td.GetValueInt(ItemTableKey.none_pvp_01) > 0
					&& td.GetValueInt(ItemTableKey.none_pvp_02) > 0
					)
				continue;
				
				string	icon		= td.GetValue(ItemTableKey.icon);
				icon	= icon.Replace("\"", string.Empty);
				
				int			id		= td.GetValueInt(ItemTableKey.id);
				string		desc	= string.Empty;
				GameObject	go		= null;
				
				ItemTable.ItemType	it	= ItemTable.GetItemType(td);
				
				if (it == ItemTable.ItemType.SoulCard)
					continue;
				
				if (it == ItemTable.ItemType.UpgradeMaterial)
				{
					desc	= GetUpgradeMatDesc(id, td);
				}
				else
				{
					desc	= StringTable.GetItemText(id, ItemTableKey.desc_str, td);
				}
				
				
				go	= Util.InstantiatePrefab(prefab, parent);
				go.GetComponent<ItemSlot>().SetIconData(td);
				
				// Placement matches Print's read order: ten per row, rows going down by interval,
				// so count 13 sits at (330, -110).
				float	x	= (count%10) * interval;
				float	y	= (count/10) * (-interval);
				
				go.transform.localPosition	= new Vector3(x, y, 0);
				
				++count;
				
				itemInfos.Add(new object[]{id, StringTable.GetItemText(id, ItemTableKey.name_str, td), desc, go});
				
				// A full batch is captured between one-second waits. The render target is then
				// cleared and count reset, so the next batch reuses grid positions from zero.
				if (count == max)
				{
					yield return new WaitForSeconds(1);
					Print(itemInfos, (int)interval, 100, sw);
					yield return new WaitForSeconds(1);
					
					RenderTexture.active	= null;
					count					= 0;
					itemInfos.Clear();
				}
			}
			
			// Flushes the last partial batch; with no entries Print writes nothing.
			yield return new WaitForSeconds(1);
			Print(itemInfos, (int)interval, 100, sw);
			
			sw.Close();
		}
	}
}
