/*
 * Holds addr, port and channel as strings, so port is not stored as a number.
 */
namespace Torvaria.ServerDataScheme
{
	public struct ServerInfo
	{
		public string addr;

		public string port;

		public string channel;
	}
}
