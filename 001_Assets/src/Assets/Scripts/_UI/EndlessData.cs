using System.Collections.Generic;

namespace Torvaria
{
    /// <summary>
    /// 무한의 탑(Endless) 기록: 서버의 data.endless
    /// </summary>
    public class EndlessData
    {
        /// 오늘 들어간 횟수
        public int count;
        /// 지금 층과 가장 높이 오른 층
        public int step_no;
        /// <summary>
        /// step_max is kept apart from step_no. The current floor alone does not give the highest
        /// one reached.
        /// </summary>
        public int step_max;
        /// 깬 층들
        public List<int> steps = new List<int>();
        /// 횟수가 다시 차는 시각 (서버 초)
        public int e_time;
    }
}
