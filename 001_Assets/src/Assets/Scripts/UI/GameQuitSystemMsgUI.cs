/*
 * Quit confirmation window with exit, recommended-game and cancel actions. Callers store callbacks
 * through SetFuncQuit and SetFuncCancel. OnClickExit and Cancel each invoke their own callback if
 * it is set, clear both pairs, and hide the window. Labels are filled from StringTable in Start.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class GameQuitSystemMsgUI : MonoBehaviour
    {
        public GameObject window;
        public Util.BaseDelegateParams funcYes;
        public object[] funcYesParams;
        public Util.BaseDelegateParams funcNo;
        public object[] funcNoParams;

        public UILabel mDesc;

        public UILabel mExitBtnLabel;
        public UILabel mUrlBtnLabel;


        void SetLabel()
        {
            mDesc.text = StringTable.Get("$$QuitConfirm");
            mExitBtnLabel.text = StringTable.Get("$$ContentsEnd");
            mUrlBtnLabel.text = StringTable.Get("$$SuggestGame");
        }

        public void SetFuncQuit(Util.BaseDelegateParams _func, params object[] _params)
        {
            funcYes = _func;
            funcYesParams = _params;
        }

        public void SetFuncCancel(Util.BaseDelegateParams _func, params object[] _params)
        {
            funcNo = _func;
            funcNoParams = _params;
        }

        /// <summary>
        /// Callbacks are not reset here, so they must be stored before or after each Show.
        /// </summary>
        public void Show()
        {
            window.SetActive(true);
        }

        void Start()
        {
            SetLabel();
        }

        public void OnClickExit()
        {
            if (funcYes != null)
            {
                funcYes(funcYesParams);
            }
            // Both pairs are cleared, so the next showing needs fresh callbacks.
            funcYes = null;
            funcYesParams = null;
            funcNo = null;
            funcNoParams = null;

            Hide();
        }
        
        public void OnClickShowRecommendGame()
         {
            // Opens an external page in the system browser and leaves the window open.
            Application.OpenURL("http://m.games.example/banner_ingame_google.php");
         }

        public void Cancel()
        {
            if (funcNo != null)
            {
                funcNo(funcNoParams);
            }
            funcYes = null;
            funcYesParams = null;
            funcNo = null;
            funcNoParams = null;

            Hide();
        }

        void Hide()
        {
            window.SetActive(false);
        }
    }
}
