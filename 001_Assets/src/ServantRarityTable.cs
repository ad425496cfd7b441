using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 서번트 희귀도 테이블(Table_ServantRarity) 도우미.
    /// id 1 ~ ServantTable.rarityIdMax, rarity_type = 별 수 (= 열린 스킬 수), rarity_level = +N,
    /// monster_lv : 그 레벨까지의 몬스터가 쓰는 희귀도.
    /// </summary>
    public static class ServantRarityTable
    {
        /// <summary>
        /// 희귀도 id 의 종류(별 수).
        /// </summary>
        public static int GetRarityType(int _rarityId)
        {
            AData td = GameDataRepository.Inst.GetServantRarityTableData(_rarityId);
            // An id with no row reads as type 0, no rarity.
            return td != null ? td.GetValueInt(ServantRarityTableKey.rarity_type) : 0;
        }

        /// <summary>
        /// 캐릭터의 희귀도 종류. 서번트면 서번트의 희귀도, 아니면 레벨로 정한다.
        /// </summary>
        public static int GetRarityType(ActionAgent _agent)
        {
            // A servant's own rarity wins; any other agent gets a rarity from its level.
            if (_agent._Servant != null && _agent._Servant.rarityId > 0)
            {
                return GetRarityType(_agent._Servant.rarityId);
            }

            int lv = _agent.LV;
            // Rows are scanned by ascending id, so monster_lv must rise with id. Example:
            // monster_lv 10 at id 1 and 20 at id 2 gives LV 12 the type of id 2. A gap in the ids
            // ends the scan.
            for (int id = 1; id <= ServantTable.rarityIdMax; ++id)
            {
                AData td = GameDataRepository.Inst.GetServantRarityTableData(id);
                if (td == null)
                {
                    break;
                }
                if (lv <= td.GetValueInt(ServantRarityTableKey.monster_lv))
                {
                    return td.GetValueInt(ServantRarityTableKey.rarity_type);
                }
            }
            // Levels above every scanned row use the rarityIdMax row.
            return GetRarityType(ServantTable.rarityIdMax);
        }

        /// <summary>
        /// 그 종류의 첫 희귀도 id (rarity_level 0).
        /// </summary>
        public static int GetRarityID(int _rarityType)
        {
            int last = 1;
            for (int id = 1; id <= ServantTable.rarityIdMax; ++id)
            {
                AData td = GameDataRepository.Inst.GetServantRarityTableData(id);
                if (td == null)
                {
                    break;
                }
                int type = td.GetValueInt(ServantRarityTableKey.rarity_type);
                if (type == _rarityType)
                {
                    return id;
                }
                // Without an exact match, the highest scanned id whose type is below the request
                // is returned, or 1 if there is none.
                if (type < _rarityType)
                {
                    last = id;
                }
            }
            return last;
        }
    }
}
