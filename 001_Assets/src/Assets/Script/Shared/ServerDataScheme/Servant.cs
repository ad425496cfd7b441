/*
 * Holds one servant's numeric stats plus string-keyed maps of Equip, Gear and Skill entries, and
 * struct copies share those maps.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    public struct Servant
    {
        public int guardian_no;

        public int exp;

        public int level;

        public int rare;

        public int grade;

        public Dictionary<string, Equip> p_equips;

        public Dictionary<string, Gear> equips;

        public Dictionary<string, Skill> skills;
    }
}
