// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Guild
{
    /// <summary>서버 요청 Guild.Create ("/Guild/Create")</summary>
    public class Create : BaseData
    {
        public readonly string name;
        public readonly string notice;
        public readonly string icon;
        public readonly string intro;

        public Create(string _name, string _notice, string _icon, string _intro) : base(ID.Guild_Create)
        {
            name = _name;
            notice = _notice;
            icon = _icon;
            intro = _intro;
            AddField("name", _name);
            AddField("notice", _notice);
            AddField("icon", _icon);
            AddField("intro", _intro);
        }
    }
}
