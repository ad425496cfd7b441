/*
 * Holds v_count and count; Refresh stores this struct both inline and inside dictionaries.
 */
namespace Torvaria.ServerDataScheme
{
	public struct StageCount
	{
		public int v_count;

		public int count;
	}
}
