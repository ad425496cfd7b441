/*
 * Runs a list of inspector-set events each time the linked camera path animator reports that its
 * animation has finished.
 */
using UnityEngine;
using AdvancedInspector;
using Fensanix;

namespace Torvaria
{
    [AdvancedInspector(true)]
    public class CamAnimEvents : MonoBehaviour
    {
        public CameraPathAnimator cpa;
        [AdvancedInspector.CreateDerived]
        [Tooltip("카메라 애니메이션이 끝났을 때 발생하는 이벤트.")]
        public ATemplateBaseEvent[] funcOnAnimFinished;

        void Start()
        {
            // Subscribed in Start, so cpa must be assigned before this component starts.
            cpa.AnimationFinishedEvent += OnFinished;
        }

        void OnFinished()
        {
            // Entries are called in array order.
            foreach (ATemplateBaseEvent func in funcOnAnimFinished)
            {
                func.Call();
            }
        }
    }
}
