/*
 * Holds count, scroe and a reward flag that defaults to false.
 */
namespace Torvaria.ServerDataScheme
{
	public struct WorldBossCount
	{
		public int count;
        public int scroe;
        public bool reward;
	}
}
