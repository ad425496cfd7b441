/*
 * Keeps a camera rig trailing a target. Each frame it eases toward a point behind the pivot's
 * forward at distance, plus offsets, and eases its facing toward the pivot's forward, at rates set
 * by moveSpeed and angleSpeed. SetCameraMove switches to a timed transition that blends pivot
 * direction, distance and anchor position toward a new target over about 1/speed seconds, with
 * target cleared meanwhile. SetPreTarget restores the saved target, pivot and distance.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class FollowTargetCamera : MonoBehaviour
	{
		public Transform target;
		public Transform pivot;
		
		public float distance;

		public float moveSpeed = 1;
		public float angleSpeed = 1;
		
		public Vector3 forwardOffset;
		public Vector3 absOffset;
		
		private bool cameraMove = false;
		private float deltaLerp;
		private Transform newPivot;
		private float newDistance;
		private float lerpSpeed;
		private Transform newTarget;
		private Transform preTarget;
		private Transform prePivot;
		private float preDistance;
		
		private Vector3 newPosition = Vector3.zero;
		private Vector3 oldPosition = Vector3.zero;

		public bool IsCameraMove
		{
			get
			{
				return cameraMove;
			}
		}

		/// <summary>
		/// Needs a non-null current target, whose position becomes the blend start. Nulling target
		/// stops UpdateTarget until SetPreTarget or SetTarget supplies one again.
		/// </summary>
		public void SetCameraMove(Transform nTarget,Transform nPivot,float nDistance,float speed)
		{
			cameraMove = true;
			preTarget = target;
			prePivot = pivot;
			preDistance = distance;
			newTarget = nTarget;
			newPivot = nPivot;
			newDistance = nDistance;
			lerpSpeed = speed;
			// The anchor aims 1.2 units above the new target's origin.
			newPosition = nTarget.position + new Vector3(0,1.2f,0);
			oldPosition = target.position;
			deltaLerp = 0;
			target = null;
		}

		public void SetPreTarget()
		{
			target = preTarget;
			pivot = prePivot;
			distance = preDistance;
		}

		public void InitPos()
		{
			InitPos(target.position);
		}

		public void InitPos(Vector3 _pos)
		{
			transform.rotation = pivot.rotation;
			// Uses CameraDistFarView rather than the current distance field.
			transform.position = _pos-transform.forward*Define.Value.CameraDistFarView;
		}
		
		private void Awake()
		{
			distance = Define.Value.CameraDistFarView;
		}

		private void OnEnable()
		{
			if(Camera.main != null)
			{
				Camera.main.transform.localPosition = new Vector3();
				Camera.main.transform.localRotation = new Quaternion();
			}
		}
		
		// Use this for initialization
		void Start ()
		{
			if(target == null)
			{
				return;		
			}
			SetTarget(target);
		}

		public void SetTarget(Transform _target)
		{
			preTarget = target;
			target = _target;
			transform.position = target.position+-pivot.forward*distance;
			transform.forward = pivot.forward;
		}
		
		// Update is called once per frame
		void Update ()
		{
			if(cameraMove)
			{
				MoveUpdateLerpTarget();
			}
			else
			{
				UpdateTarget();
			}
		}
		
		private void MoveUpdateLerpTarget()
		{
			// With no destination pivot, the move is abandoned at once.
			if(newPivot == null)
			{
				cameraMove = false;
				return;
			}
			// Example: lerpSpeed 2 at 60 fps adds about 0.033 per frame and reaches 1 after
			// roughly half a second.
			deltaLerp+=(lerpSpeed*Time.deltaTime);
			if(deltaLerp>1)
			{
				deltaLerp = 1;
			}
			Vector3 nPivotForward = Vector3.Lerp(pivot.forward,newPivot.forward,deltaLerp); 
			float nDistance = distance;
			if(distance != newDistance)
			{
				// distance itself is never written here, so every frame blends from the same
				// starting distance.
				float dis = newDistance-distance;
				nDistance = distance + dis*deltaLerp;
			}
			
			Vector3 pos = Vector3.Lerp(oldPosition,newPosition,deltaLerp);
			Vector3 forward = pivot.forward;
			forward.y = 0;
			forward.Normalize();
			
			Vector3 newPos = pos + Quaternion.LookRotation(forward)*forwardOffset - nPivotForward*nDistance + absOffset;

			// Lerping from the current position by the growing deltaLerp compounds the ease; at
			// deltaLerp 1 the camera lands exactly on newPos.
			transform.position = Vector3.Lerp(transform.position,newPos,deltaLerp);
			transform.forward = Vector3.Lerp(transform.forward,nPivotForward,deltaLerp);

			// An exact comparison works because deltaLerp was clamped to exactly 1 above.
			if(deltaLerp == 1)
			{
				cameraMove = false;
			}
		}
		
		public void Jump()
		{
			// Huge speeds push the Lerp factor above 1, which Vector3.Lerp clamps, so the camera
			// snaps to its goal in one call before the speeds are restored.
			float moveSpeed = this.moveSpeed;
			float angleSpeed = this.angleSpeed;
			this.moveSpeed = 100000;
			this.angleSpeed = 100000;
			UpdateTarget();
			this.moveSpeed = moveSpeed;
			this.angleSpeed = angleSpeed;
		}

		public Vector3 GetNewPos()
		{
			Vector3 forward = pivot.forward;
			forward.y = 0;
			forward.Normalize();
			// forwardOffset is rotated by the flattened pivot heading, so pitch doesn't affect it,
			// while the full pivot forward sets the pull-back. Example: distance 10 with pivot
			// forward (0,0,1) puts the camera 10 units back on z, before offsets.
			return target.position + Quaternion.LookRotation(forward)*forwardOffset - pivot.forward*distance + absOffset;
		}

		private void UpdateTarget()
		{
			if(target == null)
			{
				return;
			}
			Vector3 targetPos = target.position;


			Vector3 newPos = GetNewPos();

			// Using deltaTime*moveSpeed as the factor gives frame-rate-scaled exponential
			// smoothing.
			transform.position = Vector3.Lerp(transform.position,newPos,Time.deltaTime*moveSpeed);

			transform.forward = Vector3.Lerp(transform.forward,pivot.forward,Time.deltaTime*angleSpeed);
		}
	}
}
