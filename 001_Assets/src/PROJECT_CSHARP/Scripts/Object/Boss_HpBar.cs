/*
 * Mirrors a stat's HP on a boss gauge. Init subscribes to the stat's HP-change event, fills the
 * gauge and parks the highlight at maxHighlight. Each change then sets the fill to HP/HPMax and
 * slides the highlight left by the lost fraction of the span.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria {
    public class BossHPBar : MonoBehaviour {
        public float maxHighlight = 0f;
        public float minHighlight = 0f;

        public UISprite    gauge     = null;
        public GameObject  highlight = null;

        Stat  stat = null;
        float lengthHighlight = 0;

        public void Init(Stat _stat) {
            stat = _stat;
            stat.eventOnChangeHP += OnChangeHP;

            lengthHighlight = maxHighlight - minHighlight;
            Vector3 locPos = highlight.transform.localPosition;
            locPos.x = maxHighlight;
            highlight.transform.localPosition = locPos;

            gauge.fillAmount = 1.0f;
        }

        void OnChangeHP(object[] _params) {
            float ratio = stat.HP / stat.HPMax;
            gauge.fillAmount = ratio;

            Vector3 locPos = highlight.transform.localPosition;
            // Example: max 100 and min -100 give a span of 200; at ratio 0.25, x = 100 - 0.75 *
            // 200 = -50.
            locPos.x = maxHighlight - (1.0f - ratio) * lengthHighlight;
            highlight.transform.localPosition = locPos;
        }
    }
}
