/*
 * Runs automated arena battles that pit one ally character against each eligible enemy in turn,
 * then writes CSV statistics for each ally. Init stores the arena callbacks and calls InitSimul.
 * InitSimul builds the ally and enemy queues from the game's character table and fills the
 * single-entry ally and enemy arrays with levels taken from simulationInfo. After each battle the
 * arena calls SetNextBattle, which logs the outcome under the enemy's ID and pops the next enemy.
 * After battleCount full passes it writes the ally's CSV through PrintSimulationInfos and moves on
 * to the next ally; the queues, pass counter and log table are shared fields that these methods
 * change in that order.
 */
using Fensanix;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;
using static Fensanix.Util;
using System;
using System.Collections;
using System.IO;
using System.Text;
using Torvaria;
using UnityEngine;

namespace Torvaria
{
    public class ArenaSimulator : MonoBehaviour
    {
        /// <summary>
        /// ally and enemy each hold a single entry built by SetSimulAlly and SetSimulEnemy. Later
        /// matchups only rewrite tableID on these entries, so level, grade and rarity stay as they
        /// were first set.
        /// </summary>
        [HideInInspector]
        public CharInfoExt[] ally;
        [HideInInspector]
        public CharInfoExt[] enemy;

        [Serializable]
        public class CharInfoExt : ExportCharacterStat.CharacterInfo
        {
            /// <summary>
            /// Character table ID that GetServants passes to CreateServant together with the rest
            /// of the info.
            /// </summary>
            public int tableID;
        }

        [Serializable]
        public class SimulationInfo
        {
            public int testID;
            public int grade;
            /// <summary>
            /// Index into rarityInfos that gives the level and rarity ID for both sides, so it must
            /// lie inside that array's bounds.
            /// </summary>
            public int rarityType;
            /// <summary>
            /// Number of full passes over the enemy list for each ally, so each enemy ends up with
            /// this many logged battles.
            /// </summary>
            public int battleCount;
            /// <summary>
            /// Applied as Time.timeScale only when it is above Define.Value.CorrectMoveSpeed.
            /// </summary>
            public float speed;
            /// <summary>
            /// When above zero, this single ID replaces the computed enemy list.
            /// </summary>
            public int forceTargetID;
            /// <summary>
            /// Output folder; each ally is written to resultCSV/&lt;ally ID&gt;.CSV, the same path
            /// that skipExistingFile checks.
            /// </summary>
            public string resultCSV;
            /// <summary>
            /// null means no class is skipped; the filter applies to allies only, never to enemies.
            /// </summary>
            public ClassType[] ignoreClasses;
            /// <summary>
            /// When false, enemies are limited to the ally's own class_type.
            /// </summary>
            public bool mergeClasses;
            public bool skipLog;
            public bool skipExistingFile;
            
            [Serializable]
            public class RarityInfo
            {
                public int rarityID;
                public int level;
            }
            public RarityInfo[] rarityInfos;
        }
        public SimulationInfo simulationInfo;

        /// <summary>
        /// Carries the battle agent lists and the lose callback; OnTimeOver passes the lists to
        /// SetNextBattle and then invokes the callback.
        /// </summary>
        public class DelegateArena
        {
            public readonly ArrayList ally;
            public readonly ArrayList enemy;
            public readonly BaseDelegate funcLose;
            public DelegateArena(ArrayList _ally, ArrayList _enemy, BaseDelegate _funcLose)
            {
                ally = _ally;
                enemy = _enemy;
                funcLose = _funcLose;
            }
        }

        /// <summary>
        /// Time.time when the current ally started; GetTime measures minutes from here.
        /// </summary>
        float timeStamp;
        /// <summary>
        /// Passes still left over the enemy list for the current ally. ChooseAlly resets it, and it
        /// drops by one each time enemyList runs empty.
        /// </summary>
        int remainderSimul;
        DelegateArena da;

        /// <summary>
        /// Queues of boxed ints; ChooseAlly and ChooseEnemy always take index 0 next.
        /// </summary>
        ArrayList allyList = new ArrayList();
        ArrayList enemyList = new ArrayList();
        /// <summary>
        /// Maps enemy ID to a list of object[] {win flag, ally HP rate, enemy HP rate}, one entry
        /// per battle. It is emptied after each CSV is written.
        /// </summary>
        Hashtable simulationLogs = new Hashtable();
        
        
        
        void SetLog(string _s)
        {
            if (simulationInfo.skipLog)
            {
                return;
            }
            Debug.Log(_s);
        }

        /// <summary>
        /// Builds one servant per info in order, so the returned list lines up index for index with
        /// _infos.
        /// </summary>
        public ArrayList GetServants(CharInfoExt[] _infos)
        {
            ArrayList table = new ArrayList();
            foreach (CharInfoExt info in _infos)
            {
                table.Add(ExportCharacterStat.CreateServant(info.tableID, info));
                SetLog("GetServant: " + info.tableID +" [" + Time.frameCount +"]");
            }
            return table;
        }

        /// <summary>
        /// Every slot gets the same level. For example, with rarityInfos[rarityType].level = 30,
        /// the level, all four skill levels and all four equip levels become 30.
        /// </summary>
        void SetSimulData(CharInfoExt _ci, int _tableID)
        {
            _ci.tableID = _tableID;
            int lv = simulationInfo.rarityInfos[simulationInfo.rarityType].level;
            _ci.level = lv;
            _ci.grade = simulationInfo.grade;
            _ci.rarity = simulationInfo.rarityInfos[simulationInfo.rarityType].rarityID;

            _ci.skillLVs = new int[4];
            for (int i = 0; i < 4; ++i)
            {
                _ci.skillLVs[i] = lv;
            }

            _ci.equipLevels = new int[4];
            for (int i = 0; i < 4; ++i)
            {
                _ci.equipLevels[i] = lv;
            }
            
        }

        /// <summary>
        /// Starts a new ally: resets the pass counter and the timer, then pops the first queued ID
        /// into ally[0]. Throws if allyList is empty.
        /// </summary>
        int ChooseAlly()
        {
            remainderSimul = simulationInfo.battleCount;
            timeStamp = Time.time;
            int allyID = (int)allyList[0];
            allyList.Remove(allyID);
            SetLog("===> " + allyID);
            return ally[0].tableID = allyID;
        }
        
        /// <summary>
        /// A testID of 0 queues every eligible character; any other value queues only that ID.
        /// </summary>
        void SetSimulAlly()
        {
            if (simulationInfo.testID == 0)
            {
                CollectAlly();
            }
            else
            {
                allyList.Clear();
                allyList.Add(simulationInfo.testID);
            }
            ally = new CharInfoExt[1];
            SetSimulData(ally[0] = new CharInfoExt(), ChooseAlly());
        }

        /// <summary>
        /// Returns false only when the character's class appears in ignoreClasses.
        /// </summary>
        bool CheckClassType(AData _td)
        {
            if (simulationInfo.ignoreClasses == null)
            {
                return true;
            }
            ClassType c = CharacterTable.GetClassType(_td);
            foreach (ClassType ig in simulationInfo.ignoreClasses)
            {
                if (c == ig)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Queues every Hero or Guardian with a view value of at least 1 and an allowed class. When
        /// skipExistingFile is set, IDs whose CSV already exists are skipped, so a rerun passes
        /// over allies that were already written.
        /// </summary>
        void CollectAlly()
        {
            allyList.Clear();
            AHandle th = GameDataRepository.GetHandleCharacter();
            foreach (DictionaryEntry nodeEntry in GameDataRepository.Inst.GetCharacterTable())
            {
                AData td = GameDataRepository.Inst.GetData(th, nodeEntry.Key as string);
                if (td.GetValueInt(CharacterTableKey.view) < 1) continue;
                if (!CheckClassType(td))
                {
                    continue;
                }
                switch (CharacterTable.GetCharacterType(td))
                {
                    default: continue;
                    case CharacterType.Hero:
                    case CharacterType.Guardian:
                        break;
                }
                int allyID = td.GetValueInt(CharacterTableKey.id);
                if (simulationInfo.skipExistingFile)
                {
                    if (File.Exists(simulationInfo.resultCSV + "/" + allyID + ".CSV"))
                    {
                        continue;
                    }
                }
                allyList.Add(allyID);
            }
        }

        /// <summary>
        /// Rebuilds the enemy queue for the ally whose ID is _standard. The ally itself is excluded
        /// by comparing table data references, and ignoreClasses is not applied here.
        /// </summary>
        void CollectEnemy(int _standard)
        {
            enemyList.Clear();
            if (simulationInfo.forceTargetID > 0)
            {
                enemyList.Add(simulationInfo.forceTargetID);
            }
            else
            {
                AData standard = GameDataRepository.Inst.GetCharacterTableData(_standard);
                int stdClassType = standard.GetValueInt(CharacterTableKey.class_type);
                AHandle th = GameDataRepository.GetHandleCharacter();
                foreach (DictionaryEntry nodeEntry in GameDataRepository.Inst.GetCharacterTable())
                {
                    AData td = GameDataRepository.Inst.GetData(th, nodeEntry.Key as string);
                    if (standard == td) continue;
                    if (td.GetValueInt(CharacterTableKey.view) < 1) continue;
                    switch (CharacterTable.GetCharacterType(td))
                    {
                        default: continue;
                        case CharacterType.Hero:
                        case CharacterType.Guardian:
                            break;
                    }
                    if (!simulationInfo.mergeClasses)
                    {
                        if (td.GetValueInt(CharacterTableKey.class_type) != stdClassType) continue;
                    }
                    enemyList.Add(td.GetValueInt(CharacterTableKey.id));
                }
            }
            string msg = "Enemies: " + enemyList.Count +", {";
            foreach (int i in enemyList)
            {
                msg += " " + i.ToString();
            }
            SetLog(msg + "}");
        }
        
        /// <summary>
        /// Must run after SetSimulAlly because it reads ally[0].tableID. If the enemy queue comes
        /// back empty, ChooseEnemy throws.
        /// </summary>
        void SetSimulEnemy()
        {
            CollectEnemy(ally[0].tableID);
            int enemyID = ChooseEnemy();
            enemy = new CharInfoExt[1];
            SetSimulData(enemy[0] = new CharInfoExt(), enemyID);
        }

        int ChooseEnemy()
        {
            int enemyID = (int)enemyList[0];
            enemyList.Remove(enemyID);
            return enemyID;
        }
        
        /// <summary>
        /// Order matters: SetSimulEnemy needs the ally ID chosen by SetSimulAlly. runInBackground
        /// keeps the simulation going when the window loses focus.
        /// </summary>
        void InitSimul()
        {
            Application.runInBackground = true;
            SetSimulAlly();
            SetSimulEnemy();
            simulationLogs.Clear();

            if (simulationInfo.speed > Define.Value.CorrectMoveSpeed)
            {
                Time.timeScale = simulationInfo.speed;
            }
        }

        /// <summary>
        /// Returns the first entry whose character table row has character_type 0, and throws if
        /// none does.
        /// </summary>
        TableData GetHeroData(ArrayList _tableDatas)
        {
            foreach (TableData td in _tableDatas)
            {
                int tableID = td.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.id);
                AData data = GameDataRepository.Inst.GetCharacterTableData(tableID);
                if (data.GetValueInt(CharacterTableKey.character_type) == 0)
                {
                    return td;
                }
            }
            throw new Exception();
        }

        /// <summary>
        /// The hero entry goes to index 0 and is removed from _tableDatas, which changes the
        /// caller's list. The remaining entries fill index 1 onward in list order.
        /// </summary>
        void ReplaceData(ref CharInfoExt[] _dest, ArrayList _tableDatas)
        {
            _dest = new CharInfoExt[_tableDatas.Count];
            TableData heroData = GetHeroData(_tableDatas);
            CharInfoExt ci;
            _dest[0] = ci = new CharInfoExt();
            ReplaceData(ci, heroData);
            _tableDatas.Remove(heroData);

            int i = 0;
            foreach (TableData td in _tableDatas)
            {
                _dest[++i] = ci = new CharInfoExt();
                ReplaceData(ci, td);
            }
        }

        /// <summary>
        /// Skill and equip slot keys are built as the base key, then ArraySep, then the 1-based
        /// slot number.
        /// </summary>
        void ReplaceData(CharInfoExt _ci, TableData _data)
        {
            _ci.tableID = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.id);
            _ci.level = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.lv);
            _ci.grade = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.grade);
            _ci.rarity = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.rarity);

            _ci.skillLVs = new int[ExportCharacterStat.CharacterInfo.DataKey.count_skill_lv_slot];
            for (int i = 0; i < ExportCharacterStat.CharacterInfo.DataKey.count_skill_lv_slot; ++i)
            {
                _ci.skillLVs[i] = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.skill_lv_slot + Define.String.ArraySep + (i + 1));
            }

            _ci.equipLevels = new int[ExportCharacterStat.CharacterInfo.DataKey.count_item_slot];
            for (int i = 0; i < ExportCharacterStat.CharacterInfo.DataKey.count_item_slot; ++i)
            {
                _ci.equipLevels[i] = _data.GetValueInt(ExportCharacterStat.CharacterInfo.DataKey.item_grade + Define.String.ArraySep + (i + 1));
            }
        }

        /// <summary>
        /// Must be called before battles start: it registers OnTimeOver on the launcher and builds
        /// the first matchup.
        /// </summary>
        public void Init(DelegateArena _da)
        {
            BaseAppLauncher.LastInst.hookOnTimeOver = OnTimeOver;
            da = _da;
            InitSimul();
        }

        /// <summary>
        /// A time-out is logged as a non-win, and funcLose is called only if another battle
        /// follows. Always returns true.
        /// </summary>
        public bool OnTimeOver()
        {
            SetLog("TimeOver");
            if (SetNextBattle(false, da.ally, da.enemy))
            {
                da.funcLose();
            }
            return true;
        }
        bool OnTimeOver4Dummy()
        {
            return true;
        }

        /// <summary>
        /// Called after each battle; returns false only when the last ally's last pass is done,
        /// after restoring Time.timeScale. Example: with 5 enemies and battleCount 3, the queue
        /// empties after battles 5, 10 and 15. At battle 15 the counter reaches 0, the CSV is
        /// written, the next ally is chosen and the queue is rebuilt.
        /// </summary>
        public bool SetNextBattle(bool _win, ArrayList _ally, ArrayList _enemy)
        {
            // Replaces the time-out hook with one that only returns true, and pauses the timer
            // while the next matchup is set up.
            BaseAppLauncher.LastInst.hookOnTimeOver = OnTimeOver4Dummy;
            InfoAgent.Inst.PauseTimer();

            ActionAgent enemyAgent = _enemy[0] as ActionAgent;
            int enemyID = enemyAgent._Servant.tableID;

            ArrayList table;
            if (simulationLogs.Contains(enemyID))
            {
                table = simulationLogs[enemyID] as ArrayList;
            }
            else
            {
                simulationLogs.Add(enemyID, table = new ArrayList());
            }
            // PrintSimulationInfos unboxes these as bool, float and float, so the stored types
            // must match.
            table.Add(new object[] { _win, (_ally[0] as ActionAgent)._Stat.HPRate, (_enemy[0] as ActionAgent)._Stat.HPRate });

            SetLog(enemyID + ": " + table.Count + ", " + enemy[0].tableID + " [" + Time.frameCount + "]");
            // Passes are counted only when the queue is empty, so every enemy is fought once per
            // pass.
            if (enemyList.Count == 0)
            {
                if (--remainderSimul <= 0)
                {
                    PrintSimulationInfos();
                    if (allyList.Count == 0)
                    {
                        Time.timeScale = Define.Value.CorrectMoveSpeed;
                        return false;
                    }
                    ChooseAlly();
                }

                CollectEnemy(ally[0].tableID);
            }

            enemy[0].tableID = ChooseEnemy();
            SetLog("ChooseEnemy: " + enemy[0].tableID + " [" + Time.frameCount + "]");
            return true;
        }

        /// <summary>
        /// Formats with at most one decimal: 12.34 gives "12.3" and 0.5 gives ".5". Values that
        /// round to nothing, such as 0.04, produce an empty string that is replaced by "0".
        /// </summary>
        string ToString(float _v)
        {
            if (_v == 0f)
            {
                return _v.ToString();
            }
            string str = _v.ToString("#.#");
            return str==string.Empty? "0": str;
        }

        /// <summary>
        /// Time.time is scaled time, so with a raised timeScale this counts game minutes, not
        /// wall-clock minutes.
        /// </summary>
        string GetTime()
        {
            return ((Time.time - timeStamp) / 60f).ToString("#.#");
        }

        /// <summary>
        /// Overwrites the ally's CSV with a header block of settings, then one row per enemy
        /// holding summary columns followed by an ally/enemy HP pair for each battle. The header
        /// names battleCount pairs, which matches each enemy's entry count when every pass sees the
        /// same enemies.
        /// </summary>
        void PrintSimulationInfos()
        {
            StreamWriter sw = new StreamWriter(simulationInfo.resultCSV + "/" + ally[0].tableID + ".CSV", false, Encoding.Default);
            AData td = GameDataRepository.Inst.GetCharacterTableData(ally[0].tableID);
            
            sw.WriteLine("TestID," + ally[0].tableID);
            sw.WriteLine("Name," + StringTable.GetCharacterText(ally[0].tableID, CharacterTableKey.character_name, td));
            sw.WriteLine("Prefab," + td.GetValue(CharacterTableKey.prefab_name));
            sw.WriteLine("Class," + CharacterTable.GetClassType(td));
            sw.WriteLine("Grade," + simulationInfo.grade);
            sw.WriteLine("Level," + simulationInfo.rarityInfos[simulationInfo.rarityType].level);
            sw.WriteLine("RarityType," + simulationInfo.rarityType);
            sw.WriteLine("RarityID," + simulationInfo.rarityInfos[simulationInfo.rarityType].rarityID );
            sw.WriteLine(string.Empty);
            sw.WriteLine("Speed," + simulationInfo.speed);
            sw.WriteLine("Repeat," + simulationInfo.battleCount);
            sw.WriteLine("Minutes," + GetTime());
            sw.WriteLine(string.Empty);

            string s = "ENEMY_ID,NAME,WIN_RATE,AVR_HPRATE,ENMY_AVR_HPRATE,TIMEOVER";
            for (int i = 1; i <= simulationInfo.battleCount; ++i)
            {
                s += ",HPRATE_" + i + ",ENEMY_HPRATE_" + i;
            }
            sw.WriteLine(s);

            SetLog("Print: "+ simulationLogs.Count);
            foreach (DictionaryEntry nodeEntry in simulationLogs)
            {
                int eid = (int)nodeEntry.Key;
                ArrayList table = nodeEntry.Value as ArrayList;
                int winCount = 0;
                int loseCount = 0;
                // The ByTimeOver counters count battles in which that side's HP rate is above
                // zero, and they serve as the divisors for the averages.
                int summingAllyHPRateByTimeOver = 0;
                float summingAllyHPRate = 0f;
                int summingEnemyHPRateByTimeOver = 0;
                float summingEnemyHPRate = 0f;
                s = string.Empty;
                foreach (object[] log in table)
                {
                    bool win = (bool)log[0];
                    float allyHPRate = (float)log[1];
                    float enemyHPRate = (float)log[2];
                    if (allyHPRate > 0f)
                    {
                        summingAllyHPRate += allyHPRate;
                        ++summingAllyHPRateByTimeOver;
                    }
                    if (enemyHPRate > 0f)
                    {
                        summingEnemyHPRate += enemyHPRate;
                        ++summingEnemyHPRateByTimeOver;
                    }
                    // Entries logged with _win true are counted in loseCount, which gives
                    // WIN_RATE. Entries with _win false where the ally still has HP are counted in
                    // winCount, which is written in the TIMEOVER column.
                    if (!win)
                    {
                        if (allyHPRate > 0f)
                        {
                            ++winCount;
                        }
                    }
                    else
                    {
                        ++loseCount;
                    }
                    s += "," + ToString(allyHPRate * 100f) + "," + ToString(enemyHPRate * 100f);
                }
                float winRate = (float)loseCount / (float)table.Count * 100f;
                // Averages only over battles that side survived: rates of 0.5, 0 and 0.3 give 0.8
                // / 2 × 100 = 40. With no survivors the result is 0.
                float AAHR = summingAllyHPRateByTimeOver == 0 ? 0 : summingAllyHPRate/ summingAllyHPRateByTimeOver * 100f;
                float EAHR = summingEnemyHPRateByTimeOver == 0 ? 0 : summingEnemyHPRate / summingEnemyHPRateByTimeOver * 100f;
                string name = StringTable.GetCharacterText(eid, CharacterTableKey.character_name, GameDataRepository.Inst.GetCharacterTableData(eid));
                s = eid +"," + name +"," + ToString(winRate) +"," + ToString(AAHR) + "," + ToString(EAHR) + "," + winCount + s;
                sw.WriteLine(s);
            }
            // Clearing the log here lets the next ally start with an empty table.
            simulationLogs.Clear();
            sw.Close();
            SetLog("Wrote > " + simulationInfo.resultCSV + "/" + ally[0].tableID + ".CSV");
        }

        void Awake()
        { }
    }
}
