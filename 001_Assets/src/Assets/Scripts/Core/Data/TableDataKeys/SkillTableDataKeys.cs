/*
 * Turns skill and skill-effect table rows from GameDataRepository into typed answers. SkillTable
 * finds a skill row for a skill-tree entry and level, and checks a row's use type. It finds the
 * longest effect tic and resolves the first effect's target type and layer mask relative to a
 * caster layer. SearchTarget gathers nearby GameObjects with Physics.OverlapSphere, choosing the
 * layer mask from a TargetType and the caster's layer. The remaining static classes hold
 * column-name strings and per-table counts for the skill, trigger, effect, abnormal state, skill
 * tree, string, stage, contents, stage level, unlimited dungeon and guild area tables.
 */
using System.Collections;
using Fensanix;
using UnityEngine;
using Torvaria;
using static Fensanix.ANewGDR;
using static Fensanix.ABDR;

namespace Torvaria
{
    // skill_table.csv
    public static class SkillTable
    {
        /// <summary>
        /// Values of the use_type column; IsNormalAttack, IsActive and IsPassive compare a row's
        /// use_type against these.
        /// </summary>
        public enum UseType : int 
        {
            NormalAttack = 0,
            ActiveButton = 1,
            Passive      = 2,
        };
        
        public enum PhysicalForceDirType : int 
        {
            None            = 0,
            EffectBased     = 1,
        };
        
        /// <summary>
        /// Values of the occur_type column, which GetOccurType returns as a plain cast.
        /// </summary>
        public enum OccurType : int 
        {
            Immediately     = 0,
            Damaged         = 1,
            CriDamaged      = 2,
            Hit             = 3,
            OnlyCri         = 4,
            BelowHP         = 5,
            IncludeSkill    = 6, 
            CheckCollider   = 7, // 패턴에서 체크
            /// <summary>
            /// Num takes 8, one past CheckCollider, so it equals the number of triggers above it.
            /// Area follows as 9, so a loop bounded by Num stops before Area.
            /// </summary>
            Num, Area,           // Enum 의 갯수. (Area : 영역 이펙트, 대상 위치를 따르지 않는다)
        };
        
        public enum RemainType1 :int{
            None            = 0,
            AnimLength      = 1,
            Time            = 2,            
        };
        
        public enum RemainType2 :int{
            Once            = 1,
            Tic             = 2,
        };
        
        /// <summary>
        /// Read from the skill effect table's target column by GetEffectTarget; SearchTarget and
        /// GetFirstEffectTargetLayerMask branch on it.
        /// </summary>
        public enum TargetType : int {
            None    = -1,
            Self    =  0, //! 자기 자신 
            Hostile =  1, //! 적         
            All     =  2, //! 적과 나 모두 
            Friend  =  3, //! 아군 
        };
        
        //! @enum AreaType : int
        /* skill_table.csv 와 연결됨.
         */
        public enum AreaType : int
        {
            Circle  = 0, //! 원형 범위 
            Semicircle  = 1, //! 반원 
            Rectangle = 2, //! 사각 
            Semirectangle = 3, //! 직사각형의 절반 단위로 표시할 것.            
        };
        
        public enum AbnormalStateType : int 
        {       
            All        = 0,
            Fire       = 1,
            Cold       = 2,
            ElectricShock = 3,
            Slow       = 4, 
            Stun       = 5,        
        };
        
        public enum AbnormalStateResStyle : int {
            ReduceDuration  = 1,
            Occur           = 2,
        };
        
        /// <summary>
        /// Casts the stored int with no range check, so an out-of-range value yields an unnamed
        /// OccurType.
        /// </summary>
        public static OccurType GetOccurType(AData _table) {
            return (OccurType)GetOccurTypeIndex(_table);
        }
        
        /// <summary>
        /// Reads the column by the literal "occur_type", which is not one of the SkillTableKey
        /// fields; only occur_type_value is.
        /// </summary>
        public static int GetOccurTypeIndex(AData _table) {
            return _table.GetValueInt("occur_type");
        }
        
        //! 타겟 검색
        public static ArrayList SearchTarget(int _layer, TargetType _targetType,  Vector3 _p, float _r)
        {            
            // Builds an untyped list of GameObjects. Self returns at once with only the player's
            // object and ignores the layer, position and radius.
            ArrayList list = new ArrayList();
            if(TargetType.Self == _targetType) {
                list.Add(References.Inst.pc.PlayerGameObject);
                return list; 
            }
            
            // colls is set only for All, Friend and Hostile. With None it stays null and the
            // foreach below throws, so callers must pass one of the other three values.
            Collider[] colls = null;
            if(TargetType.All == _targetType) {
                colls = Physics.OverlapSphere(
                    _p, _r, Fensanix.Identifier.Instance.GetAllLayerMask()); 
            }
            else if (_targetType == TargetType.Friend) {
                // Friend is relative to the caster. An ally-layer caster scans the ally mask, and
                // any other caster scans the enemy mask.
                if(Identifier.Instance.IsAlly(_layer)){
                    colls = Physics.OverlapSphere(
                        _p, _r, Fensanix.Identifier.Instance.GetAllyLayerMask()); 
                }
                else {
                    colls = Physics.OverlapSphere(
                        _p, _r, Fensanix.Identifier.Instance.GetEnemyLayerMask());                         
                }
            }
            else if (_targetType == TargetType.Hostile) {
                // Hostile mirrors Friend. An ally-layer caster scans the enemy mask, and any other
                // caster scans the ally mask.
                if(Identifier.Instance.IsAlly(_layer)){
                    colls = Physics.OverlapSphere(
                        _p, _r, Fensanix.Identifier.Instance.GetEnemyLayerMask()); 
                }
                else {
                    colls = Physics.OverlapSphere(
                        _p, _r, Fensanix.Identifier.Instance.GetAllyLayerMask()); 
                }         
            }
                
             
            // There is one entry per collider, so a GameObject with several colliders inside the
            // sphere is added more than once.
            foreach (Collider col in colls)
            {
                list.Add(col.gameObject);
            }
                        
            return list;
        }
        
        public static AData GetSkillTable(TableData _skillTreeTable, int _lv) {

            // A tree entry's skill rows sit at consecutive ids from skill_start_id, and levels are
            // 1-based. For example, a start of 2001 with _lv 3 looks up id 2003.
            int skillStartId = _skillTreeTable.GetValueInt(SkillTreeTableKey.skill_start_id);
            int lv = _lv - 1;
            return GameDataRepository.Inst.GetSkillTableData(skillStartId + lv);
        }     
        
        /// <summary>
        /// 일반적인 일반공격인지 체크한다 
        /// </summary>
        public static bool IsNormalAttack(int _sid){
            // Each id overload fetches the skill row from GameDataRepository and defers to its
            // AData overload.
            return IsNormalAttack(GameDataRepository.Inst.GetSkillTableData(_sid));
        }
        
        public static bool IsNormalAttack(AData _std){
            return _std.GetValueInt(SkillTableKey.use_type)==(int)SkillTable.UseType.NormalAttack;
        }

        public static bool IsActive(int _sid)
        {
            return IsActive(GameDataRepository.Inst.GetSkillTableData(_sid));
        }

        public static bool IsActive(AData _std)
        {
            return _std.GetValueInt(SkillTableKey.use_type)==(int)UseType.ActiveButton;
        }

        public static bool IsPassive(int _sid)
        {
            return IsPassive(GameDataRepository.Inst.GetSkillTableData(_sid));
        }

        public static bool IsPassive(AData _std)
        {
            return _std.GetValueInt(SkillTableKey.use_type)==(int)UseType.Passive;
        }


        public static float GetLongLife(TableData _std) {
            float result = 0f;
            // Scans effect_id_1 to effect_id_2 (count_effect), each key joined with
            // Define.String.ArraySep, and stops at the first id of 0. It keeps the largest tic
            // among the effects found, so tics 0.5 and 1.2 give 1.2.
            for(int j=1; j<=SkillTableKey.count_effect; j++) {
                int eid = _std.GetValueInt(SkillTableKey.effect_id+Define.String.ArraySep+j);
                if(eid == 0) {break;}
                
                var etd = GameDataRepository.Inst.GetSkillEffectTableData(eid);
                float tic = etd.GetValueSingle(SkillEffectKey.tic);

                // A tic no larger than the current maximum is skipped, so result only grows.
                if(result >= tic) { continue; } 
                result = tic;
            }
            
            // With no effect ids, or only non-positive tics, result stays 0, the condition fails,
            // and the message names the skill's act_id.
            Fensanix.Util.CheckCondition(result>0f, "Invalid finite skill id: "+_std.GetValueInt(SkillTableKey.act_id));
            return result;
        }
        
        //! 첫번째 이펙트의 타겟 정보를 돌려준다
        public static TargetType GetFirstEffectTarget(AData _std) {
            // Only the first effect column is read, and its id goes to the effect lookup as it is.
            int eid = _std.GetValueInt(SkillTableKey.effect_id+Define.String.ArraySep+1);
            return GetEffectTarget(eid);
        }
        
        public static TargetType GetEffectTarget(int _eid) {
            AData etd = GameDataRepository.Inst.GetSkillEffectTableData(_eid);
            return GetEffectTarget(etd);
        }
        
        public static TargetType GetEffectTarget(AData _etd) {
            // A plain cast of the effect row's target column, with no range check.
            return (TargetType)_etd.GetValueInt(SkillEffectKey.target);
        }
        
        //! 처음 이펙트의 타겟 레이어 마스크를 돌려준다. 
        public static LayerMask GetFirstEffectTargetLayerMask(int _layerIndex, AData _std) {
            // Friend and Hostile masks are resolved relative to _layerIndex, and All ignores it.
            // Self and None fall to the default and throw.
            TargetType _tt = GetFirstEffectTarget(_std);
            switch(_tt) {
            case TargetType.Friend: {
                    return Identifier.Instance.GetFriendLayerMask(_layerIndex);
                }
            case TargetType.Hostile:{
                return Identifier.Instance.GetOppositionLayerMask(_layerIndex);
                }
                case TargetType.All:    { 
                        return Identifier.Instance.GetAllLayerMask();
                    }
                default: throw new System.Exception();
            }
        }
        
        public static void InitUltimateSkillSprites(AData _ctd, UISprite _gauge, UISprite _full) {
            // Resets the ultimate gauge to empty and hides the full-gauge sprite.
            _gauge.fillAmount = 0f;
            _full.gameObject.SetActive(false);
        }
    }

    public static class SkillTableKey {

        /// <summary>
        /// count_effect bounds the effect_id loop in GetLongLife.
        /// </summary>
        public static readonly int count_area_range  = 2;
        public static readonly int count_effect      = 2;
        public static readonly int count_self_effect = 2;

        /// <summary>
        /// act_id appears in GetLongLife's failure message. use_type and effect_id drive the
        /// use-type checks and effect lookups above.
        /// </summary>
        public static string act_id = "act_id";
        public static string group_id = "group_id";
        public static string name = "name";
        public static string group_name = "group_name";
        public static string lv = "lv";
        public static string icon_path = "icon_path";
        public static string point = "point";
        public static string desc = "desc";
        public static string usable_range_min = "usable_range_min";
        public static string usable_range_max = "usable_range_max";
        public static string use_type = "use_type";
        public static string occur_type_value = "occur_type_value";
        public static string super_armor = "super_armor";
        public static string group_cool_time_id = "group_cool_time_id";
        public static string group_cool_time = "group_cool_time";
        public static string predelay = "predelay";
        public static string down = "down";
        public static string effect_timing = "effect_timing";
        public static string effect_control = "effect_control";
        /// <summary>
        /// A base name only: numbered columns are built as effect_id, Define.String.ArraySep and an
        /// index starting at 1.
        /// </summary>
        public static string effect_id = "effect_id";
        public static string effect_repeat = "effect_repeat";
        public static string animation_name = "animation_name";
        public static string animation_hit = "animation_hit";
        public static string gauge_up = "gauge_up";
        public static string remain_type1 = "remain_type1";
        public static string remain_type2 = "remain_type2";
        public static string remain_value1 = "remain_value1";
        public static string remain_value2 = "remain_value2";
        public static string effect_desc = "effect_desc";
        public static string area_desc = "area_desc";
        public static string casting_time = "casting_time";
        public static string trigger_id = "trigger_id";
    }

    public static class SkillTriggerKey {
        public static int count_values = 10;

        public static string id = "id";
        public static string index = "index";
        public static string value = "value";
    }

    public static class SkillEffectKey {

        public static readonly int count_affect       = 5;
        public static readonly int count_affect_value = 3;

        public static string id = "id";
        public static string name = "name";
        public static string sort = "sort";
        public static string lv = "lv";
        public static string effect_key = "effect_key";
        public static string index = "index";
        public static string value = "value";
        public static string value_growth = "value_growth";
        public static string knockback = "knockback";
        public static string repeat = "repeat";
        /// <summary>
        /// Read as a float by GetLongLife, which keeps the largest value across a skill's effects.
        /// </summary>
        public static string tic = "tic";
        public static string occur_hit = "occur_hit";
        public static string agro = "agro";
        public static string start_point = "start_point";
        /// <summary>
        /// Cast to TargetType by GetEffectTarget.
        /// </summary>
        public static string target = "target";
    }

    public static class SkillAbnormalStateKey {
        
        public static readonly int count_effect = 3;
        
        public static string id = "id";
        public static string name = "name";
        public static string resist_style = "resist_style";
        public static string status_type = "status_type";

        public static string index = "index";
        public static string fx_path ="fx_path";
        public static string priority = "priority";
        public static string fx_position = "fx_position";

        public static string r = "r";
        public static string g = "g";
        public static string b = "b";
        public static string a = "a";
        
    }
    
    public static class SkillTreeTableKey {
        public static string id = "id";
        public static string character_id = "character_id";
        /// <summary>
        /// GetSkillTable adds the level minus one to this value to find a skill row.
        /// </summary>
        public static string skill_start_id = "skill_start_id";
        public static string skill_max_lv = "skill_max_lv";
        /// <summary>
        /// These three key strings already end in _1, so they name only the first need column.
        /// </summary>
        public static string skill_need_lv = "skill_need_lv_1";
        public static string skill_need_id = "skill_need_id_1";
        public static string skill_need_point = "skill_need_point_1";
        
        public static string slot_x = "slot_x";
        public static string slot_y = "slot_y";
    }

    public static class StringTableKey
    {
        //key, text, text_en
        public static readonly string MONSTER_ID = "MONSTER_ID";
        public static readonly string MONSTER_NAME_KOR = "MONSTER_NAME_KOR";
        public static readonly string key = "key";
        public static readonly string text = "text";
        public static readonly string text_en = "text_en";
    }    

    public static class StageTableKey
    {
        public static readonly int count_table_group_prop = 3;
        public static readonly int count_drop_talbe_group_id = 3;
        //id,statge_name_str,stage_name_msg,stage_number,stage_number_str,stage_desc_str,need_clear_stage_id,need_enter_point,stage_npc_port,stage_npc_name,stage_sell_name,stage_sell_desc,gold,exp,table_group_prop,drop_table_group_id
        public static readonly string id = "id";
        /// <summary>
        /// The key is spelled "statge_name_str", as in the column list above, and lookups must
        /// match that spelling to find the column.
        /// </summary>
        public static readonly string statge_name_str = "statge_name_str";
        public static readonly string stage_number = "stage_number";
        public static readonly string stage_number_str = "stage_number_str";
        public static readonly string stage_desc_str = "stage_desc_str";
        public static readonly string need_clear_stage_id = "need_clear_stage_id";
        public static readonly string need_enter_point = "need_enter_point";
        public static readonly string stage_npc_port = "stage_npc_port";
        public static readonly string stage_npc_name = "stage_npc_name";
        public static readonly string stage_sell_desc = "stage_sell_desc";
        public static readonly string gold = "gold";
        public static readonly string exp = "exp";
        public static readonly string table_group_prop = "table_group_prop";
        public static readonly string drop_table_group_id = "drop_table_group_id";
        public static readonly string SceneFile = "SceneFile";
        public static readonly string suggest_level = "suggest_level";

        public static readonly int count_drop_item = 10;
        public static readonly string drop_item_id = "drop_item_id";
        public static readonly string drop_item_count = "drop_item_count";
        public static readonly string drop_item_perc = "drop_item_perc";

        public static readonly int Mob_count = 5;
        public static string Mob_id = "Mob_id";
	    public static string Limit_Time = "Limit_Time";
        public static string Level_Prefab = "Level_Prefab";
    }

    public static class ContentsTableKey {
//    The number of contents,
        public static readonly int count_open_level = 6;
        public static readonly int count_stage_id = 6;

//        id
        public static readonly string id = "id";
        public static readonly string enter_ticket = "enter_ticket";
//        Contents_Type
        public static readonly string contents_type = "contents_type";
        public static readonly string open_date = "open_date";
        public static readonly string group_name_str = "group_name_str";
        /// <summary>
        /// One declaration spans the following lines, so group_desc_str through stage_image are all
        /// readonly string fields.
        /// </summary>
        public static readonly string group_desc_str = "group_desc_str",
                                      enter_limit = "enter_limit",
                                      stage_id = "stage_id",
                                      open_level = "open_level",
            open_status = "open_status",
            stage_image = "stage_image";


    }

    public static class StageLevelTableKey
    {
        //stage_id,group_id,char_id,delay,interval,repeat,max_spawn,hp_rate,level,ai,ai_delay,sight_range,move_limit,replace_stage_id,replace_group_id,boss,senario_id
        public static readonly string stage_id = "stage_id";
        public static readonly string group_id = "group_id";
        public static readonly string char_id = "char_id";
        public static readonly string delay = "delay";
        public static readonly string interval = "interval";
        public static readonly string repeat = "repeat";
        public static readonly string max_spawn = "max_spawn";
        public static readonly string hp_rate = "hp_rate";
        public static readonly string level = "level";
        public static readonly string ai = "ai";
        public static readonly string ai_delay = "ai_delay";
        public static readonly string sight_range = "sight_range";
        public static readonly string move_limit = "move_limit";
        public static readonly string replace_stage_id = "replace_stage_id";
        public static readonly string replace_group_id = "replace_group_id";
        public static readonly string boss = "boss";
    }

    public static class UnlimitedDungeonStageTableKey
    {
        /// <summary>
        /// A fixed stage limit of 60, kept beside the column keys.
        /// </summary>
        public static readonly int max_stage = 60;
        public static readonly int count_group_id = 10; //! bg, start, mob1, mon2, ... mon9
        public static readonly int count_item_id = 3; //! 드랍 아이템 갯수 
        public static readonly int count_type = 10; //! 스폰 형태 갯수. 
        public static readonly int count_cid = 50; //! 껀당 스폰하는 몬스터의 종류 갯수        

        public static readonly string id = "id";
        public static readonly string stage_id = "stage_id";
        public static readonly string scene_name = "scene_name";
        public static readonly string start_scenario_scene = "start_scenario_scene";
        public static readonly string clear_scenario_scene = "clear_scenario_scene";   
        public static readonly string turn = "turn";
        public static readonly string group_id = "group_id";
        public static readonly string drop_item_id = "drop_item_id";
        public static readonly string drop_item_count = "drop_item_count";
        public static readonly string drop_item_perc = "drop_item_perc";
        public static readonly string gold = "gold";
        public static readonly string exp = "exp";
        public static readonly string cash = "cash";
        public static readonly string point = "point";
        public static readonly string type = "type";
        public static readonly string spawn_id = "spawn_id";
        public static readonly string level_min = "level_min";
        public static readonly string level_max = "level_max";
        public static readonly string cid = "cid";
        
    }
	public static class GuildAreaTabelKey{
		//ID,Name,Texture_Path,Area_Desc,Stage_ID,Open_Point,Reopen_Point,Reward_Gold,Reward_Guild_Point,Reward_Shop_Point
		public static readonly int Stage_Count = 1;
		/// <summary>
		/// Field names copy the header's capitalisation exactly, because the strings themselves are
		/// the lookup keys.
		/// </summary>
		public static readonly string ID = "ID";
		public static readonly string Name = "Name";
		public static readonly string Texture_Path = "Texture_Path";
		public static readonly string Area_Desc = "Area_Desc";
		public static readonly string Stage_ID = "Stage_ID";
		public static readonly string Open_Point = "Open_Point";
		public static readonly string Reopen_Point = "Reopen_Point";
		public static readonly string Reward_Gold = "Reward_Gold";
		public static readonly string Reward_Guild_Point = "Reward_Guild_Point";
		public static readonly string Reward_Shop_Point = "Reward_Shop_Point";

	}
}
