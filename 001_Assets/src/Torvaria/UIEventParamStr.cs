/*
 * Supplies an inspector-set string as an AUIEventTrigger event parameter.
 */
namespace Torvaria
{
    public class UIEventParamStr : AUIEventTrigger.Param
    {
        public string param;

        public override object Data
        {
            get
            {
                return param;
            }
        }
    }
}
