namespace Fensanix
{
    /// <summary>
    /// 액션 시스템 없이 쓰는 앱
    /// </summary>
    public class BaseApp : App.ABaseApp
    {
    }
}
