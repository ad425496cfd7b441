// Rendering logic with Transform#position caused yScale bug with BaseMaterial, even if GameObject#transform is
// used with the assumption of parent existence.
// -> using Movement for rendering

using UnityEngine;
using System;
using System.Collections;

namespace Fensanix {
    [AddComponentMenu("Fensanix/Util/RatRace")]
    public class RatRace : MonoBehaviour {
        [Serializable]
        public class ObstacleInfo {
            public GameObject prefab;
            public Vector3 startPos;
            /// <summary>
            /// Step added per gap level: each obstacle sits unitGap times its chosen gapLevels
            /// value past the previous one.
            /// </summary>
            public Vector3 unitGap;
            
            // number of obstacles
            public int num;
            
            // the number of preceded unitStart
            // ex) if gapLevels = { 0, 1, 5 }, random events occur:
            //              0: no distance
            //              1: 1 * unitGap
            //              5: 5 * unitGap
            public float[] gapLevels;
        }
        
        /// <summary>
        /// Route Movements form a recycled chain; only these are paused, resumed and re-speeded,
        /// never the obstacles.
        /// </summary>
        private ArrayList routeMovements = new ArrayList();
        private ArrayList obstacleMovements = new ArrayList();
        public ArrayList ObstacleMovements { get {return obstacleMovements;}}
        
        public ObstacleInfo obstacleInfo;
        public GameObject routePrefab;
        
        /// <summary>
        /// Shared target for every route and obstacle Movement.
        /// </summary>
        public Vector3 destination;
        
        // the distance of adjacent gameObjects
        public Vector3 offset;
        
        public int numInstances;
        
        public float speed;
        
        public bool pause;
        
        public Transform instancesParent;
        
        /// <summary>
        /// Re-rolls every obstacle position before activating the obstacles, so each showing gives
        /// a fresh layout.
        /// </summary>
        public void ShowObstacles() {
            ResetObstacles();
        }
     
        public void HideObstacles() {
            foreach(Movement m in obstacleMovements)
                m.gameObject.SetActive(false);
        }
        
        
        
        /// <summary>
        /// Lowest gapLevels index allowed for obstacle number _prog, rising with progress. For
        /// example, num 10 with three levels gives 0 for obstacle 0, 1 for obstacle 4 (1.2
        /// truncated) and 2 for obstacle 9 (2.7 truncated).
        /// </summary>
        private int GetMaxObstacleLevel(int _prog) {
            return (int)(((float)_prog / (float)obstacleInfo.num) * obstacleInfo.gapLevels.Length);
        }
        
        private void ResetObstacles() {
            Vector3 p = obstacleInfo.startPos;
            int i = 0;
            foreach(Movement m in obstacleMovements) {
                // The int overload of Random.Range excludes its maximum, so l stays a valid index
                // into gapLevels.
                int l = UnityEngine.Random.Range(GetMaxObstacleLevel(i++), obstacleInfo.gapLevels.Length);
                // Positions accumulate from startPos; with unitGap (2,0,0) and picked values 1
                // then 5, the obstacles land at x 2 then x 12.
                p += obstacleInfo.unitGap * obstacleInfo.gapLevels[l];
                InitMovement(m, p);
                m.gameObject.SetActive(true);
            }                
        }
        
        // refactored with ResetObstacles
        private void CreateObstacles() {
            // Obstacles start hidden at startPos, and ShowObstacles gives them real positions.
            for(int i = 0; i < obstacleInfo.num; ++i)
                CreateInstance(obstacleInfo.prefab, obstacleMovements, obstacleInfo.startPos).SetActive(false);
        }
        
        public void Resume() {
            foreach(Movement e in routeMovements) e.Resume();
            pause = false;
        }
        
        public void Pause() {
            foreach(Movement e in routeMovements) e.Pause();
            pause = true;
        }
        
        public void ChangeSpeed(float _speed) {
            speed = _speed;
            foreach(Movement m in routeMovements) m.speed = speed;
        }
        
        private void InitMovement(Movement _m, Vector3 _pos) {
            _m.Pos = _pos;
            _m.Destination = destination;
            _m.speed = speed;
        }
        
        private GameObject CreateInstance(GameObject _prefab, ArrayList _list, Vector3 _pos) {
            // The prefab must carry a Movement, as InitMovement uses it without a null check.
            GameObject instance = MonoBehaviour.Instantiate(_prefab) as GameObject;
            Util.AttachToParent(instancesParent, instance.transform);
            Movement m = instance.GetComponent<Movement>();
            InitMovement(m, _pos);
            _list.Add(m);
            return instance;
        }
        
        private void Start() {
            // Route instance i starts at offset * i.
            for(int i = 0;i < numInstances;i++) CreateInstance(routePrefab, routeMovements, offset * i);
            CreateObstacles();
            if(pause) Pause();
            else Resume();
        }
        
        /// <summary>
        /// Picks the route Movement nearest offset * numInstances, the slot just past the initially
        /// placed chain. It returns null when there are no routes, and in that case Update's loop
        /// does not run.
        /// </summary>
        private Movement GetLast() {
            Movement last = null;
            Vector3 pos = offset * numInstances;
            float minDist = float.MaxValue;
            foreach(Movement m in routeMovements) {
                float dist = (m.Pos - pos).magnitude;
                if(dist < minDist) {
                    last = m;
                    minDist = dist;
                }
            }
            
            return last;
        }
        
        /// <summary>
        /// Each route Movement that has stopped is moved one offset past the current tail and sent
        /// to destination again, then becomes the new tail. Finished members therefore keep
        /// rejoining the back of the chain.
        /// </summary>
        private void Update() {
            if(pause) return;
            Movement last = null;
            last = GetLast();
            foreach(Movement m in routeMovements) {
                if(m.IsMoving) continue;
                m.Pos = last.Pos + offset;
                m.Destination = destination;
                last = m;
            }
        }
    }
}
