/*
 * Gathers the game's fixed values into nested static classes, one per kind, so callers name them
 * as Define.Value.TutorialStageID or Define.EffectPath.SpawnEffect. Most members are const, which
 * C# copies into each caller at compile time, so a changed value reaches other assemblies only
 * after they are rebuilt. Members that are static rather than const are set when their class is
 * first used, and the plain static ones, such as _BuildType, GaugeEventMax and the camera flags,
 * can also be reassigned at run time. Value also holds the stage tests, which read
 * References._GamerData.selectStageID and compare it with the stage ranges.
 */
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// The game's fixed values: tuning numbers, stage and content ids, resource paths, names of
    /// sprites, layers, tags and animations, the result codes the server answers, and separators.
    /// </summary>
    public static class Define
    {
        /// <summary>Which store the client is built for.</summary>
        public enum BuildType
        {
            /// <summary>
            /// Members take the values 0 to 3 in order, so inserting one in the middle shifts the
            /// number of every member after it.
            /// </summary>
            Google,
            GooglePlay,
            OneStore,
            AOS,
        }

        // The plain Google store build: purchases wait for the billing service's answer (through
        // GooglePurchaseResponseManager); the GooglePlay plug-in callback and OneStore stay off, and
        // "google" is the node the patcher reads the apk version from (AOS would leave it empty).
        public static BuildType _BuildType = BuildType.Google;

        /// <summary>Contents (ContentsInfo table rows) that are also party ids.</summary>
        public enum ID
        {
            /// <summary>
            /// InfiniteDungeon matches Contents.InfinityDungeon (16); WorldBoss (24) has no
            /// Contents member.
            /// </summary>
            InfiniteDungeon = 16,
            WorldBoss = 24,
        }

        public enum GuildJob
        {
            /// <summary>
            /// Only 0 is named, so any other job value cast to this enum prints as a bare number.
            /// </summary>
            General = 0,    // a plain member; the master is flagged apart (Member.IsMaster)
        }

        /// <summary>
        /// Plain numbers grouped by topic; the stage ranges here work together with the Stage
        /// indexes that the tests below read.
        /// </summary>
        public static class Value
        {
            // ---- stage ids (see Stage: hell 9000+, hard 10000+, guild 50000-59999, bosses 99800+) ----
            public const int TutorialStageID = 2995;            // the stage of UIPrefabs/Tutorial_2995
            /// <summary>
            /// Example: floor 5 is 1001 + 5 - 1 = 1005, and floor 100 is 1100, which is
            /// UDEndStageID, so the ids hold exactly 100 floors.
            /// </summary>
            public const int UDStartStageID = 1001;             // = Stage.UnlimitDungeonIndex; floor n is UDStartStageID + n - 1
            public const int UDEndStageID = 1100;
            public const int LastStage = 100;                   // WorldCount worlds of 10 stages
            public const int WorldCount = 10;
            public const int HellStageCount = 6;                // stages in a hell world
            public const int CampaignModeCompHell = 9000;       // = Stage.HellModeIndex
            public const int CampaignModeCompHard = 10000;      // = Stage.hardModeIndex
            public const int DailyMode = 20000;                 // below: campaign stages; above: contents
            public const int SwitchingContentID = 90000;
            public const int WorldBossStartID = 99801;          // WorldBossUI.Boss: Eden, Maman, Anteon
            public const int WorldBossEndID = 99803;
            /// <summary>
            /// MamanStage is the middle id of the world boss range 99801 to 99803.
            /// </summary>
            public const int MamanStage = 99802;
            /// <summary>
            /// Example: week 7 gives 7 % 2 = 1, the second boss.
            /// </summary>
            public const int BossCount = 2;                     // the weekly boss is week % 2
            /// <summary>
            /// ArenaStageStart is a lower bound, not a stage: the three arena stages follow it as
            /// 100001, 100002 and 100003.
            /// </summary>
            public const int ArenaStageStart = 100000;          // every arena stage is above it
            public const int ArenaStageID = 100001;
            public const int ArenaFriendBattleID = 100002;
            public const int SuperiorArenaStageID = 100003;
            /// <summary>
            /// These bounds equal CampaignModeCompHard and DailyMode, the same 10000 to 20000 span
            /// that IsHardMode checks for stages.
            /// </summary>
            public const int HardModeScenarioStartId = 10000;   // event dialogues played in hard mode
            public const int HardModeScenarioEndId = 20000;

            /// <summary>
            /// Tests the selected stage of the loaded gamer data and gives false when none is
            /// loaded yet.
            /// </summary>
            public static bool IsHardMode()
            {
                return References._GamerData != null && IsHardMode(References._GamerData.selectStageID);
            }

            /// <summary>
            /// Half open range: 10000 and 10005 are hard, 20000 is not, and 9005 is not. It reads
            /// Stage.hardModeIndex rather than CampaignModeCompHard, so changing the constant here
            /// alone does not move the test.
            /// </summary>
            static bool IsHardMode(int _stageID)
            {
                return _stageID >= Stage.hardModeIndex && _stageID < DailyMode;
            }

            /// <summary>
            /// Gives false without gamer data, like IsHardMode.
            /// </summary>
            public static bool IsGuildMode()
            {
                return References._GamerData != null && IsGuildMode(References._GamerData.selectStageID);
            }

            /// <summary>
            /// Inclusive at both ends, unlike IsHardMode, and public, so callers can test any stage
            /// id, not only the selected one.
            /// </summary>
            public static bool IsGuildMode(int _stageID)
            {
                return _stageID >= Stage.guildDungeonIndex && _stageID <= Stage.guildDungeonIndexEnd;
            }

            public static bool IsUDMode(int _stageID)
            {
                // Inclusive at both ends: 1001 and 1100 count, 1000 and 1101 do not.
                return _stageID >= UDStartStageID && _stageID <= UDEndStageID;
            }

            // ---- item, skill effect and table ids ----
            public const int CleanTicket = 5000001;             // the sweep ticket (ItemTable.PassTicket)
            /// <summary>
            /// Example: gear id 25 gives material id 100025.
            /// </summary>
            public const int HeroGearMaterial = 100000;         // hero ring/necklace material id = gear id + this
            public const int SetEffect_HardMode = 90001;        // SkillEffect rows put on monsters
            public const int SetEffect_GuildMode = 90002;
            /// <summary>
            /// An array cannot be const in C#, so this is static readonly; only the reference is
            /// fixed, and its items can still be changed at run time.
            /// </summary>
            public static readonly int[] AreaBossClassType = new int[] { 10 };  // class_type of area bosses
            public const int LevelAdjust_HardMode = 10;
            public const int GradeCorrectLV = 10;
            public const int GuardianDefend = 2;                // defence counts half in the power
            public const int PlayerMaxLv = 60;
            public const int SummonCreatureCount = 4;           // guardians beside the hero
            public const int PacakgeEventCount = 3;
            public const int SearchCount = 10;
            public const int WorldBossScoreGap = 1000;

            // ---- keys of the saved user data (UserData) ----
            public const string UserServerDataKey = "UserServerData";
            /// <summary>
            /// Values are stored and found by these exact strings, so renaming one leaves data
            /// saved under the old key unreachable through it.
            /// </summary>
            public const string UserSettingData = "UserSettingData";
            public const string UserLanguageKey = "UserLanguage";
            public const string UserPassword = "UserPassword";

            // ---- loading screen ----
            public const int LoadingStoryEntry = 10;            // Story_01..
            public const int LoadingTipEntry = 20;              // Tip_01..
            public const int LoadingTipIncreaseLV = 10;
            public const int LoadingTipMaxRandom = 10;

            // ---- time and speed ----
            public const float CorrectMoveSpeed = 1f;
            /// <summary>
            /// Time scale values: 2 runs game time twice as fast, GameClearTimeScale 0.3 gives 30
            /// percent speed, and the reset value 1 is normal speed.
            /// </summary>
            public const float DoubleSpeedTimeScale = 2f;
            public const float GameClearTimeScale = 0.3f;
            public const float GameClearResetTimeScale = 1f;
            public const float ConsecutivelyStopTime = 3f;
            public const float GoActionSpeed = 20f;
            public const float DownTime = 2f;
            public const float ResurrectionAnimTime = 1f;
            public const float SpawnEffectDuration = 0.5f;
            public const float StartFadeMobOut = 1f;
            public const float LengthFadeMobOut = 1f;
            public const float SpeedFadeMobOut = 0.5f;
            public const float PortalDistance = 2f;
            public const float PortalMoveDelay = 0.3f;
            public const float PortalMoveDelay2 = 0.3f;
            public const float CheckDistStandalone = 1f;

            // ---- aggro ----
            public const float AggroOnHeal = 10f;
            public const float AggroOnDamage = 1f;
            public const float AggroDecTime = 1f;
            public const float AggroOnDec = 1f;
            public const float AggroBoundary = 0.1f;
            public const float AggroAwakeCheckInterval = 0.5f;
            public const float PrimaryAggroPoint = 100f;
            public const float PhaseStartBattle_TankerAggroPoint = 1000f;
            public const float PhaseStartBattle_RemoveTankerAggroTime = 3f;

            // ---- usable range of a normal attack by attack_type (0, 1: melee, 2: ranged) ----
            public const float CUR_MinType0 = 0f;
            /// <summary>
            /// Only type 2 has a minimum above zero, so a ranged attack is usable from 4 to 8,
            /// while both melee types start at 0 and reach 2 or 2.5.
            /// </summary>
            public const float CUR_MaxType0 = 2f;
            public const float CUR_MinType1 = 0f;
            public const float CUR_MaxType1 = 2.5f;
            public const float CUR_MinType2 = 4f;
            public const float CUR_MaxType2 = 8f;

            // ---- ultimate gauge ----
            public const float DefaultGaugeEventMax = 100f;
            /// <summary>
            /// A static field starting at DefaultGaugeEventMax, so it can be changed at run time
            /// while the const default stays 100.
            /// </summary>
            public static float GaugeEventMax = DefaultGaugeEventMax;
            /// <summary>
            /// Example: from a full default gauge of 100, this drain empties it in 10 seconds.
            /// </summary>
            public const float GaugeEventOnDec = 10f;           // per second while the devil trigger lasts
            public const float GaugeEventOnDamaged = 0.5f;
            /// <summary>
            /// Arena damage fills the gauge at half the normal rate, 0.25 against 0.5.
            /// </summary>
            public const float ArenaGaugeEventOnDamaged = 0.25f;
            public const float ArenaGaugeEventOnSkill = 0.5f;
            /// <summary>
            /// Starts at the non-arena GaugeEventOnDamaged (0.5), not ArenaGaugeEventOnDamaged
            /// (0.25); being static, it holds whichever value was assigned last.
            /// </summary>
            public static float realGaugeEventOnDamaged = GaugeEventOnDamaged;
            /// <summary>
            /// Starts at 1, while ArenaGaugeEventOnSkill is 0.5.
            /// </summary>
            public static float realGaugeEventOnSkill = 1f;
            public const float GaugeEventAutoUseDelayed = 1f;

            // ---- class commands (the party's four class buttons) ----
            public const float ClassCommandCooltime = 10f;      // shared by the four commands
            public const int TankerCommandID = 9000001;         // SkillEffect rows, same ids as the commands' events
            public const int ShortDealerCommandID = 9000002;
            public const int LongDealerCommandID = 9000003;
            public const int SupporterCommandID = 9000004;
            public const float LongDealerCommandTime = 5f;      // the long dealer stays put this long
            /// <summary>
            /// Example: with GaugeEventMax at its default 100, a share of 0.2 is 20.
            /// </summary>
            public const float SupporterGaugeUpRate = 0.2f;     // share of GaugeEventMax given

            // ---- arena and unlimited dungeon ----
            public static bool AreanIgnoreValues = false;
            /// <summary>
            /// HP scales by 2 in the arena; sight scales by 2 in the arena and by 1.5 in the
            /// unlimited dungeon.
            /// </summary>
            public const float ArenaHPScale = 2f;
            public const float ArenaCharacterSightScale = 2f;
            public const float UDCharacterSightScale = 1.5f;
            /// <summary>
            /// For Unity's NavMeshAgent avoidance priority, a lower number is more important, so 10
            /// outranks 50.
            /// </summary>
            public const int NavAvoidPriorityPC = 10;           // the selected character goes first
            public const int NavAvoidPriorityGuardian = 50;

            // ---- navigation ----
            public const ObstacleAvoidanceType GlobalNMAAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
            public const float GlobalNavMeshAgentScale = 0.8f;

            // ---- camera ----
            public static Vector2 CameraDistBattleView = new Vector2(12f, 16f);   // near, far
            public const float CameraDistNearView2 = 8f;
            public const float CameraDistFarView2 = 24f;
            public const float CameraDistNearOffset = 4f;
            public const float CameraDistFarView = 16f;
            public const float CameraDistCheckEnemyRange = 15f;
            public const float CameraDistIgnoreColliderHeight = 0.5f;
            public const float CameraDistUSViewEnd_Object = 14f;
            public const float CameraDistUSViewEnd_Terrain = 14f;
            public const float USCamFX_CamDist = 10f;
            public const float USCamFX_CheckRadius = 10f;
            /// <summary>
            /// Writable flags, all true at start, so code elsewhere can switch them off.
            /// </summary>
            public static bool USCamFX_Pause = true;
            public static bool USCamFX_ShowPC = true;
            public static bool USCamFX_HideController = true;

            // ---- UI ----
            public const float UIHPBarHeightScale = 2f;
            public const float CautionHPRate = 0.3f;            // below: fast blink of the portrait
            public const float CautionHPRate2 = 0.5f;           // below: slow blink
            public const float CHP_FXDuration = 0.5f;
            public const float CHP2_FXDuration = 1f;
            /// <summary>
            /// UnityEngine.Color has no constant form, so this is static readonly; the components
            /// are red, green, blue and alpha from 0 to 1, here 0.3 each with alpha 1.
            /// </summary>
            public static readonly UnityEngine.Color DeathPortColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f, 1f);
            public const float CoinAnimDelay = 0.5f;
            public const float CoinAnimInterval = 0.05f;
            public const float CoinAnimSpeed = 10f;
            public const float CoinTextAnimSpeed = 2f;
        }

        public static class String
        {
            public const string ArraySep = "_";                 // column index: "skill_id" + ArraySep + 1 = "skill_id_1"
            public const char SlotSep = '|';                    // between slots; a slot's own fields go by '_'
            /// <summary>
            /// A single newline character, with no carriage return before it.
            /// </summary>
            public const string LineSep = "\n";
            public const string AET_CondDevil = "Devil";         // "@Devil,key" in AnimEventTrigger keys
            public const string AET_CondNormal = "Normal";
        }

        /// <summary>The "result" the server answers; "ERR_SUCCEED" is success. A code is also the string-table key "$$" + code.</summary>
        public static class ServerResult
        {
            /// <summary>
            /// Each value equals its own name, so the constant name and the server text never
            /// differ.
            /// </summary>
            public const string ERR_FAILED_ALREADY_REWARD = "ERR_FAILED_ALREADY_REWARD";
            public const string ERR_FAILED_ALREADY_TIMEOUT = "ERR_FAILED_ALREADY_TIMEOUT";
            public const string ERR_FAILED_BLACK_USER = "ERR_FAILED_BLACK_USER";
            public const string ERR_FAILED_COUPON_ALREADY_REWARD = "ERR_FAILED_COUPON_ALREADY_REWARD";
            public const string ERR_FAILED_COUPON_TIME_OUT = "ERR_FAILED_COUPON_TIME_OUT";
            public const string ERR_FAILED_DAILY_ALREADY_REWARD = "ERR_FAILED_DAILY_ALREADY_REWARD";
            public const string ERR_FAILED_EVENT_ALREADY_CLOSE = "ERR_FAILED_EVENT_ALREADY_CLOSE";
            public const string ERR_FAILED_EVENT_ALREADY_CLOSE_SUB = "ERR_FAILED_EVENT_ALREADY_CLOSE_SUB";
            public const string ERR_FAILED_EVENT_NOT_OPEN = "ERR_FAILED_EVENT_NOT_OPEN";
            public const string ERR_FAILED_GUILD_ALREADY_JOIN = "ERR_FAILED_GUILD_ALREADY_JOIN";
            public const string ERR_FAILED_GUILD_MEMBER_MAX = "ERR_FAILED_GUILD_MEMBER_MAX";
            public const string ERR_FAILED_GUILD_NOT_JOIN = "ERR_FAILED_GUILD_NOT_JOIN";
            public const string ERR_FAILED_GUILD_PLAYER_EXIST = "ERR_FAILED_GUILD_PLAYER_EXIST";
            public const string ERR_FAILED_GUILD_WAIT_COOLTIME = "ERR_FAILED_GUILD_WAIT_COOLTIME";
            public const string ERR_FAILED_INVALID_PASSWORD = "ERR_FAILED_INVALID_PASSWORD";
            public const string ERR_FAILED_INVALID_USER_ID = "ERR_FAILED_INVALID_USER_ID";
            public const string ERR_FAILED_LEAGUE_NOT_JOIN = "ERR_FAILED_LEAGUE_NOT_JOIN";
            public const string ERR_FAILED_LEAGUE_RANKER_CHANGED = "ERR_FAILED_LEAGUE_RANKER_CHANGED";
            public const string ERR_FAILED_NICK_EXIST = "ERR_FAILED_NICK_EXIST";
            public const string ERR_FAILED_NOT_FOUND_COUPON = "ERR_FAILED_NOT_FOUND_COUPON";
            public const string ERR_FAILED_NOT_FOUND_SERVER = "ERR_FAILED_NOT_FOUND_SERVER";
            public const string ERR_FAILED_NOT_FOUND_USER = "ERR_FAILED_NOT_FOUND_USER";
            public const string ERR_FAILED_SERVER_DOWN = "ERR_FAILED_SERVER_DOWN";
        }

        public static class PrefabPath
        {
            /// <summary>
            /// Paths in these classes use '/' separators and carry no file extension.
            /// </summary>
            public const string App = "Management/App";
        }

        public static class EffectPath
        {
            /// <summary>
            /// Every path here sits under Effect/RePrefabs; a moved or renamed prefab needs its
            /// path changed here to match.
            /// </summary>
            public const string SpawnEffect = "Effect/RePrefabs/Common/Common_Spawn";
            public const string DisappearEffect = "Effect/RePrefabs/Common/Common_Disappear";
            public const string Char_Change = "Effect/RePrefabs/Common/Char_Change";
            public const string Char_Change_1 = "Effect/RePrefabs/Common/Char_Change_1";
            public const string Common_Ability_Revival = "Effect/RePrefabs/Common/Common_Ability_Revival";
            public const string Common_Long_Back = "Effect/RePrefabs/Common/Common_Long_Back";
            public const string Common_Short_Up = "Effect/RePrefabs/Common/Common_Short_Up";
            public const string Common_Supporter_Back = "Effect/RePrefabs/Common/Common_Supporter_Back";
            public const string Common_Tanker_Provoke = "Effect/RePrefabs/Common/Common_Tanker_Provoke";
            public const string Common_Target_1 = "Effect/RePrefabs/Common/Common_Target_1";
            public const string Common_Target_2 = "Effect/RePrefabs/Common/Common_Target_2";
            public const string Common_Target_Line = "Effect/RePrefabs/Common/Common_Target_Line";
            public const string Common_Target_Line_Main = "Effect/RePrefabs/Common/Common_Target_Line_Main";
            public const string Common_Target_Ring = "Effect/RePrefabs/Common/Common_Target_Ring";
            public const string Common_Target_Ring_Main = "Effect/RePrefabs/Common/Common_Target_Ring_Main";
            public const string Common_Target_Ring_Main_1 = "Effect/RePrefabs/Common/Common_Target_Ring_Main_1";
            public const string CommonEffectCriticalHit = "Effect/RePrefabs/Common/Common_Effect_CriticalHit";
            public const string CommonPTGlyph = "Effect/RePrefabs/Glyph/Common_PT_Glyph";
            public const string CommonUltimateGlyph00 = "Effect/RePrefabs/Glyph/Common_Ultimate_Glyph00";
            public const string CommonAreaCircleGlyph = "Effect/RePrefabs/Glyph/Common_Area_Circle_Glyph";
            public const string CommonAreaSemiCircleGlyph = "Effect/RePrefabs/Glyph/Common_Area_SemiCircle_Glyph";
            public const string CommonAreaRectangleGlyph = "Effect/RePrefabs/Glyph/Common_Area_Rectangle_Glyph";
            public const string CommonAreaSemiRectangleGlyph = "Effect/RePrefabs/Glyph/Common_Area_SemiRectangle_Glyph";
            public const string EtcMoveTarget = "Effect/RePrefabs/Etc/Etc_MoveTarget";
            public const string Torvaria_Trap_Broken = "Effect/RePrefabs/Etc/Torvaria_Trap_Broken";
            public const string UI_Battle_Start_FX = "Effect/RePrefabs/OUTGame_UI/UI_Battle_Start_FX";
            public const string UI_ClassSkill_Use = "Effect/RePrefabs/OUTGame_UI/UI_ClassSkill_Use";
            public const string UI_Coin_Get_FX = "Effect/RePrefabs/OUTGame_UI/UI_Coin_Get_FX";
            public const string UI_UltimateHeroGauge = "Effect/RePrefabs/OUTGame_UI/UI_UltimateHeroGauge";
        }

        public static class UIPath
        {
            /// <summary>
            /// All HP bar and attachment prefabs come from UIPrefabs/Battle.
            /// </summary>
            public const string HeroHP = "UIPrefabs/Battle/HPBar_Hero";
            public const string GuardianHP = "UIPrefabs/Battle/HPBar_Guardian";
            public const string EnemyGuardianHP = "UIPrefabs/Battle/HPBar_EnemyGuardian";
            public const string MobHP = "UIPrefabs/Battle/HPBar_Mob";
            public const string FieldBossHP = "UIPrefabs/Battle/HPBar_FieldBoss";
            public const string AttachedName = "UIPrefabs/Battle/AttachedName";
            public const string AttachedTimer = "UIPrefabs/Battle/AttachedTimer";
        }

        public static class SpriteName
        {
            /// <summary>
            /// Looked up by exact name, so each must match the name of its sprite asset.
            /// </summary>
            public const string ServantType1 = "Icon_Class_01";
            public const string ServantType2 = "Icon_Class_02";
            public const string ServantType3 = "Icon_Class_03";
            public const string HeroServantType1 = "Icon_Class_Hero_01";
            public const string HeroServantType2 = "Icon_Class_Hero_02";
            public const string HeroServantType3 = "Icon_Class_Hero_03";
            public const string TankerCommandIcon = "Icon_Command_Tanker";
            public const string ShortDealerCommandIcon = "Icon_Command_ShortDealer";
            public const string LongDealerCommandIcon = "Icon_Command_LongDealer";
            public const string SupporterCommandIcon = "Icon_Command_Supporter";
            public const string MainMenuButtonUpA = "MainMenu_Button_UpA";
            public const string MainMenuButtonUpB = "MainMenu_Button_UpB";
            public const string MainMenuButtonDownA = "MainMenu_Button_DownA";
            public const string MainMenuButtonDownB = "MainMenu_Button_DownB";
            public const string Normal_Select = "Stage_Normal_Select";
            public const string Normal_Last_Select = "Stage_Normal_Last_Select";
            public const string Hard_Select = "Stage_Hard_Select";
            public const string Hard_Last_Select = "Stage_Hard_Last_Select";
            public const string Guild_Select = "Stage_Guild_Select";
            public const string BoxItem = "Icon_BoxItem";
            public const string Map_PathOn = "Map_PathOn";
            public const string Map_PathOff = "Map_PathOff";
            public const string Map_PathRoundOn = "Map_PathRoundOn";
            public const string Map_PathRoundOff = "Map_PathRoundOff";
        }

        public static class AnimName
        {
            /// <summary>
            /// Must match the animation state or clip names exactly; the strings are case
            /// sensitive.
            /// </summary>
            public const string Idle = "Idle";
            public const string Run = "Run";
            public const string Damaged = "Damaged";
            public const string Death = "Death";
            public const string DownStart = "DownStart";
            public const string Down = "Down";
            public const string DownEnd = "DownEnd";
            public const string LobbyIdle = "LobbyIdle";
            public const string ShopCard = "ShopCard";
        }

        public static class LayerName
        {
            /// <summary>
            /// Must match layer names defined in the project; LayerIndex turns Player into an
            /// index.
            /// </summary>
            public const string Player = "Player";
            public const string Enemy = "Enemy";
            public const string Terrain = "Terrain";
        }

        /// <summary>
        /// Computed once when the class is first used; LayerMask.NameToLayer gives -1 when no layer
        /// has the name, so a renamed layer shows up here as -1.
        /// </summary>
        public static class LayerIndex
        {
            // the index the engine gives the layer named LayerName.Player
            public static readonly int Player = LayerMask.NameToLayer(LayerName.Player);
        }

        public static class TagName
        {
            /// <summary>
            /// Must match tags defined in the project, exactly as written.
            /// </summary>
            public const string Shadow = "Shadow";
            public const string Attachments = "Attachments";
        }

        /// <summary>
        /// Named Color, so inside Define a bare Color means this class, and the fields below spell
        /// out UnityEngine.Color.
        /// </summary>
        public static class Color
        {
            /// <summary>
            /// Components run red, green, blue, alpha, each from 0 to 1.
            /// </summary>
            public static readonly UnityEngine.Color lowScore = new UnityEngine.Color(1f, 0.25f, 0.25f, 1f);
            public static readonly UnityEngine.Color highScore = new UnityEngine.Color(0.3f, 1f, 0.3f, 1f);
            public static readonly UnityEngine.Color sameScore = UnityEngine.Color.white;
            public static readonly UnityEngine.Color rarityColorTop1 = UnityEngine.Color.white;   // an empty slot or an item without rarity
        }
    }
}
