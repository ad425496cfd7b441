namespace Torvaria
{
    /// <summary>
    /// 로그인한 플레이어의 데이터
    /// </summary>
    public class GamerData
    {
        /// 선택한(플레이 중인) 스테이지
        public int selectStageID;
    }
}
