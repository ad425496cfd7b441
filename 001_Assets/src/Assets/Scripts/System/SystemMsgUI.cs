/*
 * Modal message box with either an OK button or a Yes/No pair. Callers store callbacks with
 * SetFuncYes and SetFuncNo before Show(text, false), or pass an OK callback to a Show overload.
 * Every overload ends in Show(text, bool), which restores any replaced OK label, opens the window,
 * registers Hide with References.SetUIHide, picks the buttons and fires signalOnShow. Button
 * handlers play a sound, invoke and clear their callback, and close the box. Hide acts like No
 * unless IsHide was set.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class SystemMsgUI : MonoBehaviour
    {
		public GameObject window;
        public UILabel label;
        public GameObject yesOrNo;
        public GameObject ok;
		public FCHelperEX signalOnShow;
        public FCHelperEX signalOnDisable; 

        public Util.BaseDelegateParams funcYes;
        public object[] funcYesParams;
        public Util.BaseDelegateParams funcNo;
        public object[] funcNoParams;
        public Util.BaseDelegateParams funcOK;
        public object[] funcOKParams;

        public UILabel okBtnLabel;
        public UILabel YesBtnLabel;
        public UILabel noBtnLabel;

        /// <summary>
        /// Holds the OK label text replaced by a custom button text, so the next Show can put it
        /// back.
        /// </summary>
        private string orgOKText = string.Empty;

        void SetLabel()
        {
            okBtnLabel.text = StringTable.Get("$$Confirm");
            YesBtnLabel.text = StringTable.Get("$$Yes");
            noBtnLabel.text = StringTable.Get("$$No");
        }

        public void SetFuncYes(Util.BaseDelegateParams _func, params object[] _params)
        {
            funcYes = _func;
            funcYesParams = _params; 
        }

        public void SetFuncNo(Util.BaseDelegateParams _func, params object[] _params)
        {
            funcNo = _func;
            funcNoParams = _params; 
        }

        public void Show(string _text)
        {
            // Clears any earlier OK callback so a plain message does not fire it.
            funcOK = null;
            funcOKParams = null;
            Show(_text,  true);
        }
		private bool IsHide= false;
		public void Show(string _text,bool _ok,bool _IsHide)
		{
			funcOK = null;
			funcOKParams = null;
			Show(_text,  _ok);
			// Set after the core Show, because that call resets IsHide to false.
			IsHide = _IsHide;
		}
        public void Show(string _text, string _btnText, Util.BaseDelegateParams _func, params object[] _params)
        {
            this.funcOK = _func;
            funcOKParams = _params;
            Show(_text, true);
            // The label is replaced after Show, because Show first restores any older orgOKText.
            UILabel label = ok.GetComponentInChildren<UILabel>();
            orgOKText = label.text;
            label.text = _btnText;
        }

        public void Show(string _text, Util.BaseDelegateParams _func, params object[] _params)
        {
            funcOK = _func;
            funcOKParams = _params;
            Show(_text, true);
        }

        public void Show(string _text, bool _ok)
        {
            if (!string.IsNullOrEmpty(orgOKText))
            {
                ok.GetComponentInChildren<UILabel>(true).text = orgOKText;
                orgOKText = string.Empty;
            }
            window.SetActive(true);
			IsHide = false;
			References.SetUIHide(References.UIBack.SystemUI,Hide); 

            if (_ok)
            {
                ok.SetActive(true);
                yesOrNo.SetActive(false);
            }
            else
            {
                yesOrNo.SetActive(true);
                ok.SetActive(false);
            }

            label.text = _text;

            signalOnShow.Call();
        }

        

        void Start()
        {
            SetLabel();
        }

        void OnDisable()
        {
            signalOnDisable.Call();
        }

        void OnYes()
        {
            ReferencesSound.Inst.Play(GUIACType.snd_button_press); 
            // Not null-checked, so SetFuncYes must be called before a Yes/No box is shown.
            funcYes(funcYesParams);
            funcYes = null;
            funcYesParams = null;
            funcNo = null;
            funcNoParams = null;

            // The callbacks are already cleared, and in Yes/No mode OK is hidden. With IsHide
            // false, Hide runs OnNo, finds funcNo null and just closes.
            Hide();
        }

        void OnNo()
        {
            ReferencesSound.Inst.Play(GUIACType.snd_button_press); 
            // In OK mode, a No request, such as Hide, is treated as pressing OK, so the OK
            // callback still runs.
            if (ok.activeSelf)
            {
                OnOK();
                return;
            }
            
            if (funcNo == null)
            {
                SetHide(); 
                return;
            }

            funcNo(funcNoParams);
            funcYes = null;
            funcYesParams = null;
            funcNo = null;
            funcNoParams = null;

            SetHide();
        }
        
        void OnOK()
        {
            ReferencesSound.Inst.Play(GUIACType.snd_button_press);

            if (funcOK == null)
            {
                SetHide(); 
                return;
            }

            funcOK(funcOKParams);
            funcOK = null;
            funcOKParams = null;

            SetHide(); 
        }

		public void Hide()
		{			
			// Without IsHide, an external hide goes through the button logic so a pending No or OK
			// callback is not skipped.
			if(!IsHide){				
				OnNo();
			}else{
				SetHide(); 
			}
		}

        void SetHide()
        {
			
            window.SetActive(false);
			// The UI state is restored after the window closes.
			References.SetUIStatue();

        }
    }
}
