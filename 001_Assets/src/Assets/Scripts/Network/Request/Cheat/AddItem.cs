// 서버 요청 클래스: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)

namespace Torvaria.Net.Request.Cheat
{
    /// <summary>서버 요청 Cheat.AddItem ("/Cheat/AddItem")</summary>
    public class AddItem : BaseData
    {
        public readonly int item_no;
        public readonly int count;

        public AddItem(int _item_no, int _count) : base(ID.Cheat_AddItem)
        {
            item_no = _item_no;
            count = _count;
            AddField("item_no", _item_no);
            AddField("count", _count);
        }
    }
}
