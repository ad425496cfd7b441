/*
 * Pairs an int skill_no with a point value, both defaulting to zero.
 */
namespace Torvaria.ServerDataScheme
{
    public struct SkillPoint
    {
        public int skill_no;
        public int point;
    }
}
