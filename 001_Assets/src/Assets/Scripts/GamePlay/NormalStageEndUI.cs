/*
 * Shows the result window after a normal, content or mission stage and copies the server's result
 * message into the gamer data held in References._GamerData. Each public Show entry point resets
 * the window through Show, hides the caller's button group and starts a coroutine that waits
 * mTween.duration seconds before the matching Set method fills the labels. The Set methods copy
 * level, experience, guardians, items, payment and achievement data from the message, build drop
 * icons through SetItem and AddIcon, and start more coroutines that reveal the buttons later. In
 * consecutive-stage mode the buttons stay hidden, and a countdown ends by asking GameEndUI to
 * retry the stage unless OnClickStopConsecutively turns the mode off first.
 */
using Fensanix;
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Torvaria.ServerDataScheme;
using Torvaria.Msg;

namespace Torvaria
{
    public class NormalStageEndUI : MonoBehaviour
    {
        public GameObject mWindow = null;

        public UILabel mGold = null;
        public UILabel mBonusGold = null;
        public UILabel mExp = null;
        public UILabel mClearTime = null;

        public GameObject mExpObj = null;
        public GameObject mGoldObj = null;

        public ServantSlotUI[] mGuardianSlots = null;

        // Items
        public GameObject mItemIcons = null;
        public UIScrollView mItemView;
        /// <summary>
        /// Colliders of the drop icons made by AddIcon; SetPostion enables them after a delay, and
        /// ClearIcon empties the list.
        /// </summary>
        List<BoxCollider> mItemColliders = new List<BoxCollider>();
        public UILabel mItemLabel = null;

        public GameObject mBack = null;
        public GameObject mStopBtn = null;
        public UILabel mStopDescLabel = null;
        public UILabel mStopBtnLabel = null;

        GameEndUI mGameEndUI = null;
		/// <summary>
		/// Seconds shown on the stop button; Show and OnClickStopConsecutively set it to 3, and
		/// SetAutoTime counts it down to 0.
		/// </summary>
		int ConsecutivelyStopTime = 0;

        public UITweener mTween = null;

        /// <summary>
        /// Button group passed in by the caller; hidden when a result opens and shown again by
        /// ShowBtn or OnClickStopConsecutively.
        /// </summary>
        GameObject mBtns = null;

        void Start()
        {
            SetLabel();
        }

        /// <summary>
        /// Called by every public entry point and again by every Set method, so the stop button is
        /// hidden and the countdown is back at 3 before any coroutine changes them. A new collider
        /// list drops the old references without destroying the icons; Hide destroys them through
        /// ClearIcon.
        /// </summary>
        void Show()
        {
            mWindow.SetActive(true);
            ConsecutivelyStopTime = 3;
            mStopBtn.SetActive(false);
            mItemColliders = new List<BoxCollider>();
        }

        public void SetLabel()
        {
            mStopDescLabel.text = StringTable.Get("$$AutoMassage");
            mItemLabel.text = StringTable.Get("$$StageItems");
        }

        public void Hide()
        {
            ClearIcon();
            mWindow.SetActive(false);
        }
         
        /// <summary>
        /// The back object is shown only while consecutive-stage mode is on. Only this entry point
        /// stores _GameEndUI, which TimeRetryStage later needs to retry the stage.
        /// </summary>
        public void ShowNormal(ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime, GameObject _Btns, GameEndUI _GameEndUI)
        {
            Show();
            mBtns = _Btns;
            mBtns.SetActive(false);
            mGameEndUI = _GameEndUI;
            mBack.SetActive(References._GamerData.IsConsecutivelyStage);
            StartCoroutine(CoroutineSwitchNormal(mTween.duration, 0f, _msg, _CurStageTable, _ClearTime));
        }

        /// <summary>
        /// Like ShowNormal, but the back object is always hidden and no GameEndUI is stored.
        /// </summary>
        public void ShowContents(ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, GameObject _Btns, string _ClearTime)
        {
            Show();
            mBtns = _Btns;
            mBtns.SetActive(false);
            mBack.SetActive(false);
            StartCoroutine(CoroutineSwitchContents(mTween.duration, 0f, _msg, _CurStageTable, _ClearTime));
        }

        public void ShowMission(ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, GameObject _Btns, string _ClearTime)
        {
            Show();
            mBtns = _Btns;
            mBtns.SetActive(false);
            mBack.SetActive(false);
            StartCoroutine(CoroutineSwitchMission(mTween.duration, 0f, _msg, _CurStageTable, _ClearTime));
        }

        /// <summary>
        /// Callers pass 0 as the extra delay, so SetNormal runs mTween.duration seconds after the
        /// window opens.
        /// </summary>
        IEnumerator CoroutineSwitchNormal(float _delay, float _moredelay, ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetNormal(_msg, _CurStageTable, _ClearTime);
        }

        IEnumerator CoroutineSwitchContents(float _delay, float _moredelay, ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetContents(_msg, _CurStageTable, _ClearTime);
        }

        IEnumerator CoroutineSwitchMission(float _delay, float _moredelay, ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            SetMission(_msg, _CurStageTable, _ClearTime);
        }

        /// <summary>
        /// Runs 1.5 seconds after the tween time. Buttons are scheduled here only when not in
        /// consecutive mode and ShowLevelUpDescUI returns true. teamLevel and teamExp are written
        /// only at the end of this coroutine, so code that runs before it, such as the level table
        /// lookup in SetNormal, still sees the old level.
        /// </summary>
        IEnumerator ShowLevelUp(float _delay, float _moredelay, ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable)
        {
            yield return new WaitForSeconds(_delay + _moredelay);
            JsonData user = _msg.data["user"];
            bool skipPlus = false;
            int UserLevel = int.Parse(user["level"].ToString());
            
            if (false == References._GamerData.IsConsecutivelyStage && true == References._GamerData.ShowLevelUpDescUI(UserLevel, References._GamerData.ticket, _CurStageTable))
            {
                StartCoroutine(ShowBtn(mTween.duration, 0.5f));
            }

            References._GamerData.teamLevel = UserLevel;
            References._GamerData.teamExp = int.Parse(user["exp"].ToString());
        }

        /// <summary>
        /// The stop button appears at once. After the wait the flag is checked again, so clearing
        /// it through OnClickStopConsecutively prevents the retry even if this coroutine is still
        /// running.
        /// </summary>
        IEnumerator TimeRetryStage(float _delay)
        {
            mStopBtn.SetActive(true);
            yield return new WaitForSeconds(_delay);
            if (true == References._GamerData.IsConsecutivelyStage)
            {
                mGameEndUI.OnClickRetryStage();
            }
        }

        /// <summary>
        /// In consecutive mode this ends without showing anything, so the buttons stay hidden until
        /// OnClickStopConsecutively shows them.
        /// </summary>
        IEnumerator ShowBtn(float _delay, float _moredelay)
        {
            if (true == References._GamerData.IsConsecutivelyStage)
            {
                yield break;
            }
            yield return new WaitForSeconds(_delay + _moredelay);
            mBtns.SetActive(true);
        }

        void SetNormal(ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime)
        {
            Show();

            mExpObj.SetActive(true);
            mGoldObj.SetActive(true);

            // Guild skill values act as fractions of the base reward. For example, gold 1000 with
            // a GoldPercent of 0.1 adds 100.
            float GoldPercent = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Gold);
            float ExpPercent = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Exp);

            mClearTime.text = _ClearTime.ToString();

            // The hot-time event adds its percents for the current date, and clearing the flag
            // limits that bonus to this one result.
            if (References._GamerData.hotTimeEvent)
            {
                ExpPercent += References._GamerData.mEventInfo.mHotTimeEvent.GetExpPercent(References._GamerData.GetDateTime());
                GoldPercent += References._GamerData.mEventInfo.mHotTimeEvent.GetGoldPercent(References._GamerData.GetDateTime());
                References._GamerData.hotTimeEvent = false;
            }
            
            JsonData user = _msg.data["user"];
            bool skipPlus = false;
            int UserLevel = References._GamerData.teamLevel;
            // The presence of the "level" key decides the layout. With it, drops, gold and
            // experience are shown. Without it, both rows are hidden, experience reads 0, skipPlus
            // tells the guardian slots to skip added experience, and the buttons come after the
            // tween plus 0.5 seconds.
            if (user.Keys.Contains("level"))
            {
                SetItem();
                UserLevel = int.Parse(user["level"].ToString());

                // When IsShowLevelUpDescUI is false, the buttons are scheduled here; otherwise
                // ShowLevelUp may schedule them later.
                if (false == References._GamerData.IsShowLevelUpDescUI(UserLevel, References._GamerData.ticket, _CurStageTable))
                {
                    StartCoroutine(ShowBtn(mTween.duration, 0.5f));
                }
                StartCoroutine(ShowLevelUp(mTween.duration, 1.5f, _msg, _CurStageTable));

                int goldValue = _CurStageTable.GetValueInt(StageTableKey.gold);
                
                mGold.text = string.Format("{0:N0}", goldValue);
                // The bonus is truncated to an int. Gold 1000 at 0.15 shows "(+150)", while gold 5
                // at 0.1 gives 0.5, which truncates to 0, so the bonus label is left empty.
                int PlusValue = (int)((float)goldValue * GoldPercent);
                if (GoldPercent <= 0)
                {
                    mBonusGold.text = string.Empty;
                }
                else if (PlusValue > 0)
                {
                    mBonusGold.text = "(+" + ((int)((float)goldValue * GoldPercent)).ToString() + ")";
                }
                else
                {
                    mBonusGold.text = string.Empty;
                }
                mExp.text = _CurStageTable.GetValueInt(StageTableKey.need_enter_point).ToString();
            }
            else
            {
                mBonusGold.text = string.Empty;
                mExp.text = "0";

                skipPlus = true;

                mGoldObj.SetActive(false);
                mExpObj.SetActive(false);

                StartCoroutine(ShowBtn(mTween.duration, 0.5f));
            }

            // The "now" field is read back from its JSON text as a double before it is passed to
            // NowTimePass.
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));
            References._GamerData.SetMails(_msg);
            References._GamerData.SetPayment(_msg);

            Fensanix.ANewGDR.AData mLevelTable = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);

            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            // Party positions map one-to-one onto mGuardianSlots, and a table ID of zero or less
            // hides the slot. The slots receive each servant's level and exp before the message's
            // guardian data is copied in the loop below, together with ExpPercent and skipPlus, so
            // they start from the values held before this result.
            for (int i = 0; i < party.party.Length; i++)
            {
                if (party.party[i] <= 0)
                {
                    mGuardianSlots[i].SetPartyActive(false);
                }
                else
                {
                    Servant byID = References._GamerData.GetServantByTableID(party.party[i]);
                    mGuardianSlots[i].Init(byID, true);
                    mGuardianSlots[i].SetLevel(byID.level, byID.exp, _CurStageTable, ExpPercent, skipPlus, UserLevel);
                }
            }

            // Guardians are keyed by table ID as a string. Known servants get their exp and level
            // overwritten, and for an unknown ID the whole message is passed to AddGuardian.
            var datas = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
            int Index = 0;
            foreach (KeyValuePair<string, Servant> rs in datas)
            {
                Servant findServant = References._GamerData.GetServantByTableID(int.Parse(rs.Key));
                if (findServant == null)
                {
                    References._GamerData.guardians.AddGuardian(_msg);
                }
                else
                {
                    findServant.exp = rs.Value.exp;
                    findServant.level = rs.Value.level;
                    Index++;
                }
            }

            var Items = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, NItem>>(_msg.data["items"].ToJson());

            foreach (KeyValuePair<string, NItem> it in Items)
            {
                References._GamerData.Inven.AddItem(it.Value);
            }

            // Stage counts are updated only in hard mode; the mode is compared after a round trip
            // through its string name.
            if (Fensanix.Util.ToEnum<StageSelectUI.StageMode>(StageSelectUI.stageMode.ToString()) == StageSelectUI.StageMode.hard)
            {
                References._GamerData.SetStageCount(_msg);
            }
            References._GamerData.SetAchievement(user);
            if (LobbySceneLogic.Inst.IsNewAchievement())
            {
                References.Inst.IsNewQuest = true;
            }
            else
            {
                References.Inst.IsNewQuest = false;
            }

            // The retry waits one second longer than the configured stop time, while SetAutoTime
            // drives the visible countdown.
            if (true == References._GamerData.IsConsecutivelyStage)
            {
                StartCoroutine(TimeRetryStage(Define.Value.ConsecutivelyStopTime + 1.0f));
                StartCoroutine(SetAutoTime(Define.Value.ConsecutivelyStopTime));
            }

            // 구글 도전과제
            string achi_ID = string.Empty;

            // Hard-mode IDs use their offset above Stage.hardModeIndex divided by 10. An offset of
            // 27 gives 2 and CLEAR_20, any offset of 50 or more gives CLEAR_50, and an offset
            // under 10 returns before anything is reported.
            if (References._GamerData.selectStageID > Stage.hardModeIndex)
            {
                switch ((References._GamerData.selectStageID - Stage.hardModeIndex) / 10)
                {
                    case 0:
                        return;
                    case 1:
                        achi_ID = "ACHIEVEMENT_ID_HARD_MODE_CLEAR_10";
                        break;
                    case 2:
                        achi_ID = "ACHIEVEMENT_ID_HARD_MODE_CLEAR_20";
                        break;
                    case 3:
                        achi_ID = "ACHIEVEMENT_ID_HARD_MODE_CLEAR_30";
                        break;
                    case 4:
                        achi_ID = "ACHIEVEMENT_ID_HARD_MODE_CLEAR_40";
                        break;
                    case 5:
                        achi_ID = "ACHIEVEMENT_ID_HARD_MODE_CLEAR_50";
                        break;
                    default:
                        achi_ID = "ACHIEVEMENT_ID_HARD_MODE_CLEAR_50";
                        break;
                }
            }
            else if (References._GamerData.selectStageID < 3000)
            {
                // IDs under 3000 use ID / 10 the same way: ID 5 returns early, ID 34 gives
                // CLEAR_30, and ID 134 gives 13, which falls to the default CLEAR_50.
                switch (References._GamerData.selectStageID / 10)
                {
                    case 0:
                        return;
                    case 1:
                        achi_ID = "ACHIEVEMENT_ID_NORMAL_MODE_CLEAR_10";
                        break;
                    case 2:
                        achi_ID = "ACHIEVEMENT_ID_NORMAL_MODE_CLEAR_20";
                        break;
                    case 3:
                        achi_ID = "ACHIEVEMENT_ID_NORMAL_MODE_CLEAR_30";
                        break;
                    case 4:
                        achi_ID = "ACHIEVEMENT_ID_NORMAL_MODE_CLEAR_40";
                        break;
                    case 5:
                        achi_ID = "ACHIEVEMENT_ID_NORMAL_MODE_CLEAR_50";
                        break;
                    default:
                        achi_ID = "ACHIEVEMENT_ID_NORMAL_MODE_CLEAR_50";
                        break;
                }
            }

            // Reports full progress for the chosen achievement; the callback only logs whether the
            // report succeeded.
            Social.ReportProgress(achi_ID, 100.0, (bool success) =>
            {
                Debug.Log("stage clear achievement:" + success);
            });
        }

        /// <summary>
        /// Content result: the experience row is hidden and no bonus gold is shown. Team level and
        /// experience are written right away, unlike SetNormal, and guardian slots are set up
        /// without level animation.
        /// </summary>
        void SetContents(ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime)
        {
            Show();

            mExpObj.SetActive(false);
            mGoldObj.SetActive(true);

            float GoldPercent = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Gold);
            float ExpPercent = References._GamerData.myGuild.GetSkillValue(GuildSkillType.Exp);

            mBonusGold.text = string.Empty;
            mClearTime.text = _ClearTime.ToString();

            SetItem();
			References._GamerData.SetClaerMission(References._GamerData.selectPartyID);

            JsonData user = _msg.data["user"];

            JsonData stageCount = user["stage"]; 
            int UserLevel = int.Parse(user["level"].ToString());

            int goldValue = _CurStageTable.GetValueInt(StageTableKey.gold);

			// A stage table gold of zero or less hides the gold row instead of showing 0.
			if (goldValue <= 0)
			{
				mGoldObj.SetActive(false);
			}
			else
			{
            	mGold.text = string.Format("{0:N0}", goldValue);
			}

            References._GamerData.teamLevel = UserLevel;
            References._GamerData.teamExp = int.Parse(user["exp"].ToString());

            References._GamerData.SetPayment(_msg);
            Fensanix.ANewGDR.AData mLevelTable = GameDataRepository.Inst.GetTeamLevelTableData(References._GamerData.teamLevel);

            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            for (int i = 0; i < party.party.Length; i++)
            {
                if (party.party[i] <= 0)
                {
                    mGuardianSlots[i].SetPartyActive(false);
                }
                else
                {
                    Servant byID = References._GamerData.GetServantByTableID(party.party[i]);
                    mGuardianSlots[i].Init(byID, false);
                }
            }

            // Every key in "guardians" is looked up locally and its exp and level are overwritten.
            var datas = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
            int Index = 0;
            foreach (KeyValuePair<string, Servant> rs in datas)
            {
                Servant findServant = References._GamerData.GetServantByTableID(int.Parse(rs.Key));
                findServant.exp = rs.Value.exp;
                findServant.level = rs.Value.level;
                Index++;
            }

            var Items = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, NItem>>(_msg.data["items"].ToJson());
            

            foreach (KeyValuePair<string, NItem> it in Items)
            {
                References._GamerData.Inven.AddItem(it.Value);
            }
         
            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            References._GamerData.SetAchievement(_msg.data["user"]);

            StartCoroutine(ShowBtn(mTween.duration, 0.5f));

            // 퀘스트 정보
            if (LobbySceneLogic.Inst.IsNewAchievement())
            {
                References.Inst.IsNewQuest = true;
            }
            else
            {
                References.Inst.IsNewQuest = false;
            }
        }

        /// <summary>
        /// Mission result: gold comes from the selected mission's GetGold rather than the stage
        /// table, and it has no thousands separator.
        /// </summary>
        void SetMission(ResultRequestServer _msg, Fensanix.ANewGDR.AData _CurStageTable, string _ClearTime)
        {
            Show();

            mExpObj.SetActive(false);
            mGoldObj.SetActive(true);

            mBonusGold.text = string.Empty;
            mClearTime.text = _ClearTime.ToString();

            // The mission state sits under user.tobol. Its count becomes the mission refresh
            // count, and its slots replace the stored mission data.
            JsonData jMission = _msg.data["user"]["tobol"];
            Mission mission = LitJson.JsonMapper.ToObject<Mission>(jMission.ToJson());

            References._GamerData.mRefreshCount.mMissionCount = mission.count;
            References._GamerData.SetMissionData(mission.slots);
            
            var Items = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, NItem>>(_msg.data["items"].ToJson());

            foreach (KeyValuePair<string, NItem> it in Items)
            {
                References._GamerData.Inven.AddItem(it.Value);
            }

            int goldValue = References._GamerData.mSelectMission.GetGold();

            mGold.text = goldValue.ToString();

            References._GamerData.SetPayment(_msg);

            SetItem();

            References._GamerData.SetAchievement(_msg.data["user"]);
            
            Party party = References._GamerData.GetPartyObject(References._GamerData.selectPartyID);

            for (int i = 0; i < party.party.Length; i++)
            {
                if (party.party[i] <= 0)
                {
                    mGuardianSlots[i].SetPartyActive(false);
                }
                else
                {
                    Servant byID = References._GamerData.GetServantByTableID(party.party[i]);
                    mGuardianSlots[i].Init(byID, false);
                }
            }

            StartCoroutine(ShowBtn(mTween.duration, 0.5f));
        }

        /// <summary>
        /// Drops come from BeginStage.dropsIDs as item ID to count pairs, one icon per entry.
        /// SetPostion waits 1 second plus 0.1 seconds per icon, so 4 icons give 1.4 seconds before
        /// the colliders are enabled.
        /// </summary>
        void SetItem()
        {
            Dictionary<int, int> mIcons = References._GamerData.StageData.BeginStage.dropsIDs;

            int Index = 0;
            foreach (KeyValuePair<int, int> it in mIcons)
            {
                AddIcon(Index, it.Key, it.Value, mItemView.transform);
                ++Index;
            }

            StartCoroutine(SetPostion(1.0f + (0.1f * Index)));
        }

        /// <summary>
        /// The icon is created under the scroll view and animated along a one-point path to x = 105
        /// * _index, so icons line up 105 units apart: index 3 ends at 315.
        /// </summary>
        void AddIcon(int _index, int _itemid, int Count, Transform _slot)
        {
            GameObject goIcon = Fensanix.Util.InstantiatePrefab(mItemIcons, _slot);
            ItemAnimtion item = goIcon.GetComponent<ItemAnimtion>();
            item.mItem.InitData(_itemid, Count, false);
            
            BoxCollider Collider = item.mItem.gameObject.GetComponentInChildren<BoxCollider>();

            Vector3[] mPath = new Vector3[1];
            mPath[0] = new Vector3(105 * _index, 0, 0);
            item.SetPosAnimtion(mPath);

            mItemColliders.Add(Collider);
        }

        /// <summary>
        /// Destroys every child of the scroll view. Unity's Destroy takes effect at the end of the
        /// frame, so the children are still present during this loop.
        /// </summary>
        void ClearIcon()
        {
            foreach (Transform icon in mItemView.transform)
            {
                GameObject.Destroy(icon.gameObject);
            }
            mItemColliders.Clear();
        }

        /// <summary>
        /// Clearing the mode flag is what stops the retry, because TimeRetryStage checks it after
        /// its wait. The count is reset, the back object is hidden and the buttons are shown.
        /// </summary>
        public void OnClickStopConsecutively()
        {
            References._GamerData.IsConsecutivelyStage = false;
            StopCoroutine("TimeRetryStage");
            StopCoroutine("SetAutoTime");
            ConsecutivelyStopTime = 3;
            mBack.SetActive(false);
            mBtns.SetActive(true);
        }

        /// <summary>
        /// The label shows the stop text followed by the remaining seconds and updates once a
        /// second until 0. The count comes from the field, which is normally 3, not from _Time.
        /// </summary>
        IEnumerator SetAutoTime(float _Time)
		{
            mStopBtnLabel.text = StringTable.Get("$$AutoStopButton") + ConsecutivelyStopTime.ToString();
            while (ConsecutivelyStopTime > 0)
            {
                yield return new WaitForSeconds(1.0f);
				ConsecutivelyStopTime--;
                mStopBtnLabel.text = StringTable.Get("$$AutoStopButton") + ConsecutivelyStopTime.ToString();
			}
            mStopBtnLabel.text = StringTable.Get("$$AutoStopButton") + ConsecutivelyStopTime.ToString();
            yield break;
		}

        /// <summary>
        /// After the wait, every collected icon collider is enabled and the scroll view position is
        /// reset so the new icons are in view.
        /// </summary>
        IEnumerator SetPostion(float _Time)
        {
            yield return new WaitForSeconds(_Time);
            foreach (BoxCollider box in mItemColliders)
            {
                box.enabled = true;
            }
            mItemView.ResetPosition();
        }
    }
}
