/*
 * Server data shape for one guardian of a league opponent: owner and guardian numbers, level, rare
 * and grade, plus p_equips, equips and skills keyed by string.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 리그 상대의 수호자</summary>
    public struct PvPGuardian
    {
        public int user_no;

        public int guardian_no;

        public int level;

        public int rare;

        public int grade;

        public Dictionary<string, Equip> p_equips;

        public Dictionary<string, Gear> equips;

        public Dictionary<string, Skill> skills;
    }
}
