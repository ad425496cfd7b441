/*
 * Drives a carousel of character cards that the player turns by dragging around a vertical pivot,
 * where each boundaryAngle degrees of yaw is one card slot. The input callbacks rotate the pivot
 * while dragging and, on release, set a small spin force toward the nearer slot edge. Update
 * applies and decays that force each frame, and once it is weak enough, CheckBoundary snaps the
 * yaw and stops it. On stopping, the card callbacks fire, and the name and description show the
 * character at the current index. Input is ignored until the start-delay coroutine sets start.
 */
namespace Test
{
    using UnityEngine;
    using System.Collections;
    using Fensanix;
    using Torvaria;
    using Torvaria.Net;
    using Msg = Torvaria.Msg;

    [RequireComponent(typeof(UserInputProcessor))]
    public class TestCardRotation2 : MonoBehaviour, UserInputProcessor.IListener
    {
        public float maxForce = 1f;
        public float rotationSpeed = 1f;
        public float drag = 1f;
        public float boundaryAngle = 10f;
        public float minForce = 0.1f;
        public float checkStopForce = 0.2f;
        /// <summary>
        /// Snap window in degrees: CheckBoundary stops the spin once the yaw is within this
        /// distance of a slot edge.
        /// </summary>
        [Range(0.01f, 1f)]
        public float stop = 0.1f;

        public UILabel charName;
        public UILabel charDesc;
        public SystemMsgUI sysMsgUI;
        public GameObject backBtn;

        public Collider[] interactions;
        public float delayCharacterCreation = 0f;
        public int[] characterTableIDs;
        public Transform parentCharacter;
        public string startCharacterAnim;
        public float startDelay = 0f;
        public GameObject target;
        public Transform rotationPivot;
        public string collectionTag;
        public Transform collectionCenter;
        public float collectionRadius;
        public Vector3 kickForce = Vector3.zero;
        public Vector3 kickTorque = Vector3.zero;

        public FCHelperEX functionsOnStartRotation;
        public FCHelperEX functionsOnSelectCard;
        public FCHelperEX functionsOnSelectValidCard;
        public FCHelperEX functionsOnSelectInvalidCard;
        public FCHelperEX functionsOnKick;

        public CreateCharacterLauncher ccSceneSetting;

        private float startYaw;
        /// <summary>
        /// Spin speed in degrees added per frame, with the sign giving the direction; 0 means the
        /// carousel is at rest.
        /// </summary>
        private float force;

        private Vector3 startPos = new Vector3();
        private Vector3 prevPos = new Vector3();

        private bool inputDown = false;
        private bool kick = false;
        private bool start = false;

        /// <summary>
        /// Original pose of a kicked transform. Reset removes its Rigidbody and restores its
        /// position and rotation.
        /// </summary>
        private class KickData
        {
            public readonly Transform target;
            public readonly Vector3 orgPos;
            public readonly Quaternion orgRot;

            public KickData(Transform _t, Vector3 _p, Quaternion _r)
            {
                target = _t;
                orgPos = _p;
                orgRot = _r;
            }

            public void Reset()
            {
                Destroy(target.GetComponent<Rigidbody>());
                target.position = orgPos;
                target.rotation = orgRot;
            }
        }

        /// <summary>
        /// Waits startDelay seconds, when positive, before accepting input.
        /// </summary>
        private IEnumerator CoroutineStart()
        {
            if (this.startDelay > 0f)
                yield return new WaitForSeconds(this.startDelay);

            this.start = true;
        }

        private void SetTargetEvent()
        {
            if (this.target == null)
                return;

            // Watches the target, so that re-enabling it restarts the start delay through
            // OnEnableTarget.
            GameObjectObserver goo = this.target.AddComponent<GameObjectObserver>();
            goo.eventOnEnable -= this.OnEnableTarget;
            goo.eventOnEnable += this.OnEnableTarget;

            goo.eventOnEnable -= this.OnDisableTarget;
            goo.eventOnEnable += this.OnEnableTarget;
        }

        /// <summary>
        /// Stops any pending start coroutine and blocks input until the delay has run again.
        /// </summary>
        private void OnEnableTarget()
        {
            this.StopAllCoroutines();
            this.start = false;
            this.StartCoroutine(this.CoroutineStart());
        }

        private void OnDisableTarget()
        {
            this.start = false;
        }

        /// <summary>
        /// For a positive table id, the description has its double quotes removed, is split on
        /// Define.String.LineSep and is rejoined with newlines. An id of 0 or less shows
        /// placeholder text. The index must be inside characterTableIDs.
        /// </summary>
        private void UpdateCharacterInfo(int _index)
        {
            if (this.characterTableIDs[_index] > 0)
            {
                ANewGDR.AData cTableData = GameDataRepository.Inst.GetCharacterTableData(this.characterTableIDs[_index]);
                this.charName.text = cTableData.GetValue(CharacterTableKey.character_name);
                string[] modeling_desc = cTableData.GetValue(CharacterTableKey.history_desc).Replace("\"", string.Empty).Split(new string[] { Define.String.LineSep }, System.StringSplitOptions.None);
                this.charDesc.text = modeling_desc[0];

                for (int i = 1; i < modeling_desc.Length; ++i)
                {
                    this.charDesc.text = this.charDesc.text + "\n" + modeling_desc[i];
                }
            }
            else
            {
                this.charName.text = "???";
                this.charDesc.text = "Coming soon.";
            }
        }

        private void Start()
        {
            this.UpdateCharacterInfo(0);
            this.GetComponent<UserInputProcessor>().AddListener(this);
            this.SetTargetEvent();

            this.StartCoroutine(this.CoroutineStart());
        }

        #region UserInputProcessor.IListener callbacks...

        public void OnInputDown(Vector3 _point)
        {
            if (this.start == false)
                return;

            if (this.kick)
                return;

            if (UICamera.hoveredObject != null && UICamera.hoveredObject.activeSelf && UICamera.hoveredObject.GetComponent<UIWidget>() != null)
            {
                ;
            }

            // Drag offsets are measured from this point, and yaw is measured from the pivot's yaw
            // at press time.
            this.prevPos = this.startPos = _point;
            this.startYaw = this.rotationPivot.rotation.eulerAngles.y;
            inputDown = true;
        }

        public void OnInputDrag(Vector3 _point)
        {
            if (this.start == false)
                return;

            if (this.kick)
                return;

            if (!inputDown)
                return;

            prevPos = _point;
            // Yaw follows the horizontal offset from the press point. Example: with startYaw 30
            // and rotationSpeed 0.1, a pointer 50 units left of the press point gives yaw 35.
            Vector3 forceVector = startPos - prevPos;
            Vector3 angles = rotationPivot.rotation.eulerAngles;
            angles.y = startYaw + forceVector.x * rotationSpeed;
            rotationPivot.rotation = Quaternion.Euler(angles);
        }

        public void OnInputUp(Vector3 _point)
        {
            if (this.start == false)
                return;

            if (this.kick)
                return;

            if (!inputDown)
                return;

            // A release after turning more than 0.2 degrees starts a minimal spin toward the
            // nearer slot edge. Example with boundaryAngle 10: yaw 37 is 7 past an edge, which is
            // more than half, so the force is positive and the spin heads for 40. Yaw 33 gives a
            // negative force toward 30. Smaller turns leave force unchanged.
            if (Mathf.Abs(this.startYaw - this.rotationPivot.eulerAngles.y) > 0.2f)
            {
                float yaw = rotationPivot.eulerAngles.y % this.boundaryAngle;
                if (yaw > this.boundaryAngle / 2f)
                {
                    this.force = this.minForce;
                }
                else
                {
                    this.force = -this.minForce;
                }
            }

            inputDown = false;
        }

        #endregion // UserInputProcessor.IListener callbacks...

        /// <summary>
        /// The slot index is the yaw divided by boundaryAngle, truncated. Since eulerAngles.y lies
        /// in [0, 360), characterTableIDs needs an entry for every index this can produce, e.g. 36
        /// for boundaryAngle 10.
        /// </summary>
        private int GetCurrentIndex()
        {
            return (int)(rotationPivot.rotation.eulerAngles.y / boundaryAngle);
        }

        /// <summary>
        /// Each child is deactivated first, because Destroy only takes effect at the end of the
        /// frame.
        /// </summary>
        public void DestroyAllCharacters()
        {
            foreach(Transform childRoot in this.parentCharacter)
            {
                childRoot.gameObject.SetActive(false);
                Destroy(childRoot.gameObject);
            }
        }

        private IEnumerator CoroutineCreateCharacter()
        {
            if (this.delayCharacterCreation > 0f)
                yield return new WaitForSeconds(this.delayCharacterCreation);
        }

        private void OnClickYes(params object[] _params)
        {
            int currentIndex = this.GetCurrentIndex();
        }

        private void OnClickNo(params object[] _params)
        {

        }

        /// <summary>
        /// Asks for confirmation only when the current slot holds a character and the carousel is
        /// at rest.
        /// </summary>
        public void Kick()
        {
            int currentIndex = this.GetCurrentIndex();
            if (this.characterTableIDs[currentIndex] < 1)
                return;

            if (this.force != 0f)
                return;

            References.Inst.sysMsgUI.SetFuncYes(this.OnClickYes);
            References.Inst.sysMsgUI.SetFuncNo(this.OnClickNo);
            References.Inst.sysMsgUI.Show(StringTable.Get("$$CreationConfirm"));
        }

        public void ToLobby()
        {
            References.Inst.sceneMgr.LoadLevel(SceneManager.SceneName.Lobby);
        }

        /// <summary>
        /// Receives the yaw after this frame's step, which can fall slightly outside [0, 360). For
        /// a positive remainder, the distance left to the next edge decides the outcome. If it is
        /// under stop, the yaw rounds up to the next whole degree. If it is above boundaryAngle
        /// minus stop, meaning just past an edge, the yaw is truncated to a whole degree. Example
        /// with boundaryAngle 10 and stop 0.1: 39.95 becomes 40, and 30.05 becomes 30. A remainder
        /// of exactly 0 stops at once. Every stop fires the select callbacks and refreshes the info
        /// for the new index.
        /// </summary>
        private void CheckBoundary(Vector3 eulerAngles)
        {
            Vector3 angles = eulerAngles;

            float yaw = angles.y % this.boundaryAngle;
            if (yaw > 0f)
            {
                yaw = this.boundaryAngle - yaw;
                if (yaw < this.stop)
                {
                    angles.y = (int)angles.y + 1f;
                    rotationPivot.rotation = Quaternion.Euler(angles);
                    force = 0f;
                }
                else if (yaw > this.boundaryAngle - this.stop)
                {
                    angles.y = (int)angles.y;
                    rotationPivot.rotation = Quaternion.Euler(angles);
                    force = 0f;
                }
            }
            else if (yaw < 0f)
            {
                // A negative yaw, such as -0.05 after spinning backwards past 0, gives 10.05 here.
                // That is above boundaryAngle minus stop, so the yaw is truncated to 0.
                yaw = this.boundaryAngle - yaw;
                if (yaw < this.stop)
                {
                    angles.y = (int)angles.y - 1f;
                    rotationPivot.rotation = Quaternion.Euler(angles);
                    force = 0f;
                }
                else if (yaw > this.boundaryAngle - this.stop)
                {
                    angles.y = (int)angles.y;
                    rotationPivot.rotation = Quaternion.Euler(angles);
                    force = 0f;
                }
            }
            else
            {
                force = 0f;
            }

            if (force == 0f)
            {
                this.functionsOnSelectCard.Call();
                int currentIndex = this.GetCurrentIndex();
                if (this.characterTableIDs[currentIndex] > 0)
                {
                    this.functionsOnSelectValidCard.Call();
                }
                else
                {
                    this.functionsOnSelectInvalidCard.Call();
                }

                this.UpdateCharacterInfo(currentIndex);
            }
        }

        /// <summary>
        /// The force is added straight to the yaw each frame without time scaling, while its decay
        /// is scaled by Time.deltaTime times drag. Its magnitude never drops below minForce here,
        /// so the spin only ends through CheckBoundary, which runs once the magnitude is under
        /// checkStopForce. minForce must therefore be below checkStopForce for the spin to stop.
        /// </summary>
        private void Update()
        {
            if (this.force == 0f)
                return;

            Vector3 angles = rotationPivot.eulerAngles;
            angles.y = rotationPivot.eulerAngles.y + this.force;
            rotationPivot.rotation = Quaternion.Euler(angles);

            if (this.force > 0f)
            {
                this.force -= Time.deltaTime * this.drag;
                if (this.force < this.minForce)
                    this.force = this.minForce;

                if (this.force < this.checkStopForce)
                    this.CheckBoundary(angles);
            }
            else if (this.force < 0f)
            {
                this.force += Time.deltaTime * this.drag;
                if (this.force > -this.minForce)
                    this.force = -this.minForce;

                if (this.force > -this.checkStopForce)
                    this.CheckBoundary(angles);
            }
        }
    }
}
