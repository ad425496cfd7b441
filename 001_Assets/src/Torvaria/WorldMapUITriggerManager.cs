/*
 * Drives the world map's stage selection panel from numbered events. RegisterFuncs binds the stage
 * selection and battle mode events to handlers. SetupLayerMap pairs each event with the layer it
 * is raised from and the layer it moves to, so stage selection and battle mode each open from
 * Default and return to it.
 */
using UnityEngine;

namespace Torvaria
{
    public class WorldMapUITriggerManager : ABaseUITriggerManager
    {
        protected override int NumLayers
        {
            get { return 4; }
        }

        protected override int NumEvents
        {
            get { return 6; }
        }

        /// <summary>
        /// Typed wrappers let the registration and layer tables use world map enums instead of raw
        /// ints.
        /// </summary>
        void AddFunc(WorldMapUIEvent _event, OnEvent _func)
        {
            AddFunc((int)_event, _func);
        }

        protected override void RegisterFuncs()
        {
            AddFunc(WorldMapUIEvent.ShowStageSelection, ShowStageSelection);
            AddFunc(WorldMapUIEvent.HideStageSelection, HideStageSelection);

            AddFunc(WorldMapUIEvent.ShowBattleMode, ShowBattleMode);
            AddFunc(WorldMapUIEvent.HideBattleMode, HideBattleMode);
        }

        void SetLayerMap(
            WorldMapUIEvent _event,
            WorldMapUILayer _checkLayer,
            WorldMapUILayer _setLayer
            )
        {
            SetLayerMap((int)_event, (int)_checkLayer, (int)_setLayer);
        }

        protected override void SetupLayerMap()
        {
            // Show is checked against Default and moves to StageSelection; Hide reverses the pair.
            SetLayerMap(WorldMapUIEvent.ShowStageSelection, WorldMapUILayer.Default, WorldMapUILayer.StageSelection);
            SetLayerMap(WorldMapUIEvent.HideStageSelection, WorldMapUILayer.StageSelection, WorldMapUILayer.Default);

            SetLayerMap(WorldMapUIEvent.ShowSystemMsg, WorldMapUILayer.ManualLayer, WorldMapUILayer.SystemMsg);
            SetLayerMap(WorldMapUIEvent.HideSystemMsg, WorldMapUILayer.SystemMsg, WorldMapUILayer.ManualLayer);

            SetLayerMap(WorldMapUIEvent.ShowBattleMode, WorldMapUILayer.Default, WorldMapUILayer.BattleMode);
            SetLayerMap(WorldMapUIEvent.HideBattleMode, WorldMapUILayer.BattleMode, WorldMapUILayer.Default);
        }

        void ShowStageSelection(object _param)
        {
            // Passes the event parameter straight to the stage selection panel.
            GetComponent<StageSelectionUI>().Show(_param);
        }

        void HideStageSelection(object _param)
        {
            GetComponent<StageSelectionUI>().Hide();
        }
    }
}
