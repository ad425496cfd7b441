/*
 * Holds the scene references for the character status panel. Its only logic is PointInfo, which
 * shows a stat value and its signed difference.
 */
using UnityEngine;

using Fensanix;
using static Fensanix.ANewGDR;
//using PacketClass;

using Debug = UnityEngine.Debug;

namespace Torvaria
{
    public class CharacterStatusUI : BaseSceneUI
    {
        [System.Serializable]
        public class PointInfo
        {
            public UILabel now;
            public UILabel comp;

            public void Set(float _now, float _comp)
            {
                now.text = _now.ToString();

                // A negative difference uses the low-score color and shows its magnitude after a
                // minus, so -3.5 gives (-3.5); zero counts as an increase and shows (+0).
                if (_comp < 0.0f)
                {
                    comp.color = Define.Color.lowScore;
                    comp.text = "(-" + (-_comp) + ")";
                }
                else
                {
                    comp.color = Define.Color.highScore;
                    comp.text = "(+" + _comp + ")";
                }
            }
        }

        public CharacterPortraitUI charPortUI;
        public UILabel characterName;
        public UILabel level;
        public UILabel exp;
        public UISprite expGauge;
        public UISprite expGaugeBack;
        public MainStatUI statUI;

        public UIGrid grid;

        public GameObject[] pcComp;
        public GameObject[] creatureComp;
        public GameObject[] nonParyComp;

        public EnchantUI enchantUI;
    }
}
