/*
 * Keeps the player's item counts in one dictionary keyed by item table number. Local changes
 * (AddItem with a count, AddTempItem, DeleteItemCount, DeleteItem) add a signed delta to the
 * stored count. Server data (NItem rows, row dictionaries, the "items" object of a result message)
 * goes through SetItem, which overwrites the count with the server's value. After each change, an
 * entry at zero or below is dropped and the bag is rescanned for an experience potion to refresh
 * the Exp fields. Lookups, type checks and the sell list read the same dictionary, and item types
 * come from the item table data.
 */
using System.Collections.Generic;
using LitJson;
using Fensanix;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    /// <summary>
    /// 플레이어의 가방: 아이템 테이블 번호별 개수.
    /// 서버가 주는 "items" 는 바뀐 아이템 줄(item_no, count)이며 count 는 그 아이템의 지금 개수이다.
    /// </summary>
    public class Inventory
    {
        /// 가방의 한 칸
        public class Item
        {
            public int tableID;
            public int stackCount;

            public Item()
            {
            }

            public Item(int _tableID, int _stackCount)
            {
                tableID = _tableID;
                stackCount = _stackCount;
            }

            public ANewGDR.AData GetTableData()
            {
                // Both data singletons must exist; otherwise there is no table row and callers
                // treat the item as having no data.
                if (GameDataRepository.Inst == null || ANewGDR.Inst == null) return null;
                return GameDataRepository.Inst.GetItemTableData(tableID);
            }

            public ItemTable.ItemType GetItemType()
            {
                ANewGDR.AData td = GetTableData();
                // An item with no table row reports ItemType.All, so it matches only a search for
                // All.
                if (td == null) return ItemTable.ItemType.All;
                return ItemTable.GetItemType(td);
            }
        }

        /// 테이블 번호 -> 칸
        public Dictionary<int, Item> Items = new Dictionary<int, Item>();

        /// 서버 결과를 기다리는 동안 아이템 사용 버튼을 막는다
        public bool IsClickUse = false;

        /// 경험치 물약: 테이블 번호, 한 병의 경험치, 남은 병 수 (쓰는 중에 줄어든다)
        public int ExpTableId = 0;
        public int ExpAmount = 0;
        public int ExpCount = 0;

        /// 만드는 중인 영웅 장비 종류들
        public List<ItemTable.ItemType> heroGearMakings = new List<ItemTable.ItemType>();

        public Inventory()
        {
        }

        public void init(Dictionary<int, Item> _items)
        {
            // The given dictionary is stored by reference, not copied. Entries with zero or
            // negative counts are not removed here, so lookups that need a real item check
            // stackCount > 0 themselves.
            Items = _items ?? new Dictionary<int, Item>();
            UpdateExpWater();
        }

        public Dictionary<int, Item> GetInvenItems()
        {
            return Items;
        }

        #region Add / Delete
        /// _count 개를 더한다
        public void AddItem(int _tableID, int _count)
        {
            // Table numbers of 0 or below are ignored, so they never enter the bag through this
            // path.
            if (_tableID <= 0) return;

            Item item;
            if (Items.TryGetValue(_tableID, out item))
            {
                // The delta is signed. For example, 5 held plus -5 gives 0, and the RemoveEmpty
                // call below then drops the entry.
                item.stackCount += _count;
            }
            else
            {
                // A negative delta for an absent item creates an entry with a negative count,
                // which RemoveEmpty removes at once. For example, DeleteItemCount(7, 3) on a bag
                // without item 7 leaves it unchanged.
                Items.Add(_tableID, new Item(_tableID, _count));
            }

            RemoveEmpty(_tableID);
            UpdateExpWater();
        }

        /// 서버가 준 아이템 줄: 개수를 서버의 것으로 맞춘다
        public void AddItem(NItem _item)
        {
            SetItem(_item.item_no, _item.count);
        }

        public void AddItem(Dictionary<string, NItem> _items)
        {
            if (_items == null) return;
            foreach (KeyValuePair<string, NItem> pair in _items)
            {
                int tableID = pair.Value.item_no;
                // Falls back to the dictionary key when the row has no item number. For example,
                // key "1203" with item_no 0 gives 1203. If the key is not a number, the id becomes
                // 0 and SetItem ignores the row.
                if (tableID <= 0) int.TryParse(pair.Key, out tableID);
                SetItem(tableID, pair.Value.count);
            }
        }

        /// 서버가 준 인벤토리 줄 (ServerDataScheme.Item): NItem 과 같이 개수를 서버의 것으로 맞춘다
        public void AddItem(Dictionary<string, ServerDataScheme.Item> _items)
        {
            if (_items == null) return;
            foreach (KeyValuePair<string, ServerDataScheme.Item> pair in _items)
            {
                int tableID = pair.Value.item_no;
                if (tableID <= 0) int.TryParse(pair.Key, out tableID);
                SetItem(tableID, pair.Value.count);
            }
        }

        /// 서버 결과의 "items" 를 반영한다
        public void AddItem(Msg.ResultRequestServer _msg)
        {
            if (_msg == null || _msg.data == null) return;
            if (!_msg.data.Keys.Contains("items")) return;

            JsonData items = _msg.data["items"];
            if (items == null || !items.IsObject) return;

            // Re-serializes the JSON object and maps it to NItem rows, so the key fallback of the
            // dictionary overload applies here too.
            AddItem(JsonMapper.ToObject<Dictionary<string, NItem>>(items.ToJson()));
        }

        /// 서버에 알리기 전에 가방에만 잠시 더한다
        public void AddTempItem(int _tableID, int _count)
        {
            // The count is added locally only. A later server row for the same item overwrites it
            // through SetItem.
            AddItem(_tableID, _count);
        }

        void SetItem(int _tableID, int _count)
        {
            if (_tableID <= 0) return;

            Item item;
            if (Items.TryGetValue(_tableID, out item))
            {
                // Overwrites rather than adds. For example, 3 held locally with a server count of
                // 5 gives 5, not 8.
                item.stackCount = _count;
            }
            else
            {
                Items.Add(_tableID, new Item(_tableID, _count));
            }

            RemoveEmpty(_tableID);
            UpdateExpWater();
        }

        /// _count 개를 뺀다
        public void DeleteItemCount(int _tableID, int _count)
        {
            AddItem(_tableID, -_count);
        }

        public void DeleteItem(int _tableID, int _count)
        {
            DeleteItemCount(_tableID, _count);
        }

        void RemoveEmpty(int _tableID)
        {
            Item item;
            // Keeps the invariant that updates through these methods leave only positive counts in
            // the bag.
            if (Items.TryGetValue(_tableID, out item) && item.stackCount <= 0)
            {
                Items.Remove(_tableID);
            }
        }
        #endregion

        #region Find
        public int GetItemCount(int _tableID)
        {
            Item item;
            // Returns the stored value as is, or 0 when the item is absent.
            if (Items.TryGetValue(_tableID, out item)) return item.stackCount;
            return 0;
        }

        /// 가방에 있으면 그 칸, 없으면 null
        public Item InInven(int _tableID)
        {
            Item item;
            if (Items.TryGetValue(_tableID, out item) && item.stackCount > 0) return item;
            return null;
        }

        /// 캐릭터(수호신) 의 소울스톤 칸
        public Item InInvenToCharacterID(int _characterID)
        {
            return InInven(GetSoulStoneID(_characterID));
        }

        /// 캐릭터(수호신) 의 소울스톤 아이템 번호 (없으면 0)
        public int GetSoulStoneID(int _characterID)
        {
            // All three failure cases (no repository, unknown character, no row) give 0.
            // InInvenToCharacterID then looks up id 0.
            if (GameDataRepository.Inst == null) return 0;

            ANewGDR.AData td;
            try
            {
                td = GameDataRepository.Inst.GetServantStone(_characterID);
            }
            catch (KeyNotFoundException)
            {
                return 0;
            }
            return td != null ? td.GetValueInt(ItemTableKey.id) : 0;
        }

        /// 그 종류의 아이템이 가방에 있는지
        public bool TypeInInven(ItemTable.ItemType _type)
        {
            foreach (Item item in Items.Values)
            {
                // Stops at the first item with a positive count that matches.
                if (item.stackCount > 0 && item.GetItemType() == _type) return true;
            }
            return false;
        }

        /// 그 종류의 영웅 장비를 만드는 중인지
        public bool IsHeroGearMaking(ItemTable.ItemType _type)
        {
            return heroGearMakings.Contains(_type);
        }

        /// 팔 수 있는 아이템들
        public Item[] SellItem()
        {
            List<Item> list = new List<Item>();
            foreach (Item item in Items.Values)
            {
                if (item.stackCount <= 0) continue;
                ANewGDR.AData td = item.GetTableData();
                if (td == null) continue;
                if (ItemTable.GetItemType(td) == ItemTable.ItemType.SellItem)
                {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }
        #endregion

        /// 가방의 경험치 물약을 찾아 둔다
        void UpdateExpWater()
        {
            // Takes the first experience potion in dictionary enumeration order. ExpCount mirrors
            // its current stack.
            foreach (Item item in Items.Values)
            {
                if (item.stackCount <= 0) continue;
                ANewGDR.AData td = item.GetTableData();
                if (td == null) continue;
                if (ItemTable.GetItemType(td) != ItemTable.ItemType.ExpWater) continue;

                ExpTableId = item.tableID;
                ExpAmount = td.GetValueInt(ItemTableKey.exp);
                ExpCount = item.stackCount;
                return;
            }

            // With no potion found, only the count is reset. ExpTableId and ExpAmount keep their
            // previous values.
            ExpCount = 0;
        }
    }
}
