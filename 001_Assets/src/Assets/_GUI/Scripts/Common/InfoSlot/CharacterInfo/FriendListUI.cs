/*
 * Fills a reusable grid with one cell per friend from the gamer data, then updates the friend
 * count and the empty-list notice. Every show, and every outside call to Refresh, rebuilds the
 * whole grid from the current list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria
{
    //친구 목록 (GamerData.myFriends).. FriendInfoSlot 그리드
    public class FriendListUI : BaseSceneUI
    {
        public UIReuseGrid          mFriendGrid;
        public UIReuseScrollView    mFriendView;
        public UILabel              mFriendCount;   //친구 수
        public GameObject           mEmpty;         //친구 없음
        public UILabel              mEmptyLabel;

        protected override void OnShow(object _param)
        {
            RefreshList();
        }

        //목록을 다시 만든다 (친구가 늘거나 줄었을 때)
        public void RefreshList()
        {
            List<FriendData> friends = References._GamerData.myFriends;

            // The grid is cleared and refilled rather than patched, so a replaced list object or
            // removed friends leave no stale cells.
            mFriendGrid.ClearItem(false);
            if (friends != null)
            {
                foreach (FriendData friend in friends)
                {
                    mFriendGrid.AddItem(friend, false);
                }
            }
            // Cell data is refreshed and the scroll position reset once, after all items are
            // added, not once per item.
            mFriendGrid.UpdateAllCellData();
            mFriendGrid.ResetPosition();

            // A null list counts as zero friends, so the count shows 0 and the empty notice is
            // shown.
            int count = (friends != null) ? friends.Count : 0;
            if (mFriendCount != null)
            {
                mFriendCount.text = count.ToString();
            }
            if (mEmpty != null)
            {
                mEmpty.SetActive(count == 0);
            }
            if (mEmptyLabel != null)
            {
                mEmptyLabel.text = (count == 0) ? StringTable.Get("$$NoFriend") : string.Empty;
            }
        }

        //선물 주고받기 뒤: 보낸 답의 친구 목록은 새 객체라 칸을 다시 만든다
        public void Refresh()
        {
            RefreshList();
        }
    }
}
