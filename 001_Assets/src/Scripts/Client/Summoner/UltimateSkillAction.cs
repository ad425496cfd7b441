using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 궁극기 연출 카메라를 나타내는 컴포넌트. (Summoner.UltimateCamera)
    /// </summary>
    public class UltimateSkillAction : MonoBehaviour
    {
    }
}
