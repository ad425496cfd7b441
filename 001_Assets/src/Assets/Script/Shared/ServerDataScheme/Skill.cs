/*
 * Pairs a string skill_no with an int level, whereas SkillPoint uses an int skill_no.
 */
namespace Torvaria.ServerDataScheme
{
    public struct Skill
    {
        public string skill_no;

        public int level;
    }
}
