/*
 * Declares the layer rules that tell friends from opponents: checks between two layers, ally and
 * enemy tests and indices, and layer masks for allies, enemies, all sides, and the friends or
 * opponents of a given layer index.
 */
using UnityEngine;

namespace Fensanix
{
    /// 레이어로 아군과 적군을 가리는 규칙 (게임이 구현해 Identifier.Instance 에 넣는다)
    public interface _Identifier
    {
        bool IsFriend(int _layer1, int _layer2);
        bool IsOpposition(int _layer1, int _layer2);
        bool IsAlly(int _layer);
        bool IsEnemy(int _layer);
        int GetAllyLayerIndex();
        int GetEnemyLayerIndex();
        LayerMask GetAllyLayerMask();
        LayerMask GetEnemyLayerMask();
        LayerMask GetAllLayerMask();
        int GetFriendLayerMask(int _layerIndex);
        int GetOppositionLayerMask(int _layerIndex);
    }
}
