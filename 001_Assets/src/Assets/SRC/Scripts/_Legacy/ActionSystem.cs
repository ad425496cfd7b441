/*
 * Test component that, at Start, copies its serialized attack-move easing type, distance and speed
 * onto the attack button of the in-game UI so they can be tuned from the inspector. Update returns
 * early while References, its player character or skillHotKeys is missing.
 */
using UnityEngine;

namespace Test
{
    public class ActionSystem : MonoBehaviour
    {
        [System.Serializable]
        public class AttackMoveTest
        {
            public iTween.EaseType attackMoveType = iTween.EaseType.easeOutQuad;
            public float attackMoveDist = 0.35f;
            public float attackMoveSpeed = 1.0f;
        }

        public KeyCode[] skillHotKeys;
        public GameObject[] testGameObjects;
        public AttackMoveTest attackMoveTest;

        void Start()
        {
            // References2D.Inst and its refInGameUI must already exist when Start runs, or these
            // assignments throw.
            Torvaria.References2D.Inst.refInGameUI.attackBtn.attackMoveType = attackMoveTest.attackMoveType;
            Torvaria.References2D.Inst.refInGameUI.attackBtn.attackMoveDist = attackMoveTest.attackMoveDist;
            Torvaria.References2D.Inst.refInGameUI.attackBtn.attackMoveSpeed = attackMoveTest.attackMoveSpeed;
        }

        void Update()
        {
            if (Torvaria.References.Inst == null)
            {
                return;
            }

            if (Torvaria.References.Inst.pc == null)
            {
                return;
            }

            if (skillHotKeys == null)
            {
                return;
            }
        }
    }
}
