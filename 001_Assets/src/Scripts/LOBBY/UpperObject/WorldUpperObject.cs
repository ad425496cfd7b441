/*
 * Creates the stage selection and stage info panels from prefabs under this object when LoadUI
 * runs, keeping each instance in its public field for other lobby code.
 */
using UnityEngine;

namespace Torvaria {
public class WorldUpperObject : MonoBehaviour {

    public StageSelectUI mStageSelectUI;            //스테이지 선택
    public StageInfoPanelUI mStageInfoPanelUI;      //스테이지 전투 정보창(GoGo 버튼)

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<StageSelectUI>(ref this.mStageSelectUI, "UIPrefabs/World/01_Stage", this.transform, false);
        LobbySceneLogic.LoadUI<StageInfoPanelUI>(ref this.mStageInfoPanelUI, "UIPrefabs/World/02_StageInfo", this.transform, false);
    }

	// Use this for initialization
	void Awake () {
	
	}
}

}
