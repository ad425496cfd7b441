namespace Torvaria
{
    //로비 UI 레이어.. LobbyUITriggerManager.NumLayers(7) 만큼. ManualLayer 는 레이어를 따지지 않는다 (AUITriggerManager.ManualLayer).
    public enum LobbyUILayer
    {
        ManualLayer = AUITriggerManager.ManualLayer,
        Default = 0,
        CharacterStatus,
        LeaderList,
        Equipments,
        Skill,
        SystemMsg,
        BattleMode,
    }
}
