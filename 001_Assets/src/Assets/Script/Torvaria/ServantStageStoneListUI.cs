/*
 * Shows where one item can be obtained, as a grid of ServantStageStoneInfoBoxUI boxes with the
 * item's name, icon and count above it. The three public Show overloads all end in the private
 * Show, which stores the item id, fills the header, asks GetInfoBoxes for the box list and
 * rebuilds the grid from it. GetInfoBoxes scans the whole stage table for stages that drop the
 * item, sorts them by id and appends a box-shop entry for soul stones. For hero stones the private
 * Show also appends a dimension-door entry. Hide clears the stored id, so ItemId reads 0 while
 * nothing is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    //수호석(각성석) 얻는 곳 목록.. 그 아이템을 떨어뜨리는 스테이지(일반/하드, 이벤트 컨텐츠)와, 수호석이면 뽑기 상점을 ServantStageStoneInfoBoxUI 그리드로 보여준다.
    public class ServantStageStoneListUI : MonoBehaviour
    {
        public UIReuseGrid          mGrid;
        public UIReuseScrollView    mScrollView;
        public UILabel              mName;          //아이템 이름
        public UILabel              mCount;         //가진 개수 / 필요한 개수
        public UISprite             mIcon;
        public GameObject           mEmpty;         //얻는 곳 없음

        private int mItemId;

        public int ItemId { get { return mItemId; } }

        public void Show(int _ItemId)
        {
            // Takes the owned count from the inventory and passes a need of 0, so the count label
            // shows only the owned number.
            Show(_ItemId, References._GamerData.Inven.GetItemCount(_ItemId), 0);
        }

        //영웅 수호석.. 스테이지 말고 차원의 문에서도 얻는다
        public void ShowHeroStone(int _ItemId, int _HaveCount, int _NeedCount)
        {
            Show(_ItemId, _HaveCount, _NeedCount, true);
        }

        public void Show(int _ItemId, int _HaveCount, int _NeedCount)
        {
            Show(_ItemId, _HaveCount, _NeedCount, false);
        }

        void Show(int _ItemId, int _HaveCount, int _NeedCount, bool _IsHero)
        {
            mItemId = _ItemId;
            gameObject.SetActive(true);

            // td is null for an id with no item row; the name then becomes empty and the icon
            // keeps whatever sprite it had.
            AData td = GameDataRepository.Inst.GetItemTableData(_ItemId);
            if (mName != null)
            {
                mName.text = (td != null) ? StringTable.GetItemText(_ItemId, ItemTableKey.name_str, td) : string.Empty;
            }
            if (mIcon != null && td != null)
            {
                // The icon prefers the icon of the character named by the item's servant_id and
                // falls back to the item's own icon when no such character row exists.
                AData character = GameDataRepository.Inst.GetCharacterTableData(td.GetValueInt(ItemTableKey.servant_id));
                mIcon.spriteName = (character != null) ? character.GetValue(CharacterTableKey.character_icon) : td.GetValue(ItemTableKey.icon);
            }
            if (mCount != null)
            {
                // With have 12 and need 30 the label reads "12/30"; with need 0, as from
                // Show(int), it reads just "12".
                mCount.text = (_NeedCount > 0) ? (_HaveCount.ToString() + "/" + _NeedCount.ToString()) : _HaveCount.ToString();
            }

            List<ServantStageStoneInfoBoxUI.InfoBox> boxes = GetInfoBoxes(_ItemId, td);
            // The door box is added after the stage and shop boxes, so it is always the last cell
            // for hero stones.
            if (_IsHero)
            {
                ServantStageStoneInfoBoxUI.InfoBox door = new ServantStageStoneInfoBoxUI.InfoBox();
                door.mType = ServantStageStoneInfoBoxUI.InfoBoxType.DimensionDoor;
                boxes.Add(door);
            }

            // Every cell is rebuilt from the new list, then all cell data is refreshed and the
            // grid is repositioned once.
            mGrid.ClearItem(false);
            foreach (ServantStageStoneInfoBoxUI.InfoBox box in boxes)
            {
                mGrid.AddItem(box, false);
            }
            mGrid.UpdateAllCellData();
            mGrid.ResetPosition();

            if (mEmpty != null)
            {
                // The empty marker shows only when no box exists; a hero stone always has the door
                // box, so it never shows one.
                mEmpty.SetActive(boxes.Count == 0);
            }
        }

        //그 아이템을 떨어뜨리는 스테이지들 (번호 순).. 수호석이면 뽑기 상점도
        static List<ServantStageStoneInfoBoxUI.InfoBox> GetInfoBoxes(int _ItemId, AData _ItemTd)
        {
            List<int> stages = new List<int>();
            // Hashtable iteration order is not defined, so the matching stage ids are sorted
            // afterwards.
            AHandle handle = GameDataRepository.GetHandleStage();
            Hashtable table = ANewGDR.Inst.GetTable(handle);
            if (table != null)
            {
                foreach (DictionaryEntry entry in table)
                {
                    AData stageTd = ANewGDR.Inst.GetData(handle, entry.Key as string);
                    if (stageTd == null)
                    {
                        continue;
                    }

                    int stageId = stageTd.GetValueInt(StageTableKey.id);
                    // Ids of 0 or less are skipped, and so are ids at or above
                    // Define.Value.DailyMode unless an event contents row lists them.
                    if (stageId <= 0 || (stageId >= (int)Define.Value.DailyMode && !IsEventStage(stageId)))
                    {
                        continue;
                    }

                    // Checks drop_item_id_1 up to drop_item_id_N, N being count_drop_item; break
                    // adds a stage at most once even if several slots drop the item.
                    for (int i = 0; i < StageTableKey.count_drop_item; ++i)
                    {
                        if (stageTd.GetValueInt(StageTableKey.drop_item_id + "_" + (i + 1).ToString()) == _ItemId)
                        {
                            stages.Add(stageId);
                            break;
                        }
                    }
                }
            }
            stages.Sort();

            List<ServantStageStoneInfoBoxUI.InfoBox> boxes = new List<ServantStageStoneInfoBoxUI.InfoBox>();
            foreach (int stageId in stages)
            {
                ServantStageStoneInfoBoxUI.InfoBox box = new ServantStageStoneInfoBoxUI.InfoBox();
                box.StageId = stageId;
                box.mType = ServantStageStoneInfoBoxUI.InfoBoxType.None;
                boxes.Add(box);
            }

            // The shop entry goes after all stage boxes and only for items whose type is
            // SoulStone.
            if (_ItemTd != null && ItemTable.GetItemType(_ItemTd) == ItemTable.ItemType.SoulStone)
            {
                ServantStageStoneInfoBoxUI.InfoBox shop = new ServantStageStoneInfoBoxUI.InfoBox();
                shop.mType = ServantStageStoneInfoBoxUI.InfoBoxType.BoxShop;
                boxes.Add(shop);
            }
            return boxes;
        }

        //이벤트(보너스) 컨텐츠의 스테이지.. 얻는 곳 칸(ServantStageStoneInfoBoxUI.FindContents)이 6~9 번 컨텐츠로 보여준다
        static bool IsEventStage(int _StageId)
        {
            // Checks contents rows 6 to 9 inclusive, each on its stage_id_1 up to
            // stage_id_StageCount; a missing row is skipped by the td != null test.
            for (int id = 6; id <= 9; ++id)
            {
                AData td = GameDataRepository.Inst.GetContentsInfoTableData(id);
                for (int i = 0; td != null && i < ContentsInfoTableKey.StageCount; ++i)
                {
                    if (td.GetValueInt("stage_id_" + (i + 1).ToString()) == _StageId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Hide()
        {
            // Resetting the id lets callers see through ItemId that no item is shown.
            mItemId = 0;
            gameObject.SetActive(false);
        }
    }
}
