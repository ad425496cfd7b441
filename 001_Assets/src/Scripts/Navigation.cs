/*
 * Chooses a navigation target for the selected character and shows an edge marker pointing toward
 * it. A coroutine waits for a selected character and caches its sight range. Every checkInterval
 * it rescans for the nearest targetable collider within an outer radius, falling back to level
 * objectives from GameLevelDataCollector. Update reads the chosen target each frame, then places
 * and rotates the mark on a circle around offset, hiding it when the target is near.
 */
#region

using System.Collections;
using UnityEngine;
using Torvaria;
using Fensanix.Action;

#endregion

namespace Torvaria
{
    public class NavigationSystem : MonoBehaviour
    {
        public Vector2 offset;
        public float radius;
        public float startDist;
        public float endDist;
        public float searchDelay;
        public float checkInterval;

        private float sightRange;
        private GameObject target;

        public GameObject Target
        {
            get { return target; }
        }

        private void OnEnable()
        {
            // Stopping first keeps a single search loop running when the component is re-enabled.
            StopAllCoroutines();
            StartCoroutine(CoroutineSearchTarget());
        }
        
        /// <summary>
        /// Fallbacks are tried in a fixed order: gate, then a touch effect that is a node, then the
        /// event transform, then the custom target. The first one found wins, and nothing runs if a
        /// target is already set.
        /// </summary>
        private void CheckNullTarget()
        {
            if (target != null)
            {
                return;
            }
            
            var gateUpOnTouch = GameLevelDataCollector.GetGateMoveDownOnTouch();
            if (gateUpOnTouch != null)
            {
                target = gateUpOnTouch.gameObject;
                return;
            }
            
            var touchEffect = GameLevelDataCollector.GetTouchEffect();
            if (touchEffect != null && touchEffect.IsNode() == true)
            {
                target = touchEffect.gameObject;
                return;
            }
            
            var eventTr = GameLevelDataCollector.GetEventTransform();
            if (eventTr != null)
            {
                target = eventTr.gameObject;
                return;
            }
            
            var customTarget = GameLevelDataCollector.GetCustomTarget();
            if (customTarget != null)
            {
                target = customTarget.gameObject;
                return;
            }
        }
        
        ActionAgent GetSelectedPC()
        {
            if (References.Inst.ftc.target == null)
            {
                return null;
            }
            
            return ActionAgent.Get(References.Inst.ftc.target.gameObject);
        }
        
        IEnumerator CoroutineSearchTarget()
        {
            yield return new WaitForSeconds(searchDelay);

            var selected = GetSelectedPC();
            while (selected == null)
            {
                yield return new WaitForSeconds(searchDelay);
                selected = GetSelectedPC();
            }

            // Sight range is read once from the first selected character; selecting another
            // character later keeps this value.
            sightRange = selected.TableData.GetValueSingle(CharacterTableKey.sight_range);

            while (true)
            {
                yield return new WaitForSeconds(checkInterval);
                
                selected = GetSelectedPC();
                if (selected == null)
                {
                    continue;
                }

                target = null;
                
                // validCount stays -1 when any collider lies inside the inner radius; this skips
                // the nearest search and leads to the fallback below. For example, sightRange 10,
                // startDist 0.5 and endDist 2 give an inner radius of 5 and an outer radius of 20.
                int validCount = -1;
                var pos = selected.transform.position;
                var cols = Utility.OverlapSphere(pos, sightRange * startDist);
                if (cols == null || cols.Length == 0)
                {
                    validCount = 0;
                    cols = Utility.OverlapSphere(pos, sightRange * endDist);
                    if (cols == null || cols.Length == 0)
                    {
                        CheckNullTarget();
                        continue;
                    }

                    float min = float.MaxValue;
                    foreach (var col in cols)
                    {
                        // Only targetable colliders count and compete for nearest; if none
                        // qualify, validCount ends at 0 and the fallback runs.
                        if (ActionAgent.IsTargetable(col.gameObject) == false)
                        {
                            continue;
                        }
                        
                        ++validCount;
                        float dist = (pos - col.transform.position).magnitude;
                        
                        if (dist < min)
                        {
                            min = dist;
                            target = col.gameObject;
                        }
                    }
                }

                if (validCount < 1)
                {
                    CheckNullTarget();
                }
            }
        }

        private void OnDisable()
        {
            // Skips hiding the mark when References2D.Inst is null.
            if (References2D.Inst == null)
            {
                return;
            }
            
            References2D.Inst.refInGameUI.mark.gameObject.SetActive(false);
        }

        private void Update()
        {
            var selected = GetSelectedPC();
            if (selected == null)
            {
                return;
            }

            var mark = References2D.Inst.refInGameUI.mark;
            
            // The marker is hidden when there is no target or when the target lies within
            // sightRange * startDist of the character.
            if (target == null || (target.transform.position - selected.transform.position).magnitude < sightRange * startDist)
            {
                mark.gameObject.SetActive(false);
                return;
            }

            // A target that has an ActionAgentContainer but is no longer targetable is dropped
            // until the next scan.
            if (ActionAgent.IsTargetable(target) == false && target.GetComponent<Fensanix.Action.ActionAgentContainer>() != null)
            {
                target = null;
                mark.gameObject.SetActive(false);
                return;
            }
            
            mark.gameObject.SetActive(true);
            
            var selfPos = selected.transform.position;
            var targetDirection = target.transform.position - selfPos;

            // The camera's forward is flattened onto the ground with x mirrored, and the target
            // direction is rotated into that frame so its x and z become the mark's x and y.
            var dir = Camera.main.transform.forward;
            dir.x = -dir.x;
            dir.y = 0;
            targetDirection = Quaternion.LookRotation(dir.normalized) * targetDirection.normalized;
            
            var direction = new Vector2(targetDirection.x, targetDirection.z);
            
            // With radius 200 and offset (0, 50), a target straight ahead in that frame puts the
            // mark at (0, 250).
            var endPos = direction.normalized * radius + offset;

            mark.gameObject.SetActive(true);
            mark.transform.localPosition = new Vector3(endPos.x, endPos.y, 0);

            var angle = Quaternion.LookRotation(mark.transform.localPosition);
            // The roll is the pitch of a look rotation toward the mark's position plus 90, negated
            // for marks right of centre.
            var deg = angle.eulerAngles.x + 90;
            if (endPos.x > 0)
            {
                deg = -deg;
            }
            
            mark.transform.localRotation = Quaternion.Euler(0, 0, deg);
        }
    }
}
