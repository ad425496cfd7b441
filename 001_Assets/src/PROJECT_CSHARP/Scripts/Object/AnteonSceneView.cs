/*
 * Drives the camera from the player's depth every frame. The player's z is clamped between
 * charPosZ.far (the lower bound) and charPosZ.near. The resulting 0–1 ratio linearly blends the
 * far and near values of distance, vertical offset and pitch, while yaw stays pinned to
 * defaultCamRotY.
 */
using UnityEngine;

namespace Torvaria {
    public class AnteonSceneView : MonoBehaviour {
        [System.Serializable]
        public class NearFarValue {
            public float near = 0f;
            public float far = 0f;
        }

        public float defaultCamRotY = 0f;
        public NearFarValue charPosZ = default(NearFarValue);
        public NearFarValue camDist = default(NearFarValue);
        public NearFarValue camRotX = default(NearFarValue);
        public NearFarValue camOffsetY = default(NearFarValue);

        void Update() {
            if (References.Inst == null)
                return;

            if (References.Inst.ftc == null)
                return;

            float clampedPosZ = Mathf.Clamp(References.Inst.pc.PlayerGameObject.transform.position.z, charPosZ.far, charPosZ.near);
            // The ratio is 0 at far and 1 at near. For example, far 0, near 10 and z 5 give 0.5,
            // so the distance lands halfway between camDist.far and camDist.near. The two charPosZ
            // values must differ.
            float ratio = (clampedPosZ - charPosZ.far) / (charPosZ.near - charPosZ.far);

            References.Inst.ftc.distance = camDist.far + ratio * (camDist.near - camDist.far);
            float offsetY = camOffsetY.far + (camOffsetY.near - camOffsetY.far) * ratio;

            References.Inst.ftc.absOffset = new Vector3(0f, offsetY, 0f);

            Vector3 angles = References.Inst.ftc.pivot.rotation.eulerAngles;
            angles.x = camRotX.far + ratio * (camRotX.near - camRotX.far);
            angles.y = defaultCamRotY;

            References.Inst.ftc.pivot.rotation = Quaternion.Euler(angles);
        }
    }
}
