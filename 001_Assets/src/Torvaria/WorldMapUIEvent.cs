/*
 * Events 0 to 5: a show and a hide for each of three world map panels.
 */
namespace Torvaria
{
    //월드맵 UI 이벤트.. WorldMapUITriggerManager.NumEvents(6) 만큼.
    public enum WorldMapUIEvent
    {
        ShowStageSelection = 0,
        HideStageSelection,
        ShowSystemMsg,
        HideSystemMsg,
        ShowBattleMode,
        HideBattleMode,
    }
}
