/*
 * Sets a target object's scale from the prefab_scale value in a character table row, and remembers
 * the table ID it was last asked for.
 */
using UnityEngine;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    //같은 모델을 쓰는 가디언들을 캐릭터 테이블 값으로 구분해 보이게 한다 (크기: prefab_scale).
    public class AgentVisualChanger : MonoBehaviour
    {
        private int mTableID;

        public int TableID { get { return mTableID; } }

        public void Do(int _TableID, GameObject _Target)
        {
            // The ID is kept before any check, so TableID reports the last request even when the
            // target or table row is missing; a scale of zero or less leaves localScale as it was.
            mTableID = _TableID;
            if (_Target == null)
            {
                return;
            }

            AData td = GameDataRepository.Inst.GetCharacterTableData(_TableID);
            if (td == null)
            {
                return;
            }

            float scale = td.GetValueSingle(CharacterTableKey.prefab_scale);
            if (scale > 0f)
            {
                _Target.transform.localScale = Vector3.one * scale;
            }
        }
    }
}
