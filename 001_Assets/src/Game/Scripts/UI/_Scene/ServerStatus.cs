namespace Torvaria
{
    /// 서버 목록에 보이는 서버 상태 (서버가 "NEW", "HOT", "BUSY", "CHECK" 로 알린다)
    public enum ServerStatus
    {
        NEW,
        HOT,
        BUSY,
        CHECK,
    }
}
