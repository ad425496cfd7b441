/*
 * Holds game_no and version as two plain int fields.
 */
namespace Torvaria.ServerDataScheme
{
    public struct Temp
    {
        public int game_no;
        public int version;
    }
}
