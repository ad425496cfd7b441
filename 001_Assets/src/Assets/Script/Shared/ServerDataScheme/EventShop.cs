namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 이벤트 상점 (user.e_shop). no = EventShop 테이블 번호, e_time = 끝나는 시각, first/second/third = 각 슬롯을 샀는지 (0 이면 아직)</summary>
    public struct EventShop
    {
        public int no;

        public int e_time;

        public int first;

        public int second;

        public int third;
    }
}
