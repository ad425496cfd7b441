using System.Collections.Generic;
namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 길드 활동 점수 (e_time 까지 유효, sub: 받은 보상 번호)</summary>
    public struct GuildActivePoint
    {
        public int point;

        public List<int> sub;

        public int e_time;
    }
}
