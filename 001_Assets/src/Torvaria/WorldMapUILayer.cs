namespace Torvaria
{
    //월드맵 UI 레이어.. WorldMapUITriggerManager.NumLayers(4) 만큼. ManualLayer 는 레이어를 따지지 않는다.
    public enum WorldMapUILayer
    {
        /// <summary>
        /// Sits outside the numbered range. Default is 0, and the rest run to 3 for four layers.
        /// </summary>
        ManualLayer = AUITriggerManager.ManualLayer,
        Default = 0,
        StageSelection,
        SystemMsg,
        BattleMode,
    }
}
