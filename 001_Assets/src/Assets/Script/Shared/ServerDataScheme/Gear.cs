/*
 * Server data shape for one gear piece: level and its cap, grade, and two integer lists, options
 * and f_options.
 */
using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 수호자 장비</summary>
    public struct Gear
    {
        public int level;

        public int maxlevel;

        public int grade;

        public List<int> options;

        public List<int> f_options;
    }
}
