using UnityEngine;

namespace Torvaria {
public class ServantUpperObject : MonoBehaviour {

    public GuardianSelectUI mGuardianSelectUI;      //가디언 (정보/스킬/장비/레벨/진화...)

    public void LoadUI()
    {
        LobbySceneLogic.LoadUI<GuardianSelectUI>(ref this.mGuardianSelectUI, "UIPrefabs/Servant/01_GuardianSelect", this.transform, false);
    }

    //_Guardian 가디언의 _Type 탭을 연다 (null 이면 선택된/첫 가디언). _GuardianTab: 0 보유 가디언, 1 소환 전 가디언
    public void ShowGuardianView(Servant _Guardian, GuardianSelectUI.TabType _Type, int _GuardianTab)
    {
        LobbySceneLogic.Inst.topMenuUpperObject.AllHideUI();
        mGuardianSelectUI.Show(_Guardian, _Type, _GuardianTab);
    }
}

}
