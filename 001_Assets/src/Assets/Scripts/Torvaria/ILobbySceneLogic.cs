using UnityEngine;

namespace Torvaria
{
    //로비 씬 로직.. 로비 UI 들이 씬 로직을 받을 때 쓰는 인터페이스
    public interface ILobbySceneLogic
    {
        GameObject _GameObject { get; }
    }
}
