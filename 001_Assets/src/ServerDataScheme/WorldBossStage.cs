/*
 * Holds nick, user_no, a uuid string and an int s_time.
 */
namespace Torvaria.ServerDataScheme
{
	public struct WorldBossStage
	{
		public string nick;

		public int user_no;

		public string uuid;

		public int s_time;
	}
}
