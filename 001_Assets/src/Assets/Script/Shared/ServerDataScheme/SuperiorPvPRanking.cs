/*
 * Has the same fields as PvPRanking, except that slot is a string-keyed map of int lists instead
 * of one list.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    public struct SuperiorPvPRanking
    {
        public List<PvPGuardian> guardians;
        public Dictionary<string, List<int>> slot;
        public string nick;
        public string icon;
        public int level;
        public int rank_no;
    }
}
