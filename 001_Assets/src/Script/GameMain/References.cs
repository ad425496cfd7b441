using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 게임 전역에서 찾아 쓰는 객체들의 모음
    /// </summary>
    public class References : MonoBehaviour
    {
        /// 로그인한 플레이어의 데이터
        public static GamerData _GamerData;
    }
}
