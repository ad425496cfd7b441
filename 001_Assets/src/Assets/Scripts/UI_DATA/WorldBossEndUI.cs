/*
 * Fills and shows the end-of-run window for the world boss mode and for the UD floor mode. Each
 * public Show call opens the window at once and starts a coroutine that waits the tween's duration
 * before filling content, so the results appear after the opening animation. The world boss path
 * reads the server's gboss data into the guild record and lists the party. The UD paths clear the
 * endless-entry flag and show the floor record with two selectable teams. Both paths finish in
 * EndGame, which writes the clear time and team level.
 */
using Fensanix;
using static Fensanix.ANewGDR;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.Msg;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
    public class WorldBossEndUI : MonoBehaviour
    {
        public GameObject mWindow;

        public UILabel mLevel;
        public UILabel mClearTime;
        public UILabel mResultLabel;
        public UILabel mResult;

        public GameObject mTeamBtn;
        public UIButtonLabel[] mTeamBtns;

        public ServantSlotUI[] mGuardianSlots;

        public UITweener mTween;

        private void Start()
        {
        }

        private void Show()
        {
            mWindow.SetActive(true);
        }

        public void ShowWorldBoss(ResultRequestServer _msg, string _ClearTime)
        {
            Show();
            // The second delay argument is always 0 here, so the wait equals the tween duration.
            StartCoroutine(CoroutineSwitchWorldBoss(mTween.duration, 0.0f, _msg, _ClearTime));
        }

        public void ShowUD(ResultRequestServer _msg, string _ClearTime)
        {
            Show();
            StartCoroutine(CoroutineSwitchUD(mTween.duration, 0.0f, _msg, _ClearTime));
        }

        public void ShowUD(string _ClearTime)
        {
            Show();
            StartCoroutine(CoroutineSwitchUD(mTween.duration, 0.0f, _ClearTime));
        }

        private IEnumerator CoroutineSwitchWorldBoss(float _delay, float _moredelay, ResultRequestServer _msg, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetWorldBoss(_msg, _ClearTime);
        }

        private IEnumerator CoroutineSwitchUD(float _delay, float _moredelay, ResultRequestServer _msg, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetUD(_msg, _ClearTime);
        }

        private IEnumerator CoroutineSwitchUD(float _delay, float _moredelay, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetUD(_ClearTime);
        }

        private void SetWorldBoss(ResultRequestServer _msg, string _ClearTime)
        {
            mTeamBtn.SetActive(false);

            WorldBossEndInfo list = JsonMapper.ToObject<WorldBossEndInfo>(_msg.data["gboss"].ToJson());
            References._GamerData.NowTimePass(Double.Parse(_msg.data["now"].ToJson()));
            // "now" is read both as JSON for NowTimePass and as plain text parsed to int.
            int nowTime = int.Parse(_msg.data["now"].ToString());

            // Both guild fields receive the sum of all scores, e.g. scores [120, 80] give 200.
            References._GamerData.myGuild.mMyWorldPoint = GetScore(list.info.scores);
            References._GamerData.myGuild.mMyGuildRecord.WorldBossPoint = GetScore(list.info.scores);

            // Row 24 of the contents table supplies the daily entry limit. Remaining entries are
            // the limit minus today's count, e.g. a limit of 3 with 1 entry used leaves 2.
            AData enterlimitData = GameDataRepository.Inst.GetContentsInfoTableData(24);
            int enterlimit = enterlimitData.GetValueInt(ContentsTableKey.enter_limit);
            References._GamerData.myGuild.mMyGuildRecord.mWroldBossCount = enterlimit - list.info.daily.count;
            References._GamerData.mRefreshCount.mWMode.reward = list.info.daily.reward;

            var Party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);
            SetGuardian(Party);

            mResultLabel.text = StringTable.Get("$$Contribution");
            mResult.text = References._GamerData.myGuild.mMyGuildRecord.mWorldBossPoint + " Point";

            EndGame(_ClearTime);
        }

        private void SetUD(ResultRequestServer _msg, string _ClearTime)
        {
            References._GamerData.mServerEnter.EnterEndless = false;
            mTeamBtn.SetActive(true);

            References._GamerData.NowTimePass(Double.Parse(_msg.data["now"].ToJson()));

            mResultLabel.text = StringTable.Get("$$Record");
            mResult.text = References._GamerData.infiniteRecord.floor + StringTable.Get("$$Floor");

            for (int i = 0; i < mTeamBtns.Length; i++)
                mTeamBtns[i].SetLabel((i + 1).ToString() + StringTable.Get("$$SetTeam"));
            // The first team is selected by default, which also fills the guardian slots and
            // highlights its button.
            OnClickMyTeam(0);
            EndGame(_ClearTime);
        }

        /// <summary>
        /// Same as the overload above except that no server time is applied, for callers that have
        /// no response message.
        /// </summary>
        private void SetUD(string _ClearTime)
        {
            References._GamerData.mServerEnter.EnterEndless = false;
            mTeamBtn.SetActive(true);

            mResultLabel.text = StringTable.Get("$$Record");
            mResult.text = References._GamerData.infiniteRecord.floor + StringTable.Get("$$Floor");

            for (int i = 0; i < mTeamBtns.Length; i++)
                mTeamBtns[i].SetLabel((i + 1).ToString() + StringTable.Get("$$SetTeam"));
            OnClickMyTeam(0);
            EndGame(_ClearTime);
        }

        public void SetLabel()
        {
        }

        public void Hide()
        {
            mWindow.SetActive(false);
        }

        private void EndGame(string _ClearTime)
        {
            mClearTime.text = _ClearTime.ToString();
            mLevel.text = References._GamerData.teamLevel.ToString();
        }

        /// <summary>
        /// Walks the party's ids in slot order: an id of 0 or less hides that slot, and any other
        /// id loads the servant with that table id. The party must not have more entries than there
        /// are slots.
        /// </summary>
        public void SetGuardian(Party _Party)
        {
            for (int i = 0; i < _Party.party.Length; i++)
            {
                if (_Party.party[i] <= 0)
                {
                    mGuardianSlots[i].SetPartyActive(false);
                }
                else
                {
                    Servant svNode = References._GamerData.GetServantByTableID(_Party.party[i]);
                    mGuardianSlots[i].Init(svNode, false);
                }
            }
        }

        /// <summary>
        /// Index 0 shows party object 16 and index 1 shows party object 17; only the button at
        /// _Index is drawn as selected.
        /// </summary>
        public void OnClickMyTeam(int _Index)
        {
            Party _Party = new Party();
            if (_Index == 0)
                _Party = (Party)References._GamerData.GetPartyObject(16);
            else if (_Index == 1)
                _Party = (Party)References._GamerData.GetPartyObject(17);
            SetGuardian(_Party);

            for (int i = 0; i < mTeamBtns.Length; i++)
                if (i == _Index)
                    mTeamBtns[i].SetSprite(true);
                else
                    mTeamBtns[i].SetSprite(false);
        }

        /// <summary>
        /// Plain sum of the list; an empty list gives 0.
        /// </summary>
        private int GetScore(List<int> _Scores)
        {
            int Score = 0;
            for (int i = 0; i < _Scores.Count; i++)
                Score += _Scores[i];
            return Score;
        }
    }
}
