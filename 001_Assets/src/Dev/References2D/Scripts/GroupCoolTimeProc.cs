/*
 * SetGroupCoolTime fills remain with groupCoolTime and shows the block. A coroutine then counts
 * remain down each frame and hides the block at zero. Calling it again while the countdown runs
 * only refills remain, so there is never a second coroutine. OnDisable sets remain to zero and
 * hides the block.
 */
using System.Collections;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 필살기 그룹 쿨타임: 누군가 필살기를 쓰면 잠시 다른 필살기를 막는다
    /// (막는 동안 References2D.ultimateSkillBlock 이 켜진다)
    /// </summary>
    public class GroupCoolTimeProc : MonoBehaviour
    {
        /// 막는 시간 (초)
        public float groupCoolTime = 1.0f;

        float remain = 0f;

        public bool IsCoolTime
        {
            get { return remain > 0f; }
        }

        public void SetGroupCoolTime()
        {
            // This reads whether a countdown is already running before remain is refilled.
            bool running = remain > 0f;
            remain = groupCoolTime;

            SetBlock(true);

            if (!running)
            {
                StartCoroutine(CoroutineCoolTime());
            }
        }

        IEnumerator CoroutineCoolTime()
        {
            while (remain > 0f)
            {
                yield return null;
                // Time.deltaTime is scaled, so the cooldown runs slower or faster with the time
                // scale.
                remain -= Time.deltaTime;
            }

            remain = 0f;
            SetBlock(false);
        }

        void OnDisable()
        {
            // Once remain is zero, a coroutine that is still running leaves its loop on its next
            // check, and the next SetGroupCoolTime starts a new one.
            remain = 0f;
            SetBlock(false);
        }

        static void SetBlock(bool _block)
        {
            // With no References2D instance or no block object, nothing is shown or hidden.
            if (References2D.Inst == null || References2D.Inst.ultimateSkillBlock == null) return;
            References2D.Inst.ultimateSkillBlock.SetActive(_block);
        }
    }
}
