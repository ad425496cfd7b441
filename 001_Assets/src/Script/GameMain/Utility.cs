/*
 * Static physics queries for combat: enemy colliders in a sphere, actable characters in a sphere
 * sorted by distance, and a vertical terrain raycast. Layer masks are rebuilt from layer names on
 * each access.
 */
using System.Collections;
using UnityEngine;

namespace Torvaria
{
    /// <summary>
    /// 전투 공간 검사: 주변의 적, 발밑의 지형
    /// </summary>
    public static class Utility
    {
        /// 지형을 찾는 광선의 높이
        const float TerrainRayHeight = 100f;

        static int EnemyMask
        {
            // A single-bit mask from the layer index. For example, layer 9 gives 512.
            get { return 1 << LayerMask.NameToLayer(Define.LayerName.Enemy); }
        }

        static int TerrainMask
        {
            get { return 1 << LayerMask.NameToLayer(Define.LayerName.Terrain); }
        }

        /// _pos 에서 _radius 안의 적 콜라이더들
        public static Collider[] OverlapSphere(Vector3 _pos, float _radius)
        {
            return Physics.OverlapSphere(_pos, _radius, EnemyMask);
        }

        public static Collider[] OverlapSphere(Vector3 _pos, float _radius, LayerMask _mask)
        {
            return Physics.OverlapSphere(_pos, _radius, _mask.value);
        }

        /// _pos 에서 _radius 안의 행동할 수 있는 캐릭터들 (가까운 순)
        public static ArrayList SearchTargets(Vector3 _pos, float _radius, LayerMask _mask)
        {
            ArrayList result = new ArrayList();
            ArrayList dists = new ArrayList();

            foreach (Collider col in Physics.OverlapSphere(_pos, _radius, _mask.value))
            {
                if (col == null) continue;
                if (!ActionAgent.IsActable(col.gameObject)) continue;

                ActionAgent agent = ActionAgent.Get(col.gameObject);
                // Skips agents already collected, so a character with several colliders is listed
                // once.
                if (agent == null || result.Contains(agent)) continue;

                float dist = (agent.transform.position - _pos).sqrMagnitude;
                int index = 0;
                while (index < dists.Count && (float)dists[index] <= dist) index++;
                dists.Insert(index, dist);
                result.Insert(index, agent);
            }

            return result;
        }

        /// _pos 아래(또는 위)에 지형이 있는지
        public static bool CheckTerrain(Vector3 _pos)
        {
            Vector3 origin = _pos + Vector3.up * TerrainRayHeight;
            // The ray starts 100 units above and runs 200 units down, so it finds terrain up to
            // 100 units above or below _pos.
            return Physics.Raycast(origin, Vector3.down, TerrainRayHeight * 2f, TerrainMask);
        }
    }
}
