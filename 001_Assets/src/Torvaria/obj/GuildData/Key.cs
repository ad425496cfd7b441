/*
 * Declares column-name keys for five guild tables: guild stage, icon, level and skill. The classes
 * hold only static readonly strings and, for the stage table, three integer slot counts, with no
 * logic of their own. Callers use these strings as lookup keys when reading table rows, so each
 * value must match its column header exactly, including case.
 */
using Fensanix;
using static Fensanix.ANewGDR;

// dataName = "GuildStage.xls"
// tableName = "GuildStage"
// startLine = 5

// keysName = "GuildStageTabelKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
    // ------------------------------------------------------------
    /// KeyName
    public static class GuildStageTabelKey
    {
        // 슬롯 상수
        public static readonly int    Clear_Item_Count          = 6;
        /// <summary>
        /// These counts sit beside the string keys as plain integers. Nothing in this file ties
        /// them to a particular column.
        /// </summary>
        public static readonly int    Mob_Id_Count              = 5;
        public static readonly int    Clear_Deliver_Count       = 5;

        /// <summary>
        /// Column names here mix lowercase and capitalised forms, such as id and SceneFile. Keep
        /// each string exactly as written, since it is the lookup key.
        /// </summary>
        public static readonly string id                        = "id";
        public static readonly string stage_number              = "stage_number";
        public static readonly string name                      = "name";
        public static readonly string stage_desc_str            = "stage_desc_str";
        public static readonly string SceneFile                 = "SceneFile";
        public static readonly string need_clear_stage_id       = "need_clear_stage_id";
        public static readonly string gold                      = "gold";
        public static readonly string exp                       = "exp";
        public static readonly string Guild_Point               = "Guild_Point";
        public static readonly string Shop_Point                = "Shop_Point";
        public static readonly string Clear_item_id             = "Clear_item_id";
        /// <summary>
        /// The string is Clear_item_count with a lowercase item, matching Clear_item_id and
        /// Clear_item_perc rather than the Clear_Item_Count constant above.
        /// </summary>
        public static readonly string Clear_item_count           = "Clear_item_count";
        public static readonly string Clear_item_perc            = "Clear_item_perc";
        public static readonly string Mob_id                    = "Mob_id";
        public static readonly string Limit_Time                = "Limit_Time";
        public static readonly string Clear_Deliver             = "Clear_Deliver";
        public static readonly string Clear_Point               = "Clear_Point";
        public static readonly string Get_Deliver               = "Get_Deliver";
        /// <summary>
        /// Value and Rate are capitalised here, while GuildSkillTableKey uses lowercase value. The
        /// two are different strings.
        /// </summary>
        public static readonly string Value                     = "Value";
        public static readonly string Rate                      = "Rate";
        public static readonly string Level_Prefab              = "Level_Prefab";
    }
}

// dataName = "GuildIcon.xls"
// tableName = "GuildIcon"
// startLine = 5

// keysName = "GuildIconTableKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
    // ------------------------------------------------------------
    /// KeyName
    public static class GuildIconTableKey
    {
        public static readonly string id                        = "id";
        public static readonly string guild_mark                = "guild_mark";
    }
}

// dataName = "GuildLevel.xls"
// tableName = "GuildLevel"
// startLine = 5

// keysName = "GuildLevelTableKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
    // ------------------------------------------------------------
    /// KeyName
    public static class GuildLevelTableKey
    {
        /// <summary>
        /// This class declares no id key, only the level and point columns.
        /// </summary>
        public static readonly string guild_level               = "guild_level";
        public static readonly string guild_point               = "guild_point";
    }
}

// dataName = "GuildSkill.xls"
// tableName = "GuildSkill"
// startLine = 5

// keysName = "GuildSkillTableKey"
// flagsName = "GADColumnFlags"

namespace Torvaria
{
    // ------------------------------------------------------------
    /// KeyName
    public static class GuildSkillTableKey
    {
        public static readonly string skill_Lv     = "skill_Lv";
        public static readonly string need_level   = "need_level";

        /// <summary>
        /// The field name skill does not match its string: it reads the column skill_0. Renaming
        /// the string would change the column read.
        /// </summary>
        public static readonly string skill        = "skill_0";
        public static readonly string Point        = "Point";
        /// <summary>
        /// Lowercase value, unlike the Value key in GuildStageTabelKey.
        /// </summary>
        public static readonly string value        = "value";
    }
}
