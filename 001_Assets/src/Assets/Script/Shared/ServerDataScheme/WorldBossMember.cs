/*
 * Holds one member's scores list, nick, icon and user_no, plus an inline WorldBossInfo.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
	public struct WorldBossMember
	{
		public List<int> scores;

		public string nick;

		public string icon;

		public int user_no;

		public WorldBossInfo daily;
	}
}
