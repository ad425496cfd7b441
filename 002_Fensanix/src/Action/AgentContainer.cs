using UnityEngine;

namespace Fensanix.Action
{
    /// <summary>
    /// Links a GameObject to its AActionAgent, so code holding only a GameObject or a Transform can
    /// reach the agent.
    /// </summary>
    public class ActionAgentContainer : MonoBehaviourEvents
    {
        AActionAgent agent = null;

        /// <summary>
        /// AgentContainer를 가진 GameObject로부터 Agent 얻어오기
        /// </summary>
        /// <param name="_go"></param>
        /// <returns></returns>
        public static AActionAgent Get( GameObject _go )
        {
            // A null object or one without a container gives null rather than an exception.
            if ( _go == null )
                return null;

            ActionAgentContainer container = _go.GetComponent<ActionAgentContainer>();
            if ( container == null )
                return null;

            return container.Agent;
        }

        public static AActionAgent Get(Transform _t)
        {
            // _t must not be null, because its gameObject is read first.
            return Get(_t.gameObject);
        }

        public static bool IsActable(GameObject _go)
        {
            
            AActionAgent agent = Get(_go);

            // An object without an agent counts as neither actable nor targetable.
            if ( agent == null )
                return false;

            return agent.IsActable();
        }

        public static bool IsTargetable(GameObject _go)
        {
            AActionAgent agent = Get(_go);

            if (agent == null)
                return false;

            return agent.IsTargetable();
        }

        public virtual AActionAgent Agent { get { return agent; } }
        protected void SetAgent(AActionAgent _agent) { agent = _agent; }

        public void Assign(AActionAgent _agent)
        {
            // Passing no events leaves the container's own event list in place.
            Assign(_agent, null);
        }

        // want Agent -> Container communication only (don't want to extend 'Agent')
        // When "Managed Agent" map change, replace events -> Then use that event to release.
        public void Assign(AActionAgent _agent, MonoBehaviourEvents _refEvents)
        {
            // System command event call(USER MONO EVENT)
            if (_refEvents != null)
            {
                // The events are replaced first, then the agent is stored before _agent.Assign.
                // That way Agent already answers during the agent's own setup, and ResetGameObject
                // runs last on a complete pair.
                ReplaceEvents(_refEvents.Events);
            }

            // Set action agent
            SetAgent(_agent);

            // Give container to agent
            _agent.Assign(this, gameObject);

            // AfterSet user event
            _agent.ResetGameObject(gameObject);
        }
    }
}
