/*
 * Holds one ranking entry as a value type, but copies of it share the same guardians and slot list
 * instances.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    public struct PvPRanking
    {
        public List<PvPGuardian> guardians;

        public List<int> slot;

        public string nick;

        public string icon;

        public int level;

        public int rank_no;
    }
}
