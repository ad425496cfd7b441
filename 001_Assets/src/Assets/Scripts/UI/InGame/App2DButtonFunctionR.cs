using UnityEngine;


namespace Torvaria
{
    /// <summary>
    /// Every button here forwards to ReferencesUIRoot.Inst.buttonFunction, so that instance must
    /// exist when a button is clicked.
    /// </summary>
    public class App2DButtonFunctionR : MonoBehaviour
    {
        /// <summary>
        /// 2X 버튼
        /// </summary>
        public void OnClick2X()
        {
            ReferencesUIRoot.Inst.buttonFunction.OnClick2X();

        }


        /// <summary>
        /// 자동 버튼
        /// </summary>
        public void OnClickAutoBtn()
        {
            ReferencesUIRoot.Inst.buttonFunction.OnClickAutoBtn();

        }

        /// <summary>
        /// 리플레이 버튼
        /// </summary>
        public void OnClickReplay()
        {
            ReferencesUIRoot.Inst.buttonFunction.OnPressReplay();

        }

        /// <summary>
        /// 나감
        /// </summary>
        public void ShowToLobbyMsg()
        {
            // This opens the give-up dialog, not App2DButtonFunction.ShowToLobbyMsg.
            ReferencesUIRoot.Inst.buttonFunction.ShowGiveUpMsg();
        }

        /// <summary>
        /// 스킵
        /// </summary>
        public void ShowSkipMsg()
        {
            ReferencesUIRoot.Inst.buttonFunction.ShowSkipMsg();
        }

        /// <summary>
        /// 메인 캐릭터 클릭
        /// </summary>
        public void OnClickMainCharacter()
        {
            ReferencesUIRoot.Inst.buttonFunction.OnClickMainCharacter();
        }

        /// <summary>
        /// 서번트 클릭
        /// </summary>
        public void OnClickServant(int _Index)
        {
            ReferencesUIRoot.Inst.buttonFunction.OnClickServant(_Index);
        }
    }
}
