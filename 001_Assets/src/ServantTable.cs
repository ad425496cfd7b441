using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    /// <summary>
    /// 서번트(영웅/파수병) 관련 테이블 도우미.
    /// 등급(grade: 별), 희귀도(rarity: 색), 클래스 분류, 장비 슬롯 아이콘 상태.
    /// </summary>
    public static class ServantTable
    {
        public static readonly int gradeMax = 6;            // 별 등급 최대 (CostTable.ID.grade_up_1 ~ 6)
        public static readonly int rarityIdMax = 10;        // ServantRarity 테이블 id 최대 (1 ~ rarityIdMax)
        public static readonly float cellWidth = 20f;       // 별 UIGrid 한 칸 넓이

        // 레벨 테이블에서 스킬 강화 골드 : "skill_gold" + ArraySep + (슬롯 번호 + 1)
        public static readonly string skill_gold = "skill_gold";

        /// <summary>
        /// 희귀도 종류. (ServantRarity/Item 테이블의 rarity_type : 1 부터 별 수, 0 은 희귀도 없음)
        /// </summary>
        public enum RarityType
        {
            None = 0,       // 희귀도 없음 (흰색)
            Normal = 1,     // 별 하나 (흰색)
            Magic = 2,      // 별 둘 (초록)
            Rare = 3,       // 별 셋 (파랑)
            Epic = 4,       // 별 넷 (보라)
            Legend = 5,     // 별 다섯 (주황)
        }

        /// <summary>
        /// 장비 슬롯 아이콘 위에 표시하는 상태.
        /// </summary>
        public enum SlotIconStatus
        {
            None = 0,       // 표시 없음
            Equiped,        // 장착 중
            Equip,          // 보유: 장착 가능
            EquipLater,     // 보유: 레벨 부족
            Craft,          // 재료로 제작 가능
        }

        /// <summary>
        /// Indexed by (int)RarityType, so the entries must stay in enum order.
        /// </summary>
        static readonly Color[] rarityColors = new Color[]
        {
            new Color(1f, 1f, 1f),                  // None
            new Color(1f, 1f, 1f),                  // Normal
            new Color(0.3f, 0.85f, 0.2f),           // Magic
            new Color(0.2f, 0.55f, 1f),             // Rare
            new Color(0.7f, 0.3f, 1f),              // Epic
            new Color(1f, 0.55f, 0f),               // Legend
        };

        /// <summary>
        /// Indexed by grade 0 to gradeMax, hence seven entries.
        /// </summary>
        static readonly Color[] gradeColors = new Color[]
        {
            new Color(1f, 1f, 1f),                  // 0
            new Color(0.75f, 0.75f, 0.75f),         // 1
            new Color(0.3f, 0.85f, 0.2f),           // 2
            new Color(0.2f, 0.55f, 1f),             // 3
            new Color(0.7f, 0.3f, 1f),              // 4
            new Color(1f, 0.55f, 0f),               // 5
            new Color(1f, 0.78f, 0.26f),            // 6
        };

        /// <summary>
        /// Out-of-range indices are clamped to the ends, e.g. -1 uses entry 0 and 9 uses the last
        /// entry.
        /// </summary>
        static Color Pick(Color[] _colors, int _index)
        {
            if (_index < 0)
            {
                _index = 0;
            }
            if (_index >= _colors.Length)
            {
                _index = _colors.Length - 1;
            }
            return _colors[_index];
        }

        /// <summary>
        /// Channels are truncated, not rounded, and must lie in 0..1 to give two hex digits; 0.55
        /// gives 140, written 8C.
        /// </summary>
        static string ToHtml(Color _c)
        {
            return "[" + ((int)(_c.r * 255f)).ToString("X2") + ((int)(_c.g * 255f)).ToString("X2") + ((int)(_c.b * 255f)).ToString("X2") + "]";
        }

        /// <summary>
        /// 희귀도 색.
        /// </summary>
        public static Color GetRarityColor(RarityType _type)
        {
            return Pick(rarityColors, (int)_type);
        }

        /// <summary>
        /// 희귀도 이름을 그 색으로 ("[RRGGBB]이름").
        /// </summary>
        public static string GetRarityColorName(RarityType _type)
        {
            // The name comes from the string table key "$$Rarity" + ArraySep + the type number.
            return ToHtml(GetRarityColor(_type)) + StringTable.Get("$$Rarity" + Define.String.ArraySep + (int)_type);
        }

        /// <summary>
        /// 별 등급 색.
        /// </summary>
        public static Color GetGradeColor(int _grade)
        {
            return Pick(gradeColors, _grade);
        }

        /// <summary>
        /// 별 등급 색의 NGUI 색 코드 ("[RRGGBB]").
        /// </summary>
        public static string GetGradeHtmlColor(int _grade)
        {
            return ToHtml(GetGradeColor(_grade));
        }

        /// <summary>
        /// class_type 을 탱커(1), 딜러(2), 서포터(3) 로 묶는다. 그 밖은 0.
        /// </summary>
        public static int GetTypeByClassType(int _classType)
        {
            switch ((ClassType)_classType)
            {
                case ClassType.PhyiscalTanker:
                case ClassType.MagicTanker:
                    return 1;
                case ClassType.PhyiscalShortDealer:
                case ClassType.PhyiscalLongDealer:
                case ClassType.MagicDealer:
                    return 2;
                case ClassType.Supporter:
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// 서번트 분류 버튼 스프라이트 이름. (끝 글자 A: 보통, B: 눌림)
        /// </summary>
        public static string GetServantTypeIcon(int _classType)
        {
            // Unclassified types give 0, so "Btn_Class_00A" is requested for them.
            return "Btn_Class_0" + GetTypeByClassType(_classType) + "A";
        }

        /// <summary>
        /// 스킬 슬롯(_index: 0부터)의 스킬을 _level 에서 한 단계 올리는 골드.
        /// </summary>
        public static int GetSkillGold(int _index, int _level)
        {
            AData td = GameDataRepository.Inst.GetLevelTableData(_level);
            if (td == null)
            {
                return 0;
            }
            // Slot 0 reads the column ending in 1. A level with no row costs 0.
            return td.GetValueInt(skill_gold + Define.String.ArraySep + (_index + 1));
        }

        /// <summary>
        /// 장비 슬롯 아이콘 알파: 장착한 아이템(테이블 ID 가 있는)은 그대로, 빈 슬롯의 미리보기 아이콘은 흐리게.
        /// </summary>
        public static float GetSlotIconAlpha(int _tableID)
        {
            return GetSlotIconAlpha(_tableID > 0);
        }

        public static float GetSlotIconAlpha(bool _equiped)
        {
            // Unequipped previews are drawn at 40% opacity.
            return _equiped ? 1f : 0.4f;
        }

        /// <summary>
        /// 아직 장착하지 않은 슬롯(_tableID: 그 슬롯에 들어갈 아이템)의 상태.
        /// </summary>
        public static SlotIconStatus GetSlotIconStatus(int _tableID, int _level)
        {
            if (_tableID <= 0)
            {
                return SlotIconStatus.None;
            }

            AData itemTD = GameDataRepository.Inst.GetItemTableData(_tableID);
            if (itemTD == null)
            {
                return SlotIconStatus.None;
            }

            // Ownership is checked before crafting, so an owned item never reports Craft. Owned
            // but below servant_level gives EquipLater.
            if (References._GamerData.Inven.GetItemCount(_tableID) > 0)
            {
                if (_level < itemTD.GetValueInt(ItemTableKey.servant_level))
                {
                    return SlotIconStatus.EquipLater;
                }
                return SlotIconStatus.Equip;
            }

            AData creation = GameDataRepository.Inst.GetServantSealCreationTableData(_tableID);
            if (creation == null)
            {
                return SlotIconStatus.None;
            }

            // Four material columns per recipe, read as id/count pairs.
            string[,] materials = new string[,]
            {
                { SealCreationTableKey.item1_id, SealCreationTableKey.item1_count },
                { SealCreationTableKey.item2_id, SealCreationTableKey.item2_count },
                { SealCreationTableKey.item3_id, SealCreationTableKey.item3_count },
                { SealCreationTableKey.item4_id, SealCreationTableKey.item4_count },
            };
            for (int i = 0; i < materials.GetLength(0); ++i)
            {
                int materialID = creation.GetValueInt(materials[i, 0]);
                // Empty material slots are skipped, so a recipe with no materials reports Craft.
                if (materialID <= 0)
                {
                    continue;
                }

                // A single material short of its count rules out crafting.
                if (References._GamerData.Inven.GetItemCount(materialID) < creation.GetValueInt(materials[i, 1]))
                {
                    return SlotIconStatus.None;
                }
            }

            return SlotIconStatus.Craft;
        }

        /// <summary>
        /// 상태 표시 스프라이트 이름.
        /// </summary>
        public static string GetSlotIconStatusImage(SlotIconStatus _status)
        {
            switch (_status)
            {
                // Equiped and Equip share an icon and a colour; only the label tells them apart.
                case SlotIconStatus.Equiped:
                case SlotIconStatus.Equip:
                    return "Icon_Equip";
                case SlotIconStatus.EquipLater:
                    return "Icon_Equip_Later";
                case SlotIconStatus.Craft:
                    return "Icon_Craft";
            }
            return string.Empty;
        }

        /// <summary>
        /// 상태 표시 색.
        /// </summary>
        public static Color GetSlotIconStatusColor(SlotIconStatus _status)
        {
            switch (_status)
            {
                case SlotIconStatus.Equip:
                case SlotIconStatus.Equiped:
                    return new Color(0.3f, 1f, 0.3f);
                case SlotIconStatus.EquipLater:
                    return new Color(1f, 0.85f, 0.2f);
                case SlotIconStatus.Craft:
                    return new Color(0.3f, 0.8f, 1f);
            }
            return Color.white;
        }

        /// <summary>
        /// 상태 글자.
        /// </summary>
        public static string GetSlotIconStatusLabel2(SlotIconStatus _status)
        {
            switch (_status)
            {
                case SlotIconStatus.Equiped:
                    return StringTable.Get("$$Equiped");
                case SlotIconStatus.Equip:
                    return StringTable.Get("$$EquipPossible");
                case SlotIconStatus.EquipLater:
                    return StringTable.Get("$$EquipLater");
                case SlotIconStatus.Craft:
                    return StringTable.Get("$$CraftPossible");
            }
            return string.Empty;
        }
    }
}
