using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 지금 전투 씬의 정보. (SceneInfo.Inst : SceneEnvInfo, SceneEnvProxy, MamanSceneLauncher)
    /// </summary>
    public interface ISceneInfo
    {
        int CurrentStageID { get; set; }

        /// 궁극기 연출 때 함께 보일 배경들.
        GameObject[] Backgrounds { get; }

        /// 몬스터 스포너들.
        GameObject[] SpawnInfos { get; }

        GameObject[] Particles { get; }

        /// 스테이지 전체에 거는 효과.
        GlobalEffect[] GlobalEffects { get; }

        bool GetAppearGuardians();

        /// 파티를 시작 지점에 다시 세운다.
        void ResetStartingPoint(float _radius);
    }
}
