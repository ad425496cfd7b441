/*
 * Draws, as editor gizmos, the hit area of the latest effect whose owner is the action agent on a
 * chosen target. The target is the player character when autoTargetPC is set, otherwise the
 * inspector target, otherwise this object. Start subscribes to ActionEffectManager's apply-effect
 * event, and OnDisable and OnDestroy unsubscribe. The handler stores the effect data, a matrix at
 * the forward position, and a scale, which OnDrawGizmos turns into a circle, box or half box.
 */
using UnityEngine;
using Fensanix.Action;
using static Fensanix.Util;
using Torvaria;

namespace Test
{
    public class DrawEffectArea : MonoBehaviour
    {
        public bool autoTargetPC;

        public Transform target;

        public Color drawColor = new Color(1, 1, 1, 1);

        private EffectData effData;
        private Matrix4x4 effMat = new Matrix4x4();
        private float scale = 1;

        #region Entry Point
        void Start()
        {
            ActionEffectManager.Instance.eventOnApplyEffect += OnApplyEffect;
        }

        void OnDisable()
        {
            ActionEffectManager.Instance.eventOnApplyEffect -= OnApplyEffect;
        }

        void OnDestroy()
        {
            ActionEffectManager.Instance.eventOnApplyEffect -= OnApplyEffect;
        }

        #endregion
        #region Event
        void OnApplyEffect(object[] _params)
        {
            EffectData data = _params[0] as EffectData;
            Transform target = _params[1] as Transform;
            // Parameters are the EffectData at index 0, the effect Transform at 1 and a boxed
            // float scale at 2; this local scale shadows the field.
            float scale = (float)_params[2];

            // Target resolution repeats on every event: autoTargetPC overwrites the inspector
            // target each time, while a missing target falls back to this object once and then
            // stays.
            if (autoTargetPC)
            {
                this.target = References.Inst.pc.PlayerGameObject.transform;
            }
            else if (this.target == null)
            {
                this.target = transform;
            }

            ActionAgentContainer action = this.target.GetComponent<ActionAgentContainer>();

            // When the target has no ActionAgentContainer itself, only its first child is tried.
            if (action == null)
            {
                // A target with no children and no container ignores the effect.
                if (this.target.childCount == 0)
                {
                    return;
                }

                action = this.target.GetChild(0).GetComponent<ActionAgentContainer>();

                if (action == null)
                {
                    return;
                }
            }

            // Only effects owned by the resolved agent's GameObject replace the stored drawing.
            if (data.owner != action.Agent.gameObject)
            {
                return;
            }

            effData = data;
            // This uses the Transform passed by the event, not this.target, so the area follows
            // the effect's own transform.
            effMat = target.localToWorldMatrix;

            Vector3 fp = ActionEffectManager.GetForwardPos(target);

            // Replacing the translation keeps the transform's rotation and scale while moving the
            // origin to the forward position.
            effMat.m03 = fp.x;
            effMat.m13 = fp.y;
            effMat.m23 = fp.z;

            this.scale = scale;
        }
        #endregion

        #region Entry Point
        void OnDrawGizmos()
        {
            if (effData == null)
            {
                return;
            }

            Gizmos.color = drawColor;
            Gizmos.matrix = effMat;

            switch (effData.hitEffectInfo.areaType)
            {
                case EffectAreaType.Circle:
                    DrawCircle(effData.hitEffectInfo.areaRange1);
                    break;

                case EffectAreaType.Semicircle:
                    DrawSemicircle(effData.hitEffectInfo.areaRange1);
                    break;

                case EffectAreaType.Rectangle:
                    DrawRectangle(new float[] { effData.hitEffectInfo.areaRange1, effData.hitEffectInfo.areaRange2 });
                    break;

                case EffectAreaType.Semirectangle:
                    DrawSemirectangle(new float[] { effData.hitEffectInfo.areaRange1, effData.hitEffectInfo.areaRange2 });
                    break;
            }
        }

        private void DrawCircle(float _v)
        {
            // The radius is range times scale, e.g. areaRange1 1.5 at scale 1 draws a radius of
            // 1.5.
            Gizmos.DrawWireSphere(new Vector3(0f, 0f, 0f), _v * scale);
        }

        private void DrawSemicircle(float _v)
        {
            // Semicircles are drawn as full circles.
            DrawCircle(_v);
        }

        private void DrawRectangle(float[] _v)
        {
            // The box is range1*2*scale wide on x, 5 high and range2*2*scale deep on z.
            Gizmos.DrawWireCube(new Vector3(0, 0, 0), new Vector3(_v[0] * 2 * scale, 5, _v[1] * 2 * scale));
        }

        private void DrawSemirectangle(float[] _v)
        {
            // Shifting the centre forward by range2/2 with depth range2*scale makes the box, at
            // scale 1, cover only the space in front of the origin.
            Gizmos.DrawWireCube(new Vector3(0, 0, _v[1] / 2), new Vector3(_v[0] * 2 * scale, 5, _v[1] * scale));
        }
        #endregion
    }
}
