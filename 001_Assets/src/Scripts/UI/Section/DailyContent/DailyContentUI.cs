/*
 * Routes taps from the daily-content menu by casting the index to DailyContent. The daily event
 * opens the bonus-event screen, the guild event only closes this menu, and every other value takes
 * the PvP path. The PvP path checks the team level against contents row 4 before opening normal
 * PvP.
 */
using UnityEngine;
using Fensanix;
using Torvaria;

namespace Torvaria
{
    public class DailyContentUI : BaseSceneUI
    {
        public enum DailyContent
        {
            /// <summary>
            /// Values start at 1 because the tap index is cast directly to this enum.
            /// </summary>
            DailyEvent = 1,
            GuildEvent = 2,
            PvpEvent = 3,
        }
        
        protected override void OnShow(object _param)
        {
        
        }

        #region UI Event

        public override void Hide()
        {
            base.Hide();
        }

        private void OnClickDailyContentUI(int _Index)
        {
            DailyContent _eDailyContent = (DailyContent)_Index;

            if (_eDailyContent == DailyContent.DailyEvent)
            {
                LobbySceneLogic.Inst.contentUpperObject.mBonusEventUI.Show();
            }
            else if (_eDailyContent == DailyContent.GuildEvent)
            {
                Hide();
            }
            else
            {
                // Any index other than 1 or 2 reaches this branch, not only PvpEvent.
                Fensanix.ANewGDR.AData _AData = GameDataRepository.Inst.GetContentsInfoTableData(4);

                int _Lv = _AData.GetValueInt("open_level_1");

                if (References._GamerData.teamLevel < _AData.GetValueInt("open_level_1"))
                {
                    References.Inst.sysMsgUI.Show(StringTable.Get("$$Team") + " " + _Lv.ToString() + " " + StringTable.Get("$$TeamPossible"));
                }
                else
                {
                    LobbySceneLogic.Inst.contentUpperObject.mPvPUpperUI.mNomralPvP.Show();
                    // Marks the PvP offense party as the selected party before this menu closes.
                    References._GamerData.selectPartyID = (int)PartyType.pvp_offense;

                    Hide();
                }
            }
        }

        #endregion
    }
}
