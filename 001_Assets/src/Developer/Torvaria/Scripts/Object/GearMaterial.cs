using System;

namespace Torvaria
{
    /// <summary>
    /// 장비 강화/한계 돌파에 필요한 재료 하나. (아이템 테이블 ID 와 필요 개수)
    /// </summary>
    [Serializable]
    public class GearMaterial
    {
        /// <summary>
        /// Serializable so Unity can store it in inspector fields and assets.
        /// </summary>
        public int                  mTableId;
        public int                  mCount;
    }
}
