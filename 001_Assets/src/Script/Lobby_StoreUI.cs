/*
 * Shows one store sub-panel at a time and remembers the first panel opened since the store was
 * last hidden. OnShow hides every panel in compoents and then activates the GameObject passed as
 * its parameter. HideStore goes back to that first panel before it hides the store.
 */
using UnityEngine;
using Torvaria;

namespace Torvaria
{
    public class StoreUI : BaseSceneUI
    {

        public GameObject[] compoents;
        GameObject cur;
        GameObject prev;

        protected override void OnShow(object _param)
        {
            foreach (GameObject go in compoents)
                go.SetActive(false);

            // The parameter must be a GameObject; anything else makes cur null and the next line
            // throws.
            cur = _param as GameObject;
            cur.SetActive(true);

            // prev is recorded only when empty, so it keeps the first panel opened. Example:
            // Show(A) then Show(B) leaves prev = A and cur = B.
            if (prev == null)
                prev = cur;
        }

        protected override void OnHide()
        {
            prev = null;
        }

        void HideStore()
        {
            // Continuing the example, HideStore clears prev and shows A again, which records A as
            // both prev and cur. A second HideStore finds prev == cur and hides the store.
            if (prev != null && prev != cur)
            {
                GameObject _prev = prev;
                prev = null;
                Show(_prev);
                return;
            }
                

            Hide();
        }
    }
}
