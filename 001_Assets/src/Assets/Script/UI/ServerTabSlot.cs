/*
 * Sets up one tab of the server selection box and switches between its on and off objects. Index 0
 * is the recommended-server tab, and every other tab is labelled with a range of ten servers.
 */
using UnityEngine;

namespace Torvaria 
{
    public class ServerTabSlot : MonoBehaviour 
    {
        public GameObject mOn;
        public GameObject mOff; 
        public UILabel mTabLabel;
        public UILabel mTabOnLabel;

        private int mIndex;
        private ServerSelectBoxUI mServerSelectUI;

	    public void Init(int _Index, ServerSelectBoxUI _ServerSelectUI)
        {
            mIndex = _Index;
            mServerSelectUI = _ServerSelectUI;

            if (mIndex == 0)
            {
                mTabLabel.text = StringTable.Get("$$RecommendServer");
                mTabOnLabel.text = StringTable.Get("$$RecommendServer");
            }
            else
            {
                // Tab n covers servers 10n - 9 to 10n; for example, index 2 shows 11~20.
                int nIndex = _Index * 10;
                int nServerFrist = nIndex - 9;
                string sIndex = nServerFrist.ToString() + "~" + nIndex.ToString();

                mTabLabel.text = sIndex;
                mTabOnLabel.text = sIndex;
            }     
        }

        public void SetToggle(bool _Value)
        {
            mOn.SetActive(_Value);
            mOff.SetActive(!_Value);
        }
    }
}
