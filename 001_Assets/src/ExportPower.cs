/*
 * Writes a CSV of Servant power per level for each target ID from the Inspect button. Each level
 * 1..maxLV sets every skill and equip level to that level, with rarity from rarityInfos.
 */
using UnityEngine;
using System.IO;
using System.Text;
using AdvancedInspector;

namespace Torvaria
{
	[AdvancedInspector(true)]
	public class ExportPower : MonoBehaviour
	{
		[AdvancedInspector(true), System.Serializable]
		public class RarityInfo
		{
			public int level;
			public int rarityID;
		}
		
		public string			path;
		public int[]			targetIDs;
		public int				maxLV;
		public int				grade;
		public RarityInfo[]	rarityInfos;
		
		/// <summary>
		/// Returns the rarityID of the first entry whose level is at least _level; with entries
		/// {10,1},{30,2}, level 15 gives 2 and level 31 throws.
		/// </summary>
		private int GetRarityID(int _level)
		{
			for (int i = 0; i < rarityInfos.Length; ++i)
			{
				if (_level <= rarityInfos[i].level)
					return rarityInfos[i].rarityID;
			}
			
			throw new System.Exception();
		}
		
		[Inspect(1)]
		private void Export()
		{
			StreamWriter	sw	= new StreamWriter(path, false, Encoding.Default);
			
			string	str	= "Level";
			
			
			for (int i = 0; i < targetIDs.Length; ++i)
			{
				str	+= "," + targetIDs[i];
			}
			
			sw.WriteLine(str);
			
			for (int i = 1; i <= maxLV; ++i)
			{
				str	= i.ToString();
				
				//make character stat
				ExportCharacterStat.CharacterInfo	ci	= new ExportCharacterStat.CharacterInfo();
				ci.level							= i;
				ci.grade							= grade;
				ci.rarity							= GetRarityID(i);
				ci.skillLVs	= new int[4];
				
				for (int k = 0; k < 4; ++k)
				{
					ci.skillLVs[k]	= i;
				}
				
				ci.equipLevels	= new int[4];
				
				for (int k = 0; k < 4; ++k)
				{
					ci.equipLevels[k]	= i;
				}
					
				for (int j = 0; j < targetIDs.Length; ++j)
				{
					Servant	servant	= ExportCharacterStat.CreateServant(targetIDs[j], ci);
					str	+= "," + servant.GetPower();
				}
				
				sw.WriteLine(str);
			}
			
			sw.Close();
		}
	}
}
