// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Icon
{
    /// <summary>서버 요청 Icon.Change ("/Icon/Change")</summary>
    public class Change : BaseData
    {
        public readonly string icon;

        public Change(string _icon) : base(ID.Icon_Change)
        {
            icon = _icon;
            AddField("icon", _icon);
        }
    }
}
