/*
 * Looks up refill price rows by refill type. The first overload returns the whole row for a raw
 * type id, and the second reads one cost/value pair from numbered columns of that row. Column
 * names are the RefillCostTableKey names joined by Define.String.ArraySep to a 1-based index
 * capped at count.
 */
using System;

using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public static class RefillCostTableKey
    {
        public static String type_id = "type_id";
        public static String cost = "cost";
        public static String value = "value";
        public static readonly Int32 count = 16;
    }

    public static class RefillCostTable
    {
        public enum typeId
        {
            money = 1,
            ticket = 2,
            hardReset = 3,
            skillPoint = 4,
            pvpReset = 5,
            spvpReset = 6,
            shopReset = 7,
    		pvpShopRest = 8,
            guildShopRest = 9,
            vipShopRest = 10,
            BonuceStageReset = 14,
        };

        public static AData GetRefillCostTableData(Int32 _typeId)
        {
            return GameDataRepository.Inst.GetRefillCostTableData(_typeId);
        }

        /// <summary>
        /// Returns { cost, value } for a zero-based step. For example, _index 0 reads the columns
        /// suffixed 1, while _index 20 becomes 21 and is clamped to 16, so every step past the
        /// table repeats its last entry.
        /// </summary>
        public static Int32[] GetRefillCostTableData(typeId _typeId, Int32 _index)
        {
            var array = new Int32[2];
            _index++;
            if(_index > RefillCostTableKey.count)
            {
                _index = RefillCostTableKey.count;
            }
            var data = GameDataRepository.Inst.GetRefillCostTableData((Int32)_typeId);
            array[0] = data.GetValueInt(RefillCostTableKey.cost + Define.String.ArraySep + _index);
            array[1] = data.GetValueInt(RefillCostTableKey.value + Define.String.ArraySep + _index);

            return array;
        }
    }
}
