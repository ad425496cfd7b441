/*
 * Lets the inspector pick a lobby event and a lobby layer check for AUIEventTrigger, which reads
 * both as ints; the layer check defaults to ManualLayer.
 */
namespace Torvaria
{
    public class LobbyUIEventTrigger : AUIEventTrigger
    {
        public LobbyUIEvent eventID;

        protected override int EventID
        {
            get
            {
                return (int)eventID;
            }
        }

        public LobbyUILayer checkLayer = LobbyUILayer.ManualLayer;

        protected override int CustomCheckLayer
        {
            get
            {
                return (int)checkLayer;
            }
        }
    }
}
