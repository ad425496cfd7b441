/*
 * Sorts physics layers into an ally side and an enemy side for the Fensanix identifier interface.
 * Awake registers the first instance as Fensanix.Identifier.Instance and derives each side's layer
 * index and the combined mask from the two inspector masks. The query methods compare a layer
 * index with those two indices and answer with the same side's or the other side's index or mask.
 */
using System;
using UnityEngine;
using Collections = System.Collections;
using Linq = System.Linq;

namespace Torvaria
{
    public class TorvariaIdentifier : MonoBehaviour, Fensanix._Identifier
    {
        /// <summary>
        /// Each mask is expected to hold a single layer bit, since Awake turns each one into a
        /// single index.
        /// </summary>
        public LayerMask allyLayerMask;
        public LayerMask enemyLayerMask;

        private int allyLayerIndex;
        private int enemyLayerIndex;

        private LayerMask allLayerMask;


        /// <summary>
        /// True only when both layers belong to the same side; a layer on neither side gives false.
        /// </summary>
        public bool IsFriend(int layer1, int layer2)
        {
            if (IsAlly(layer1))
            {
                if (IsAlly(layer2)) return true;
            }
            else if (IsEnemy(layer1))
            {
                if (IsEnemy(layer2)) return true;
            }
            return false;
        }

        /// <summary>
        /// True only when one layer is the ally layer and the other is the enemy layer, in either
        /// order.
        /// </summary>
        public bool IsOpposition(int layer1, int layer2)
        {
            if (IsAlly(layer1))
            {
                if (IsEnemy(layer2)) return true;
            }
            else if (IsEnemy(layer1))
            {
                if (IsAlly(layer2)) return true;
            }
            return false;
        }

        public int GetAllyLayerIndex()
        {
            return allyLayerIndex;
        }

        public int GetEnemyLayerIndex()
        {
            return enemyLayerIndex;
        }

        public LayerMask GetAllyLayerMask()
        {
            return allyLayerMask;
        }

        public LayerMask GetEnemyLayerMask()
        {
            return enemyLayerMask;
        }

        public LayerMask GetAllLayerMask()
        {
            return allLayerMask;
        }

        public bool IsAlly(int layer)
        {
            return layer == allyLayerIndex ? true : false;
        }

        public bool IsEnemy(int layer)
        {
            return layer == enemyLayerIndex ? true : false;
        }

        /// <summary>
        /// Returns the input back when it is one of the two side layers, and throws a plain
        /// Exception for any other layer.
        /// </summary>
        public int GetFriendIndex(int _layerIndex)
        {
            if (_layerIndex == allyLayerIndex)
            {
                return allyLayerIndex;
            }
            else if (_layerIndex == enemyLayerIndex)
            {
                return enemyLayerIndex;
            }

            throw new Exception();
        }

        public int GetFriendLayerMask(int _layerIndex)
        {
            if (_layerIndex == allyLayerIndex)
            {
                return allyLayerMask.value;
            }
            else if (_layerIndex == enemyLayerIndex)
            {
                return enemyLayerMask.value;
            }

            throw new Exception();
        }

        public int GetOppositionIndex(int _layerIndex)
        {
            if (_layerIndex == allyLayerIndex)
            {
                return enemyLayerIndex;
            }
            else if (_layerIndex == enemyLayerIndex)
            {
                return allyLayerIndex;
            }

            throw new Exception();
        }

        /// <summary>
        /// Swaps sides: with ally mask 256 (layer 8) and enemy mask 512 (layer 9), layer 8 gives
        /// 512.
        /// </summary>
        public int GetOppositionLayerMask(int _layerIndex)
        {
            if (_layerIndex == allyLayerIndex)
            {
                return enemyLayerMask.value;
            }
            else if (_layerIndex == enemyLayerIndex)
            {
                return allyLayerMask.value;
            }

            throw new Exception();
        }

        void Awake()
        {
            // Only the first instance registers and computes its indices; any later one returns
            // here and leaves its own fields at zero.
            if (Fensanix.Identifier.Instance != null)
                return;

            Fensanix.Identifier.Instance = this;

            allLayerMask.value = allyLayerMask.value | enemyLayerMask.value;

            // Log base 2 of a one-bit mask gives that bit's position, e.g. mask 256 gives layer 8.
            allyLayerIndex = (int)Math.Log(allyLayerMask.value, 2);
            enemyLayerIndex = (int)Math.Log(enemyLayerMask.value, 2);
        }
    }
}
