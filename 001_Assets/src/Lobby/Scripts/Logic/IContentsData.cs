namespace Torvaria
{
    /// <summary>
    /// 콘텐츠(ContentsInfo 테이블의 한 콘텐츠)를 보여주는 쪽이 갖는 표시. 불러 쓰는 멤버는 없다 (ContentsUI)
    /// </summary>
    public interface IContentsData
    {
    }
}
