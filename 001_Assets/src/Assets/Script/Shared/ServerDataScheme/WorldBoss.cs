/*
 * Holds one boss state: numeric ids and times, a string-keyed map of WorldBossMember entries, and
 * an inline WorldBossStage.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    public struct WorldBoss
    {
        public int score_no;

        public int boss_no;

        public int e_time;

        public int appear_no;

        public int end_time;

        public Dictionary<string, WorldBossMember> members;

        public WorldBossStage stage;
    }
}
