/*
 * Drives one entry of a content selection list: a panel that shows a content type's icon, name and
 * description, locks it by team level or open status, and opens the matching lobby screen when
 * clicked. Init must run first; it stores the party type that OnClickStartPvP later reads, and it
 * routes through SetLock to SetContent, which sets the lock visuals and the IsLock field that Init
 * returns. The click handler re-reads the table and re-checks the level rather than relying on the
 * lock state.
 */
using UnityEngine;
using static Fensanix.ANewGDR;

namespace Torvaria {
    public class PvPSelectUI : MonoBehaviour {

        public UIReuseSprite mIcon;

        public UILabel mPvPName;

        public UILabel mPvPDesc;

        public UILabel mPvPBtnLabel;

        public GameObject mBtn;

        public Collider mBtnCollider;

        public GameObject mLock;

        public UILabel mLockLevel;

        public GameObject mLockLabelObj;

        public GameObject mCommingSoonObj;

        PartyType mPartyType;

        bool IsLock = false;

        // Use this for initialization
        void Start() {
        }

        public bool Init(PartyType _PartyType)
        {
            mPartyType = _PartyType;
            AData _ContentsTable = GameDataRepository.Inst.GetContentsInfoTableData((int)mPartyType);

            SetPanel(_ContentsTable);

            int _EnterLv = _ContentsTable.GetValueInt("open_level_1");
            bool _IsLock = false;

            if (References._GamerData.teamLevel < _EnterLv)
                _IsLock = true;

            SetLock(_IsLock, _EnterLv, _ContentsTable);

            // Returns the field, not _IsLock, so a content whose open_status is not 1 also reports
            // locked even when the team level is high enough.
            return IsLock;
        }


        public void SetLock(bool _IsLock, int _Lv,AData _Td)
        {
            SetContent(_IsLock, _Lv, _Td);
        }



        public void OnClickStartPvP()
        {
            AData _ContentsTable = GameDataRepository.Inst.GetContentsInfoTableData((int)mPartyType);
            int _EnterLv = _ContentsTable.GetValueInt("open_level_1");

            // In debug builds the lobby's NoLevel flag lowers the required level to 0 before the
            // check below.
            if (Debug.isDebugBuild)
            {
                if (LobbyRefresh.Inst.NoLevel == true)
                    _EnterLv = 0;

            }

            if (References._GamerData.teamLevel < _EnterLv)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + _EnterLv.ToString() + " " + StringTable.Get("$$TeamPossible"));
                return;
            }
            if (mPartyType == PartyType.SuperiorArenaAttack1)
            {
                LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mSuperiorPvPUI.Show();
                References._GamerData.selectPartyID = (int)mPartyType;
            }
            else if (mPartyType == PartyType.ArenaAttack)
            {
                LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mNomralPvP.Show();
                
            }
            else if(mPartyType == PartyType.DimensionDoor)
            {
                LobbySceneLogic.Inst.contentUpperObject.mInfiniteDungeonUI.Show();
            }
            else if(mPartyType == PartyType.WorldBoss)
            {

                // World boss entry is refused when both IsDayOfWeek(Sunday) and IsNowTime(22, 0)
                // are true; the message is shown and nothing else changes.
                if (References._GamerData.IsDayOfWeek(System.DayOfWeek.Sunday) == true &&
                    References._GamerData.IsNowTime(22, 0) == true)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$NoEnterWorldBoss"));
                    return;
                }

                LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.mWorldBossUI.OnShow();
            }
            else if (mPartyType == PartyType.GuildDungeon)
            {
                LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.Show(StageSelectUI.StageType.Guild, 3);
            }
            // Every type that passes the checks reaches this line, including types that match no
            // branch; for SuperiorArenaAttack1 it repeats the earlier assignment.
            References._GamerData.selectPartyID = (int)mPartyType;
        }


        void SetPanel(AData _Td)
        {
            mIcon.spriteName = _Td.GetValue(ContentsTableKey.stage_image);
            mPvPName.text = StringTable.GetContentText((int)mPartyType, ContentsInfoTableKey.group_name_str, _Td);
            mPvPDesc.text = StringTable.GetContentText((int)mPartyType, ContentsInfoTableKey.group_desc_str, _Td);
        }


        void SetContent(bool _IsLock, int _Lv, AData _Td)
        {
            // Any open_status other than 1 counts as not yet open: the icon goes grey, the
            // coming-soon marker replaces the level label, and the panel is forced locked whatever
            // _IsLock says.
            bool _UseOpen = _Td.GetValueInt(ContentsTableKey.open_status) == 1 ? true : false;
            
            mIcon.GrayScale(!_UseOpen);

    
            mLockLabelObj.SetActive(_UseOpen);
            mCommingSoonObj.SetActive(!_UseOpen);
      
            

            IsLock = _IsLock;

            if(_UseOpen == false )
            {
                IsLock = true;
            }

            mLock.SetActive(IsLock);

            // The collider is optional; when it is present, disabling it blocks clicks on a locked
            // panel.
            if (mBtnCollider != null)
                mBtnCollider.enabled = !IsLock;

            mLockLevel.text = _Lv.ToString();

            if(_UseOpen==true)
            mPvPBtnLabel.text = StringTable.Get("$$Challenge");
            else
                mPvPBtnLabel.text = StringTable.Get("$$ComingSoon2");
        }

        public void Hide()
        {
        }




    }

}
