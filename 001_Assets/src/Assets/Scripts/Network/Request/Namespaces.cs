// 호출하는 파일들이 using 으로 여는 요청 묶음 가운데 아직 요청 클래스가 없는 것들

namespace Torvaria.Net.Request.Attend
{
}

namespace Torvaria.Net.Request.Chat
{
}

namespace Torvaria.Net.Request.Game
{
}

namespace Torvaria.Net.Request.Gamer
{
}

namespace Torvaria.Net.Request.Lobby
{
}

namespace Torvaria.Net.Request.Poket
{
}

namespace Torvaria.Net.Request.PvP
{
}

namespace Torvaria.Net.Request.Worship
{
}
