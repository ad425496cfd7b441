/*
 * Loads the game's data tables through ANewGDR into per-table handles and serves typed lookups
 * over them from a singleton set in Awake. Awake loads the item-level, contents-info and VIP
 * tables. LoadPrerequisites and then LoadOther load the rest, and the loadAll flag stops both once
 * LoadOther finishes. Several loaders also build derived indexes: soul stones by servant,
 * item-level names and grade-up items by composite string keys, rarity and HP bar rows in sorted
 * order, scenario scenes by group, and stage-level rows by stage and group inside
 * LevelTableManager. Each nested handle pairs a table with a row class whose static column map is
 * set on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

using AData = Fensanix.ANewGDR.AData;
using AHandle = Fensanix.ANewGDR.AHandle;

using ScenarioSceneDataKey = Torvaria.ScenarioSceneDataKey;
using StageLevelTableKey = Torvaria.StageLevelTableKey;
using ItemLevelTableKey = Torvaria.ItemLevelTableKey;
using ItemTableKey = Torvaria.ItemTableKey;
using ItemTable = Torvaria.ItemTable;
using ServantRarityTableKey = Torvaria.ServantRarityTableKey;
using HPBarTableKey = Torvaria.HPBarTableKey;
using ItemLevelNameTableKey = Torvaria.ItemLevelNameTableKey;
using GradeUpItemTableKey = Torvaria.GradeUpItemTableKey;

namespace Torvaria
{
    /// <summary>
    /// Derives from ABDR. The Awake method, the gameObject reference, the OnVerify override and the
    /// int-indexed LoadTable, GetTable and GetData used by the custom-table wrappers all come
    /// through that base chain.
    /// </summary>
    public class GameDataRepository : ABDR
    {
        /// <summary>
        /// Set only by the first instance whose Awake runs. Every static accessor below reads it,
        /// so calling one of them before that Awake dereferences null.
        /// </summary>
        static GameDataRepository instGDR = null;
        public static GameDataRepository Inst { get { return instGDR; } }

        public bool displayLoading = false;
        /// <summary>
        /// Each handle field is the key ANewGDR uses for one table. The same instance must be
        /// passed to LoadTable and later to GetData or GetTable. These fields are not reassigned in
        /// this class, apart from the hAttends slots filled in LoadAttendTable.
        /// </summary>
        private HandleMamanAI hMamanAI = new HandleMamanAI();
        private HandleCharacter hCharacter = new HandleCharacter();
        private HandleHPBar hHPBar = new HandleHPBar();
        private HandleBaseParam hBaseParam = new HandleBaseParam();
        private HandleDevilTrigger hDevilTrigger = new HandleDevilTrigger();
        private HandleDevilParam hDevilParam = new HandleDevilParam();
        private HandleSkill hSkill = new HandleSkill();
        private HandleSkillTrigger hSkillTrigger = new HandleSkillTrigger();
        private HandleSkillEffect hSkillEffect = new HandleSkillEffect();
        private HandleAbnormalState hAbnormalState = new HandleAbnormalState();
        private HandleAI hAI = new HandleAI();
        private HandleLevel hLevel = new HandleLevel();
        private HandleLevelParam hLevelParam = new HandleLevelParam();
        private HandleCutScene hCutScene = new HandleCutScene();
        private HandleScenarioScene hScenarioScene = new HandleScenarioScene();

        /// <summary>
        /// Soul-stone item rows keyed by servant_id, filled by LoadItemTable. Only the first row
        /// met for a servant is kept, because later ones are skipped.
        /// </summary>
        private Dictionary<int, AData> itemTable2 = new Dictionary<int, AData>();
        private HandleItemParam hItemParam = new HandleItemParam();
        private HandleItemUpgrade hItemUpgrade = new HandleItemUpgrade();

        private HandleStage hStage = new HandleStage();
        private HandleUD hUD = new HandleUD();
        private HandleUDGroup hUDGroup = new HandleUDGroup();
        private HandleUDType hUDType = new HandleUDType();
        private HandleCost hCost = new HandleCost();
        private HandleMonthPay hMonthPay = new HandleMonthPay();
        private HandleShop hShop = new HandleShop();
        private HandleCoinShop hCoinShop = new HandleCoinShop();        
        private HandleEventShop hEventShop = new HandleEventShop();
        /// <summary>
        /// Owns the once-stage table and the stage-level groupings. LoadStageLevelTable fills it
        /// during LoadOther, and GetOnceStageTableData and the static GetStageLevelTables overloads
        /// read from it.
        /// </summary>
        private LevelTableManager levelTableManager = new LevelTableManager();
        private HandleNormalAchieve hNormalAchieve = new HandleNormalAchieve();
        private HandleDailyAchieve hDailyAchieve = new HandleDailyAchieve();
        private HandleServantRarity hServantRarity = new HandleServantRarity();
        private HandleServantSlot hServantSlot = new HandleServantSlot();
        private HandleGradeParam hGradeParam = new HandleGradeParam();
        private HandleRarityParam hRarityParam = new HandleRarityParam();
        private HandleSealCreation hSealCreation = new HandleSealCreation();
        private HandleSystemOpen hSystemOpen = new HandleSystemOpen();
        private HandleContentsInfo hContentsInfo = new HandleContentsInfo();
        private HandleRefillCost hRefillCost = new HandleRefillCost();
        private HandleTeamLevel hTeamLevel = new HandleTeamLevel();
        private HandleGuildLevel hGuildLevel = new HandleGuildLevel();
        private HandleGuildSkill hGuildSkill = new HandleGuildSkill();
        private HandleGuildIcon hGuildIcon = new HandleGuildIcon();
        private HandleArena hArena = new HandleArena();

        public bool verify = false;
        /// <summary>
        /// Turned on only at the end of LoadOther or through SetLoadAll. While it is true,
        /// LoadPrerequisites and LoadOther both return false without loading anything.
        /// </summary>
        private bool loadAll = false;

        public GameDataRepository()
            : base()
        {
        }

        /// <summary>
        /// The static handle getters go through instGDR, so Awake must have run first. They hand
        /// out the handle itself, so callers can query ANewGDR directly or pass it to GetData.
        /// </summary>
        public static AHandle GetHandleCharacter() { return instGDR.hCharacter; }
        public static AHandle GetHandleStage() { return instGDR.hStage; }
        public static AHandle GetHandleNormalAchieve() { return instGDR.hNormalAchieve; }
        public static AHandle GetHandleDailyAchieve() { return instGDR.hDailyAchieve; }
        public static AHandle GetHandleServantSlot() { return instGDR.hServantSlot; }
        public static AHandle GetHandleSealCreation() { return instGDR.hSealCreation; }
        public static AHandle GetHandleContentsInfo() { return instGDR.hContentsInfo; }
        public Hashtable GetSystemOpenTableData() { return ANewGDR.Inst.GetTable(hSystemOpen); }
        public AHandle GetSystemOpenTableHandle() { return hSystemOpen; }
        public static AHandle GetHandleCollectionBuff() { return instGDR.hCollectionBuff; }
        /// <summary>
        /// Takes a zero-based slot, unlike GetAttendData, which takes a one-based month. Index 0 is
        /// the handle loaded from Table_RollBook_01. Every slot stays null until LoadAttendTable
        /// runs in LoadOther.
        /// </summary>
        public static AHandle GetHandleAttend( int _index ) { return instGDR.hAttends[ _index ]; }

        /// <summary>
        /// The contents-info table is loaded in Awake by LoadContentsInfo, so this lookup works
        /// before either later loading stage.
        /// </summary>
        public AData GetContentsInfoTableData( int _id ) { return ANewGDR.Inst.GetData( hContentsInfo, _id ); }

        /// <summary>
        /// The refill-cost table is loaded by LoadServantTable during LoadPrerequisites.
        /// </summary>
        public AData GetRefillCostTableData(int _id) { return ANewGDR.Inst.GetData(hRefillCost, _id); }
       
        /// <summary>
        /// The guild icon, level and skill tables are loaded by LoadGuildDungeonTable during
        /// LoadOther, so these lookups depend on that stage having completed.
        /// </summary>
        public AData GetGuildIconTableData( int _id ) { return ANewGDR.Inst.GetData( hGuildIcon, _id ); }
        public Hashtable GetGuildIconTableData() { return ANewGDR.Inst.GetTable( hGuildIcon ); }
        public AHandle GetGuildIconTableHandle() { return hGuildIcon; }

        public AData GetGuildLevelTableData( int _id ) { return ANewGDR.Inst.GetData( hGuildLevel, _id ); }
        public Hashtable GetGuildLevelTableData() { return ANewGDR.Inst.GetTable( hGuildLevel ); }

        public AData GetGuildSkillTableData( int _id ) { return ANewGDR.Inst.GetData( hGuildSkill, _id ); }

        /// <summary>
        /// These item-level handles and hRandomOption are loaded in Awake through LoadItemLevel,
        /// which makes their getters usable earlier than most.
        /// </summary>
        private HandleItemLevel hItemLevel = new HandleItemLevel();
        private HandleItemLevelCost hItemLevelCost = new HandleItemLevelCost();
        private HandleItemLevelLimit hItemLevelLimit = new HandleItemLevelLimit();
        private HandleItemLevelName hItemLevelName = new HandleItemLevelName();
        private HandleItemGrade hItemGrade = new HandleItemGrade();
        private HandleGradeUpItem hGradeUpItem = new HandleGradeUpItem();
        private HandleRandomOption hRandomOption = new HandleRandomOption();
        private HandleRandomTask hRandomTask = new HandleRandomTask();
        /// <summary>
        /// hCollectionBuff is loaded with the character tables in LoadPrerequisites. hExpedition
        /// and hRandomTask are loaded by LoadRandomTask, and hPerfactClear by LoadStageTable, both
        /// in LoadOther.
        /// </summary>
        private HandleCollectionBuff hCollectionBuff = new HandleCollectionBuff();
        private HandleExpedition hExpedition = new HandleExpedition();
        private HandlePerfactClear hPerfactClear = new HandlePerfactClear();
         /// <summary>
         /// Twelve slots, one per monthly table. LoadAttendTable creates and loads each handle, and
         /// every slot is null before that.
         /// </summary>
         private HandleAttend[] hAttends = new HandleAttend[ 12 ];

        /// <summary>
        /// Builds the row key with ANewGDR.GenID from four values in this order. That matches the 4
        /// passed as the last argument when LoadItemLevel loaded this table, so the argument order
        /// must follow the table's key columns.
        /// </summary>
        public AData GetItemLevelTableData( int _CharacterType, int _ClassType, int _Lv, int _Slot ) 
        {
            return ANewGDR.Inst.GetData( hItemLevel, ANewGDR.GenID( _CharacterType, _ClassType, _Lv, _Slot ) ); 
        }

        /// <summary>
        /// Filled by LoadItemLevel from the grade-up name table and null before Awake runs. Keys
        /// are the character, class and slot values joined with Define.String.ArraySep.
        /// </summary>
        Dictionary<string, AData> itemLevelNameTableData;
        public AData GetItemLevelNameTableData( int _CharacterType, int _ClassType, int _Slot )
        {
            // Builds the key exactly as LoadItemLevel did, with character first, class second and
            // slot third. For example, 1, 2, 3 gives "1", the separator, "2", the separator, "3".
            // Indexing the Dictionary throws KeyNotFoundException when no row has that triple.
            string key = _CharacterType.ToString() + Define.String.ArraySep + _ClassType.ToString() + Define.String.ArraySep + _Slot.ToString();
            return itemLevelNameTableData[ key ];
        }

        /// <summary>
        /// Reads item_id through ItemLevelNameTableKey from the row that GetItemLevelNameTableData
        /// finds, so it throws in the same missing-key case.
        /// </summary>
        public int GetItemLevelNameItemId( int _CharacterType, int _ClassType, int _Slot )
        {
            AData _table = GetItemLevelNameTableData( _CharacterType, _ClassType, _Slot ); 
            int _id = _table.GetValueInt( ItemLevelNameTableKey.item_id );           

            return _id;
        }

        public AData GetItemLevelCostTableData( int _id )
        {
            return ANewGDR.Inst.GetData( hItemLevelCost, _id );
        }

        public AData GetItemLevelLimitTableData( int _id )
        {
            return ANewGDR.Inst.GetData( hItemLevelLimit, _id );
        }

        /// <summary>
        /// Uses the same four-part GenID shape as GetItemLevelTableData, with rank in third place.
        /// The grade table was also loaded with 1 and 4.
        /// </summary>
        public AData GetItemGradeTableData( int _CharacterType, int _ClassType, int _Rank, int _Slot ) 
        {
            return ANewGDR.Inst.GetData( hItemGrade, ANewGDR.GenID( _CharacterType, _ClassType, _Rank, _Slot ) ); 
        }

        Dictionary<string, AData> gradeUpItemTableData;
        public AData GetGradeUpItemData( int _Slot, int _Rank )
        {
            // The key is slot, then rank, joined with the separator, matching the order
            // LoadItemLevel used. A pair that has no row makes the Dictionary indexer throw
            // KeyNotFoundException.
            string key = _Slot.ToString() + Define.String.ArraySep + _Rank.ToString();
            return gradeUpItemTableData[ key ];
        }        

        public AData GetRandomOptionTableData( int _id )
        {
            return ANewGDR.Inst.GetData( hRandomOption, _id );
        }

        /// <summary>
        /// _Month is one-based: month 1 reads hAttends[0], which was loaded from Table_RollBook_01.
        /// Month 0 or 13 falls outside the twelve-slot array and throws IndexOutOfRangeException.
        /// </summary>
        public AData GetAttendData( int _Month,  int _id )
        {
            return ANewGDR.Inst.GetData( hAttends[ _Month - 1 ], _id );
        }

        public AData GetPerfactClearData( int _id ) { return ANewGDR.Inst.GetData( hPerfactClear, _id ); }

        public AData GetRandomTaskData( int _id ) { return ANewGDR.Inst.GetData( hRandomTask, _id ); }

        /// <summary>
        /// The expedition handle, whole table and single rows all refer to the table LoadRandomTask
        /// loads during LoadOther.
        /// </summary>
        public AHandle GetExpedtionHandle() { return hExpedition; }
        public Hashtable GetExpedtionData() { return ANewGDR.Inst.GetTable( hExpedition ); }
        public AData GetExpedtionData( int _id ) { return ANewGDR.Inst.GetData( hExpedition, _id ); }
        
        private HandleVip hVip = new HandleVip();
        private HandleVipPackage hVipPackage = new HandleVipPackage(); 

        /// <summary>
        /// Both VIP tables are loaded in Awake by LoadContentsInfo, so these accessors work before
        /// LoadPrerequisites.
        /// </summary>
        public Hashtable GetVipTableData() { return ANewGDR.Inst.GetTable( hVip ); }
        public AData GetVipTableData( int _id ) { return ANewGDR.Inst.GetData( hVip, _id ); }
        public AHandle GetVipTableHandle() { return hVip; }

        public AData GetVipPackageTableData( int _id ) { return ANewGDR.Inst.GetData( hVipPackage, _id ); }

        /// <summary>
        /// Delegates to LevelTableManager, which owns the once-stage handle. That table is loaded
        /// only when LoadStageLevelTable runs in LoadOther.
        /// </summary>
        public AData GetOnceStageTableData(int _id)
        {
            return levelTableManager.GetOnceStageData( _id );
        }

        /// <summary>
        /// Collects the character rows listed in one once-stage row, in slot order. The character
        /// IDs are read from up to thirty numbered columns. It also needs the character table that
        /// LoadPrerequisites loads.
        /// </summary>
        public ArrayList GetOnceStageCharacterList( int _stageID )
        {
            AData _stateData = GetOnceStageTableData( _stageID );

            ArrayList _characterDataList = new ArrayList();

            for ( int i = 1 ; i <= 30; ++i )
            {
                // The column name is OnceStageSpawner.key_cid, the separator, and a two-digit
                // index from 01 to 30, produced by ToString("00").
                int _characterID = _stateData.GetValueInt( OnceStageSpawner.key_cid + Define.String.ArraySep + i.ToString( "00" ) );

                // The scan stops at the first slot holding 0, so any filled slots after it are
                // never read. For example, IDs 101, 205, 0, 300 give two rows.
                if ( _characterID == 0 )
                    break;

                AData _characterData = GameDataRepository.Inst.GetCharacterTableData( _characterID );
                _characterDataList.Add( _characterData );
            }

            return _characterDataList;
        }

        /// <summary>
        /// The cutscene table is loaded right after the scene table in LoadScenarioSceneTable.
        /// </summary>
        public AHandle GetCutsceneHandle() { return hCutScene; }
        public Hashtable GetCutsceneTableData() { return ANewGDR.Inst.GetTable( hCutScene ); }
        public AData GetCutsceneTableData( int _id ) { return ANewGDR.Inst.GetData( hCutScene, _id ); }

        /// <summary>
        /// Runs from Awake. Loads the item-level tables, then builds two string-keyed dictionaries
        /// so callers can find rows by column values instead of by row ID. Both dictionaries are
        /// replaced with new ones on every call.
        /// </summary>
        private void LoadItemLevel()
        {
            // The trailing 1 and 4 match the four values GetItemLevelTableData and
            // GetItemGradeTableData pass to GenID. The other tables here are loaded without those
            // arguments and looked up by a single int.
            ANewGDR.Inst.LoadTable( hItemLevel, "Datas/Table_ItemLevel", 1, 4 );
            ANewGDR.Inst.LoadTable( hItemGrade, "Datas/Table_ItemLevelGrade", 1, 4 );
            ANewGDR.Inst.LoadTable( hItemLevelCost, "Datas/Table_ItemLevelCost" );
            ANewGDR.Inst.LoadTable( hItemLevelLimit, "Datas/Table_ItemLevelLimit" );
            ANewGDR.Inst.LoadTable( hItemLevelName, "Datas/Table_ItemGrade_Up_name" );
            ANewGDR.Inst.LoadTable( hGradeUpItem, "Datas/Table_itemGrade_Up" );

            ANewGDR.Inst.LoadTable( hRandomOption, "Datas/Table_RandomOption" );
            
            // dictionary setting

            itemLevelNameTableData = new Dictionary<string, AData>();

            // Visits every row of the name table by its string key and reads character, class and
            // slot through the ItemLevelTableKey column names. The name table must therefore
            // contain columns under those names.
            foreach ( DictionaryEntry _tableData in ANewGDR.Inst.GetTable( hItemLevelName ) )
            {
                AData _data = ANewGDR.Inst.GetData( hItemLevelName, (string)_tableData.Key );

                int _character = _data.GetValueInt( ItemLevelTableKey.character_type );
                int _class = _data.GetValueInt( ItemLevelTableKey.class_type );
                int _slot = _data.GetValueInt( ItemLevelTableKey.slot );

                // Dictionary.Add throws ArgumentException if two rows share a character, class and
                // slot triple. The exception escapes Awake, and LoadContentsInfo is then never
                // reached.
                string key = _character.ToString() + Define.String.ArraySep + _class.ToString() + Define.String.ArraySep + _slot.ToString();          

                itemLevelNameTableData.Add( key, _data );
            }

            gradeUpItemTableData = new Dictionary<string, AData>();

            // Same indexing pass for grade-up items, keyed by slot then rank. A repeated pair also
            // makes Add throw.
            foreach ( DictionaryEntry _tableData in ANewGDR.Inst.GetTable( hGradeUpItem ) )
            {
                AData _data = ANewGDR.Inst.GetData( hGradeUpItem, (string)_tableData.Key );

                int _slot = _data.GetValueInt( GradeUpItemTableKey.slot );
                int _rank = _data.GetValueInt( GradeUpItemTableKey.rank );

                string key = _slot.ToString() + Define.String.ArraySep + _rank.ToString();                

                gradeUpItemTableData.Add( key, _data );
            }
        }

        /// <summary>
        /// Runs in LoadOther and loads the random task table and the expedition table read by the
        /// GetExpedtion accessors.
        /// </summary>
        private void LoadRandomTask()
        {
            ANewGDR.Inst.LoadTable( hRandomTask, "Datas/Table_RandomTask" );
            ANewGDR.Inst.LoadTable( hExpedition, "Datas/Table_TreasureHunt" );
        }

        /// <summary>
        /// Servant rarity rows in ascending monster_lv order. SetServantRarityTypePerLevel builds
        /// it and GetMobRarityTable scans it, and it is null until LoadServantTable runs.
        /// </summary>
        ArrayList sortedMobRarityDatas;

        /// <summary>
        /// Pairs each rarity row with its monster_lv and sorts the array by that level.
        /// GetMobRarityTable can then take the first row at or above a requested level. The rarity
        /// table must already be loaded, so LoadServantTable calls this right after that LoadTable.
        /// </summary>
        void SetServantRarityTypePerLevel()
        {
            ArrayList _TDList = new ArrayList();
            foreach ( DictionaryEntry t in ANewGDR.Inst.GetTable( hServantRarity ) )
            {
                AData _td = ANewGDR.Inst.GetData(hServantRarity, (string)t.Key);
                _TDList.Add(new SortedMobRarityData(_td.GetValueInt(ServantRarityTableKey.monster_lv), _td));
            }

            SortedMobRarityData[] _array = ( SortedMobRarityData[] ) _TDList.ToArray( typeof( SortedMobRarityData ) );
            // The comparer returns 1 when x has the higher level and -1 otherwise, which sorts
            // lower levels first.
            Array.Sort( _array, delegate ( SortedMobRarityData x, SortedMobRarityData y )
            { return x.level > y.level ? 1 : -1; } );
            
            sortedMobRarityDatas = new ArrayList( _array );
        }

        /// <summary>
        /// Part of LoadPrerequisites, after the character tables. Besides the servant tables it
        /// also loads the system-open and refill-cost tables, so their getters depend on this
        /// stage.
        /// </summary>
        private void LoadServantTable()
        {
            ANewGDR.Inst.LoadTable( hSystemOpen, "Datas/Table_SystemOpen" );
            ANewGDR.Inst.LoadTable( hRefillCost, "Datas/Table_RefillCost" );
            ANewGDR.Inst.LoadTable( hServantRarity, "Datas/Table_ServantRarity" );
            // Must follow the rarity LoadTable on the line above, because it reads that table's
            // rows.
            SetServantRarityTypePerLevel();
            // The trailing 1 and 2 here, and the 2 for the slot table below, match the two values
            // their getters pass to GenID.
            ANewGDR.Inst.LoadTable( hGradeParam, "Datas/Table_GradeParameter", 1, 2 );
            ANewGDR.Inst.LoadTable( hServantSlot, "Datas/Table_ServantSlot", 2 );
            ANewGDR.Inst.LoadTable( hRarityParam, "Datas/Table_RarityParameter", 1, 2 );            
            ANewGDR.Inst.LoadTable( hSealCreation, "Datas/Table_SealCreation" );
        }

        /// <summary>
        /// Direct lookup by row ID, separate from the level-sorted copy that GetMobRarityTable
        /// uses.
        /// </summary>
        public AData GetServantRarityTableData(int _id)
        {
            return ANewGDR.Inst.GetData(hServantRarity, _id);
        }

        /// <summary>
        /// Returns the first row, in ascending monster_lv order, whose level is at least _lv. With
        /// levels 10, 20 and 30, _lv 15 or 20 gives the 20 row, and _lv 31 matches nothing and
        /// throws with the level in the message. Before LoadServantTable runs, the list is null and
        /// the foreach throws.
        /// </summary>
        public AData GetMobRarityTable(int _lv)
        {
            foreach (SortedMobRarityData _mrt in sortedMobRarityDatas)
            {
                if (_mrt.level >= _lv)
                    return _mrt.td;
            }
            throw new Exception("level: " + _lv);
        }

        /// <summary>
        /// Two-part GenID key of character, then grade. GetServantSlotTableData and
        /// GetRarityParamTableData use the same shape with their own second value.
        /// </summary>
        public AData GetGradeParamTableData(int _charaterId, int _grade)
        {
            return ANewGDR.Inst.GetData(hGradeParam, ANewGDR.GenID(_charaterId, _grade));
        }

        public AData GetServantSlotTableData( int _charaterId , int _rarityId )
        {
            return ANewGDR.Inst.GetData( hServantSlot , ANewGDR.GenID( _charaterId , _rarityId ) );
        }

        public AData GetRarityParamTableData( int _charaterId , int _grade )
        {
            return ANewGDR.Inst.GetData( hRarityParam , ANewGDR.GenID( _charaterId , _grade ) );
        }

        public AData GetServantSealCreationTableData(int _id)
        {
            return ANewGDR.Inst.GetData(hSealCreation, _id);
        }

        /// <summary>
        /// Returns the soul-stone row for a servant from the index that LoadItemTable built. Throws
        /// KeyNotFoundException when the item table has no soul stone for that servant or has not
        /// yet been loaded.
        /// </summary>
        public AData GetServantStone(int _servantID)
        {
            return itemTable2[ _servantID ];
        }

        /// <summary>
        /// Both achievement tables are loaded by LoadAchievementTable during LoadPrerequisites.
        /// </summary>
        public AData GetDailyAchievementTableData( int _id ) { return ANewGDR.Inst.GetData( hDailyAchieve , _id ); }
        public AData GetNormalAchievementTableData( int _id ) { return ANewGDR.Inst.GetData( hNormalAchieve , _id ); }

        /// <summary>
        /// Maps a boxed int group_id to an ArrayList of scene rows in the order the table was
        /// iterated. SetSSTableWithGroupID rebuilds it, and GetScenarioSceneTable hands out this
        /// same object, not a copy.
        /// </summary>
        Hashtable senarioSceneTableWithGroupID = new Hashtable();

        /// <summary>
        /// Returns null for an unknown group: a missing Hashtable key yields null, and the as cast
        /// keeps it null.
        /// </summary>
        public ArrayList GetSenarioSceneTableWithGroupID( int _GroupID )
        {
            return senarioSceneTableWithGroupID[ _GroupID ] as ArrayList;
        }

        public Hashtable GetScenarioSceneTable()
        {
            return senarioSceneTableWithGroupID;
        }

        /// <summary>
        /// Truncates the HP toward zero, then returns the ID of the first row, in ascending ID
        /// order, whose HP_BAR_MAX is at least that value. If no row qualifies, it returns the last
        /// row's ID. Because rows are ordered by ID and not by maximum, the maxima must rise with
        /// ID for the bands to work.
        /// </summary>
        public int GetHPGradation( float _hp )
        {
            // Example: with rows 1 (max 100) and 2 (max 500), 250.7 becomes 250 and returns 2, and
            // 800 also returns 2 through the fallback.
            int _rangeMatchedHp = (int)_hp;

            foreach ( AData _p in sortedHPBarDatas )
            {
                if ( _rangeMatchedHp <= _p.GetValueInt( HPBarTableKey.HP_BAR_MAX ) )
                    return _p.GetValueInt( HPBarTableKey.ID );
            }

            // If the HP bar table is empty, this index is -1 and the array access throws.
            return sortedHPBarDatas[ sortedHPBarDatas.Length - 1 ].GetValueInt( HPBarTableKey.ID );
        }

        /// <summary>
        /// HP bar rows sorted by ascending ID, set by LoadHPBarTable and scanned by GetHPGradation.
        /// </summary>
        AData[] sortedHPBarDatas;

        /// <summary>
        /// Loads the HP bar table, then copies its rows out of the Hashtable, whose enumeration
        /// order is undefined, into an array sorted by ID. GetHPGradation can then walk the bands
        /// in a fixed order.
        /// </summary>
        private void LoadHPBarTable()
        {
            ANewGDR.Inst.LoadTable( hHPBar, "Datas/Table_HPbar" );

            ArrayList _TDList = new ArrayList();
            foreach ( DictionaryEntry t in ANewGDR.Inst.GetTable( hHPBar ) )
            {
                AData _td = ANewGDR.Inst.GetData( hHPBar, (string)t.Key );
                _TDList.Add( _td );
            }
            
            // ToArray with typeof(AData) produces a typed array, which Array.Sort can order with
            // the delegate below.
            sortedHPBarDatas = ( AData[] ) _TDList.ToArray( typeof( AData ) );
            Array.Sort( sortedHPBarDatas, delegate( AData x, AData y )
            { return x.GetValueInt( HPBarTableKey.ID ) > y.GetValueInt( HPBarTableKey.ID ) ? 1 : -1; } );
        }

        /// <summary>
        /// First step of LoadPrerequisites. Loads the character, parameter, devil and
        /// collection-buff tables, then finishes with the HP bar table and its sorted copy.
        /// </summary>
        private void LoadCharacterTable()
        {
            ANewGDR.Inst.LoadTable( hCharacter, "Datas/Table_Character" );

            ANewGDR.Inst.LoadTable( hBaseParam, "Datas/Table_BaseParameter" );

            ANewGDR.Inst.LoadTable( hDevilTrigger, "Datas/Table_DevilTrigger" );

            ANewGDR.Inst.LoadTable( hDevilParam, "Datas/Table_DevilParameter" );
            
            ANewGDR.Inst.LoadTable( hCollectionBuff, "Datas/Table_CollectionBuff" );
        
            // Runs after the other character tables, but it reads only the HP bar table.
            LoadHPBarTable();
        }

        private HandleItem hItem = new HandleItem();

        public static AHandle GetHandleItem() { return instGDR.hItem; }

        /// <summary>
        /// Runs first in LoadOther. After loading the item table, it records soul-stone rows in
        /// itemTable2 keyed by servant_id. The item parameter and upgrade tables are loaded
        /// afterwards.
        /// </summary>
        private void LoadItemTable()
        {
            ANewGDR.Inst.LoadTable( hItem, "Datas/Table_Item" );

            foreach ( DictionaryEntry _td in ANewGDR.Inst.GetTable( hItem ) )
            {
                AData _data = ANewGDR.Inst.GetData( hItem, (string)_td.Key );

                // The raw int in the type column is cast to ItemTable.ItemType, and rows of any
                // type other than SoulStone are skipped.
                ItemTable.ItemType _type = (ItemTable.ItemType)_data.GetValueInt( ItemTableKey.type );

                if ( _type != ItemTable.ItemType.SoulStone )
                    continue;

                int _servantID =  _data.GetValueInt( ItemTableKey.servant_id );

                // Keeps the first row for each servant and skips later ones. A second call to this
                // method therefore adds nothing that is already present.
                if ( itemTable2.ContainsKey( _servantID ) )
                    continue;

                itemTable2.Add( _servantID, _data );
            }

            ANewGDR.Inst.LoadTable( hItemParam, "Datas/Table_ItemParameter" );

            ANewGDR.Inst.LoadTable( hItemUpgrade, "Datas/Table_ItemUpgrade" );
        }

        /// <summary>
        /// Runs in LoadOther and loads the stage, arena and hPerfactClear tables plus the three hUD
        /// tables read by the GetUD accessors.
        /// </summary>
        private void LoadStageTable()
        {
            ANewGDR.Inst.LoadTable( hStage, "Datas/Table_StageStatus" );

            ANewGDR.Inst.LoadTable( hArena, "Datas/Table_Arena" );

            ANewGDR.Inst.LoadTable( hPerfactClear, "Datas/Table_PerfectClear" );

            ANewGDR.Inst.LoadTable( hUD, "Datas/Table_UnlimitedDungeon" );
            ANewGDR.Inst.LoadTable( hUDGroup, "Datas/Table_UDgroupInfo" );
            ANewGDR.Inst.LoadTable( hUDType, "Datas/Table_UDtypeInfo" );
        }

        /// <summary>
        /// Loads the skill, effect, trigger and abnormal-state tables behind the GetSkill
        /// accessors. No derived index is built from them.
        /// </summary>
        private void LoadSkillTable()
        {
            ANewGDR.Inst.LoadTable( hSkill, "Datas/Table_Skill" );

            ANewGDR.Inst.LoadTable( hSkillEffect, "Datas/Table_SkillEffect" );

            ANewGDR.Inst.LoadTable( hSkillTrigger, "Datas/Table_SkillTrigger" );

            ANewGDR.Inst.LoadTable( hAbnormalState, "Datas/Table_AbnormalState" );
        }

        /// <summary>
        /// Loads the two AI tables. Single monster AI rows are read by ID, while the hMamanAI table
        /// is handed out whole.
        /// </summary>
        private void LoadMonsterAITable()
        {
            ANewGDR.Inst.LoadTable( hAI, "Datas/Table_Ai_Monster" );
            ANewGDR.Inst.LoadTable( hMamanAI, "Datas/Table_Ai_Maman" );
        }

        /// <summary>
        /// Loads the level, team level and level-parameter tables during LoadOther.
        /// </summary>
        private void LoadLevelTable()
        {
            ANewGDR.Inst.LoadTable( hLevel, "Datas/Table_Level" );

            ANewGDR.Inst.LoadTable( hTeamLevel, "Datas/Table_TeamLevel" );

            // The 3 matches the three values, character, class and level, that
            // GetLevelParamTableData passes to GenID.
            ANewGDR.Inst.LoadTable( hLevelParam, "Datas/Table_LevelParameter", 3 );
        }
        /// <summary>
        /// Groups the scenario scene rows by group_id. A group may hold several rows, which
        /// GetScenarioSceneTableData tells apart by char_id.
        /// </summary>
        void SetSSTableWithGroupID()
        {
            // Cleared first so that a reload starts from empty lists instead of appending to the
            // old ones.
            senarioSceneTableWithGroupID.Clear();

            foreach ( DictionaryEntry _td in ANewGDR.Inst.GetTable( hScenarioScene ) )
            {
                AData _data = ANewGDR.Inst.GetData( hScenarioScene, _td.Key as string );
                int _goupID = _data.GetValueInt( ScenarioSceneDataKey.group_id );

                // The first row of a group creates a new list, and every later row with the same
                // group_id is appended to it.
                if ( senarioSceneTableWithGroupID.Contains( _goupID ) )
                {
                    ArrayList _sceneDatas = senarioSceneTableWithGroupID[ _goupID ] as ArrayList;
                    _sceneDatas.Add( _data );
                }
                else
                {
                    ArrayList _newSceneDataList = new ArrayList();
                    _newSceneDataList.Add( _data );

                    senarioSceneTableWithGroupID.Add( _goupID, _newSceneDataList );
                }
            }
        }

        /// <summary>
        /// The group index is built right after the scene table loads, because
        /// SetSSTableWithGroupID reads that table. The cutscene table does not depend on it and is
        /// loaded last.
        /// </summary>
        private void LoadScenarioSceneTable()
        {
            ANewGDR.Inst.LoadTable( hScenarioScene, "Datas/Table_Scene" );

            SetSSTableWithGroupID();
            

            ANewGDR.Inst.LoadTable( hCutScene, "Datas/Table_Cutscene" );
        }

        /// <summary>
        /// Loads the shop, coin shop and event shop tables. Shop and event shop rows are read
        /// singly, and the coin shop table is handed out whole.
        /// </summary>
        private void LoadShopTable()
        {
            ANewGDR.Inst.LoadTable( hShop, "Datas/Table_Shop" );
            ANewGDR.Inst.LoadTable( hCoinShop, "Datas/Table_CoinShop" );
            ANewGDR.Inst.LoadTable( hEventShop , "Datas/Table_EventShop" );
        }
        
        private void LoadScenarioTable()
        {
            LoadScenarioSceneTable();
        }

        /// <summary>
        /// The cost table is indexed by the int value of CostTable.ID in GetCostTableData.
        /// </summary>
        private void LoadCostTable()
        {
            ANewGDR.Inst.LoadTable( hCost, "Datas/Table_CostTotal" );
        }

        private void LoadMonthPay()
        {
            ANewGDR.Inst.LoadTable( hMonthPay, "Datas/Table_DailyBox" );
        }

        /// <summary>
        /// Part of LoadPrerequisites; loads the cost table and the DailyBox table behind
        /// GetMonthPayTableData.
        /// </summary>
        private void LoadGlobalTable()
        {
            LoadCostTable();
            LoadMonthPay();
        }

        /// <summary>
        /// Part of LoadPrerequisites; loads the normal and daily achievement tables.
        /// </summary>
        private void LoadAchievementTable()
        {
            ANewGDR.Inst.LoadTable( hNormalAchieve , "Datas/Table_Normal_Achievement" );
            ANewGDR.Inst.LoadTable( hDailyAchieve , "Datas/Table_Daily_Achievement" );
        }

        /// <summary>
        /// Indexes five stage-level tables that are loaded without IDs and read back by sequential
        /// string IDs. Rows are grouped twice: by stage and group into an ADataInfo that lists
        /// their row IDs, and by stage into the distinct ADataInfo objects for that stage. Each
        /// ADataInfo subclass reaches its source table through a static handle, so there is one
        /// subclass per table. The class also owns the once-stage table.
        /// </summary>
        private class LevelTableManager
        {
            private HandleLevelTable h1_20 = new HandleLevelTable();
            private HandleLevelTable h21_40 = new HandleLevelTable();
            private HandleLevelTable h41_60 = new HandleLevelTable();
            private HandleLevelTable hDailyContents = new HandleLevelTable();
            private HandleLevelTable hBonusContents = new HandleLevelTable();


            /// <summary>
            /// Holds the string row IDs of one stage-and-group pair in table order. GetData
            /// resolves an ID through whichever handle the concrete subclass returns.
            /// </summary>
            public abstract class ADataInfo
            {
                public ArrayList list = new ArrayList();
                public abstract AHandle GetHandle();
                /// <summary>
                /// Works only after LevelTableManager.LoadTable has set the subclass's static
                /// handle; before that, GetHandle returns null.
                /// </summary>
                public AData GetData( string _id ) { return ANewGDR.Inst.GetData( GetHandle(), _id ); }
            }

            private class DI1_20 : ADataInfo
            {
                /// <summary>
                /// Static, so every DI1_20 instance shares it. It is assigned in
                /// LevelTableManager.LoadTable and is null until then.
                /// </summary>
                public static AHandle handle;
                public override AHandle GetHandle() { return handle; }
            }

            /// <summary>
            /// Same arrangement bound to h21_40, so groups built from that table resolve their rows
            /// there.
            /// </summary>
            private class DI21_40 : ADataInfo
            {
                public static AHandle handle;
                public override AHandle GetHandle() { return handle; }
            }

            /// <summary>
            /// Same arrangement bound to h41_60.
            /// </summary>
            private class DI41_60 : ADataInfo
            {
                public static AHandle handle;
                public override AHandle GetHandle() { return handle; }
            }

            /// <summary>
            /// Same arrangement bound to hDailyContents.
            /// </summary>
            private class DIDC : ADataInfo
            {
                public static AHandle handle;
                public override AHandle GetHandle() { return handle; }
            }

            /// <summary>
            /// Same arrangement bound to hBonusContents.
            /// </summary>
            private class DIBC : ADataInfo
            {
                public static AHandle handle;
                public override AHandle GetHandle() { return handle; }
            }

            /// <summary>
            /// Keyed by GenID of the stage_id text and the group_id text; each value is the
            /// ADataInfo for that pair.
            /// </summary>
            private Hashtable levelTable = new Hashtable();
            /// <summary>
            /// Keyed by the stage_id text. Each value is an ArrayList of the distinct ADataInfo
            /// objects for that stage, in the order they were first met across the five tables.
            /// </summary>
            private Hashtable levelTablePerStageID = new Hashtable();

            public LevelTableManager()
            {
            }

            /// <summary>
            /// Converts the int stage with ToString so the key can match the column text used at
            /// load time. It matches only when the table holds the stage in plain int form. Unknown
            /// pairs return null.
            /// </summary>
            public ADataInfo GetLevelData( int _stageID, string _groupID )
            {
				return levelTable[ ANewGDR.GenID( _stageID.ToString(), _groupID ) ] as ADataInfo;
            }

            /// <summary>
            /// Only the string overload indexes the table; the int overload converts with ToString.
            /// A stage with no rows returns null.
            /// </summary>
            public ArrayList GetLevelDataPerStage( int _stageID )
            {
                return GetLevelDataPerStage( _stageID.ToString() );
            }
            public ArrayList GetLevelDataPerStage( string _stageID )
            {
                return levelTablePerStageID[ _stageID ] as ArrayList;
            }

            /// <summary>
            /// Factory used by the grouping pass so that each new group gets the ADataInfo subclass
            /// bound to the table being read.
            /// </summary>
            delegate ADataInfo CreateFunc();

            ADataInfo CreateDI1_20()
            {
                return new DI1_20();
            }

            ADataInfo CreateDI21_40()
            {
                return new DI21_40();
            }

            ADataInfo CreateDI41_60()
            {
                return new DI41_60();
            }

            ADataInfo CreateDIDC()
            {
                return new DIDC();
            }

            ADataInfo CreateDIBC()
            {
                return new DIBC();
            }

            /// <summary>
            /// Groups one table's rows by stage and group, and records each group under its stage.
            /// </summary>
            void LoadTable( AHandle _h, CreateFunc _Create )
            {
                Hashtable _table = ANewGDR.Inst.GetTable( _h );

                // Expects the table to hold rows under the IDs "1" through "Count" with no gaps,
                // and reads them in that order.
                for ( int i = 1; i <= _table.Count; ++i )
                {                    
                    string id = i.ToString();

                    AData _data = ANewGDR.Inst.GetData( _h, id );

                    string _stageID = _data.GetValue( StageLevelTableKey.stage_id );

                    // Stage and group pairs must be unique across the five tables. Rows from a
                    // later table with an existing pair would be appended to an info that resolves
                    // IDs through the earlier table's handle.
                    string _listKey = ANewGDR.GenID( _stageID, _data.GetValue( StageLevelTableKey.group_id ) );

                    // Example: rows 1 and 2 with stage 7, group A, and row 3 with stage 7, group
                    // B, produce two infos. One holds 1 and 2, the other holds 3, and both are
                    // listed under stage 7.
                    ADataInfo _info = levelTable[ _listKey ] as ADataInfo;

                    if ( _info == null )
                    {
                        _info = _Create();
                        levelTable.Add( _listKey, _info );
                    }

                    _info.list.Add( id );

                    // Each stage's list is created the first time one of its rows is met.
                    ArrayList _levelDataPerStage = levelTablePerStageID[ _stageID ] as ArrayList;
                    
                    if ( _levelDataPerStage == null )
                    {
                        levelTablePerStageID.Add( _stageID, _levelDataPerStage = new ArrayList() );
                    }

                    // Contains compares references, so each ADataInfo appears once per stage
                    // however many rows it holds.
                    if ( !_levelDataPerStage.Contains( _info ) )
                        _levelDataPerStage.Add( _info );
                }
            }

            /// <summary>
            /// Once-stage rows are read by int ID through GetOnceStageData, separately from the
            /// grouped stage-level tables.
            /// </summary>
            private HandleOnceStage hOnceStage = new HandleOnceStage();
            public AData GetOnceStageData( int _id ) { return ANewGDR.Inst.GetData( hOnceStage, _id ); }

            /// <summary>
            /// Loads the once-stage table and the five stage-level tables, binds each DI subclass
            /// to its handle, then groups the rows of each table.
            /// </summary>
            public void LoadTable()
            {
                ANewGDR.Inst.LoadTable( hOnceStage, "Datas/Table_OnceStages" );

                ANewGDR.Inst.LoadTableNoID( h1_20, "Datas/Table_001_020" );
                ANewGDR.Inst.LoadTableNoID( h21_40, "Datas/Table_021_040" );
                ANewGDR.Inst.LoadTableNoID( h41_60, "Datas/Table_041_060" );
                ANewGDR.Inst.LoadTableNoID( hDailyContents, "Datas/Table_DailyContents" );
                ANewGDR.Inst.LoadTableNoID( hBonusContents, "Datas/Table_BonusContents" );

                // These bindings must be in place before any caller reads a group's rows through
                // ADataInfo.GetData.
                DI1_20.handle = h1_20;
                DI21_40.handle = h21_40;
                DI41_60.handle = h41_60;
                DIDC.handle = hDailyContents;
                DIBC.handle = hBonusContents;

                // Saves the UseCache setting, turns it off for the grouping reads, and restores
                // the saved value afterwards, so the caller's setting is kept.
                bool _useSave = ANewGDR.UseCache;
                ANewGDR.UseCache = false;

                // Empties the pair index before rebuilding it from all five tables.
                levelTable.Clear();
                LoadTable( h1_20, CreateDI1_20 );
                LoadTable( h21_40, CreateDI21_40 );
                LoadTable( h41_60, CreateDI41_60 );
                LoadTable( hDailyContents, CreateDIDC );
                LoadTable( hBonusContents, CreateDIBC );

                ANewGDR.UseCache = _useSave;
            }

            /// <summary>
            /// Shared by all five stage-level handles. Its row class's static column map is
            /// overwritten on each load and ends up as the last table's, so the five tables must
            /// share one column layout.
            /// </summary>
            private class HandleLevelTable : AHandle
            {
                public override void OnSet( Dictionary<string, int> _column ) { LevelTableData.column = _column; }
                public override AData CreateData( string[] _fields ) { return new LevelTableData( _fields ); }

                private class LevelTableData : AData
                {
                    public static Dictionary<string, int> column;
                    public LevelTableData( string[] _fields ) : base( _fields ) { }
                    protected override int GetColumn( string _key ) { return GameDataRepository.LevelTableManager.HandleLevelTable.LevelTableData.column[ _key ]; }
                }
            }

            /// <summary>
            /// Same handle pattern for the once-stage table; the character ID columns read by
            /// GetOnceStageCharacterList resolve through this map.
            /// </summary>
            private class HandleOnceStage : AHandle
            {
                public override void OnSet( Dictionary<string, int> _column ) { OnceStageData.column = _column; }
                public override AData CreateData( string[] _fields ) { return new OnceStageData( _fields ); }

                private class OnceStageData : AData
                {
                    public static Dictionary<string, int> column;
                    public OnceStageData( string[] _fields ) : base( _fields ) { }
                    protected override int GetColumn( string _key ) { return GameDataRepository.LevelTableManager.HandleOnceStage.OnceStageData.column[ _key ]; }
                }
            }
        }


        /// <summary>
        /// Casts the CostTable.ID enum to int and uses that value as the row ID.
        /// </summary>
        public AData GetCostTableData( CostTable.ID _id ) { return ANewGDR.Inst.GetData( hCost, (int)_id ); }

        /// <summary>
        /// The DailyBox table is only ever read at row 1.
        /// </summary>
        public AData GetMonthPayTableData() { return ANewGDR.Inst.GetData( hMonthPay, 1 ); }


        /// <summary>
        /// The arena table is loaded by LoadStageTable during LoadOther and is handed out whole
        /// along with its handle.
        /// </summary>
        public Hashtable GetArenaTableData() { return ANewGDR.Inst.GetTable( hArena ); }
        public AHandle GetArenaTableHanle() { return hArena; }
        
        /// <summary>
        /// This guild point handle and the two guild attendance handles below are loaded by
        /// LoadGuildDungeonTable during LoadOther. Only whole tables and handles are exposed for
        /// them.
        /// </summary>
        private HandleGuildPoint hGuildPoint = new HandleGuildPoint();

        public Hashtable GetGuildActivePointTableData() { return ANewGDR.Inst.GetTable( hGuildPoint ); }
        public AHandle GetGuildActivePointTableHanle() { return hGuildPoint; }

        private HandleGuildAttend hGuildAttend = new HandleGuildAttend();

        public Hashtable GetGuildAttendTableData() { return ANewGDR.Inst.GetTable( hGuildAttend ); }
        public AHandle GetGuildAttendTableHanle() { return hGuildAttend; }

        private HandleGuildMemberAttend hGuildMemberAttend = new HandleGuildMemberAttend();

        public Hashtable GetGuildMemberAttendTableData() { return ANewGDR.Inst.GetTable( hGuildMemberAttend ); }
        public AHandle GetGuildMemberAttendTableHanle() { return hGuildMemberAttend; }

        /// 핸들의 테이블에서 한 줄 (개발 도구가 GetHandleCharacter() 와 함께 쓴다)
        public AData GetData(AHandle _h, string _id) { return ANewGDR.Inst.GetData(_h, _id); }
        /// <summary>
        /// Character rows come from LoadCharacterTable in LoadPrerequisites.
        /// GetOnceStageCharacterList relies on this lookup.
        /// </summary>
        public AData GetCharacterTableData(int _id) { return ANewGDR.Inst.GetData(hCharacter, _id); }
        public Hashtable GetCharacterTable()
        {
            return ANewGDR.Inst.GetTable( hCharacter );
        }
        /// <summary>
        /// The base parameter table is loaded alongside the characters in LoadCharacterTable.
        /// </summary>
        public AData GetBaseParamTableData(int _id) { return ANewGDR.Inst.GetData(hBaseParam, _id); }
        
       
        /// <summary>
        /// The item table is loaded at the start of LoadOther, together with the parameter and
        /// upgrade tables read by the next two getters.
        /// </summary>
        public AData GetItemTableData(int _id) { return ANewGDR.Inst.GetData(hItem, _id); }
        public Hashtable GetItemTable() { return ANewGDR.Inst.GetTable( hItem ); }

        public AData GetItemParamTableData(int _id) { return ANewGDR.Inst.GetData(hItemParam, _id); }
        public AData GetItemUpgardeTableData(int _id) { return ANewGDR.Inst.GetData(hItemUpgrade, _id); }

        /// <summary>
        /// Stage rows and the three hUD tables below are loaded by LoadStageTable.
        /// </summary>
        public AData GetStageTableData(int _id) { return ANewGDR.Inst.GetData(hStage, _id); }

        public AData GetUDTableData(int _id) { return ANewGDR.Inst.GetData(hUD, _id); }
        public AData GetUDGroupTableData(int _id) { return ANewGDR.Inst.GetData(hUDGroup, _id); }
        public AData GetUDTypeTableData(int _id) { return ANewGDR.Inst.GetData(hUDType, _id); }

        public AData GetDevilTriggerTableData(int _id) { return ANewGDR.Inst.GetData(hDevilTrigger, _id); }
        public AData GetDevilParamTableData(int _id) { return ANewGDR.Inst.GetData(hDevilParam, _id); }

        public AData GetCollectionBuffTableData( int _id ) { return ANewGDR.Inst.GetData( hCollectionBuff , _id ); }

        /// <summary>
        /// The guild area table is loaded during LoadPrerequisites, earlier than the other guild
        /// tables.
        /// </summary>
        private HandleGuildArea hGuildArea = new HandleGuildArea();

        public AData GetGuildAreaTableData( int _id ) { return ANewGDR.Inst.GetData( hGuildArea , _id ); }

        public Hashtable GetGuildAreaTableData() { return ANewGDR.Inst.GetTable( hGuildArea ); }
        public AHandle GetGuildAreaTableHandle() { return hGuildArea; }

        private HandleGuildStage hGuildStage = new HandleGuildStage();

        public AData GetGuildStageTableData( int _id ) { return ANewGDR.Inst.GetData( hGuildStage , _id ); }

        /// <summary>
        /// All four skill-related getters read tables loaded by LoadSkillTable.
        /// </summary>
        public AData GetSkillTableData(int _id) { return ANewGDR.Inst.GetData(hSkill, _id); }
        public AData GetSkillTriggerData(int _id) { return ANewGDR.Inst.GetData(hSkillTrigger, _id); }
        public AData GetSkillEffectTableData(int _id) { return ANewGDR.Inst.GetData(hSkillEffect, _id); }
        public AData GetSkillAbnormalStateTableData(int _id) { return ANewGDR.Inst.GetData(hAbnormalState, _id); }

        /// <summary>
        /// Monster AI rows are read by ID, while the hMamanAI table is only handed out whole or
        /// through its handle.
        /// </summary>
        public AData GetMonsterAITableData(int _id) { return ANewGDR.Inst.GetData(hAI, _id); }
        public Hashtable GetMamanAITableData() { return ANewGDR.Inst.GetTable(hMamanAI); }
        public AHandle GetMamanAITableHandle() { return hMamanAI; }
       
        /// <summary>
        /// Shop and event shop rows are read singly, and the coin shop is handed out as its whole
        /// table.
        /// </summary>
        public AData GetShopTableData( int _id ) { return ANewGDR.Inst.GetData( hShop , _id ); }
        public AData GetEventShopTableData( int _id ) { return ANewGDR.Inst.GetData( hEventShop , _id ); }
        public Hashtable GetCoinShopTableData() { return ANewGDR.Inst.GetTable( hCoinShop ); }
        public AHandle GetCoinShopTableHandle() { return hCoinShop; }

        public AData GetLevelTableData(int _id) { return ANewGDR.Inst.GetData(hLevel, _id); }
        public AData GetTeamLevelTableData(int _id) { return ANewGDR.Inst.GetData(hTeamLevel, _id); }
        /// <summary>
        /// Three-part key of character, class and level, matching the 3 passed when LoadLevelTable
        /// loaded this table.
        /// </summary>
        public AData GetLevelParamTableData(int _character, int _class, int _lv)
        {
            return ANewGDR.Inst.GetData(hLevelParam, ANewGDR.GenID(_character, _class, _lv));
        }

        /// <summary>
        /// Finds the scene row for a group and character. If the group has no entry,
        /// Util.CheckCondition receives a false condition before the list is used.
        /// </summary>
        public AData GetScenarioSceneTableData( int _groupID, int _char_id )
        {
            ArrayList _tableData = senarioSceneTableWithGroupID[ _groupID ] as ArrayList;

            Util.CheckCondition( _tableData != null, "Invalid group ID: " + _groupID );

            // A group with a single row returns that row whatever _char_id is.
            if ( _tableData.Count == 1 )
                return _tableData[ 0 ] as AData;

            // Otherwise the first row whose char_id equals _char_id is returned, and no match
            // throws with both values in the message. For example, if group 4 holds rows for chars
            // 1 and 2, asking for 2 returns the second row and asking for 3 throws.
            foreach ( AData _data in _tableData )
            {
                int _charID = _data.GetValueInt( ScenarioSceneDataKey.char_id );

                if ( _charID == _char_id )
                {
                    return _data;
                }
            }

            throw new Exception( "GetScenarioSceneTableData() - " + _groupID + ", " + _char_id );
        }

        /// <summary>
        /// Exposed through TableIndex as the same list object, not a copy.
        /// </summary>
        private ArrayList tableIndex = new ArrayList();
        public ArrayList TableIndex { get { return tableIndex; } }
        /// <summary>
        /// The three custom-table wrappers forward to the base class's table methods on the
        /// singleton. Arguments pass through unchanged, and the base class's int result is returned
        /// as-is.
        /// </summary>
        public static int LoadCustomTable(string _text, bool _useDefaultValue, bool _noID)
        {
            return instGDR.LoadTable(_text, _useDefaultValue, _noID);
        }
        public static Hashtable GetCustomInnerTable(int _index)
        {
            return instGDR.GetTable(_index);
        }
        /// <summary>
        /// Boxes the int ID as object to select the base GetData overload that takes an index and
        /// an object ID.
        /// </summary>
        public static TableData GetCustomTableData(int _index, int _id)
        {
            return instGDR.GetData(_index, (object)_id);
        }

        /// <summary>
        /// Returns the rows of one stage-and-group, resolved in table order through the group's
        /// bound handle.
        /// </summary>
        public static ArrayList GetStageLevelTables(int _stageID, string _groupID)
        {
            LevelTableManager.ADataInfo _list = instGDR.levelTableManager.GetLevelData( _stageID, _groupID );
            return GetStageLevelTables( _list );
        }

        /// <summary>
        /// Resolves each stored row ID through the info's own handle, keeping the order in which
        /// the grouping pass added them.
        /// </summary>
        static ArrayList GetStageLevelTables( LevelTableManager.ADataInfo _di )
        {
            ArrayList _tables = new ArrayList();

            foreach ( string _id in _di.list )
            {
                _tables.Add( _di.GetData( _id ) );
            }

            return _tables;
        }

        /// <summary>
        /// Returns one inner list of rows for each distinct group of the stage, in first-seen
        /// order.
        /// </summary>
        public static ArrayList GetStageLevelTables( int _stageID )
        {
            ArrayList _tables = new ArrayList();

            ArrayList _differentList = instGDR.levelTableManager.GetLevelDataPerStage( _stageID );

            // A stage with no rows returns null rather than an empty list.
            if ( _differentList == null )
                return null;

            foreach ( LevelTableManager.ADataInfo _di in _differentList )
            {
                _tables.Add( GetStageLevelTables( _di ) );
            }

            return _tables;
        }

        /// <summary>
        /// Returns _target unless its replace_stage_id is non-zero. In that case it returns the row
        /// at the same _index in the replacement stage and group.
        /// </summary>
        public static AData CheckStageLevelTable(int _index, AData _target)
        {
            int _repStageID = _target.GetValueInt( StageLevelTableKey.replace_stage_id );

            // A replace_stage_id of 0 means the row has no replacement.
            if ( _repStageID == 0 )
                return _target;

            string _repGroup = _target.GetValue( StageLevelTableKey.replace_group_id );

            ArrayList _data = GetStageLevelTables( _repStageID, _repGroup );

            // Example: _index 2 with replacement stage 12, group B, returns the third row of that
            // group. _index must be inside that group's list, or the ArrayList indexer throws
            // ArgumentOutOfRangeException.
            return _data[ _index ] as AData;
        }

        #region table file list
        /// <summary>
        /// Every handle below follows one pattern. OnSet stores the column name-to-index map in the
        /// nested row class's static field, and CreateData wraps one row's split fields. GetColumn
        /// then resolves a key name through that map and throws KeyNotFoundException for an unknown
        /// column. Because the map is static, one map serves every row of that type.
        /// </summary>
        private class HandleMamanAI : AHandle
        {
            public override void OnSet(Dictionary<string, int> _column) { Data.column = _column; }
            public override AData CreateData(string[] _fields) { return new Data(_fields); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		/// <summary>
		/// Loaded first in LoadCharacterTable. Its rows back GetCharacterTableData,
		/// GetCharacterTable and the static GetHandleCharacter.
		/// </summary>
		private class HandleCharacter : AHandle
		{
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
				public Data( string[] _fields ) : base( _fields ) { }
				protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }
				
		/// <summary>
		/// Its rows are copied into sortedHPBarDatas after loading, and HP_BAR_MAX and ID resolve
		/// through this map during the band scan.
		/// </summary>
		private class HandleHPBar : AHandle
		{
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

		private class HandleBaseParam : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { BaseParamData.column = _column; }
            public override AData CreateData(string[] _fields) { return new BaseParamData(_fields); }
            private class BaseParamData : AData
            {
                public static Dictionary<string, int> column;
                public BaseParamData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		private class HandleDevilTrigger : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { DevilTriggerData.column = _column; }
            public override AData CreateData(string[] _fields) { return new DevilTriggerData(_fields); }
            private class DevilTriggerData : AData
            {
                public static Dictionary<string, int> column;
                public DevilTriggerData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleDevilParam : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { DevilParamData.column = _column; }
            public override AData CreateData(string[] _fields) { return new DevilParamData(_fields); }
            private class DevilParamData : AData
            {
                public static Dictionary<string, int> column;
                public DevilParamData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleSkill : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { SkillData.column = _column; }
            public override AData CreateData(string[] _fields) { return new SkillData(_fields); }
            private class SkillData : AData
            {
                public static Dictionary<string, int> column;
                public SkillData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		private class HandleSkillTrigger : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { SkillTriggerData.column = _column; }
            public override AData CreateData(string[] _fields) { return new SkillTriggerData(_fields); }
            private class SkillTriggerData : AData
            {
                public static Dictionary<string, int> column;
                public SkillTriggerData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleSkillEffect : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { SkillEffectData.column = _column; }
            public override AData CreateData(string[] _fields) { return new SkillEffectData(_fields); }
            private class SkillEffectData : AData
            {
                public static Dictionary<string, int> column;
                public SkillEffectData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		private class HandleAbnormalState : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { AbnormalStateData.column = _column; }
            public override AData CreateData(string[] _fields) { return new AbnormalStateData(_fields); }
            private class AbnormalStateData : AData
            {
                public static Dictionary<string, int> column;
                public AbnormalStateData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleAI : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { AIData.column = _column; }
            public override AData CreateData(string[] _fields) { return new AIData(_fields); }
            private class AIData : AData
            {
                public static Dictionary<string, int> column;
                public AIData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		private class HandleLevel : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { LevelData.column = _column; }
            public override AData CreateData(string[] _fields) { return new LevelData(_fields); }
            private class LevelData : AData
            {
                public static Dictionary<string, int> column;
                public LevelData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleLevelParam : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { LevelParamData.column = _column; }
            public override AData CreateData(string[] _fields) { return new LevelParamData(_fields); }
            private class LevelParamData : AData
            {
                public static Dictionary<string, int> column;
                public LevelParamData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleCutScene : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { CutSceneData.column = _column; }
            public override AData CreateData(string[] _fields) { return new CutSceneData(_fields); }
            private class CutSceneData : AData
            {
                public static Dictionary<string, int> column;
                public CutSceneData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		/// <summary>
		/// Its rows are regrouped by group_id in SetSSTableWithGroupID, and group_id and char_id
		/// resolve through this map.
		/// </summary>
		private class HandleScenarioScene : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { ScenarioSceneData.column = _column; }
            public override AData CreateData(string[] _fields) { return new ScenarioSceneData(_fields); }
            private class ScenarioSceneData : AData
            {
                public static Dictionary<string, int> column;
                public ScenarioSceneData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		/// <summary>
		/// Its rows feed the soul-stone index in LoadItemTable through the type and servant_id
		/// columns.
		/// </summary>
		private class HandleItem : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { ItemData.column = _column; }
            public override AData CreateData(string[] _fields) { return new ItemData(_fields); }
            private class ItemData : AData
            {
                public static Dictionary<string, int> column;
                public ItemData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleItemParam : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { ItemParamData.column = _column; }
            public override AData CreateData(string[] _fields) { return new ItemParamData(_fields); }
            private class ItemParamData : AData
            {
                public static Dictionary<string, int> column;
                public ItemParamData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleItemUpgrade : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { ItemUpgradeData.column = _column; }
            public override AData CreateData(string[] _fields) { return new ItemUpgradeData(_fields); }
            private class ItemUpgradeData : AData
            {
                public static Dictionary<string, int> column;
                public ItemUpgradeData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		/// <summary>
		/// Loaded by LoadStageTable and read by int ID through GetStageTableData and the static
		/// GetHandleStage.
		/// </summary>
		private class HandleStage : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { StageData.column = _column; }
            public override AData CreateData(string[] _fields) { return new StageData(_fields); }
            private class StageData : AData
            {
                public static Dictionary<string, int> column;
                public StageData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleUD : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { UDData.column = _column; }
            public override AData CreateData(string[] _fields) { return new UDData(_fields); }
            private class UDData : AData
            {
                public static Dictionary<string, int> column;
                public UDData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleUDGroup : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { UDGroupData.column = _column; }
            public override AData CreateData(string[] _fields) { return new UDGroupData(_fields); }
            private class UDGroupData : AData
            {
                public static Dictionary<string, int> column;
                public UDGroupData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleUDType : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { UDTypeData.column = _column; }
            public override AData CreateData(string[] _fields) { return new UDTypeData(_fields); }
            private class UDTypeData : AData
            {
                public static Dictionary<string, int> column;
                public UDTypeData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleCost : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { CostData.column = _column; }
            public override AData CreateData(string[] _fields) { return new CostData(_fields); }
            private class CostData : AData
            {
                public static Dictionary<string, int> column;
                public CostData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleMonthPay : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { MonthPayData.column = _column; }
            public override AData CreateData(string[] _fields) { return new MonthPayData(_fields); }
            private class MonthPayData : AData
            {
                public static Dictionary<string, int> column;
                public MonthPayData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		private class HandleShop : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { Data.column = _column; }
            public override AData CreateData(string[] _fields) { return new Data(_fields); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
        private class HandleCoinShop : AHandle
        {
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

		private class HandleEventShop : AHandle
		{
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }

                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }
		
		private class HandleNormalAchieve : AHandle
        {
            public override void OnSet(Dictionary<string, int> _column) { NormalAchieveData.column = _column; }
            public override AData CreateData(string[] _fields) { return new NormalAchieveData(_fields); }

            private class NormalAchieveData : AData
            {
                public static Dictionary<string, int> column;
                public NormalAchieveData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

        private class HandleDailyAchieve : AHandle
        {
            public override void OnSet(Dictionary<string, int> _column) { DailyAchieveData.column = _column; }
            public override AData CreateData(string[] _fields) { return new DailyAchieveData(_fields); }


            private class DailyAchieveData : AData
            {
                public static Dictionary<string, int> column;
                public DailyAchieveData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }
		
		/// <summary>
		/// monster_lv is read through this map when SetServantRarityTypePerLevel sorts the rows.
		/// </summary>
		private class HandleServantRarity : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { Data.column = _column; }
            public override AData CreateData(string[] _fields) { return new Data(_fields); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
		}

		/// <summary>
		/// Loaded with a trailing 2 in LoadServantTable and read with a two-part GenID key of
		/// character and rarity.
		/// </summary>
		private class HandleServantSlot : AHandle
		{
            public override void OnSet( Dictionary<string , int> _column ) { ServantSlotData.column = _column; }
            public override AData CreateData( string[] _fields ) { return new ServantSlotData( _fields ); }
            private class ServantSlotData : AData
            {
                public static Dictionary<string , int> column;
                public ServantSlotData( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}

        private class HandleGradeParam : AHandle
		{
            public override void OnSet( Dictionary<string , int> _column ) { GradeParamData.column = _column; }
            public override AData CreateData( string[] _fields ) { return new GradeParamData( _fields ); }
            private class GradeParamData : AData
            {
                public static Dictionary<string , int> column;
                public GradeParamData( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}

		private class HandleRarityParam : AHandle
		{
            public override void OnSet( Dictionary<string , int> _column ) { RarityParamData.column = _column; }
            public override AData CreateData( string[] _fields ) { return new RarityParamData( _fields ); }
            private class RarityParamData : AData
            {
                public static Dictionary<string , int> column;
                public RarityParamData( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}

		private class HandleSealCreation : AHandle
		{
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}
		        
        private class HandleSystemOpen : AHandle
        {
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleContentsInfo : AHandle
        {
            public override void OnSet( Dictionary<string, int> _column ) { ContentsInfoData.column = _column; }
            public override AData CreateData( string[] _fields ) { return new ContentsInfoData( _fields ); }
            private class ContentsInfoData : AData
            {
                public static Dictionary<string, int> column;
                public ContentsInfoData( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleRefillCost : AHandle
        {
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

		private class HandleTeamLevel : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { TeamLevelData.column = _column; }
            public override AData CreateData(string[] _fields) { return new TeamLevelData(_fields); }
            private class TeamLevelData : AData
            {
                public static Dictionary<string, int> column;
                public TeamLevelData(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

		private class HandleGuildArea : AHandle
		{
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}

        private class HandleGuildStage : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { GuildStageData.column = _column; }
            public override AData CreateData( string[] _fields ) { return new GuildStageData( _fields ); }

            private class GuildStageData : AData
            {
                public static Dictionary<string , int> column;
                public GuildStageData( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleGuildLevel : AHandle
		{
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}
		
		private class HandleGuildSkill : AHandle
		{
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}
		
        private class HandleGuildIcon : AHandle
        {
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

		private class HandleArena : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { Data.column = _column; }
            public override AData CreateData(string[] _fields) { return new Data(_fields); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data(string[] _fields) : base(_fields) { }

                protected override int GetColumn(string _key) { return column[_key]; }
            }
		}

		private class HandleGuildPoint : AHandle
		{
            public override void OnSet( Dictionary<string, int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
		}

		private class HandleGuildAttend : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { Data.column = _column; }
            public override AData CreateData(string[] _fields) { return new Data(_fields); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data(string[] _fields) : base(_fields) { }
                protected override int GetColumn(string _key) { return column[_key]; }
            }
		}

		private class HandleGuildMemberAttend : AHandle
		{
            public override void OnSet(Dictionary<string, int> _column) { Data.column = _column; }
            public override AData CreateData(string[] _fields) { return new Data(_fields); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data(string[] _fields) : base(_fields) { }

                protected override int GetColumn(string _key) { return column[_key]; }
            }
        }

        private class HandleItemLevel : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleItemLevelCost : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleItemLevelLimit : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        /// <summary>
        /// LoadItemLevel reads character_type, class_type and slot from these rows through
        /// ItemLevelTableKey names, and item_id through ItemLevelNameTableKey.
        /// </summary>
        private class HandleItemLevelName : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleItemGrade : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        /// <summary>
        /// slot and rank resolve through this map when LoadItemLevel builds gradeUpItemTableData.
        /// </summary>
        private class HandleGradeUpItem : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleRandomOption : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string , int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleRandomTask : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleCollectionBuff : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }
            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleExpedition : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }

                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandlePerfactClear : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        /// <summary>
        /// All twelve monthly handles share this one static column map, so the monthly tables must
        /// share a column layout.
        /// </summary>
        private class HandleAttend: AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        /// <summary>
        /// This handle and HandleVipPackage are loaded in Awake by LoadContentsInfo.
        /// </summary>
        private class HandleVip : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }

                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }

        private class HandleVipPackage : AHandle
        {
            public override void OnSet( Dictionary<string , int> _column ) { Data.column = _column; }
            public override AData CreateData( string[] _fields ) { return new Data( _fields ); }

            private class Data : AData
            {
                public static Dictionary<string, int> column;
                public Data( string[] _fields ) : base( _fields ) { }
                protected override int GetColumn( string _key ) { return column[ _key ]; }
            }
        }
        #endregion

        // AData comparer에서 쓰는 간단한 자료구조
        class SortedMobRarityData
        {
            /// <summary>
            /// The monster_lv value, copied at construction and used as the sort key.
            /// </summary>
            public readonly int level;
            /// <summary>
            /// The rarity row that GetMobRarityTable returns.
            /// </summary>
            public readonly AData td;

            public SortedMobRarityData(int _level, AData _td)
            {
                level = _level;
                td = _td;
            }
        }

        /// <summary>
        /// First loading stage: character, servant, cost, guild area and achievement tables.
        /// Returns false without loading once loadAll is set. It does not set the flag itself, so
        /// it can run again until LoadOther completes.
        /// </summary>
        public bool LoadPrerequisites()
        {
            if (loadAll)
                return false;

            LoadCharacterTable();

            LoadServantTable();

            LoadGlobalTable();

            LoadGuildAreaTable();

            LoadAchievementTable();

            return true;
        }

        /// <summary>
        /// Second loading stage. Loads the remaining tables, builds LevelTableManager's groups and
        /// calls OnVerify. Returns false and does nothing when loadAll is already set.
        /// </summary>
        public bool LoadOther()
        {
            if (loadAll)
                return false;

            LoadItemTable();

            LoadStageTable();

            LoadSkillTable();

            LoadMonsterAITable();

            LoadLevelTable();

            LoadScenarioTable();

            LoadShopTable();

            LoadStageLevelTable();

            LoadGuildDungeonTable();

            LoadRandomTask();

            LoadAttendTable();

            OnVerify();

            // The flag is set only after every step above has returned, so an exception partway
            // leaves it false.
            loadAll = true;

            return true;
        }
        /// <summary>
        /// Sets the guard directly: true makes both loaders return false without loading, and false
        /// lets them run again.
        /// </summary>
        public void SetLoadAll( bool _IsLoadAll )
        {
            loadAll = _IsLoadAll;
        }

        private void LoadStageLevelTable()
        {
            levelTableManager.LoadTable();
        }

        /// <summary>
        /// Loads the guild tables other than the area table, including the two attendance tables
        /// behind GetGuildAttendTableData and GetGuildMemberAttendTableData.
        /// </summary>
        private void LoadGuildDungeonTable()
        {
			
            ANewGDR.Inst.LoadTable( hGuildStage, "Datas/Table_Guild_Stage" );
            ANewGDR.Inst.LoadTable( hGuildIcon, "Datas/Table_Guild_Mark" );
            ANewGDR.Inst.LoadTable( hGuildLevel, "Datas/Table_Guild_Level" );
            ANewGDR.Inst.LoadTable( hGuildSkill, "Datas/Table_Guild_Skill" );
            ANewGDR.Inst.LoadTable( hGuildPoint, "Datas/Table_Guild_Power_Point" );
            ANewGDR.Inst.LoadTable( hGuildAttend, "Datas/Table_GuildRollBook_Per");
            ANewGDR.Inst.LoadTable( hGuildMemberAttend, "Datas/Table_GuildRollBook" );
        }

        /// <summary>
        /// Creates a fresh HandleAttend for each slot and loads the monthly tables named _01 to
        /// _12, so slot i holds month i + 1.
        /// </summary>
        private void LoadAttendTable()
        {
            for ( int _i = 0; _i < hAttends.Length; ++_i )
            {
                hAttends[ _i ] = new HandleAttend();
                // ToString("00") pads the month, so slot 0 loads Table_RollBook_01 and slot 11
                // loads Table_RollBook_12.
                ANewGDR.Inst.LoadTable( hAttends[ _i ], "Datas/Table_RollBook_" + ( _i + 1 ).ToString( "00" ) );
            }
        }

        /// <summary>
        /// Only the first instance registers as instGDR and loads its tables. Any later instance
        /// returns before CheckSingleton and loads nothing.
        /// </summary>
        private void Awake()
        {
            // Returning here keeps an existing singleton's tables and indexes from being replaced.
            if ( instGDR != null )
                return;

            instGDR = this;

            NewGDR.CheckSingleton( gameObject );

            LoadItemLevel();

            LoadContentsInfo();
        }

        /// <summary>
        /// Loads the contents-info table and both VIP tables during Awake, before either loading
        /// stage.
        /// </summary>
        private void LoadContentsInfo()
        {
            ANewGDR.Inst.LoadTable( hContentsInfo, "Datas/Table_ContentsInfo" );

            ANewGDR.Inst.LoadTable( hVip, "Datas/Table_Vip" );

            ANewGDR.Inst.LoadTable( hVipPackage, "Datas/Table_VipPackage" );
        }

        /// <summary>
        /// Part of LoadPrerequisites. Loads only the guild area table; the other guild tables wait
        /// for LoadGuildDungeonTable.
        /// </summary>
        private void LoadGuildAreaTable()
        {
            ANewGDR.Inst.LoadTable( hGuildArea, "Datas/Table_Guild_Area" );
        }

        /// <summary>
        /// Called by LoadOther after every table is loaded and before loadAll is set.
        /// </summary>
        public override void OnVerify()
        {
        }

        void VerifyCharacterTable()
        {

        }

        void VerifyItemTable()
        {

        }

        void VerifySkillTable()
        {

        }

        void VerifyMonsterAITable()
        {

        }

        void VerifyScenarioSceneTable()
        {

        }
    }

}
