/*
 * Acts as one reusable scroll-list cell that labels an entry as a world stage, a content stage,
 * the mission entry, a shop or the dimension tower, and tints it gray when it counts as locked.
 * The list calls UpdateData, which stores the cell data and runs SetData. SetData builds the
 * label, decides IsBackActive and passes it to SetActive for the tint. FindContents runs inside
 * SetData and also fills stageIndex, which SetData then uses to pick the open-level column.
 * OnClickShowStage relies on the stageMode, contentId and IsBackActive values left by the last
 * SetData, and ignores clicks on gray cells.
 */
using UnityEngine;
using System.Collections;
using static Fensanix.ANewGDR;

namespace Torvaria
{
    public class ServantStageStoneInfoBoxUI: UIReuseScrollViewCell
    {
        #region var
        public enum InfoBoxType {
            None,
            BoxShop,
            BoxCrystalShop,
            NormalShop,
            RareShop,
            PvPShop,
            SPvPShop,
            GuildShop,
            DimensionDoor
        }

        /// <summary>
        /// Cell payload handed in as object by the scroll view; StageId and mType together choose
        /// which SetData branch runs.
        /// </summary>
        public struct InfoBox
        {
            public int StageId;
            public bool IsContentInfo;
            public bool IsMission;
            public InfoBoxType mType;
        }

        public UISprite back;
        public UILabel stageNum;

        int stageId;
        int worldNum;
        int stage;
        int index;
        int contentId;
        int openLevel;   // 스테이지 잠금해제 or 오픈되는 시기 체크
        /// <summary>
        /// 1-based slot of the matched stage_id_N column, written by FindContents and read as the
        /// open_level_N suffix for content stages.
        /// </summary>
        int stageIndex;
        StageSelectUI.StageMode stageMode;
        InfoBox info;
        AData curStageTable;
        /// <summary>
        /// Locked flag: drives the gray tint and makes OnClickShowStage return early.
        /// </summary>
        bool IsBackActive;
        #endregion

        #region public
        public override void UpdateData(object _CellData, int _index)
        {
            // InfoBox is a struct, so this is a copy; SetData's later write to info.IsContentInfo
            // changes only this cell's copy, not the caller's list data.
            info = (InfoBox)_CellData;
            stageId = info.StageId;
            index = _index;

            // Reset before SetData because every branch there only ever sets the flag to true.
            IsBackActive = false;

            SetData();
        }

        public void SetData()
        {
            // For None, a content-table match takes priority over a plain stage; the mission label
            // is reached only when stageId is zero or below.
            if(info.mType == InfoBoxType.None)
            {
                // FindContents returns nonzero only for content ids 6 to 9, so stages that belong
                // to other contents fall through to the normal or hard stage label.
                contentId = FindContents(info.StageId);
                if (contentId > 0)
                {
                    info.IsContentInfo = true;
                }
                else
                {
                    info.IsContentInfo = false;
                }

                // 스테이지가 있을때
                if (info.IsContentInfo == false && stageId > 0)
                {
                    string strMode = string.Empty;
                    string worldStage = string.Empty;
                    string stageTen = string.Empty;

                    if (stageId > Stage.hardModeIndex)
                    {
                        strMode = "[FF0000]" + StringTable.Get("$$HardMode") + "[FFFFFF]";
                        stageMode = StageSelectUI.StageMode.hard;
                    }
                    else
                    {
                        strMode = "[46BF00]" + StringTable.Get("$$NormalMode") + "[FFFFFF]";
                        stageMode = StageSelectUI.StageMode.normal;
                    }

                    curStageTable = GameDataRepository.Inst.GetStageTableData(stageId);

                    // stage_number is split into world and stage by tens. When stageId is a
                    // multiple of 10, stage_number 20 gives world 2 and stage 20 - 10 = 10, label
                    // "2 - 10"; otherwise stage_number 23 gives 23 / 10 = 2, stage 3, world bumped
                    // to 3, label "3 - 3".
                    int numberiD = curStageTable.GetValueInt(StageTableKey.stage_number);
                    int tempWorld = (numberiD) / 10;   // 스테이지 구할떄 쓰이는 변수
                    int tempStage = (curStageTable.GetValueInt(StageTableKey.stage_number)) - tempWorld * 10;  // 스테이지 구할떄 쓰이는 변수

                    if (stageId % 10 == 0)
                    {
                        tempStage = numberiD - (tempWorld - 1) * 10;
                        stageTen = tempStage.ToString();
                    }
                    else
                    {
                        stageTen = tempStage.ToString();
                        tempWorld = tempWorld + 1;
                    }

                    worldStage = tempWorld.ToString();

                    worldNum = tempWorld + 1;
                    stage = numberiD - tempWorld * 10 - 1;
                    stageNum.text = strMode + " " + worldStage + " - " + stageTen;

                    // A hard stage is gray if the team level is below content 2's open_level_1, or
                    // if it is neither cleared nor equal to GetHardLastStage.
                    if (stageId > Stage.hardModeIndex)// 하드스테이지
                    {
                        AData tableData = GameDataRepository.Inst.GetContentsInfoTableData(2);
                        int contentOpenLv = tableData.GetValueInt("open_level_1");
                        if (References._GamerData.teamLevel < contentOpenLv)
                        {
                            IsBackActive = true;
                        }
                        else if (References._GamerData.StageData.IsClearHardStage(curStageTable.GetValueInt(StageTableKey.id)) == false &&
                            References._GamerData.StageData.GetHardLastStage() != curStageTable.GetValueInt(StageTableKey.id))
                        {
                            IsBackActive = true;
                        }
                    }
                    else // 노말스테이지
                    {
                        // A normal stage stays enabled if it is cleared or equals
                        // GetNormalLastStage; every other uncleared stage is gray.
                        if (References._GamerData.StageData.IsNormalClearStage(curStageTable.GetValueInt(StageTableKey.id)) == false)
                        {
                            int tId = References._GamerData.StageData.GetNormalLastStage();
                            if (tId != curStageTable.GetValueInt(StageTableKey.id))
                            {
                                IsBackActive = true;
                            }
                        }
                    }
                }
                else if (info.IsContentInfo && stageId > 0) // 컨텐트 스테이지의 정보가 있을때
                {
                    if(contentId <= 0)
                    {
                        // 없는 컨텐츠 스테이지이면 return
                        return;
                    }

                    AData curContentsTable = GameDataRepository.Inst.GetContentsInfoTableData(contentId);
                    string contentName = StringTable.GetContentText(contentId, ContentsTableKey.group_name_str, curContentsTable);

                    // This local openLevel is read from the column picked by the stageIndex that
                    // FindContents set, e.g. stageIndex 3 reads open_level_3.
                    int openLevel = curContentsTable.GetValueInt("open_level_" + stageIndex.ToString());

                    // Gray when the team level is too low, and also when the open level exceeds
                    // PlayerMaxLv; the second check keeps such stages gray even once the team
                    // reaches the level cap.
                    if(openLevel > References._GamerData.teamLevel)
                    {
                        IsBackActive = true;
                    }

                    // 만렙보다 높은 스테이지는 숨겨놈
                    if (openLevel > Define.Value.PlayerMaxLv)
                    {
                        IsBackActive = true;
                    }

                    stageNum.text = "[46BF00]" + "[" + contentName + "] " + "[FFFFFF]" + "Lv. " + openLevel;
                }
                else if (info.IsMission)
                {
                    // The mission label takes its name from contents row 27 and shows no level.
                    AData curContentsTable = GameDataRepository.Inst.GetContentsInfoTableData(27);
                    string contentName = StringTable.GetContentText(27, ContentsTableKey.group_name_str, curContentsTable);
                    stageNum.text = "[46BF00]" + "[" + contentName + "]";
                }
            }
            else if (info.mType == InfoBoxType.BoxShop)
            {
                stageNum.text = StringTable.Get("$$Normal_Box");
            }
            else if (info.mType == InfoBoxType.BoxCrystalShop)
            {
                stageNum.text = StringTable.Get("$$Crystal_Box");
            }
            else if (info.mType == InfoBoxType.RareShop)
            {
                stageNum.text = StringTable.Get("$$Rare_Shop");
            }
            else if (info.mType == InfoBoxType.NormalShop)
            {
                stageNum.text = StringTable.Get("$$Normal_Shop");
            }
            else if (info.mType == InfoBoxType.PvPShop)
            {
                // PvP, SPvP and Guild shop cells are always gray, so OnClickShowStage returns
                // before reaching any branch for them.
                stageNum.text = StringTable.Get("$$PVP_Shop");
                IsBackActive = true;
            }
            else if (info.mType == InfoBoxType.SPvPShop)
            {
                IsBackActive = true;
                stageNum.text = StringTable.Get("$$SPVP_Shop");
            }
            else if (info.mType == InfoBoxType.GuildShop)
            {
                stageNum.text = StringTable.Get("$$Guild_Shop");
                IsBackActive = true;
            }
            else if (info.mType == InfoBoxType.DimensionDoor)
            {
                stageNum.text = StringTable.Get("$$LobbyDimensionTower");

                // The dimension tower is gray if the team level is below content 16's open_level_1
                // or the row's open_status is 0; the OR keeps the level-based lock.
                AData infiniteData = GameDataRepository.Inst.GetContentsInfoTableData(16);
                int contentOpenLv = infiniteData.GetValueInt("open_level_1");
                if (References._GamerData.teamLevel < contentOpenLv)
                {
                    IsBackActive = true;
                }
                IsBackActive = IsBackActive || infiniteData.GetValueInt(ContentsTableKey.open_status) == 0;
            }

            // Runs for every type except the content-stage early return when contentId is 0 or
            // below, which leaves the previous tint in place.
            SetActive(IsBackActive);
        }

        /// <summary>
        /// Passing true marks the cell as locked: both the background and the label turn gray;
        /// false restores white.
        /// </summary>
        public void SetActive(bool _IsActieve)
        {
            Color tempColor = Color.white;
            if (_IsActieve)
            {
                tempColor = Color.gray;
            }

            back.color = tempColor;
            stageNum.color = tempColor;
        }


        /// <summary>
        /// Rebuilds the label and lock state with the stored info. Cells whose stageId is 0 or
        /// below, such as the mission entry, are left unchanged.
        /// </summary>
        public void Refresh()
        {
            if(stageId > 0)
            {
                IsBackActive = false;
                SetData();
            }
        }


        /// <summary>
        /// Opens the screen matching the cell. It depends on stageMode and contentId from the last
        /// SetData, so it must run after UpdateData.
        /// </summary>
        public void OnClickShowStage()
        {
            if (IsBackActive)
            {
                return;
            }

            if (info.mType == InfoBoxType.None)
            {
                curStageTable = GameDataRepository.Inst.GetStageTableData(stageId);
                // Cleared on every click of a None-type cell, whether it opens a stage, the
                // mission UI or an event.
                References._GamerData.IsSubStage = false;
                           
                if (info.IsMission)
                {
                    LobbySceneLogic.Inst.contentUpperObject.mMissionUI.Show();
                }
                else
                {
                    if (info.IsContentInfo == false)
                    {
                        // Both branches store the same stageId; only the static
                        // StageSelectUI.stageMode differs, and the info panel opened below reads
                        // the selection as a General stage.
                        if (stageMode == StageSelectUI.StageMode.hard)
                        {
                            StageSelectUI.stageMode = StageSelectUI.StageMode.hard;

                            References._GamerData.selectStageID = stageId;
                        }
                        else
                        {
                            StageSelectUI.stageMode = StageSelectUI.StageMode.normal;

                            References._GamerData.selectStageID = stageId;
                        }

                        LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.mStageType = StageSelectUI.StageType.General;
                        References._GamerData.selectStageID = stageId;

                        LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.Show(stageId, StageSelectUI.StageType.General);
                    }
                    else
                    {
                        // 이벤트 탭을 열어준다.
                        if (contentId >= 6 && contentId <= 8)
                        {
                            // Only content ids 6 to 8 open the bonus event tab; id 9 passes
                            // FindContents but the click does nothing for it.
                            LobbySceneLogic.Inst.contentUpperObject.mBonusEventUI.Show();
                        }
                    }
                }
            }
            else
            {
                if (info.mType == InfoBoxType.DimensionDoor)
                {
                    LobbySceneLogic.Inst.contentUpperObject.OnClickInfiniteDungeon();
                }

                if (info.mType == InfoBoxType.BoxShop || info.mType == InfoBoxType.BoxCrystalShop)
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.HideUI();

                    LobbySceneLogic.Inst.IsGuardianShop = true;
                    LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
                }
                else if (info.mType == InfoBoxType.RareShop)
                {
                    // The rare shop is never grayed by SetData; instead the VIP flag is checked
                    // here, and the click does nothing while IsOpenRareShop is false.
                    if (References._GamerData.mVip.IsOpenRareShop == true)
                    {
                        LobbySceneLogic.Inst.topMenuUpperObject.HideUI();

                        LobbySceneLogic.Inst.IsGuardianShop = true;
                        LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Vip);
                    }
                }
                else if (info.mType == InfoBoxType.NormalShop)
                {
                    LobbySceneLogic.Inst.topMenuUpperObject.HideUI();

                    LobbySceneLogic.Inst.IsGuardianShop = true;
                    LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Normal);
                }
            }
        }
        #endregion

        #region private
        /// <summary>
        /// Scans every contents-info row and its stage_id_1 to stage_id_StageCount columns for
        /// _StageId. Returns the row id only if it is between 6 and 9, otherwise 0. It also returns
        /// 0 for a non-positive id or when nothing matches.
        /// </summary>
        int FindContents(int _StageId)
        {
            AHandle handle = GameDataRepository.GetHandleContentsInfo();
            Hashtable tableData = Inst.GetTable(handle);

            int id = 0;

            if (_StageId <= 0) { return 0; }

            // Hashtable enumeration order is not defined, so if several rows list the same stage,
            // the row that wins can vary.
            foreach (DictionaryEntry de in tableData)
            {
                AData cachedData = Inst.GetData(handle, de.Key as string);

                for (int i = 0; i < ContentsInfoTableKey.StageCount; i++)
                {
                    int stageId = cachedData.GetValueInt("stage_id_" + (i + 1).ToString());

                    if (stageId == _StageId)
                    {
                        id = cachedData.GetValueInt(ContentsInfoTableKey.id);
                        // Set on the first match even when the method then returns 0, so
                        // stageIndex can hold a slot from a content row that gets rejected.
                        stageIndex = (i + 1);

                        if (id >= 6 && id <= 9)
                        {
                            return id;
                        }
                        return 0;
                    }
                }
            }

            return 0;
        }
        #endregion

    }


}
