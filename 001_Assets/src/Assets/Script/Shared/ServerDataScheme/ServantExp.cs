/*
 * Carries only an exp and level pair, both zero by default.
 */
namespace Torvaria.ServerDataScheme
{
    public struct ServantExp
    {
        public int exp;
        public int level;
    }
}
