using UnityEngine;
using Fensanix;
using System.Collections;
using System.Collections.Generic;


namespace Torvaria
{
    /** \ingroup __GP__ClassDescriptions
	 *  \par Class Description: 보스 강림 연출 UI
	 *  \par Created Date: 2013.05.03
	 */
    public class BossCameraActionUI : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers stay attached across instances. It is raised at the end of
        /// SetName, once the boss intro has finished.
        /// </summary>
        public static event Util.BaseDelegate eventOnEnd;
        /// <summary>
        /// 보스 이름 
        /// </summary>
        public UILabel mName;

        FollowTargetCamera mMainCamera;

        /// <summary>
        /// 보스 Prefab
        /// </summary>
        GameObject mBoss;

        /// <summary>
        /// Boss 스테이지시 화면이 보스쪽으로 이동후 도착시 등장 하는 animation 이름
        /// </summary>
        string mAnimName = "Gacha_Anim";

        /// <summary>
        /// 보스 이름
        /// </summary>
        string mBossName;
        
        /// <summary>
        /// 보스 수호신 List
        /// </summary>
        ArrayList mBossGuardians;

        /// <summary>
        /// 액션 체크
        /// </summary>
        bool IsAction = false;

        /// <summary>
        /// 화면 회전 종료후 연출함수 실행
        /// </summary>
        void Update()
        {            
            // Polls every frame until the camera stops moving. SetBossName sets IsAction, and
            // clearing it below makes the sequence run once per call.
            if (IsAction)
            {
                if (mMainCamera.IsCameraMove == false)
                {
                    //회전 action 을 중지 시킨다
                    IsAction = false;

                    //-1 보스의 ActionAgent 를 가져온다
                    ActionAgent boss_ac = ActionAgent.Get(mBoss);
                    
                    //-2 UI 시네마틱 레터박스 연출
                    References2D.Inst.refInGameUI.cinematicUI.StartCinematic();
                    References2D.Inst.refInGameUI.cinematicUI.gameObject.SetActive(true);
                    
                    
                    //-4 보스의 action animation 연출
                    AnimationClip ac = null;
                    // A clip is used only when the boss has an Animation component and that
                    // component has a state with mAnimName.
                    if (boss_ac.gameObject.animation != null && boss_ac.gameObject.animation[mAnimName] != null)
                    {
                        ac = boss_ac.gameObject.animation.GetClip(mAnimName);
                    }
                    // With the clip, the name shows for the clip's length and AI starts after the
                    // clip ends. Without it, both use a fixed 2 seconds.
                    if (ac != null)
                    {
                        boss_ac.gameObject.animation.Play(mAnimName);
                        //-3 보스의 이름 animation 실행
                        StartCoroutine(SetName(boss_ac.animation.GetAnimLength(mAnimName)));

                        //moving animation 를 제거 한후  보스 액션 animation 설정후 다시 원래 animation 을 돌린다
                        (boss_ac.GetAC() as ActionController)._MovingAnimation.SetActive(false);
                        StartCoroutine(CoroutineEnableMovingAnimation(boss_ac, mAnimName));
                    }
                    else
                    {
                        //-3 보스의 이름 animation 실행
                        StartCoroutine(SetName(2.0f));
                        MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(2.0f, new Util.BaseDelegateParams(ActivateAI), null);
                    }
                }
            }
        }

        /// <summary>
        /// animation 실행후 moving animation 을 재 실행
        /// </summary>
        /// <param name="_agent"></param>
        /// <param name="_animName"></param>
        /// <returns></returns>
        IEnumerator CoroutineEnableMovingAnimation(ActionAgent _agent, string _animName)
        {
            float length = _agent.animation.GetAnimLength(_animName);
            // The wait below depends on the clip having a positive length.
            Util.CheckCondition(length > 0.0f);
            yield return new WaitForSeconds(length);
            (_agent.GetAC() as ActionController)._MovingAnimation.SetActive(true);
            ActivateAI(null);       
        }

        /// <summary>
        /// Boss AI controllers are searched including inactive children. Guardian entries that are
        /// null or destroyed are skipped. Guardians have their controller stopped instead of their
        /// moving animation enabled.
        /// </summary>
        void ActivateAI(params object[] _params)
        {            
            //-5 보스 AI 시작
            AIController[] aiList = mBoss.GetComponentsInChildren<AIController>(true);

            foreach(AIController _ai in aiList)
            {
                Fensanix.Action.AActionAgent ag = ActionAgent.Get(_ai.gameObject);

                (ag.GetAC() as Fensanix.Action.AActionController)._MovingAnimation.SetActive(true);
                _ai.SetEnabled(true);
            }

            //추가로 보스 수호신들에 대해 처리한다
            foreach(GameObject _boss_guardian in mBossGuardians)
            {
                if(_boss_guardian == null)
                {                    
                    continue;
                }

                aiList = _boss_guardian.GetComponentsInChildren<AIController>(true);
                foreach (AIController _ai in aiList)
                {
                    Fensanix.Action.AActionAgent ag = ActionAgent.Get(_ai.gameObject);

                    ag.GetAC().Stop();
                    _ai.SetEnabled(true);
                }                
            }
            // move 완료후 보스전시작시 auto 작동으로 연결시킨다
            if (App2DButtonFunction.Auto)
            {
                // SwitchAuto re-applies the current auto state. It is not a toggle.
                ReferencesUIRoot.Inst.buttonFunction.SwitchAuto();
            }
        }

        /// <summary>
        ///  Boss 연출후 AI 작동 
        /// </summary>
        IEnumerator SetName(float _Time)
        {
            mName.gameObject.SetActive(true);
            mName.text = mBossName;
            
            yield return new WaitForSeconds(_Time);

            // FTC
            mMainCamera.SetPreTarget();

            //AI / Input 처리
            TorvariaFunctions.Call("Party_SetActiveAI", true);

            //게임 시작
            InfoAgent.Inst.ResumeTimer();
            References2D.Inst.refInGameUI.gameObject.GetComponent<UITweener>().PlayForward();
            References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
            mName.gameObject.SetActive(false);

            NewBattleInputSystem.Show(true);

            GlobalFunctions.SetOutline(mBoss);

            // Raised only after the timer, UI and input have been restored.
            if (eventOnEnd != null)
            {
                eventOnEnd();
            }
        }

        /// <summary>
        /// Setting Boss Name
        /// </summary>
        public void SetBossName(GameObject _Boss, string _Name)
        {
            // Starts the intro. IsAction makes Update wait for the camera to stop. A name that is
            // a StringTable key is translated; any other name is shown as given.
            mMainCamera = References.Inst.ftc;
            mBoss = _Boss;

            string name = string.Empty;

            if (StringTable.Contains(_Name))
            {
                name = StringTable.Get(_Name);
            }
            else
            {
                name = _Name;
            }

            mBossName = name;
            IsAction = true;
        }

        /// <summary>
        /// 보스 등장 셋팅
        /// </summary>
        public void SetBossGuardian(GameObject _BossGuardian)
        {
            // The list is created in Start, so guardians can be added only after Start has run.
            mBossGuardians.Add(_BossGuardian);
        }

        /// <summary>
        /// Character Model Default Pos Setting
        /// </summary>
        public static Transform SetPivot(GameObject _go, float _distance)
        {
            // Cam Pos
            GameObject camDefaultPivot = new GameObject("CamDefaultPivot");
            // Each call creates a new pivot GameObject, and the caller owns it. The first forward
            // is the direction from the boss toward the player.
            camDefaultPivot.transform.forward = (References.Inst.pc.PlayerGameObject.transform.position - _go.transform.position).normalized;

            // Center
            Vector3 Center = _go.transform.position;
            float ymin = 0.5f;
            float degree = 1.73f;

            Center.y += ymin;
            Vector3 v = camDefaultPivot.transform.forward * degree;
            // The pivot sits 1.73 units along that direction and 0.8 above the boss position (0.5
            // + 0.3).
            camDefaultPivot.transform.position = Center + v + new Vector3(0.0f, 0.3f, 0.0f);

            Vector3 cam = camDefaultPivot.transform.position - _go.transform.position;
            cam = cam.normalized;
            // The pivot is re-aimed at the boss from its raised position, then turned 10 degrees
            // around its own up axis.
            camDefaultPivot.transform.forward = -cam;
            camDefaultPivot.transform.rotation = camDefaultPivot.transform.rotation * Quaternion.Euler(0.0f, 10.0f, 0.0f);

            Transform transform = _go.transform;

            return camDefaultPivot.transform;
        }

        void Start()
        {
            // Created here and emptied by Release. The list object itself is kept for reuse.
            mBossGuardians = new ArrayList();
        }

        public void Release()
        {
            mBossGuardians.Clear();
        }
    }
}
