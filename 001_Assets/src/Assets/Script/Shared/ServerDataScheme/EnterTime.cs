namespace Torvaria.ServerDataScheme
{
    /// <summary>서버 데이터: 하루 세 번 무료 입장 콘텐츠의 입장 시각 (0 이면 아직 안 들어감)</summary>
    public struct EnterTime
    {
        public int first;

        public int second;

        public int third;
    }
}
