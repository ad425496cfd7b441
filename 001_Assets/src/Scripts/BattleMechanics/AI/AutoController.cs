using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 조종 중인 캐릭터의 자동 전투.
    /// 붙어 있는 동안, 캐릭터가 사용자의 명령을 끝내고 쉬고 있으면 그 캐릭터의 AI 를 다시 켠다.
    /// </summary>
    public class AutoController : MonoBehaviour
    {
        public static float IdleTime = 0.5f;    // 쉬기 시작해서 AI 를 켜기까지

        ActionAgent agent;
        float idleSince = -1f;

        void Start()
        {
            agent = ActionAgent.Get(gameObject);
        }

        void Update()
        {
            if (agent == null)
            {
                agent = ActionAgent.Get(gameObject);
                if (agent == null)
                {
                    return;
                }
            }

            AIController ai = GetComponent<AIController>();
            if (ai == null || ai.enabled || !agent.IsActable())
            {
                idleSince = -1f;
                return;
            }

            bool idle = agent.PlayingData == null && agent.Motor.Velocity.magnitude < 0.1f;
            if (!idle)
            {
                idleSince = -1f;
                return;
            }

            if (idleSince < 0f)
            {
                idleSince = Time.time;
                return;
            }

            if (Time.time - idleSince >= IdleTime)
            {
                idleSince = -1f;
                ai.SetEnabled(true);
            }
        }
    }
}
