/*
 * Groups int counters with string-keyed maps of StageCount and WorldBossCount values. All three
 * dictionaries are null in a default instance, and copying the struct shares them rather than
 * duplicating them.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    public struct Refresh
    {
        public int spoint;

        public int ticket;

        public  Dictionary<string, StageCount> hmode;

        public Dictionary<string, StageCount> gmode;

        public Dictionary<string, WorldBossCount> wmode;

        public int gold;

        public int e_time;

        /// <summary>
        /// emode is a single StageCount stored inline, so unlike hmode and gmode it is copied along
        /// with the struct.
        /// </summary>
        public StageCount emode;
    }
}
