/*
 * Turns item-table rows into display data for evolution materials and equipment pieces. For a
 * material item, GetEvolutionMaterialInfo scans the servant-slot rows for one whose item1..item4
 * ids contain the item. From that row it takes the slot position, the servant's class and the
 * row's rarity, and caches the resulting EvolutionMaterialInfo per item id in a static hashtable
 * shared by all callers. The piece helpers read the item's icon field, a quoted pair of two
 * comma-separated parts, to build sprite names, and EvolutionMaterialInfo maps its stored numbers
 * to icons, backgrounds and colors.
 */
using UnityEngine;
using System.Collections;
using ANewGDR = Fensanix.ANewGDR;
using AData = Fensanix.ANewGDR.AData;
using AHandle = Fensanix.ANewGDR.AHandle;

namespace Torvaria
{

    public static class DataInfoExtractor
    {
        /// <summary>
        /// Cache from item id (boxed int) to EvolutionMaterialInfo; entries are only ever added, so
        /// a table change after the first lookup is not seen for that item.
        /// </summary>
        private static System.Collections.Hashtable evolMatTable = new System.Collections.Hashtable();

        public static EvolutionMaterialInfo GetEvolutionMaterialInfo(int _itemID)
        {
            return GetEvolutionMaterialInfo(GameDataRepository.Inst.GetItemTableData(_itemID));
        }

        /// <summary>
        /// Searches seal-creation rows for one listing _itemID among item1_id..item4_id; on a match
        /// _itemID becomes that row's item_id and _type the position 1 to 4. A row's scan stops at
        /// its first zero id, and Hashtable order is unspecified, so if several rows list the item,
        /// which one wins is not fixed.
        /// </summary>
        private static void GetItemID(AData _itd, ref int _itemID, ref int _type)
        {
            int type_value = 0;

            AHandle shandle = GameDataRepository.GetHandleSealCreation();
            System.Collections.Hashtable bhash = ANewGDR.Inst.GetTable(shandle);
            foreach (System.Collections.DictionaryEntry bp in bhash)
            {
                AData idata = ANewGDR.Inst.GetData(shandle, bp.Key as string);
                for (int i = 1; i <= 4; i++) // item1~4
                {
                    int iid = idata.GetValueInt("item" + i + "_id");
                    if (iid == 0)
                        break;
                    if (_itemID == iid)
                    {
                        _itemID = idata.GetValueInt(SealCreationTableKey.item_id);
                        type_value = i;
                        break;
                    }
                }
                if (type_value > 0)
                    break;
            }

            Fensanix.Util.CheckCondition(type_value > 0, "DataInfoExtractor.GetItemID," + _itemID.ToString());
            _type = type_value; _itd = GameDataRepository.Inst.GetItemTableData(_itemID);
        }

        public static EvolutionMaterialInfo GetEvolutionMaterialInfo(AData _itd)
        {
            // Only type 0 counts as a material here; every other type gets null and nothing is
            // cached.
            int type_value = _itd.GetValueInt(ItemTableKey.type);
            if (type_value != 0)
                return null;
            int iid = _itd.GetValueInt(ItemTableKey.id);
            if (evolMatTable.Contains(iid))
                return evolMatTable[iid] as EvolutionMaterialInfo;

            int _itemID = iid;
            AData _itemTd = _itd;

            int sclass = 0, rarity = 0, slot = 0;

            AHandle shandle = GameDataRepository.GetHandleServantSlot();
            System.Collections.Hashtable bhash = ANewGDR.Inst.GetTable(shandle);
            // Unlike the seal-creation search, all four columns are checked even after a zero.
            // Example: a row whose item3_id equals the item gives slot 3, that row's rarity_id,
            // and the class_type of its servant_id in the character table.
            foreach (System.Collections.DictionaryEntry bp in bhash)
            {
                AData idata = ANewGDR.Inst.GetData(shandle, bp.Key as string);
                for (int i = 1; i <= 4; i++)
                {
                    int sitemid = idata.GetValueInt("item"+i+"_id");
                    if (sitemid == _itemID)
                    {
                        slot = i;
                        sclass = GameDataRepository.Inst.GetCharacterTableData(idata.GetValueInt(ServantSlotTableKey.servant_id)).GetValueInt(CharacterTableKey.class_type);
                        rarity = idata.GetValueInt(ServantSlotTableKey.rarity_id);
                        break;
                    }
                }
                if (slot > 0)
                    break;
            }

            Fensanix.Util.CheckCondition(slot > 0, "DataInfoExtractor.GetEvolutionMaterialInfo," + type_value + ", " + _itemID.ToString());
            // The early return means type_value is 0 here, so style is always 0 for infos built
            // this way.
            EvolutionMaterialInfo emInfo = new EvolutionMaterialInfo(type_value, sclass, rarity, slot);
            evolMatTable.Add(iid, emInfo);
            return emInfo;
        }
        public static bool IsPice(int _ItemID)
        {
            return IsPice(GameDataRepository.Inst.GetItemTableData(_ItemID));
        }

        public static bool IsPice(AData _ItemTd)
        {
            int iType = _ItemTd.GetValueInt(ItemTableKey.type);
            if (iType == (int)ItemTable.ItemType.EquipPiece)
            {
                return true;
            }
            else
                return false;
        }

        public static string GetPiceSpriteName(int _ItemId)
        {
            AData itd = GameDataRepository.Inst.GetItemTableData(_ItemId);

            string str = itd.GetValue(ItemTableKey.icon);
            // After trimming quotes, a value such as "3,abc" splits into a frame number and a
            // sprite name; anything not splitting into exactly two parts yields an empty string.
            str = str.Trim('"');
            string[] strVal = str.Split(',');

            if(strVal.Length != 2)
                return string.Empty;
            
            return strVal[1];
        }

        public static string GetFrameSpriteName(int _ItemId)
        {
            AData itd = GameDataRepository.Inst.GetItemTableData(_ItemId);

            string str = itd.GetValue(ItemTableKey.icon);
            str = str.Trim('"');
            string[] strVal = str.Split(',');
            if (strVal.Length != 2)
                return string.Empty;

            // The first part is padded to two digits, so "3,abc" gives "Piecebox03";
            // Convert.ToInt32 throws FormatException if it is not numeric.
            string retStr = "Piecebox" + System.Convert.ToInt32(strVal[0]).ToString("00");
            return retStr;
        }

        public class EvolutionMaterialInfo
        {
            public readonly int style;
            public readonly int classType;
            public readonly int rarity;
            public readonly int slot;

            public EvolutionMaterialInfo(int _s, int _ct, int _r, int _slot)
            {
                style = _s; classType = _ct; rarity = _r; slot = _slot;
            }

            /// <summary>
            /// Slot 2 gives "MatAlpha2" or "Material2".
            /// </summary>
            public string GetIconName(bool _IsAlpha)
            {
                string str = string.Empty;
                if (_IsAlpha)
                    str = "MatAlpha";
                else
                    str = "Material";

                string iconName = str + slot.ToString();
                return iconName;
            }

            /// <summary>
            /// Uses the rarity_type of the rarity row, e.g. type 3 gives "Up_Item_Back3".
            /// </summary>
            public string GetBackName()
            {
                int iType = GameDataRepository.Inst.GetServantRarityTableData(rarity).GetValueInt(ServantRarityTableKey.rarity_type);
                string backName = "Up_Item_Back" + iType.ToString();
                return backName;
            }

            /// <summary>
            /// Stars come from the rarity_level column, not from the rarity id itself.
            /// </summary>
            public int GetStarCount()
            {
                int RarityLevel = GameDataRepository.Inst.GetServantRarityTableData(rarity).GetValueInt(ServantRarityTableKey.rarity_level);
                return RarityLevel;
            }

            /// <summary>
            /// Each of the six listed class types has a fixed tint; any other class value stays
            /// white.
            /// </summary>
            public Color GetColor()
            {
                ClassType sclass = (ClassType)classType;
                Color clr = Color.white;

                if (sclass == ClassType.PhyiscalShortDealer)
                {
                    clr = new Color(0.9f, 0.0f, 0.2f);
                }
                else if (sclass == ClassType.PhyiscalLongDealer)
                {
                    clr = new Color(1.0f, 0.5f, 0.0f);
                }
                else if (sclass == ClassType.MagicDealer)
                {
                    clr = new Color(1f, 0.86f, 0f);
                }
                else if (sclass == ClassType.Supporter)
                {
                    clr = new Color(0.5f, 1f, 0.2f);
                }
                else if (sclass == ClassType.PhysicalTanker)
                {
                    clr = new Color(0.04f, 0.48f, 1f);
                }
                else if (sclass == ClassType.MagicTanker)
                {
                    clr = new Color(0.4f, 0.04f, 1f);
                }

                return clr;
            }
            /// <summary>
            /// Rarity type 0 falls back to white; any other type takes ServantTable's rarity color.
            /// </summary>
            public Color GetBackColor()
            {
                int iType = GameDataRepository.Inst.GetServantRarityTableData(rarity).GetValueInt(ServantRarityTableKey.rarity_type);

                if(iType != 0)
                {
                    Color clr = ServantTable.GetRarityColor((ServantTable.RarityType)iType);
                    return clr;
                }
                else
                    return Color.white;
            }

            /// <summary>
            /// Infos from GetEvolutionMaterialInfo have style 0, so they give "Up_Item_PiceBack0".
            /// </summary>
            public string GetPiceBackName()
            {
                string backName = "Up_Item_PiceBack" + style.ToString();
                return backName;
            }
        }
    }
}
