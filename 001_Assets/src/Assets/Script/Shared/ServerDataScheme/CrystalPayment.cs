using System.Collections.Generic;

namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 크리스탈(jewel) 결제 자원. 사용(n_use)/구매(n_buy) 횟수와 그 이벤트 번호, 2배 이벤트를 받은 목록(first)</summary>
    public struct CrystalPayment
    {
        /// 이벤트 기간 동안 쓰거나 산 양
        public struct EventCount
        {
            public int count;

            public int event_no;
        }

        public int count;

        public EventCount n_use;

        public EventCount n_buy;

        public List<int> first;
    }
}
