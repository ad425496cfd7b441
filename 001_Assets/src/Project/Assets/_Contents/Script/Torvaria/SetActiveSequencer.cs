/*
 * Each SetActive call switches on the next child in order; once every child has been used, further
 * calls throw.
 */
using UnityEngine;

namespace Torvaria
{
    public class SetActiveSequencer : MonoBehaviour
    {
        private int count = 0;
        void SetActive()
        {
            if (transform.childCount <= count)
            {
                throw new System.Exception();
            }
            transform.GetChild(count++).gameObject.SetActive(true);
        }
    }

}
