/*
 * Plays a scripted camera flight along two parallel tracks: one moves the camera, and the other
 * moves a generated look-at object that Update turns the camera toward every frame. Each PathData
 * group's children, sorted by name, are segments. Each segment's own children, also sorted by
 * name, are the points of one tween, and moveProp holds one tween setting per segment. When a
 * segment finishes, its callback advances that track and starts the next segment. Once both tracks
 * are done, OnEnd fires the end signal and deactivates the object; subclasses hook OnStart and
 * OnEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{
	public class CameraAnimation : MonoBehaviour
	{
		[System.Serializable]
		public class PathData
		{
			public Transform wayPointsGroup;
			public iTweenEx.BaseProp[] moveProp;
		}

		private class ProgressWayPoints
		{
			public ArrayList list;
			public int progress;
			public PathData pathData;
			public GameObject target;

			/// <summary>
			/// Names compare character by character, so "10" sorts before "2"; zero-padded names
			/// keep the intended order.
			/// </summary>
			private static int CompareByName(Transform _x,Transform _y)
			{
				return _x.name.CompareTo(_y.name);
			}

			private ArrayList ConvertList()
			{
				ArrayList result = new ArrayList();
				foreach(Transform child in pathData.wayPointsGroup)
				{
					result.Add(child);
				}
				Transform[] sorted = (Transform[])result.ToArray(typeof(Transform));
				if(sorted.Length > 1)
				{
					System.Array.Sort<Transform>(sorted,new System.Comparison<Transform>(CompareByName));
				}
				result.Clear();
				result.AddRange(sorted);
				return result;
			}

			public void Init(GameObject _target,PathData _src)
			{
				target = _target;
				pathData = _src;
				list = ConvertList();
				progress = 0;
			}

			public Transform GetCurrentWayPoints()
			{
				// No bounds check is made; calling this once IsEnd is true throws.
				return list[progress] as Transform;
			}

			public bool NextWayPoints()
			{
				progress++;
				// Returns false once the last segment has finished, telling the caller to check
				// for the end of both tracks.
				return progress < list.Count;
			}

			public bool IsEnd()
			{
				return progress >= list.Count;
			}

			private Transform[] GetPath()
			{
				Transform wayPoints = list[progress] as Transform;
				Transform[] path = new Transform[wayPoints.childCount];
				for(int i = 0; i < path.Length; i++)
				{
					path[i] = wayPoints.GetChild(i);
				}
				if(path.Length > 1)
				{
					System.Array.Sort<Transform>(path,new System.Comparison<Transform>(CompareByName));
				}
				return path;
			}

			public void StartPathAnimation(GameObject _methodTarget,string _methodName)
			{
				Transform[] path = GetPath();
				// A multi-point segment tweens along its path, and a single-point segment moves
				// straight to that point. Each segment needs at least one child, because path[0]
				// is read.
				if(path.Length > 1)
				{
					// The ProgressWayPoints instance is handed along; OnEndPathAnimation takes one
					// as its argument to know which track finished.
					iTweenEx.Macro.MoveTo(target,pathData.moveProp[progress],path,_methodTarget,_methodName,this);
				}
				else
				{
					iTweenEx.Macro.MoveTo(target,pathData.moveProp[progress],path[0].position,false,_methodTarget,_methodName,this);
				}
			}
		}

		public PathData moveData;
		public PathData lookAtData;

		public Transform targetCamera;
		public Transform startLookAt;

		public FCHelperEX signalOnStart;
		public FCHelperEX signalOnEnd;

		GameObject lookAtGO;
		Transform lookAt;

		ProgressWayPoints progressMove = new ProgressWayPoints();
		ProgressWayPoints progressLookAt = new ProgressWayPoints();

		private void CheckPathData(PathData _pd)
		{
			// Each segment is matched with its moveProp entry by the progress index, so the counts
			// must agree.
			Fensanix.Util.CheckCondition(_pd.wayPointsGroup.childCount == _pd.moveProp.Length);
		}

		private void InitWayPoints()
		{
			progressMove.Init(targetCamera.gameObject,moveData);
			progressLookAt.Init(lookAt.gameObject,lookAtData);
		}

		private void StartPathAnimation()
		{
			signalOnStart.Call();
			progressMove.StartPathAnimation(gameObject,"OnEndPathAnimation");
			progressLookAt.StartPathAnimation(gameObject,"OnEndPathAnimation");
		}

		private void CreateLookAtGameObject()
		{
			if(lookAtGO != null)
			{
				DestroyObject(lookAtGO);
			}
			// The look-at target is a new object, so tweening it never moves startLookAt itself.
			lookAtGO = new GameObject(gameObject.name+"_lookAt");
			lookAt = lookAtGO.transform;
			lookAt.position = startLookAt.position;
		}

		protected virtual void OnStart()
		{
			// Order matters: lookAt must exist before InitWayPoints uses its GameObject, and the
			// waypoint lists must be built before StartTransform reads their first points.
			CreateLookAtGameObject();
			CheckPathData(moveData);
			CheckPathData(lookAtData);
			InitWayPoints();
			StartTransform();
			StartPathAnimation();
		}

		private void StartTransform()
		{
			// Snaps the camera to the first point of each track, so the first tween doesn't start
			// from wherever the camera happened to be.
			targetCamera.position = (progressMove.list[0] as Transform).GetChild(0).position;
			targetCamera.rotation = Quaternion.LookRotation((((progressLookAt.list[0] as Transform).GetChild(0).position) - targetCamera.position).normalized);
		}

		private void Start()
		{
			// Falls back to the follow camera. With no camera at all, the animation never starts.
			if(targetCamera == null && References.Inst != null)
			{
				targetCamera = References.Inst.ftc.gameObject.transform;
			}
			if(targetCamera != null)
			{
				OnStart();
			}
		}

		private void CheckEnd()
		{
			// Both tracks must be finished; whichever ends first simply waits for the other.
			if(!progressMove.IsEnd())
			{
				return;
			}
			if(!progressLookAt.IsEnd())
			{
				return;
			}
			OnEnd();
		}

		public void ForceEnd()
		{
			iTween.Stop(targetCamera.gameObject);
			iTween.Stop(lookAt.gameObject);
			OnEnd();
		}

		protected virtual void OnEnd()
		{
			signalOnEnd.Call();
			// Deactivation stops Update, which would otherwise keep steering the camera toward
			// lookAt.
			gameObject.SetActive(false);
			targetCamera = null;
		}

		private void OnEndPathAnimation(ProgressWayPoints _progress)
		{
			if(!_progress.NextWayPoints())
			{
				CheckEnd();
				return;
			}
			_progress.StartPathAnimation(gameObject,"OnEndPathAnimation");
		}

		private void Update()
		{
			// Re-aims every frame, so the camera's rotation follows the look-at track rather than
			// its own tween.
			targetCamera.LookAt(lookAt);
		}

		private void OnDestroy()
		{
			if(targetCamera != null)
			{
				iTween.Stop(targetCamera.gameObject);
			}
		}

	}
}
