/*
 * Loads the achievement list panel and the achievement/unlock notice panel from their prefabs
 * under this object through LobbySceneLogic.LoadUI, which fills the two fields by reference.
 */
using UnityEngine;

namespace Torvaria {
public class AchievementUpperObject : MonoBehaviour {

    public AchievementListUI mAchievementListUI;    //업적 목록 (일일/일반/서버오픈/접속)
    public AchieveShowUI mAchieveShowUI;            //업적 달성/컨텐츠 오픈 알림

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<AchievementListUI>(ref this.mAchievementListUI, "UIPrefabs/Achievement/01_AchievementList", this.transform, false);
        LobbySceneLogic.LoadUI<AchieveShowUI>(ref this.mAchieveShowUI, "UIPrefabs/Achievement/02_AchieveShow", this.transform, false);
    }
}

}
