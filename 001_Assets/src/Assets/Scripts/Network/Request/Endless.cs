// 서버 요청 클래스 묶음: 요청 경로와 필드 이름은 서버(stubs/GameServer)와 같은 규칙 (BaseData 참고)
using System.Collections.Generic;

namespace Torvaria.Net.Request
{
    /// <summary>Endless 요청들</summary>
    public static class Endless
    {
        /// <summary>서버 요청 Endless.Info ("/Endless/Info")</summary>
        public class Info : BaseData
        {
            public Info() : base(ID.Endless_Info)
            {
            }
        }

        /// <summary>서버 요청 Endless.Open ("/Endless/Open")</summary>
        public class Open : BaseData
        {
            public Open() : base(ID.Endless_Open)
            {
            }
        }

        /// <summary>서버 요청 Endless.Begin ("/Endless/Begin")</summary>
        public class Begin : BaseData
        {
            public readonly int floor;

            public Begin(int _floor) : base(ID.Endless_Begin)
            {
                floor = _floor;
                AddField("floor", _floor);
            }
        }

        /// <summary>서버 요청 Endless.End ("/Endless/End")</summary>
        public class End : BaseData
        {
            public readonly int floor;

            public End(int _floor) : base(ID.Endless_End)
            {
                floor = _floor;
                AddField("floor", _floor);
            }
        }

        /// <summary>서버 요청 Endless.Clean ("/Endless/Clean")</summary>
        public class Clean : BaseData
        {
            public readonly int percent;

            public Clean(int _percent) : base(ID.Endless_Clean)
            {
                percent = _percent;
                AddField("percent", _percent);
            }
        }
    }
}
