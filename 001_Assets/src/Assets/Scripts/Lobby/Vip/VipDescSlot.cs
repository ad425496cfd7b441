/*
 * Turns a horizontal swipe on this slot into a page change on the lobby VIP info panel.
 */
using UnityEngine;

namespace Torvaria {
public class VipDescSlot : MonoBehaviour {

    int Move;       //2번 왼쪽 1번 오른쪽
    bool IsUp;
    void OnDrag(Vector2 delta)
    {        
        // Any step moving more than 30 vertically cancels the swipe until release; otherwise a
        // step past 40 horizontally sets Move, so delta (-50, 5) gives 2 and release calls
        // OnClickRightVip.
        if (delta.y > 30 || delta.y < -30)
        {
            IsUp = true;
            return;
        }

        if (delta.x > 40)
        {
            Move = 1;
        }
        else if (delta.x < -40)
        {
            Move = 2;
        }        
    }

    void OnPress(bool isDown)
    {
        if (!isDown)
        {
            if (!IsUp)
            {
                if (Move == 2) //좌
                {                    
                    LobbySceneLogic.Inst.vipInfoUI.OnClickRightVip();
                }
                else if (Move == 1) //우
                {
                    LobbySceneLogic.Inst.vipInfoUI.OnClickLeftVip();
                }
            }

            IsUp = false;
        }

        // Move is cleared on both press and release, so each gesture starts with no direction.
        Move = 0;
    }
}

}
