/*
 * Shares WorldBoss's first four fields but holds a single WorldBossMember in info instead of a
 * members map.
 */
namespace Torvaria.ServerDataScheme
{
    public struct WorldBossEndInfo
    {
        public int score_no;

        public int boss_no;

        public int e_time;

        public int appear_no;

        public WorldBossMember info;

        public WorldBossStage stage;
    }
}
