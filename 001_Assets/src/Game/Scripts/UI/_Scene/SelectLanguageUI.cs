/*
 * A language picker on the login scene. Start restores the language saved in user data when one
 * exists and otherwise keeps StringTable's current language. OnClickLanguage applies a chosen
 * language. Every path ends in SetLanguage, which updates the caption and writes the language
 * through References.
 */
using UnityEngine;

namespace Torvaria
{
    public class SelectLanguageUI : MonoBehaviour
    {
	
        public ServerSelectUI mServerSelectUI;
        public UILabel mLanguage;
        public GameObject mBack;
	
        void Start()
        {
            if (References.LanguageDataExists())
            {
                if (UserData.GetValue(Define.Value.UserLanguageKey) != null)
                {
                    // The saved value is an int that is cast directly to
                    // StringTable.StringLanguage.
                    int _Value = (int)UserData.GetValue(Define.Value.UserLanguageKey);

                    StringTable.StringLanguage _Language = (StringTable.StringLanguage)_Value;
                    StringTable.Inst.SetLanguage(_Language);

                    SetLanguage(_Language);
                }
                else
                {
                    SetLanguage(StringTable.Inst.language);
                }
            }
            else
            {
                SetLanguage(StringTable.Inst.language);
            }
        }
	
        void Update()
        {
		
        }
	
        /// <summary>
        /// Toggles the language list open or closed.
        /// </summary>
        public void OnClickBtn()
        {
            if (mBack.activeSelf == true)
            {
                mBack.SetActive(false);
            }
            else
            {
                mBack.SetActive(true);
            }
        }

        public void OnClickLanguage(int _Index)
        {
            // The button index is cast straight to the enum, so the order of the buttons must
            // match the enum values. SetLoadAll(false) follows the language switch.
            StringTable.StringLanguage _Language = (StringTable.StringLanguage)_Index;

            StringTable.Inst.SetLanguage(_Language);
            GameDataRepository.Inst.SetLoadAll(false);

            SetLanguage(_Language);
        }

        void SetLanguage(StringTable.StringLanguage _Language)
        {
            // A language other than these two leaves the caption unchanged but is still written.
            switch (_Language)
            {
                case StringTable.StringLanguage.Korean:
                    mLanguage.text = "한국어";
                    break;
                case StringTable.StringLanguage.Englash:
                    mLanguage.text = "English";
                    break;
            }

            References.Inst.WriteLanguage();
        }
    }

}
