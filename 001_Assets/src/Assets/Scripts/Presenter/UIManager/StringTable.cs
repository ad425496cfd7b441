/*
 * Serves localized game text from a single scene-persistent instance. It reads several string
 * tables through Fensanix.ANewGDR, one nested handle per table, and keeps a separate patch-string
 * table in a local dictionary along with a list of banned chat words. Awake must run first: it
 * sets the static instance, builds the "$$" marker, selects the Korean text column and fills the
 * patch dictionary. Init then loads the handle tables once and fills allHandles, which handle-less
 * lookups search in load order. Lookups strip the marker, read the column chosen by tableKey,
 * expand #id# references and turn escaped \n into line breaks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Torvaria
{
	public partial class StringTable : Fensanix.ABDR
	{
		/// <summary>
		/// KO has the same value as Korean, so every switch below treats it as Korean. Only Korean
		/// and Englash select a text column in SetLanguage.
		/// </summary>
		public enum StringLanguage
		{
			Korean,
			KO = Korean,
			Englash,
		}

		/// <summary>
		/// Holds one banned chat word per line and is read by LoadBanChattingList, so it must be
		/// assigned before Init or LoadAll runs.
		/// </summary>
		public TextAsset BanChattingString;
		/// <summary>
		/// Parsed by Awake through LoadPatchString, so it must be assigned before the object wakes.
		/// </summary>
		public TextAsset PatchString;

		/// <summary>
		/// Index of the patch table returned by the base LoadTable, used with GetData and GetTable.
		/// It stays 0 until Awake parses PatchString.
		/// </summary>
		private int indexPatchStringTable = 0;

		// 테이블검색이 필요한 핸들을 추가하고 Init()에 Load()한다.
		private class HandleMonster : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				MonsterData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new MonsterData(_fields);
			}

			class MonsterData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public MonsterData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleMonster hMonster = new HandleMonster();

		/// <summary>
		/// Holds the general strings table, which GetStat, GetAbnormalState and GetAbilityName read
		/// directly.
		/// </summary>
		private class HandleString : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				StringData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new StringData(_fields);
			}

			class StringData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public StringData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleString hString = new HandleString();

		private class HandleItem : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				ItemData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new ItemData(_fields);
			}

			class ItemData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public ItemData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleItem hItem = new HandleItem();


		private class HandleCharacter : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				CharacterData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new CharacterData(_fields);
			}

			class CharacterData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public CharacterData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleCharacter hCharacter = new HandleCharacter();


		private class HandleStage : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				StageData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new StageData(_fields);
			}

			class StageData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public StageData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleStage hStage = new HandleStage();

		private class HandleScenario : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				ScenarioData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new ScenarioData(_fields);
			}

			class ScenarioData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public ScenarioData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleScenario hScenario = new HandleScenario();

		private class HandleContent : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				ContentData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new ContentData(_fields);
			}

			class ContentData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public ContentData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleContent hContent = new HandleContent();

		/// <summary>
		/// Both guild area and guild stage texts are read through this one handle, told apart by
		/// their key prefixes.
		/// </summary>
		private class HandleGuildDungeon : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				GuildDungeonData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new GuildDungeonData(_fields);
			}

			class GuildDungeonData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public GuildDungeonData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleGuildDungeon hGuildDungeon = new HandleGuildDungeon();

		/// <summary>
		/// Both the d and n achievement texts are read through this handle, told apart by their key
		/// prefixes.
		/// </summary>
		private class HandleArchieve : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				ArchieveData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new ArchieveData(_fields);
			}

			class ArchieveData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public ArchieveData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleArchieve hArchieve = new HandleArchieve();

		private class HandleSkill : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				SkillData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new SkillData(_fields);
			}

			class SkillData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public SkillData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleSkill hSkill = new HandleSkill();

		private class HandleTreasure : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				TreasureData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new TreasureData(_fields);
			}

			class TreasureData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public TreasureData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleTreasure hTreasure = new HandleTreasure();

		private class HandleEvent : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				EventData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new EventData(_fields);
			}

			class EventData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public EventData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleEvent hEvent = new HandleEvent();
		
		private class HandleServerName : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				ServerNameData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new ServerNameData(_fields);
			}

			class ServerNameData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public ServerNameData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleServerName hServerName = new HandleServerName();

		private class HandleChatBanList : Fensanix.ANewGDR.AHandle
		{
			public override void OnSet(Dictionary<string, int> _column)
			{
				ChatBanListData.column = _column;
			}

			public override Fensanix.ANewGDR.AData CreateData(string[] _fields)
			{
				return new ChatBanListData(_fields);
			}

			class ChatBanListData : Fensanix.ANewGDR.AData
			{
				public static Dictionary<string, int> column;
				public ChatBanListData(string[] _fields) : base(_fields) { }

				protected override int GetColumn(string _key)
				{
					return column[_key];
				}
			}
		}
		private HandleChatBanList hChatBanList = new HandleChatBanList();

		/// <summary>
		/// Stays null until Load runs. Its order is the search priority for _Contains and
		/// GetValue(id): an id found in both the Monster and String tables resolves from Monster.
		/// </summary>
		private Fensanix.ANewGDR.AHandle[] allHandles;

		/// <summary>
		/// Returns one row of the patch table by its id.
		/// </summary>
		public TableData GetPatchStringTableData(object _id)
		{
			return GetData(indexPatchStringTable, _id);
		}

		/// <summary>
		/// Returns the whole patch table. Its values are TableData rows, as LoadPatchString and
		/// LoadTable cast them.
		/// </summary>
		public Hashtable GetPatchStringTableData()
		{
			return GetTable(indexPatchStringTable);
		}

		/// <summary>
		/// Binds each handle to a resource path and loads its rows. It is called only from Init,
		/// which guards it with loadAll so the tables load once.
		/// </summary>
		private void Load()
		{
			Fensanix.ANewGDR.Inst.LoadTable(hMonster, "Datas/Table_StringMonster");
			Fensanix.ANewGDR.Inst.LoadTable(hString, "Datas/Table_StringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hItem, "Datas/Table_ItemStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hCharacter, "Datas/Table_CharacterStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hStage, "Datas/Table_StageStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hScenario, "Datas/Table_ScenarioStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hContent, "Datas/Table_ContentStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hGuildDungeon, "Datas/Table_GuildDungeonStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hArchieve, "Datas/Table_AchieveStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hSkill, "Datas/Table_SkillStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hTreasure , "Datas/Table_THStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hEvent, "Datas/Table_EventStringTable");
			Fensanix.ANewGDR.Inst.LoadTable(hServerName, "Datas/Table_ServerNameStringTable");

			// Filled after every LoadTable call, so lookups without a handle only see tables that
			// have loaded.
			allHandles = new Fensanix.ANewGDR.AHandle[] { hMonster, hString, hItem, hCharacter, hStage, hScenario, hContent,
				hGuildDungeon, hArchieve, hSkill, hTreasure, hEvent, hServerName };

			//채팅금지 단어 리스트 로드
			LoadBanChattingList();
		}

		/// <summary>
		/// Copies each patch row's key column and its current-language column into table. Awake
		/// sets tableKey before calling this, so the Korean column is read. Dictionary.Add throws
		/// ArgumentException if two rows share a key.
		/// </summary>
		private void LoadPatchString()
		{
			indexPatchStringTable = LoadTable(PatchString.text, true);

			foreach(DictionaryEntry data in GetPatchStringTableData())
			{
				TableData tData = data.Value as TableData;
				string strKey = tData.GetValue(StringTableKey.key);
				string strValue = tData.GetValue(tableKey);

				table.Add(strKey, strValue);
			}
		}

		/// <summary>
		/// Overrides the base hook and runs no checks.
		/// </summary>
		public override void OnVerify()
		{

		}

		/// <summary>
		/// Returns true as soon as any loaded table holds the id, checking them in allHandles
		/// order. It needs Init to have run.
		/// </summary>
		private bool _Contains(string _id)
		{
			foreach(var h in allHandles)
			{
				if(Fensanix.ANewGDR.Contains(h, _id))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null handle sends the lookup through every loaded table. Otherwise only the given
		/// table is read, in the column selected by tableKey.
		/// </summary>
		private static string GetValue(string _id, Fensanix.ANewGDR.AHandle _h)
		{
			if(_h == null)
			{
				return GetValue(_id);
			}
			else
			{
				return Fensanix.ANewGDR.Inst.GetData(_h, _id).GetValue(tableKey);
			}
		}

		/// <summary>
		/// Walks allHandles in order and returns the first table's value in the current language.
		/// If id is "DMG_PHYSICAL" and only the String table holds it, Monster is skipped and
		/// String supplies the text. It reads the static instance, so both Awake and Init must have
		/// run.
		/// </summary>
		private static string GetValue(string _id)
		{
			Fensanix.ANewGDR.AData ret = null;

			foreach(var h in instStringTable.allHandles)
			{
				if(!Fensanix.ANewGDR.Contains(h, _id))
				{
					continue;
				}

				ret = Fensanix.ANewGDR.Inst.GetData(h, _id);
				if(ret != null)
				{
					return ret.GetValue(tableKey);
				}
			}

			// An empty string marks "not found". ConvertWildcards and the typed helpers' fallbacks
			// test for it.
			return string.Empty;
		}

		private static string ConvertWildcards(string _id)
		{
			return ConvertWildcards(_id, null);
		}

		/// <summary>
		/// Resolves the id, then expands #id# references inside the value. Text "Hello #name#!"
		/// splits into ["Hello ", "name", "!"] and becomes "Hello " + GetValue("name") + "!".
		/// </summary>
		private static string ConvertWildcards(string _id, Fensanix.ANewGDR.AHandle _h)
		{
			string strTemp = GetValue(_id, _h);
			// A missing id returns the empty string at once, with no splitting.
			if(strTemp == string.Empty)
			{
				return strTemp;
			}

			string[] fields = strTemp.Split("#"[0]);
			string strOut = fields[0];
			for(int i = 1; i < fields.Length; ++i)
			{
				// Odd-numbered segments sit between a pair of '#' and are ids; even ones are
				// literal text. With one unmatched '#', as in "a#b", the trailing "b" is still
				// treated as an id.
				if(i % 2 > 0)
				{
					// Embedded ids are searched across all tables, not only _h, and their values
					// are not expanded again, so only one level of references is resolved.
					strOut += GetValue(fields[i]);
				}
				else
				{
					strOut += fields[i];
				}
			}

			return strOut;
		}

		/// <summary>
		/// Splits the given text on '#' and replaces each odd segment with its looked-up value,
		/// keeping literal segments in place. Unlike ConvertWildcards, _text itself is not looked
		/// up. "a#x#b" gives ["a", value of x, "b"].
		/// </summary>
		public static string[] GetFields(string _text)
		{
			string[] fields = _text.Split("#"[0]);
			string strOut = fields[0];
			for(int i = 1; i < fields.Length; ++i)
			{
				if(i % 2 > 0)
				{
					fields[i] = GetValue(fields[i]);
				}
			}

			return fields;
		}

		/// <summary>
		/// Checks through the static instance, so Awake and Init must have run.
		/// </summary>
		public static bool Contains(string _id)
		{
			return instStringTable._Contains(_id);
		}

		public static string Get(string _code)
		{
			return Get(_code, null);
		}

		/// <summary>
		/// "$$DMG_PHYSICAL" becomes the id "DMG_PHYSICAL", which is resolved, expanded and given
		/// real line breaks.
		/// </summary>
		public static string Get(string _code, Fensanix.ANewGDR.AHandle _h)
		{
			// Replace removes every "$$" in the code, not only a leading one. codes is empty until
			// Awake builds it, and string.Replace throws ArgumentException on an empty search
			// string.
			string strID = _code.Replace(instStringTable.codes, string.Empty);
			string strOut = ConvertWildcards(strID, _h);
			// Table text stores line breaks as the two characters backslash and n, and this turns
			// them into real newlines.
			return strOut.Replace("\\n", "\n");
		}

		/// <summary>
		/// Same as Get, but returns the raw value without expanding #id# references, always
		/// searching every loaded table.
		/// </summary>
		public static string GetOrg(string _code)
		{
			string strID = _code.Replace(instStringTable.codes, string.Empty);
			string strOut = GetValue(strID);
			return strOut.Replace("\\n", "\n");
		}

		/// <summary>
		/// Switches the text column for all tables at once. The handle tables read the static
		/// tableKey on each lookup, so they follow straight away. Only the patch dictionary holds
		/// copied text, so LoadTable rebuilds it.
		/// </summary>
		public void SetLanguage(StringLanguage _Language)
		{
			// Returns early when the language is unchanged, so the patch dictionary is not
			// rebuilt.
			if (language == _Language)
				return;

			switch (_Language)
			{
			case StringLanguage.Korean:
				tableKey = StringTableKey.text;
				break;
			case StringLanguage.Englash:
				tableKey = StringTableKey.text_en;
				break;
			}

			language = _Language;
			LoadTable();
		}

		/// <summary>
		/// The setter can replace the instance that Awake registered, and every static lookup then
		/// reads the new one.
		/// </summary>
		public static StringTable Inst
		{
			get{return instStringTable;}
			set{instStringTable = value;}
		}

		/// <summary>
		/// Exposes the column key currently used for text lookups.
		/// </summary>
		public static string TableKey
		{
			get{return tableKey;}
		}

		/// <summary>
		/// Tells whether text starts with the marker. "$$abc" is true; "$abc" and "a" are false,
		/// the latter because it is shorter than numCodes. A null argument throws
		/// NullReferenceException at Length.
		/// </summary>
		public static bool Convertible(string _text)
		{
			if (_text.Length < numCodes)
			{
				return false;
			}

			for(int i = 0; i < numCodes; ++i)
			{
				if(_text[i] != code)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// defaultFont is returned for English and koreanFont for Korean by GetLanguageFont.
		/// </summary>
		public UnityEngine.Font defaultFont;
		public UnityEngine.Font koreanFont;

		/// <summary>
		/// Picks the font for the instance's current language.
		/// </summary>
		public static UnityEngine.Font GetLanguageFont()
		{
			switch (StringTable.instStringTable.language)
			{
			case StringLanguage.Korean:
				return StringTable.instStringTable.koreanFont;
			case StringLanguage.Englash:
				return StringTable.instStringTable.defaultFont;
			default:
				// Neither named enum value reaches this branch; only a cast value outside the enum
				// does.
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Set by Awake. Every static method reads it, so none can be used before some instance has
		/// woken.
		/// </summary>
		private static StringTable instStringTable;

		/// <summary>
		/// Awake resets this to Korean, so a value set in the inspector does not survive startup.
		/// After that it changes only through SetLanguage.
		/// </summary>
		public StringLanguage language = StringLanguage.Korean;

		/// <summary>
		/// Set after the first Load so that repeated Init and LoadAll calls do not reload the
		/// tables.
		/// </summary>
		private bool loadAll = false;

		/// <summary>
		/// Awake repeats code numCodes times to build codes, so with these values the marker is
		/// "$$".
		/// </summary>
		private static readonly char code = '$';
		private static readonly int numCodes = 2;
		/// <summary>
		/// Static, so it applies to every lookup. It stays empty until Awake sets the Korean
		/// column.
		/// </summary>
		private static string tableKey = string.Empty;

		/// <summary>
		/// The marker that Get, GetOrg and GetPatchString strip from codes.
		/// </summary>
		private string codes = string.Empty;

		/// <summary>
		/// Maps patch keys to their text in the current language. It is filled by LoadPatchString
		/// and rebuilt by LoadTable.
		/// </summary>
		private Dictionary<string, string> table = new Dictionary<string, string>();

		//채팅금지 단어 리스트
		private List<string> banChattingList = new List<string>();

		/// <summary>
		/// Expands #id# references in the same way as ConvertWildcards, but reads only table. A
		/// missing id, or a missing embedded id, throws KeyNotFoundException instead of returning
		/// an empty string.
		/// </summary>
		private string ConvertPatchWildcards(string _id)
		{
			string[] fields = table[_id].Split("#"[0]);
			string strOut = fields[0];
			for (int i = 1; i < fields.Length; ++i)
			{
				if (i % 2 > 0)
				{
					strOut += table[fields[i]];
				}
				else
				{
					strOut += fields[i];
				}
			}

			return strOut;
		}

		/// <summary>
		/// Patch-table counterpart of Get: "$$greeting" is looked up as "greeting" in table,
		/// expanded, and given real line breaks.
		/// </summary>
		public string GetPatchString(string _code)
		{
			string strID = _code.Replace(codes, string.Empty);
			string strOut = ConvertPatchWildcards(strID);
			return strOut.Replace("\\n", "\n");
		}

		/// <summary>
		/// Init loads the handle tables if they are not loaded yet, LoadTable refreshes the patch
		/// dictionary in the current language, and the ban list is read again. Its duplicate check
		/// keeps words from repeating.
		/// </summary>
		public void LoadAll()
		{
			Init();
			LoadTable();
			LoadBanChattingList();
		}

		/// <summary>
		/// Uses the indexer rather than Add, so a repeated key overwrites the earlier row instead
		/// of throwing.
		/// </summary>
		private void LoadTable()
		{
			table.Clear();
			foreach(DictionaryEntry data in GetPatchStringTableData())
			{
				TableData tData = data.Value as TableData;
				table[tData.GetValue(StringTableKey.key)] = tData.GetValue(tableKey);
			}
		}

		private void LoadBanChattingList()
		{
			//에디터 경우 txt추출 불가능하기 때문에 스트링 읽어와서 처리
			System.IO.StringReader reader = new System.IO.StringReader(BanChattingString.text);

			string strTemp = reader.ReadLine();
			// Reading stops at the end of the text or at the first empty line, so words after a
			// blank line are not loaded.
			while (!string.IsNullOrEmpty(strTemp))
			{
				// Skips words already present, which keeps the list free of repeats when both Load
				// and LoadAll read the asset.
				if (!banChattingList.Contains(strTemp))
				{
					banChattingList.Add(strTemp);
				}
				strTemp = reader.ReadLine();
			}

			reader.Close();
		}

		/// <summary>
		/// Matches by substring with an ordinal, case-sensitive comparison: with "bad" in the list,
		/// "so bad!" returns true and "BAD" does not. Cost grows with the number of banned words.
		/// </summary>
		public bool IsBanChattingList(string _str)
		{
			for (int i = 0; i < banChattingList.Count; ++i)
			{
				if (_str.Contains(banChattingList[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns what Get resolves for a key built from the prefix, _KeyName and _Id, read only
		/// from the item table.
		/// </summary>
		public static string GetItemText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			if (_Td != null)
			{
				strText = _Td.GetValue(_KeyName);
			}

			// Get strips "$$", so the id searched is "item", the separator, the key name, the
			// separator and the number, e.g. "item" + sep + "name" + sep + "101".
			strText = StringTable.Get("$$item" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hItem);
			return strText;
		}

		/// <summary>
		/// Builds the key the same way with the "character" prefix and reads only the character
		/// table.
		/// </summary>
		public static string GetCharacterText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			if (_Td != null)
			{
				strText = _Td.GetValue(_KeyName);
			}

			strText = StringTable.Get("$$character" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hCharacter);
			return strText;
		}

		/// <summary>
		/// Builds the key the same way with the "stage" prefix and reads only the stage table.
		/// </summary>
		public static string GetStageText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			if (_Td != null)
			{
				strText = _Td.GetValue(_KeyName);
			}

			strText = StringTable.Get("$$stage" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hStage);
			return strText;
		}

		/// <summary>
		/// Scenario keys depend on how many scene rows the group has. With exactly one row the key
		/// ends with the group id. Otherwise the character id is appended, so each speaker in the
		/// group has its own text.
		/// </summary>
		public static string GetScenarioText(int _Id, int _CharId, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			ArrayList tempArray = GameDataRepository.Inst.GetSenarioSceneTableWithGroupID(_Id);
			if (tempArray.Count == 1)
			{
				strText = StringTable.Get("$$scenario" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hScenario);
			}
			else
			{
				strText = StringTable.Get("$$scenario" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString() + Define.String.ArraySep + _CharId.ToString(), Inst.hScenario);
			}

			// Falls back to the data row's own column only when lookup gave an empty string and a
			// row was passed.
			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}
			return strText;
		}

		/// <summary>
		/// Reads the content table with the "contents" prefix. The falling back to _Td applies when
		/// the result is empty.
		/// </summary>
		public static string GetContentText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$contents" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hContent);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Shares the guild dungeon table with GetGuildStageText; the "guildarea" prefix keeps
		/// their ids apart.
		/// </summary>
		public static string GetGuildAeraText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$guildarea" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hGuildDungeon);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Same as GetGuildAeraText, but with the "guildstage" prefix.
		/// </summary>
		public static string GetGuildStageText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$guildstage" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hGuildDungeon);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Shares the achievement table with GetNAchieveText, told apart by the "dachieve" prefix.
		/// </summary>
		public static string GetDAchieveText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$dachieve" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hArchieve);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Same as GetDAchieveText, but with the "nachieve" prefix.
		/// </summary>
		public static string GetNAchieveText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$nachieve" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hArchieve);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Reads the skill table with the "skill" prefix and the same empty-result fallback.
		/// </summary>
		public static string GetSkillText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$skill" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hSkill);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Reads the table behind hTreasure with the "treasurehunt" prefix.
		/// </summary>
		public static string GetExpeditionText(int _Id, string _KeyName, Fensanix.ANewGDR.AData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get("$$treasurehunt" + Define.String.ArraySep + _KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hTreasure);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Unlike the other helpers, the key carries no "$$" prefix and no fixed category: it is
		/// _KeyName, the separator and the id. The fallback row here is a TableData.
		/// </summary>
		public static string GetEventText(int _Id, string _KeyName, TableData _Td)
		{
			string strText = string.Empty;
			strText = StringTable.Get(_KeyName + Define.String.ArraySep + _Id.ToString(), Inst.hEvent);

			if (_Td != null && string.IsNullOrEmpty(strText))
			{
				strText = _Td.GetValue(_KeyName);
			}

			return strText;
		}

		/// <summary>
		/// Maps each stat index to a key in the general strings table. HIT uses the key "$$HitPer"
		/// instead of its own name, and any index not listed returns an empty string.
		/// </summary>
		public static string GetStat(Stat.Parameter.ElementIndex _Index)
		{
			string strText = string.Empty;

			if (_Index == Stat.Parameter.ElementIndex.DMG_PHYSICAL)
				strText = StringTable.Get("$$DMG_PHYSICAL", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.DMG_MAGIC)
				strText = StringTable.Get("$$DMG_MAGIC", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_PHYSICAL)
				strText = StringTable.Get("$$RES_PHYSICAL", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_MAGIC)
				strText = StringTable.Get("$$RES_MAGIC", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.HP_MAX)
				strText = StringTable.Get("$$HP_MAX", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.ATK_SPEED)
				strText = StringTable.Get("$$ATK_SPEED", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.MOVE_SPEED)
				strText = StringTable.Get("$$MOVE_SPEED", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.CRI_RATE)
				strText = StringTable.Get("$$CRI_RATE", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.CRI_DMG)
				strText = StringTable.Get("$$CRI_DMG", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_COLD)
				strText = StringTable.Get("$$RES_COLD", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_FIRE)
				strText = StringTable.Get("$$RES_FIRE", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_ELEC)
				strText = StringTable.Get("$$RES_ELEC", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_SLOW)
				strText = StringTable.Get("$$RES_SLOW", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.RES_STUN)
				strText = StringTable.Get("$$RES_STUN", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.GAUGE_UP)
				strText = StringTable.Get("$$GAUGE_UP", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.HP_RESTORE)
				strText = StringTable.Get("$$HP_RESTORE", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.PIERCE_RATE)
				strText = StringTable.Get("$$PIERCE_RATE", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.GAUGE_RESTORE)
				strText = StringTable.Get("$$GAUGE_RESTORE", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.EVASION)
				strText = StringTable.Get("$$EVASION", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.HIT)
				strText = StringTable.Get("$$HitPer", Inst.hString);
			else if (_Index == Stat.Parameter.ElementIndex.DODGE)
				strText = StringTable.Get("$$DODGE", Inst.hString);

			return strText;
		}

		/// <summary>
		/// Covers the five abnormal states; any other value throws. Stun reads the same "$$Stun"
		/// key as GetAbilityName.
		/// </summary>
		public static string GetAbnormalState(SkillTable.AbnormalStateType _type)
		{
			switch (_type)
			{
			case SkillTable.AbnormalStateType.Cold:
				return StringTable.Get("$$Cold", Inst.hString);
			case SkillTable.AbnormalStateType.ElectricShock:
				return StringTable.Get("$$ElectricShock", Inst.hString);
			case SkillTable.AbnormalStateType.Fire:
				return StringTable.Get("$$Fire", Inst.hString);
			case SkillTable.AbnormalStateType.Slow:
				return StringTable.Get("$$Slow", Inst.hString);
			case SkillTable.AbnormalStateType.Stun:
				return StringTable.Get("$$Stun", Inst.hString);
			default:
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Maps each ability to a key in the general strings table named after it. An index with no
		/// case throws.
		/// </summary>
		public static string GetAbilityName(AbilityIndex _index)
		{
			switch (_index)
			{
			case AbilityIndex.Damage:
				return StringTable.Get("$$Damage", Inst.hString);
			case AbilityIndex.RemoveCollider:
				return StringTable.Get("$$RemoveCollider", Inst.hString);
			case AbilityIndex.Healing:
				return StringTable.Get("$$Healing", Inst.hString);
			case AbilityIndex.Invincible:
				return StringTable.Get("$$Invincible", Inst.hString);
			case AbilityIndex.ChangeParameter:
				return StringTable.Get("$$ChangeParameter", Inst.hString);
			case AbilityIndex.DecreaseCoolTime:
				return StringTable.Get("$$DecreaseCoolTime", Inst.hString);
			case AbilityIndex.BloodSucking:
				return StringTable.Get("$$BloodSucking", Inst.hString);
			case AbilityIndex.Aura:
				return StringTable.Get("$$Aura", Inst.hString);
			case AbilityIndex.DecreaseDamage:
				return StringTable.Get("$$DecreaseDamage", Inst.hString);
			case AbilityIndex.EnhanceSkill:
				return StringTable.Get("$$EnhanceSkill", Inst.hString);
			case AbilityIndex.SetAbnormalState:
				return StringTable.Get("$$SetAbnormalState", Inst.hString);
			case AbilityIndex.OccurEffect:
				return StringTable.Get("$$OccurEffect", Inst.hString);
			case AbilityIndex.Provocation:
				return StringTable.Get("$$Provocation", Inst.hString);
			case AbilityIndex.ReleaseAllAbnormalStates:
				return StringTable.Get("$$ReleaseAllAbnormalStates", Inst.hString);
			case AbilityIndex.AddAggro:
				return StringTable.Get("$$AddAggro", Inst.hString);
			case AbilityIndex.MoveDisabled:
				return StringTable.Get("$$MoveDisabled", Inst.hString);
			case AbilityIndex.Paralysis:
				return StringTable.Get("$$Paralysis", Inst.hString);
			case AbilityIndex.Stun:
				return StringTable.Get("$$Stun", Inst.hString);
			case AbilityIndex.DevilTrigger:
				return StringTable.Get("$$DevilTrigger", Inst.hString);
			case AbilityIndex.Incapacitation:
				return StringTable.Get("$$Incapacitation", Inst.hString);
			case AbilityIndex.Absorb:
				return StringTable.Get("$$Absorb", Inst.hString);
			case AbilityIndex.Reflection:
				return StringTable.Get("$$Reflection", Inst.hString);
			default:
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Returns the current language's display name, written in that language for Korean; an
		/// unlisted value gives an empty string.
		/// </summary>
		public string GetLanguage()
		{
			string strLanguage = string.Empty;
			switch (language)
			{
			case StringLanguage.Englash:
				strLanguage = "Englash";
				break;
			case StringLanguage.Korean:
				strLanguage = "한국어";
				break;
			}

			return strLanguage;
		}

		/// <summary>
		/// Registers the singleton, builds the marker, selects the Korean column and then loads the
		/// patch strings. LoadPatchString must come last because it reads tableKey. The handle
		/// tables are not loaded here; they wait for Init.
		/// </summary>
		private void Awake()
		{
			Fensanix.Util.CheckCondition(instStringTable == null);
			instStringTable = this;

			NewGDR.CheckSingleton(gameObject);

			char[] chars = new char[numCodes];
			for (int i = 0; i < numCodes; ++i)
			{
				chars[i] = code;
			}

			codes = new string(chars);

			tableKey = StringTableKey.text;

			language = StringLanguage.Korean;
			// Keeps the object, and so the loaded tables, alive across Unity scene loads.
			DontDestroyOnLoad(this.gameObject);
			LoadPatchString();
		}

		/// <summary>
		/// Loads the handle tables on the first call only; later calls return at once. Lookups that
		/// search all tables need this to have run.
		/// </summary>
		public void Init()
		{
			if (loadAll == true)
				return;

			Load();
			loadAll = true;
		}
	}
}
