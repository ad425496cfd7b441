/*
 * Scene test component. One frame after Awake, it removes the main camera's AutoFTCameraModifier,
 * and on each press it raycasts against the ally layer. Pressing the player toggles all attached
 * UIs. Pressing another ally sends it to a random point up to 3 units from the player on x and z.
 */
namespace Test
{
    using UnityEngine;
    using System.Collections;
    using Fensanix;
    using Torvaria;

    [RequireComponent(typeof(UserInputProcessor))]
    public class ViewTest : UserInputProcessor.MonoBehaviourListener
    {
        bool show = true;

        private void Awake()
        {
            this.GetComponent<UserInputProcessor>().AddListener(this);

            this.StartCoroutine(this.CoroutinePostInit());
        }

        private IEnumerator CoroutinePostInit()
        {
            yield return null;

            AutoFTCameraModifier m = Camera.main.GetComponent<AutoFTCameraModifier>();

            Destroy(m);
        }

        public override void OnInputDown(Vector3 _pos)
        {
            GameObject hit = Util.Raycast(Camera.main, Fensanix.Identifier.Instance.GetAllyLayerMask(), _pos);

            if (hit == null)
                return;

            if (hit == References.Inst.pc.PlayerGameObject)
            {
                this.show = !this.show;
                ABaseAttachedUI.ShowAll(this.show);
                return;
            }

            ActionAgent aa = ActionAgent.Get(hit);
            float x = Random.Range(-3f, 3f);
            float z = Random.Range(-3f, 3f);
            Vector3 pc = References.Inst.pc.PlayerGameObject.transform.position;
            aa.Go(pc + new Vector3(x, 0f, z));
        }
    }
}
