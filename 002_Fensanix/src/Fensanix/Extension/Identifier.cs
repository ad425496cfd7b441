/*
 * Holds a settable static _Identifier instance and the NON_RACE constant, zero.
 */
namespace Fensanix
{
	public static class Identifier
	{
		public static _Identifier Instance { get; set; }
		public const int NON_RACE = 0;
	}
}
