/*
 * Holds count, a reward flag and e_time; WorldBossMember embeds it as daily.
 */
namespace Torvaria.ServerDataScheme
{
    public struct WorldBossInfo
    {
        public int count;

        public bool reward;

        public int e_time;
    }
}
