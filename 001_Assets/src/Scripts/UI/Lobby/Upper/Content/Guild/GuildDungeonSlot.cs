/*
 * Shows one guild area in a reusable scroll list: its name, progress, the guild points needed to
 * open it, and either an enter or an activate button. UpdateData takes a
 * GuildDungeonUI.GuilDungeonData; SetLabel fills the texts and SetPanel picks the buttons and the
 * point cost. Enter stores the area id and opens the guild stage selector. Activate checks that
 * the player is guild master and that the guild has enough points, then asks for confirmation. On
 * yes it sends an Area request, and the response stores the dungeon data, redraws the guild
 * dungeon window and resets the buttons.
 */
using UnityEngine;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request;
using static Fensanix.Util;


namespace Torvaria
{
    public class GuildAreaSlot : UIReuseScrollViewCell
    {
        public UILabel mName;

        public UILabel mNeedPointAmount;
        public UILabel mGuildProgressAmoumt;

        public UISprite mGuildPoint;
        public UISprite mCashPoint;
        public UILabel mGoldReward;

        public UILabel mGuildPointReward;
        public UILabel mStorePointReward;



        public UIProgressBar mGuildProgress;

        public GameObject mPlayBtn;
        public GameObject mActiveBtn;

        public UILabel mActiveBtnLabel;
        public UILabel mPlayBtnLabel;
        public UILabel mRewardLabel;

        public UILabel mProcessLabel;

        /// <summary>
        /// Set by UpdateData; every other method reads it, so UpdateData must run first.
        /// </summary>
        GuildDungeonUI.GuilDungeonData mGuilDungeonData;
        float mProgress;

        public override void UpdateData(object CellData, int index)
        {
            mGuilDungeonData = CellData as GuildDungeonUI.GuilDungeonData;
            SetData();
        }

        public void SetData()
        {
            SetLabel();
            SetPanel();
        }

        void SetPanel()
        {
            SetBtn();
            // Runs after SetLabel's call with IsClear, so this call sets the cost that is finally
            // shown: Open_Point for a first opening and Reopen_Point otherwise.
            SetNeedPoint(!mGuilDungeonData.IsFrist);
            
        }

        void SetLabel()
        {
            mName.text = StringTable.GetGuildAeraText(mGuilDungeonData.mID, GuildAreaTabelKey.Name, mGuilDungeonData.GetTable());

            mGuildProgress.value = mGuilDungeonData.GetDungeonProgress();                     
            mGuildProgressAmoumt.text = mGuilDungeonData.GetDungeonCount();

            SetNeedPoint(mGuilDungeonData.IsClear);

            mPlayBtnLabel.text = StringTable.Get(StringTable.eText.Enter) + "!";
            mActiveBtnLabel.text =  StringTable.Get(StringTable.eText.Active);
            mProcessLabel.text = StringTable.Get(StringTable.eText.GuildDungeonProcess);
            mRewardLabel.text = StringTable.Get(StringTable.eText.DungeonReward);
        }

        /// <summary>
        /// true shows the Reopen_Point value and false shows Open_Point.
        /// </summary>
        void SetNeedPoint(bool _IsClear)
        {
            if (_IsClear)
            {                
                mNeedPointAmount.text = mGuilDungeonData.GetTable().GetValueInt(GuildAreaTabelKey.Reopen_Point).ToString();
            }
            else
            {                
                mNeedPointAmount.text = mGuilDungeonData.GetTable().GetValueInt(GuildAreaTabelKey.Open_Point).ToString();
            }
        }

        void DeleteNeedPoint()
        {
            mGuildPoint.gameObject.SetActive(false);
            mCashPoint.gameObject.SetActive(false);
            mNeedPointAmount.text = string.Empty;
        }

        void SetBtn()
        {
            // A cleared area always shows the activate button. Otherwise the enter button shows
            // when the area is open and the activate button when it is closed.
            if (mGuilDungeonData.IsClear)
            {
                mPlayBtn.gameObject.SetActive(false);
                mActiveBtn.SetActive(true);
                return;
            }

            mPlayBtn.gameObject.SetActive(mGuilDungeonData.IsOpen);
            mActiveBtn.SetActive(!mGuilDungeonData.IsOpen);
        }

        public void OnClickPlay()
        {
            // The area id is stored before the stage selector opens.
            References._GamerData.selectGuildAreaID = mGuilDungeonData.mID;

            LobbySceneLogic.Inst.worldUpperObject.mStageSelectUI.Show(StageSelectUI.StageType.Guild, mGuilDungeonData.mID);
        }

        public void OnClickActive()
        {
            // Only the guild master may activate an area.
            if (!References._GamerData.myGuild.IsMaster)
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get(StringTable.eText.GuildDungeonActive));
                    return;
                }

            // The cost column follows the same rule as the displayed cost. The request is refused
            // only when that cost exceeds the guild's points, so having exactly the cost is
            // enough.
            var pointValue = GuildAreaTabelKey.Reopen_Point;

            if(mGuilDungeonData.IsFrist)
                pointValue = GuildAreaTabelKey.Open_Point;

				

			if (mGuilDungeonData.GetTable().GetValueInt(pointValue) > References._GamerData.myGuild.mPoint)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get(StringTable.eText.NoGuildPoint));
				return;
			}
            
            
                // Yes sends the activation request; No runs the empty Cancle.
                References.Inst.sysMsgUI.SetFuncYes(YesActive);
                References.Inst.sysMsgUI.SetFuncNo(Cancle);
                References.Inst.sysMsgUI.Show(StringTable.Get(StringTable.eText.ActiveConfirmation), false);
        }

        public void OnResponseGetGuildData(Torvaria.Msg.ResultRequestServer _msg)
        {
            if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                // ERR_FAILED_GUILD_PLAYER_EXIST gets an extra message after CheckErrorMsg has
                // handled the error.
                if (_msg.result == Define.ServerResult.ERR_FAILED_GUILD_PLAYER_EXIST)
                    References.Inst.sysMsgUI.Show(StringTable.Get(StringTable.eText.GuildDungeonOterEnter));
                return;
            }

            // Stores the response under this area's id, then has the guild dungeon window redraw
            // with true and refreshes this slot's buttons.
            References._GamerData.SetGuildDungeonData(mGuilDungeonData.mID,_msg);
            LobbySceneLogic.Inst.contentUpperObject.mGuildContentUI.mGuildDungeonUI.SetGuildDungeon(true);            
            SetBtn();
            
        }

        void YesActive(params object[] _params)
        {
            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Guild.Admin.Menu.Area(References._GamerData.myGuild.mNum, mGuilDungeonData.mID
                ),OnResponseGetGuildData);
        }
        void Cancle(params object[] _params)
        {

        }
    }
}
