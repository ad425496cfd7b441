/*
 * Shows a message in systemMsgUI, translating it through StringTable when it is a convertible key
 * and otherwise showing it unchanged.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class SystemMenuFunctions : MonoBehaviour
    {
        public SystemMsgUI systemMsgUI;
        
        void ShowMsgBox(string _msg)
		{
			string text = _msg; 
			if (StringTable.Convertible(_msg))
			{
				text = StringTable.Get(_msg);
			}
			systemMsgUI.Show(text); 
		}
    }


}
