// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.SPoint ("/Servant/SPoint")</summary>
    public class SPoint : BaseData
    {
        public readonly int guardian_no;
        public readonly List<Torvaria.ServerDataScheme.SkillPoint> skills;

        public SPoint(int _guardian_no, List<Torvaria.ServerDataScheme.SkillPoint> _skills) : base(ID.Servant_SPoint)
        {
            guardian_no = _guardian_no;
            skills = _skills;
            AddField("guardian_no", _guardian_no);
            AddField("skills", _skills);
        }
    }
}
