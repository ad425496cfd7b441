/*
 * Displays one hell stage entry: its number, name, icon, stars, an optional achievement row, and
 * an enter button or a lock. Init converts the stage id to an index and uses it for every data
 * lookup. It decides whether the stage is playable, tints locked entries gray, then fills the
 * description, image and stars. Click opens the stage info panel only for playable entries and
 * records the selected stage first.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections;
using UnityEngine;

namespace Torvaria
{
    public class HellStageSlot : MonoBehaviour
    {
        public HellAchievementSlot mHellAchievementSlot;
        public UISprite mImage;
        public UISprite mBack;
        public UILabel mName;

        public UILabel mStageNum;

        public GameObject[] mStars;

        public GameObject mBtnObj;
        public GameObject mLockObj;
        public GameObject mStarObj;

        public UILabel mBtnLabel;

        int mStageIndex = 0;
        public int GetStageIndex() { return mStageIndex; }

        bool IsActive = false;
        bool IsClick = false;

        private int mWorldNum;

        public void Init(int _StageId)
        {
            mStarObj.SetActive(true);

            mBtnLabel.text = StringTable.Get("$$EnterNoSpace");

            // From here the converted index drives the clear-record and table lookups, while the
            // WorldMapUI.mLastStage check below compares the raw _StageId.
            int _StageIndex = StageSelectUI.GetStageIndex(_StageId);
            var stageData = References._GamerData.StageData.GetStageInfo(_StageIndex);
            AData _td = GameDataRepository.Inst.GetStageTableData(_StageIndex);
            Color _col = Color.white;
            IsActive = true;
            int Count = 0;
            bool isLast = false;

            mStageIndex = _StageIndex;

            Count = References._GamerData.StageData.GetHellLastStage();

            // Count holds the stage index returned by GetHellLastStage, so isLast marks the entry
            // for that stage.
            if (Count == _StageIndex) //last stage
            {
                isLast = true;
            }

            // Without a clear record, a stage other than the last one is locked. The last one
            // stays open unless its index is above HellStageCount + 1 and an achievement exists
            // for the previous index. Any stage beyond WorldMapUI.mLastStage is locked as well.
            // The achievement row follows the result.
            if (stageData == null)
            {
                if (isLast)
                {
                    if (_StageIndex > Define.Value.HellStageCount + 1 &&
                        References._GamerData.normalAchievementList.ContainsKey(_StageIndex - 1))
                    {
                        IsActive = false;
                        _col = Color.gray;
                    }
                }
                else
                {
                    IsActive = false;
                    _col = Color.gray;
                }

                if (WorldMapUI.mLastStage < _StageId)
                {
                    IsActive = false;
                    _col = Color.gray;
                }

                mHellAchievementSlot.gameObject.SetActive(IsActive);
            }
            else
            {
                // A cleared stage stays active, and its achievement row is shown only when an
                // achievement exists for the index.
                mHellAchievementSlot.gameObject.SetActive(References._GamerData.normalAchievementList.ContainsKey(_StageIndex));
            }

            mBtnObj.SetActive(IsActive);
            mLockObj.SetActive(!IsActive);

            // The achievement row is only initialised for active entries that have an achievement.
            if (IsActive && References._GamerData.normalAchievementList.ContainsKey(_StageIndex))
            {
                mHellAchievementSlot.Init(References._GamerData.normalAchievementList[_StageIndex]);
            }

            SetStageDesc(_StageIndex, _td, _col, string.Empty);
            SetImage(_StageIndex, _td, _col);
            SetStar(stageData);
        }



        private void SetStageDesc(int _StageId, AData _Td, Color _Col, string _SpriteName)
        {
            // For example, take HellStageCount 10, a remainder of 20 after HellModeIndex, and
            // _StageId % 10 equal to 0. worldNum starts at 3 and stage at 0. The correction turns
            // this into "2 - 10", so a world's last stage is not shown as stage 0 of the next
            // world.
            int worldNum = (_StageId % Stage.HellModeIndex) / Define.Value.HellStageCount + 1;
            int stage = _StageId % Define.Value.HellStageCount;
            if (stage == 0)
            {
                worldNum--;
                stage = Define.Value.HellStageCount;
            }
            mStageNum.text = worldNum + " - " + stage.ToString();
            mName.text = StringTable.GetStageText(_StageId, StageTableKey.statge_name_str, _Td);

            mBack.color = _Col;
        }
        /// <summary>
        /// In hard mode the icon comes from the first drop item of type 1: the linked character's
        /// icon when one is found, else the item's own icon. With no such drop the box icon is
        /// used. In other modes it is the icon of the last mob id in the first list from
        /// GetMobTableIDsByIcon. A last id of 0 leaves the sprite unchanged.
        /// </summary>
        private void SetImage(int _StageID, AData _Td, Color _Col)
        {
            var StageID = _StageID;
            AData td = _Td;

            mImage.color = _Col;
            if (StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {
                for (int i = 0; i < StageTableKey.count_drop_item; i++)
                {
                    int itemId = td.GetValueInt(StageTableKey.drop_item_id + "_" + (i + 1).ToString());
                    AData itemTd = GameDataRepository.Inst.GetItemTableData(itemId);
                    // The item table lookup above has already run when a zero id is skipped here.
                    if (itemId == 0) continue;
                    if (itemTd.GetValueInt(ItemTableKey.type) == 1)
                    {
                        AData servant = GameDataRepository.Inst.GetCharacterTableData(itemTd.GetValueInt(ItemTableKey.servant_id));
                        if (servant == null)
                            mImage.spriteName = itemTd.GetValue(ItemTableKey.icon);
                        else
                            mImage.spriteName = servant.GetValue(CharacterTableKey.character_icon);
                        return;
                    }
                }
                mImage.spriteName = Define.SpriteName.BoxItem;
                return;
            }
            else
            {
                var MobID = SpawnInfo.GetMobTableIDsByIcon(StageID);

                var temp1 = MobID[0] as System.Collections.ArrayList;
                int lastMobId = (int)temp1[temp1.Count - 1];
                if (lastMobId != 0)
                {
                    AData td1 = GameDataRepository.Inst.GetCharacterTableData(lastMobId);
                    mImage.spriteName = td1.GetValue(CharacterTableKey.character_icon);
                }
            }
        }
        /// <summary>
        /// Every star is hidden first, then the first StarCount are shown; StarCount must not
        /// exceed mStars.Length. A null record leaves all stars hidden.
        /// </summary>
        private void SetStar(Stage.Clear _StageData)
        {
            for (int i = 0; i < mStars.Length; i++)
                mStars[i].SetActive(false);
            if (_StageData != null)
            {
                for (int i = 0; i < _StageData.StarCount; i++)
                    mStars[i].SetActive(true);
            }
        }


        public void Click()
        {
            if (!IsActive) return;

            ClickGeneralStage();
        }

        private void ClickGeneralStage()
        {
            // The selection is stored before the panel opens, and IsSubStage is cleared so the
            // panel treats this as a main stage.
            References._GamerData.selectStageID = mStageIndex;
            References._GamerData.IsSubStage = false;

            LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.Show(mStageIndex, StageSelectUI.StageType.General);
        }
    }
}
