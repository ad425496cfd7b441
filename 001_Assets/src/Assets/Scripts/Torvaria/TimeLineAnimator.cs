/*
 * Finds a legacy Animation component and plays ShopCard once before looping LobbyIdle; without a
 * ShopCard clip it loops LobbyIdle at once.
 */
using UnityEngine;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    //로비에서 보여주는 가디언 모델의 동작 순서.. 등장 동작(ShopCard)을 한 번 하고 로비 대기 동작(LobbyIdle)을 반복한다.
    public class TimeLineAnimator : MonoBehaviour
    {
        private AData mCharacterTable;

        public AData CharacterTable { get { return mCharacterTable; } }

        public void Init(AData _CharacterTable)
        {
            mCharacterTable = _CharacterTable;

            // The component may sit on this object or on a child; with neither, the table is still
            // stored but nothing plays.
            Animation anim = GetComponent<Animation>();
            if (anim == null)
            {
                anim = GetComponentInChildren<Animation>();
            }
            if (anim == null)
            {
                return;
            }

            if (anim.GetClip(Define.AnimName.ShopCard) != null)
            {
                anim.Play(Define.AnimName.ShopCard);
                if (anim.GetClip(Define.AnimName.LobbyIdle) != null)
                {
                    // Loop mode is set before queueing, and PlayQueued starts the idle clip only
                    // after ShopCard ends, so the model keeps idling from then on.
                    anim[Define.AnimName.LobbyIdle].wrapMode = WrapMode.Loop;
                    anim.PlayQueued(Define.AnimName.LobbyIdle);
                }
            }
            else if (anim.GetClip(Define.AnimName.LobbyIdle) != null)
            {
                anim[Define.AnimName.LobbyIdle].wrapMode = WrapMode.Loop;
                anim.Play(Define.AnimName.LobbyIdle);
            }
        }
    }
}
