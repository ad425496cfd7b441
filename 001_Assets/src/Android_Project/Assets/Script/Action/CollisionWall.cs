using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 벽 표시. 이 컴포넌트가 붙은 콜라이더는 발사체/넉백을 막는다. (ActionSemantics)
    /// </summary>
    public class CollisionWall : MonoBehaviour
    {
    }
}
