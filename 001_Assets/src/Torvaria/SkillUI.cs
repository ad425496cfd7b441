/*
 * Switches a row of tabs, each a pair of on and off objects, so that only the chosen tab shows its
 * on object.
 */
using UnityEngine;

using System;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    [Serializable]
    public class TabUI
    {
        [Serializable]
        public class Switch
        {
            public GameObject on;
            public GameObject off;

            public void On()
            {
                on.SetActive(true);
                off.SetActive(false);
            }

            public void Off()
            {
                off.SetActive(true);
                on.SetActive(false);
            }
        }

        public Switch[] tabs;

        public void OffAll()
        {
            foreach (Switch tab in tabs)
            {
                tab.Off();
            }
        }

        public void On(object _index)
        {
            OffAll();
            // The index is unboxed to int, so it must be a boxed int or an int-based enum, and it
            // must lie within the tabs array.
            tabs[(int)_index].On();
        }
    }
}
