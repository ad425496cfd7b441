/*
 * Lets the inspector pick a world map event and a world map layer check, which AUIEventTrigger
 * reads as ints; the layer check defaults to ManualLayer.
 */
namespace Torvaria
{
    public class WorldMapUIEventTrigger : AUIEventTrigger
    {
        public WorldMapUIEvent eventID;

        protected override int EventID
        {
            get
            {
                return (int)eventID;
            }
        }

        public WorldMapUILayer checkLayer = WorldMapUILayer.ManualLayer;

        protected override int CustomCheckLayer
        {
            get
            {
                return (int)checkLayer;
            }
        }
    }
}
