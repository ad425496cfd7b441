/*
 * Shows a gold amount on a label as plain integer text.
 */
using UnityEngine;
using Torvaria;

namespace Torvaria
{
    public class GoldUI : MonoBehaviour
    {
        public UILabel amount;

        public void Init(int _amout)
        {
            amount.text = _amout.ToString();
        }
    }
}
