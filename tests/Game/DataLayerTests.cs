/*
 * Loads the shipped tables once per test process through GameData.Load, then checks the string
 * table's language switch and chat-ban list, the repository's typed row lookups, and its loader's
 * error paths. GameData.Load returns at once when GameDataRepository.Inst already exists, so
 * Prerequisites and Other keep the results of the first load in the process.
 */
using System;
using Torvaria;
using Xunit;

namespace Tests.Game
{
    // The game's start-up loading and its lookups, on the tables that ship with it.
    public class DataLayerTests
    {
        public DataLayerTests() { GameData.Load(); }

        [Fact]
        public void StartUpLoadingRunsOnTheShippedTables()
        {
            Assert.True(GameData.Prerequisites);
            Assert.True(GameData.Other);
            Assert.False(GameDataRepository.Inst.LoadOther());          // loaded once
            Assert.Equal("확인", StringTable.Get("$$Confirm"));
            // The string table is a shared singleton, so the finally puts Korean back; otherwise
            // later tests would read English strings.
            StringTable.Inst.SetLanguage(StringTable.StringLanguage.Englash);
            try { Assert.Equal("OK", StringTable.Get("$$Confirm")); Assert.Equal("OK", StringTable.Inst.GetPatchString("$$Confirm")); }
            finally { StringTable.Inst.SetLanguage(StringTable.StringLanguage.Korean); }
            Assert.Equal("확인", StringTable.Inst.GetPatchString("$$Confirm"));      // the patch strings follow the language
            Assert.True(StringTable.Inst.IsBanChattingList("you fuck"));
        }

        [Fact]
        public void LookupsGiveTheRowsTypedValues()
        {
            var hero = GameDataRepository.Inst.GetCharacterTableData(101);
            Assert.Equal("Hero_Leon", hero.GetValue(CharacterTableKey.prefab_name));
            Assert.Equal(1, hero.GetValueInt(CharacterTableKey.class_type));
            Assert.Equal(0.05f, hero.GetValueSingle(CharacterTableKey.cri));
            // ids made of several columns
            Assert.Equal(5, GameDataRepository.Inst.GetItemLevelTableData(0, 1, 1, 2).GetValueInt("RES_PHYSICAL"));
            Assert.Equal(102001, GameDataRepository.Inst.GetServantSlotTableData(101, 2).GetValueInt(ServantSlotTableKey.item1_id));
            Assert.Equal(140, GameDataRepository.Inst.GetStageTableData(2).GetValueInt("gold"));
        }

        [Fact]
        public void MissingRowsAndMalformedTablesTakeTheLoadersErrorPaths()
        {
            // An id or slot absent from its table gives null, not an exception.
            Assert.Null(GameDataRepository.Inst.GetCharacterTableData(999999));
            Assert.Null(GameDataRepository.Inst.GetServantSlotTableData(101, 99));
            // The header names two columns, id and name, with an int id.
            const string head = "int\tstr\n0\t\ncomment\nid\tname\n";
            // A data row with three fields against the two named columns fails with a plain
            // Exception.
            Assert.Throws<Exception>(() => GameDataRepository.LoadCustomTable(head + "1\tA\textra\n", true, false));
            // An "x" in the int id column fails with a FormatException.
            Assert.Throws<FormatException>(() => GameDataRepository.LoadCustomTable(head + "x\tA\n", true, false));
        }
    }
}
