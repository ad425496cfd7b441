// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request.Servant
{
    /// <summary>서버 요청 Servant.Potion ("/Servant/Potion")</summary>
    public class Potion : BaseData
    {
        public readonly int guardian_no;
        public readonly List<Torvaria.ServerDataScheme.UsePotion> potions;

        public Potion(int _guardian_no, List<Torvaria.ServerDataScheme.UsePotion> _potions) : base(ID.Servant_Potion)
        {
            guardian_no = _guardian_no;
            potions = _potions;
            AddField("guardian_no", _guardian_no);
            AddField("potions", _potions);
        }
    }
}
