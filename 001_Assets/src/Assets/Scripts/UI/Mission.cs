using System.Collections.Generic;

namespace Torvaria
{
    /// <summary>
    /// 오늘의 임무(토벌): 서버의 user.tobol
    /// </summary>
    public class Mission
    {
        /// 임무 한 칸: 임무(RandomTask 테이블) 번호, 스테이지 번호, 끝냈는지, 보상 (MissionData.SetReward 의 번호들)
        public class Slot
        {
            public int no;
            public int stage_no;
            public int clear;
            public List<int> reward = new List<int>();
        }

        /// 오늘 임무를 새로 받은 횟수
        public int count;
        /// 칸 번호 -> 임무
        public Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
    }
}
