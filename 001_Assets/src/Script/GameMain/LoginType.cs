namespace Torvaria
{
    /// <summary>
    /// 로그인 방식 (기기에 저장되는 서버 선택 정보에 함께 남는다)
    /// </summary>
    public enum LoginType
    {
        None,
        Guest,
        Google,
        Mobi,
    }
}
