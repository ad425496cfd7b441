using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 씬 관리
    /// </summary>
    public class SceneManager : MonoBehaviour
    {
        /// 기기의 로딩 표시를 켠다
        public static void StartActivityIndicator()
        {
            Handheld.StartActivityIndicator();
        }

        public static void StopActivityIndicator()
        {
            Handheld.StopActivityIndicator();
        }
    }
}
