/*
 * Progress bar racing the player's score against rivals, split into score windows of fixed size.
 * StartRace clears old icons, sets the first goal to the offset and creates the player icon.
 * AddScore accumulates points, and when curScore passes endScore, SetNext moves the window up by
 * one offset, repositions the player and rivals, and removes rivals at or below the new start. An
 * icon's x is (score - startScore) / (endScore - startScore), capped at 1, times the bar width,
 * and moves there with an iTween tween. Loading a level hides the bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    public class ScoreRace : MonoBehaviour
    {
        /// <summary>
        /// Next sorting depth for rival icons. StartRace sets it to 5.
        /// </summary>
        private int depth = 4;

        public UILabel scoreLabel; 
        public UILabel goalLabel;
        public Transform startingPoint;
        public Transform finishLine;
        public GameObject userIconPrefab;
        public GameObject myIconPrefab;

        private int startScore;
        private int endScore;
        /// <summary>
        /// Size of each score window; SetNext adds it to endScore.
        /// </summary>
        private int nextOffset;
        private float curScore; 
        public float CurScore { get { return curScore; } }

        /// <summary>
        /// Local x distance from startingPoint to finishLine. An icon at ratio 1 reaches the finish
        /// line.
        /// </summary>
        private float width;

        private GameObject player;
        private ArrayList rivals = new ArrayList();

        private void OnLevelWasLoaded(int _level)
        {
            this.gameObject.SetActive(false); 
        }

        private void Clear()
        {
            foreach (RivalData rd in rivals)
            {
                rd.go.SetActive(false); 
                Object.Destroy(rd.go); 
            }
            rivals.Clear(); 

            if (this.player != null)
            {
                player.SetActive(false); 
                Object.Destroy(player); 
                player = null; 
            }
        }

        public void StartRace(int _offset)
        {
            Clear(); 

            this.gameObject.SetActive(true); 
            
            scoreLabel.text = "0";
            // The offset becomes both the first goal and the step size for later windows.
            goalLabel.text = (nextOffset = endScore = _offset).ToString(); 
            
            startScore = 0;
            curScore = 0.0f; 

            player = Util.InstantiatePrefab(userIconPrefab, startingPoint); 
            if (References._GamerData != null) 
            {
                player.GetComponent<UserIcon>().Init(References._GamerData.iconName); 
            }
            else 
            {
                player.GetComponent<UserIcon>().Init("Anaki"); 
            }
            // Depth 100 keeps the player's icon above the rival icons, which start at 5.
            player.GetComponent<UserIcon>().Init(100); 

            depth = 5; 

            width = finishLine.localPosition.x - startingPoint.localPosition.x; 
        }

        private Vector3 GetNewPos(Transform _target, float _score)
        {
            float ratio = (_score - startScore) / (endScore - startScore); 
            // The cap keeps icons at the finish line. With offset 1000, a window of 1000 to 2000
            // and a score of 3500, the ratio is 2.5, so the icon stops at the full width.
            ratio = Mathf.Min(ratio, 1.0f) * width; 
            Vector3 pos = _target.localPosition; 
            pos.x = ratio; 

            return pos; 
        }

        private void UpdatePos(Transform _target, float _score)
        {
            TweenPos(_target.gameObject, GetNewPos(_target, _score));  
        }

        public void AddRival(float _score)  
        {
            GameObject go = Util.InstantiatePrefab(userIconPrefab, startingPoint);
            UpdatePos(go.transform, _score);
            // Post-increment: with depth 5, the sprite gets depth 5 and the icon panels get 6 and
            // 5.
            go.GetComponent<UISprite>().depth = depth++; 
            go.GetComponent<UserIcon>().Init(depth); 
            rivals.Add(new RivalData(go, _score)); 
        }

        public void AddRival(Member _member)
        {
            GameObject go = Util.InstantiatePrefab(userIconPrefab, startingPoint);
            UpdatePos(go.transform, _member.mRecord.WorldBossPoint);
            // Steps of 2 leave room for both panels (depth and depth - 1). From 5, the first
            // member gets 7 and 6, and the next gets 9 and 8.
            depth += 2; 
            go.GetComponent<UserIcon>().Init(_member.mIcon); 
            go.GetComponent<UserIcon>().Init(depth); 
            rivals.Add(new RivalData(go, _member.mRecord.WorldBossPoint)); 
        }

        public void AddScore(float _add)
        {
            this.curScore += _add;
            scoreLabel.text = ((int)this.curScore).ToString(); 

            // Only one window advance per call. Offset 1000 and an added 3500 move the window to
            // 1000 to 2000, and the cap then pins the player at the finish.
            if (this.curScore > endScore)
            {
                SetNext(); 
            }
            else
            {
                UpdatePos(player.transform, curScore); 
            }
        }

        void SetNext()
        {
            startScore = endScore; 
            endScore += nextOffset;
            goalLabel.text = endScore.ToString(); 
            
            UpdatePos(player.transform, curScore);

            RearrangeRivals();
        }

        void TweenPos(GameObject _target, Vector3 _dest)
        {
            // Stopping first lets the new move replace any tween still running, instead of running
            // alongside it.
            iTween.Stop(_target); 
            iTween.MoveTo(_target, iTween.Hash(
                "position", _dest, 
                "easetype", iTween.EaseType.easeOutBack, 
                "time", Random.Range(0.3f, 0.7f), 
                "islocal", true)); 
        }

        void RearrangeRivals()
        {
            ArrayList removeList = new ArrayList(); 
            foreach (RivalData rd in rivals)
            {
                // Rivals the player has passed, with scores at or below the new window start,
                // leave the bar.
                if (rd.score <= startScore)
                {
                    removeList.Add(rd); 
                }
                else
                {
                    Vector3 dest = GetNewPos(rd.go.transform, rd.score); 
                    TweenPos(rd.go, dest); 
                }
            }

            // Removal happens after the loop because rivals cannot be changed while foreach is
            // iterating it.
            foreach (RivalData rd in removeList)
            {
                rd.go.SetActive(false); 
                Object.Destroy(rd.go); 
                rivals.Remove(rd); 
            }
        }

        /// <summary>
        /// A rival's icon and its fixed score, which are used to place it again after each window
        /// change.
        /// </summary>
        private class RivalData
        {
            public readonly GameObject go; 
            public readonly float score;

            public RivalData(GameObject _go, float _score)
            {
                go = _go; 
                score = _score; 
            }
        }
    }

}
