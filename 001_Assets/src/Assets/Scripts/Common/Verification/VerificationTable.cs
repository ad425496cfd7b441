/*
 * Cross-checks the tab-separated table files under Application.dataPath/Datas against the rows
 * GameDataRepository.Inst returns, logging an error for each id or reference that does not
 * resolve. Start runs either the checks enabled by the inspector flags or, with AllCheck set, all
 * of them in a fixed order. Each check reads id or text columns straight from the file through
 * GetInt or GetString, looks every id up in the repository, then follows that row's item, skill,
 * effect, AI or resource references. Messages carry a running counter that starts at TextLine + 1,
 * the one-based line of the first data row, and advances once per id checked.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Torvaria
{
	public class VerificationTable : MonoBehaviour
	{
		/// <summary>
		/// When true, Start runs every check and the separate flags below are not read.
		/// </summary>
		public bool AllCheck;

		public bool ItemToServentSlot;
		public bool ItemToStageStatus;
		public bool ItemToDropItemGroup;
		public bool SkillToCharacter;
		public bool SkillEffectToSkill;
		public bool ResourceToCharacter;
		public bool ResourceToDevilTrigger;
		public bool CharacterToAISkill;
		public bool CheckSpace;

		private int TextLine = 5;
		/// <summary>
		/// How many AI skill slots VerifyCharacterToAISkill checks, numbered from 1.
		/// </summary>
		public int AISkilSlot = 3;

		private void Start()
		{
			if (false == AllCheck)
			{
				if (true == ItemToServentSlot)
				{
					VerifyItemToServentSlot();
				}

				if (true == ItemToStageStatus)
				{
					VerifyItemToStageStatus();
				}

				if (true == SkillToCharacter)
				{
					VerifySkillToCharacter();
				}

				if (true == SkillEffectToSkill)
				{
					VerifySkillEffectToSkill();
				}

				if (true == ResourceToCharacter)
				{
					VerifyResourceToCharacter();
				}

				if (true == ResourceToDevilTrigger)
				{
					VerifyResourceToDevilTrigger();
				}

				if (true == CharacterToAISkill)
				{
					VerifyCharacterToAISkill();
				}
				if (true == CheckSpace)
				{
					VerifySpace();
				}
			}
			else
			{
				// In all-check mode the whitespace check runs first, before the reference checks.
				VerifySpace();
				VerifyItemToServentSlot();
				VerifyItemToStageStatus();
				VerifySkillToCharacter();
				VerifySkillEffectToSkill();
				VerifyResourceToCharacter();
				VerifyResourceToDevilTrigger();
				VerifyCharacterToAISkill();
			}
		}

		/// <summary>
		/// Collects column _Num as ints from each data line, stopping at the first line with no
		/// cells. RemoveEmptyEntries drops blank cells, so a blank cell shifts later columns left.
		/// With _IsStack only the first of each value is kept, in file order: 3,1,3,2 gives
		/// [3,1,2], otherwise [3,1,3,2]. int.Parse throws on text that is not a number, and a line
		/// with too few cells throws on indexing.
		/// </summary>
		private int[] GetInt(string _Path, int _Num, bool _IsStack)
		{
			string[] all = File.ReadAllLines(_Path);
			List<int> result = new List<int>();

			for (int i = TextLine; i < all.Length; ++i)
			{
				string[] values = all[i].Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);

				if (0 == values.Length)
				{
					break;
				}

				int value = int.Parse(values[_Num]);

				if (true == _IsStack)
				{
					if (false == result.Contains(value))
					{
						result.Add(value);
					}
				}
				else
				{
					result.Add(value);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Same line rules as GetInt but returns the raw cell text with no dedupe, so its result
		/// lines up with GetInt(..., false) on the same file.
		/// </summary>
		private string[] GetString(string _Path, int _Num)
		{
			string[] all = File.ReadAllLines(_Path);
			List<string> result = new List<string>();

			for (int i = TextLine; i < all.Length; ++i)
			{
				string[] values = all[i].Split(new char[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);

				if (0 == values.Length)
				{
					break;
				}

				string value = values[_Num];

				result.Add(value);
			}

			return result.ToArray();
		}

		private void VerifyItemToServentSlot()
		{
			// Characters and rarities are deduplicated separately and every pair is tried. Rows
			// (1,1), (1,2), (2,1) give characters [1,2] and rarities [1,2], so four pairs are
			// checked and (2,2) is reported as missing.
			int[] characters = GetInt(Application.dataPath + "/Datas/Table_ServantSlot.txt", 0, true);
			int[] rarityes = GetInt(Application.dataPath + "/Datas/Table_ServantSlot.txt", 1, true);

			// Here the counter advances once per character and rarity pair, not per file line.
			int count = TextLine + 1;

			foreach (int character in characters)
			{
				foreach (int rarity in rarityes)
				{
					Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetServantSlotTableData(character, rarity);

					if (tData == null)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번의 서번트나 " + rarity.ToString() + "번 Rarity");
						count++;
					}
					else
					{
						// All six item ids must resolve; unlike the stage and skill checks, zero
						// is not treated as empty here.
						int item1_id = tData.GetValueInt(ServantSlotTableKey.item1_id);
						Fensanix.ANewGDR.AData tData2 = GameDataRepository.Inst.GetItemTableData(item1_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번 서번트의 " + rarity.ToString() + "번 Rarity의 Item1의 " + item1_id.ToString() + "가 없습니다.");
						}

						int item2_id = tData.GetValueInt(ServantSlotTableKey.item2_id);
						tData2 = GameDataRepository.Inst.GetItemTableData(item2_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번 서번트의 " + rarity.ToString() + "번 Rarity의 Item2의 " + item2_id.ToString() + "가 없습니다.");
						}

						int item3_id = tData.GetValueInt(ServantSlotTableKey.item3_id);
						tData2 = GameDataRepository.Inst.GetItemTableData(item3_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번 서번트의 " + rarity.ToString() + "번 Rarity의 Item3의 " + item3_id.ToString() + "가 없습니다.");
						}

						int item4_id = tData.GetValueInt(ServantSlotTableKey.item4_id);
						tData2 = GameDataRepository.Inst.GetItemTableData(item4_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번 서번트의 " + rarity.ToString() + "번 Rarity의 Item4의 " + item4_id.ToString() + "가 없습니다.");
						}

						int item5_id = tData.GetValueInt(ServantSlotTableKey.item5_id);
						tData2 = GameDataRepository.Inst.GetItemTableData(item5_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번 서번트의 " + rarity.ToString() + "번 Rarity의 Item5의 " + item5_id.ToString() + "가 없습니다.");
						}

						int item6_id = tData.GetValueInt(ServantSlotTableKey.item6_id);
						tData2 = GameDataRepository.Inst.GetItemTableData(item6_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + character.ToString() + "번 서번트의 " + rarity.ToString() + "번 Rarity의 Item6의 " + item6_id.ToString() + "가 없습니다.");
						}

						count++;
					}
				}
			}
		}

		private void VerifyItemToStageStatus()
		{
			int[] ids = GetInt(Application.dataPath + "/Datas/Table_StageStatus.txt", 0, false);

			int count = TextLine + 1;

			foreach (int id in ids)
			{
				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetStageTableData(id);

				if (tData == null)
				{
					Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번의 Stage");
					count++;
				}
				else
				{
					// Column names are built from the drop_item_id key plus _1 up to
					// StageTableKey.count_drop_item; zero marks an empty drop slot.
					for (int i = 0; i < StageTableKey.count_drop_item; ++i)
					{
						int item_id = tData.GetValueInt(StageTableKey.drop_item_id + "_" + (i + 1).ToString());

						if (0 == item_id)
						{
							continue;
						}

						Fensanix.ANewGDR.AData tData2 = GameDataRepository.Inst.GetItemTableData(item_id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Stage " + "drop_item_id_0" + (i + 1).ToString() + "의 " + item_id.ToString() + "가 없습니다.");
						}
					}
					count++;
				}
			}
		}

		private void VerifySkillToCharacter()
		{
			int[] ids = GetInt(Application.dataPath + "/Datas/Table_Character.txt", 0, false);

			int count = TextLine + 1;

			foreach (int id in ids)
			{
				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetCharacterTableData(id);

				if (tData == null)
				{
					Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번의 Character");
					count++;
				}
				else
				{
					// Support and ultimate skill ids of zero mean none and are not reported.
					int support_skill_Id = tData.GetValueInt(CharacterTableKey.support_skill_id);
					Fensanix.ANewGDR.AData tData2 = GameDataRepository.Inst.GetSkillTableData(support_skill_Id);
					if (tData2 == null && support_skill_Id != 0)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Character의 support_skill_id " + support_skill_Id.ToString() + "가 없습니다.");
					}

					int ultimate_skill_Id = tData.GetValueInt(CharacterTableKey.ultimate_skill_id);
					tData2 = GameDataRepository.Inst.GetSkillTableData(ultimate_skill_Id);
					if (tData2 == null && ultimate_skill_Id != 0)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Character의 ultimate_skill_id의 " + ultimate_skill_Id.ToString() + "가 없습니다.");
					}

					// Same pattern for the numbered skill columns, from 1 to
					// CharacterTableKey.count_skill, skipping zeros.
					for (int i = 0; i < CharacterTableKey.count_skill; ++i)
					{
						int skill_Id = tData.GetValueInt(CharacterTableKey.skill_id + "_" + (i + 1).ToString());

						if (0 == skill_Id)
						{
							continue;
						}

						tData2 = GameDataRepository.Inst.GetSkillTableData(skill_Id);
						if (tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Character의 skill_id_" + (i + 1).ToString() + "의 " + skill_Id.ToString() + "가 없습니다.");
						}
					}
					count++;
				}
			}
		}

		private void VerifySkillEffectToSkill()
		{
			int[] ids = GetInt(Application.dataPath + "/Datas/Table_Skill.txt", 0, false);

			int count = TextLine + 1;

			foreach (int id in ids)
			{
				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetSkillTableData(id);

				if (tData == null)
				{
					Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번의 Skill");
					count++;
				}
				else
				{
					// effect_id_1 is required, so zero is reported as well as an unknown id;
					// effect_id_2 is checked only once effect 1 resolves, and zero there means
					// none.
					int effect_Id_1 = tData.GetValueInt(SkillTableKey.effect_id + "_1");
					Fensanix.ANewGDR.AData tData2 = GameDataRepository.Inst.GetSkillEffectTableData(effect_Id_1);
					if (effect_Id_1 == 0)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Skill의 "
							+ " effect_id_1가 없습니다.");
						count++;
					} else if (tData2 == null)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Skill의 "
							+ " effect_id_1의 " + effect_Id_1.ToString() + "가 없습니다.");
						count++;
					}
					else
					{
						int effect_Id_2 = tData.GetValueInt(SkillTableKey.effect_id + "_2");

						tData2 = GameDataRepository.Inst.GetSkillEffectTableData(effect_Id_2);
						if (effect_Id_2 != 0 && tData2 == null)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Skill의 "
								+ " effect_id_2의 " + effect_Id_2.ToString() + "가 없습니다.");
						}
						count++;
					}
				}
			}
		}

		private void VerifyResourceToCharacter()
		{
			int[] ids = GetInt(Application.dataPath + "/Datas/Table_Character.txt", 0, false);
			// Columns 4 and 5 hold the resource folder and prefab name; all three reads stop at
			// the same blank line, so index i in each array is the same row.
			string[] pathes = GetString(Application.dataPath + "/Datas/Table_Character.txt", 4);
			string[] names = GetString(Application.dataPath + "/Datas/Table_Character.txt", 5);

			int count = TextLine + 1;

			for (int i = 0; i < ids.Length; ++i)
			{
				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetCharacterTableData(ids[i]);

				if (tData == null)
				{
					Debug.LogError(count.ToString() + "항의 ID: " + ids[i].ToString() + "번의 Character");
					count++;
				}
				else
				{
					// For folder Characters/Hero and name Hero01 this builds
					// Assets/Resources/Characters/Hero/Hero01.prefab.
					string path = "Assets/Resources/" + pathes[i] + "/" + names[i] + ".prefab";

					Object KeepPrefab = Resources.LoadAssetAtPath<Object>(path);

					if (KeepPrefab == null)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + ids[i].ToString() + "번 Character의 Path: " + path.ToString() + "의 Resources가 없습니다.");
					}
					count++;
				}
			}
		}

		private void VerifyResourceToDevilTrigger()
		{
			int[] ids = GetInt(Application.dataPath + "/Datas/Table_DevilTrigger.txt", 0, false);
			// Columns 1, 2 and 3 hold the prefab name, its folder and the voice clip path.
			string[] names = GetString(Application.dataPath + "/Datas/Table_DevilTrigger.txt",1);
			string[] path = GetString(Application.dataPath + "/Datas/Table_DevilTrigger.txt",2);
			string[] voicepaths = GetString(Application.dataPath + "/Datas/Table_DevilTrigger.txt",3);

			int count = TextLine + 1;

			for (int i = 0; i < ids.Length; ++i)
			{
				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetDevilTriggerTableData(ids[i]);

				if (tData == null)
				{
					Debug.LogError(count.ToString() + "항의 ID: " + ids[i].ToString() + "번의 Character");
					count++;
				}
				else
				{
					// The full path overwrites the local array slot, which is not read again for
					// other rows.
					path[i] = "Assets/Resources/" + path[i] + "/" + names[i] + ".prefab";

					Object KeepPrefab = Resources.LoadAssetAtPath<Object>(path[i]);

					if (KeepPrefab == null)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + ids[i].ToString() + "번 Character의 Path: " + path[i].ToString() + "의 Resources가 없습니다.");
					}
					
					// The voice column is used as a path under Assets/Resources with .wav appended
					// and no name joined.
					voicepaths[i] = "Assets/Resources/" + voicepaths[i] + ".wav";
					
					KeepPrefab = Resources.LoadAssetAtPath<Object>(voicepaths[i]);
					
					if (KeepPrefab == null)
					{
						Debug.LogError(count.ToString() + "항의 ID: " + ids[i].ToString() + "번 Character의 Path: " + voicepaths[i].ToString() + "의 ResourcesVoice가 없습니다.");
					}
					count++;
				}
			}
		}


		private void VerifyCharacterToAISkill()
		{
			int[] ids = GetInt(Application.dataPath + "/Datas/Table_Character.txt", 0 , false);

			int count = TextLine + 1;

			foreach (int id in ids)
			{
				Fensanix.ANewGDR.AData tData = GameDataRepository.Inst.GetCharacterTableData(id);

				if (tData == null)
				{
					Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번의 Character");
					count++;
				}
				else
				{
					// An ai id of zero means the character has no AI; it still advances the
					// counter but raises no error.
					int aiId = tData.GetValueInt(CharacterTableKey.ai);

					Fensanix.ANewGDR.AData tData2 = GameDataRepository.Inst.GetMonsterAITableData(aiId);

					if (tData2 == null)
					{
						if (aiId != 0)
						{
							Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번의 Character " + aiId.ToString() + "번의 CharacterAI");
						}

						count++;
					}
					else
					{
						// For each slot n whose skill_condition_type_n on the AI row is nonzero,
						// the character's skill_id_n must name an existing skill whose use_type is
						// 1. With condition types 2, 0, 1 and three slots, skill_id_1 and
						// skill_id_3 are checked.
						for (int i = 0; i < AISkilSlot; ++i)
						{
							int skillCondType = tData2.GetValueInt("skill_condition_type_" + (i + 1).ToString());

							if (skillCondType == 0)
							{
								continue;
							}

							int skill_id = tData.GetValueInt(CharacterTableKey.skill_id + "_" + (i + 1).ToString());
	  
							Fensanix.ANewGDR.AData tData3 = GameDataRepository.Inst.GetSkillTableData(skill_id);
							if (skill_id == 0 || tData3 == null )
							{
								Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Character의 skill_id_" + (i + 1).ToString() + "의 " + skill_id.ToString() + "가 없습니다.");
							}
							else
							{
								if(id == 29)
								{
									Debug.Log(tData3.GetValueInt(SkillTableKey.use_type));
								}


								if (tData3.GetValueInt(SkillTableKey.use_type) != 1)
								{
									Debug.LogError(count.ToString() + "항의 ID: " + id.ToString() + "번 Character의 skill_id_" + (i + 1).ToString() + " AI Skill이 Active가 아닙니다. ");
								}
							}
						}

						count++;
					}
				}
			}
		}

		/// <summary>
		/// Passes every table index from GameDataRepository.Inst.TableIndex to its CheckSpaceBar.
		/// </summary>
		private void VerifySpace()
		{
			foreach (int id in GameDataRepository.Inst.TableIndex)
			{
				GameDataRepository.Inst.CheckSpaceBar(id);
			}
		}
	}
}
