/*
 * Shows notices for content unlocked since login and a prompt to open the achievement list.
 * IsOpenContent scans the contents table for open rows whose unlock level lies above
 * loginTeamLevel and at or below teamLevel. It queues one formatted name per unlock in mNotices,
 * skipping duplicates, and for content ids 4 and 21 sends a registration request built from the
 * player's guardians. OpenContent prefers Level mode, which steps through the queue one notice per
 * confirm. Achievement mode appears when References.Inst.IsNewQuest is set, either directly or
 * after the queue ends. mNotices and mNoticeIndex persist across shows until a cancel or the
 * switch to Achievement mode clears them.
 */
namespace Torvaria
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using Fensanix;

    public class AchieveShowUI : BaseSceneUI
    {
        public GameObject mLabel1;
        public GameObject mLabel2;
        public GameObject mSprite;
        public GameObject mName;
        public GameObject mConfirmBtn;
        public GameObject mCancelBtn;

        public UILabel mNoticeLabel;
        public UILabel mConfirmBtnLabel;
        public UILabel mCancelBtnLabel;

        /// <summary>
        /// mNoticeIndex is the queue position shown in Level mode. mNoticeCount records the queue
        /// length after the last scan.
        /// </summary>
        private int mNoticeCount;
        private int mNoticeIndex;

        /// <summary>
        /// Value passed as the show parameter; it selects which widget set and button text OnShow
        /// uses.
        /// </summary>
        public enum ComfirmShow
        {
            Achievement = 0,
            Level
        }

        private ComfirmShow mType;

        private List<string> mNotices = new List<string>();

        /// <summary>
        /// Guild-join text collected by IsOpenContent for content id 25; Hide clears it.
        /// </summary>
        private string mNoticeText = string.Empty;

        /// <summary>
        /// The parameter must be a boxed ComfirmShow, or the cast throws. While the scenario scene
        /// system is active, the UI hides itself at once instead of showing. The back action for
        /// LevelInfoUI is registered to this Hide.
        /// </summary>
        protected override void OnShow(object _param)
        {
            if (this.window == null)
                return;

            if (References.Inst.scenarioSceneSystem.gameObject.activeSelf == true)
            {
                this.Hide();
                return;
            }

            this.mType = (ComfirmShow)_param;

            if (this.mType == ComfirmShow.Achievement)
            {
                this.ConfirmObjectSetActvie(false);
                this.ObjectSetActvie(true);
                this.mConfirmBtnLabel.text = StringTable.Get("$$AchieveConfirm");
            }
            else if (this.mType == ComfirmShow.Level)
            {
                this.ObjectSetActvie(false);
                this.ConfirmObjectSetActvie(true);
                this.mConfirmBtnLabel.text = StringTable.Get("$$Confirm");
            }
            References.SetUIHide(References.UIBack.LevelInfoUI, this.Hide);

            SetLabel();
        }

        void SetLabel()
        {
            mLabel1.GetComponent<UILabel>().text = StringTable.Get("$$AchieveMustGain");
            mLabel2.GetComponent<UILabel>().text = StringTable.Get("$$AchieveGain");
            mCancelBtnLabel.text = StringTable.Get("$$Cancel");
        }

        /// <summary>
        /// Hides the achievement widgets, clears the guild text and restores the UI state through
        /// References before closing the window. It does not clear the notice queue.
        /// </summary>
        public void Hide()
        {
            this.ObjectSetActvie(false);
            mNoticeText = string.Empty;
            References.SetUIStatue();
            this.window.SetActive(false);
        }

        /// <summary>
        /// Achievement mode opens the achievement list, closes this window and then shows any
        /// pending level notices. Level mode advances to the next notice, and while one remains it
        /// is displayed and the window stays open. After the last notice, a pending new quest
        /// resets the queue and switches to Achievement mode; otherwise base.Hide is called.
        /// Example: with 2 notices, the first confirm shows index 1, and the second reaches index 2
        /// and ends the queue.
        /// </summary>
        public void OnClickAchieveConfirm()
        {
            if (this.mType == ComfirmShow.Achievement)
            {
                LobbySceneLogic.Inst.achievementUpperObject.mAchievementListUI.Show(0);
                this.window.SetActive(false);
                this.OpenContentNoAhcieve();
                return;
            }
            else if (this.mType == ComfirmShow.Level)
            {
                ++mNoticeIndex;
                if (mNotices.Count <= mNoticeIndex)
                {
                    if(References.Inst.IsNewQuest)
                    {
                        mNotices.Clear();
                        mNoticeIndex = 0;
                        mNoticeCount = 0;
                        this.Show(ComfirmShow.Achievement);
                        return;
                    }
                }
                else
                {
                    this.ConfirmObjectSetActvie(true);
                    return;
                }
            }
            base.Hide();
        }

        /// <summary>
        /// Dropping the queue, and clearing IsNewQuest in Achievement mode, stops OpenContent from
        /// raising the achievement prompt again.
        /// </summary>
        public void OnClickCancel()
        {
            mNotices.Clear();
            mNoticeIndex = 0;
            mNoticeCount = 0;

            if(this.mType == ComfirmShow.Achievement)
            {
                References.Inst.IsNewQuest = false;
            }

            this.Hide();
        }

        public void ObjectSetActvie(bool _Enable)
        {
            this.mLabel1.SetActive(_Enable);
            this.mLabel2.SetActive(_Enable);
            this.mConfirmBtn.SetActive(_Enable);
            this.mCancelBtn.SetActive(_Enable);
            this.mSprite.SetActive(_Enable);
        }

        /// <summary>
        /// The notice text is set only when mNoticeIndex is inside the queue, so an empty or
        /// finished queue leaves the previous text in place.
        /// </summary>
        public void ConfirmObjectSetActvie(bool _Enable)
        {
            this.mNoticeLabel.gameObject.SetActive(_Enable);
            this.mConfirmBtn.SetActive(_Enable);
            this.mSprite.SetActive(_Enable);
            if (mNotices.Count > mNoticeIndex)
            {
                this.mNoticeLabel.text = mNotices[mNoticeIndex] + " " + StringTable.Get("$$LevelComfim");
            }
        }

        /// <summary>
        /// Level notices take priority over the achievement prompt. Copying teamLevel into
        /// loginTeamLevel marks the current unlocks as reported, so the next scan only finds levels
        /// reached after this point. The copy has to come after the scan, because the scan compares
        /// the two values.
        /// </summary>
        public void OpenContent()
        {
            if (IsOpenContent())
            {
                References._GamerData.loginTeamLevel = References._GamerData.teamLevel;
                Show(ComfirmShow.Level);
            }
            else if (References.Inst.IsNewQuest)
            {
                this.Show(ComfirmShow.Achievement);
            }
        }

        /// <summary>
        /// Same as OpenContent but without the achievement fallback; it is called after the
        /// achievement list has been opened.
        /// </summary>
        public void OpenContentNoAhcieve()
        {
            if (IsOpenContent())
            {
                References._GamerData.loginTeamLevel = References._GamerData.teamLevel;
                Show(ComfirmShow.Level);
            }
        }

        /// <summary>
        /// Returns true if any open content row has an unlock level crossed since login. It also
        /// appends notices and may send network requests, so every call has side effects.
        /// </summary>
        public bool IsOpenContent()
        {
            int Id = 0;
            int CurrentLevel = 0;
            bool IsLevelNotice = false;
            ANewGDR.AData Contents = null;
            bool IsLv2 = false;
            ANewGDR.AHandle handle = GameDataRepository.GetHandleContentsInfo();
            Hashtable table = ANewGDR.Inst.GetTable(handle);

            foreach (DictionaryEntry de in table)
            {
                Contents = ANewGDR.Inst.GetData(handle, de.Key as string);
                // Only rows with open_status 1 take part.
                bool IsStatus = Contents.GetValueInt(ContentsTableKey.open_status) == 1 ? true : false;
                if (IsStatus == false)
                    continue;

                Id = Contents.GetValueInt(ContentsInfoTableKey.id);

                // A positive open_level_2 means the content unlocks in stages, so its notice shows
                // the level as well.
                IsLv2 = false;
                if(Contents.GetValueInt("open_level_2") > 0)
                {
                    IsLv2 = true;
                }

                // Checks open_level_1, open_level_2 and so on, stopping at the first level that is
                // not positive.
                for (int i = 0; i < ContentsInfoTableKey.level_open_count; i++)
                {
                    CurrentLevel = Contents.GetValueInt("open_level_" + (i + 1).ToString());

                    if (CurrentLevel <= 0)
                        break;

                    // An unlock counts when its level is above the login level and at or below the
                    // current level. Example: with loginTeamLevel 9 and teamLevel 12, an
                    // open_level_1 of 10 counts, but 13 does not.
                    if (References._GamerData.loginTeamLevel < CurrentLevel && References._GamerData.teamLevel >= CurrentLevel)
                    {
                        IsLevelNotice = true;
                        string Text = string.Empty;
                        // For content id 4, the request carries the first normal guardian
                        // (characterType 0), followed by awakened guardians up to
                        // slot_id_type_count ids in total. It is sent once for each crossed level
                        // of this row.
                        if (Id == 4)
                        {
                            List<Servant> mNormal = new List<Servant>();
                            List<Servant> mAwake = new List<Servant>();
                            List<int> Power = new List<int>();
                            List<int> Ids = new List<int>();

                            foreach (Servant _Server in References._GamerData.guardians.mGuardianList)
                            {
                                if (_Server.characterType == 0)
                                {
                                    mNormal.Add(_Server);
                                }
                                else
                                {
                                    mAwake.Add(_Server);
                                }
                            }
                            foreach(Servant _Normal in mNormal)
                            {
                                if(Ids.Count > 0)
                                {
                                    break;
                                }
                                Ids.Add(_Normal.tableID);
                            }
                            foreach (Servant _Awake in mAwake)
                            {
                                if (Ids.Count >= ContentsInfoTableKey.slot_id_type_count)
                                {
                                    break;
                                }
                                Ids.Add(_Awake.tableID);
                            }

                            NetworkProcessor.Inst.Request(new Torvaria.Net.Request.League.Register(Ids), this.OnRegisterResponse);
                        }
                        else if(Id == 21)
                        {
                            // For content id 21, three groups A, B and C are built. Each of the
                            // first three normal guardians seeds one group. Awakened guardians
                            // then fill A up to slot_id_type_count, then B, then C, and are added
                            // only to groups that already have a seed. The request is sent only
                            // when all three groups are seeded, so fewer than three normal
                            // guardians means nothing is sent.
                            List<int> Ser1 = new List<int>();
                            List<int> Ser2 = new List<int>();
                            List<int> Ser3 = new List<int>();

                            List<Servant> mNormal = new List<Servant>();
                            List<Servant> mAwake = new List<Servant>();

                            Dictionary<string, List<int>> DictionaryIds = new Dictionary<string, List<int>>();

                            foreach (Servant _Server in References._GamerData.guardians.mGuardianList)
                            {
                                if (_Server.characterType == 0)
                                {
                                    mNormal.Add(_Server);
                                }
                                else
                                {
                                    mAwake.Add(_Server);
                                }
                            }
                            foreach (Servant _Normal in mNormal)
                            {
                                if (Ser1.Count <= 0)
                                {
                                    Ser1.Add(_Normal.tableID);
                                }
                                else if (Ser2.Count <= 0)
                                {
                                    Ser2.Add(_Normal.tableID);
                                }
                                else if (Ser3.Count <= 0)
                                {
                                    Ser3.Add(_Normal.tableID);
                                }
                            }
                            foreach (Servant _Awake in mAwake)
                            {
                                if (Ser1.Count < ContentsInfoTableKey.slot_id_type_count)
                                {
                                    if (Ser1.Count > 0)
                                    {
                                        Ser1.Add(_Awake.tableID);
                                    }
                                }
                                else if (Ser2.Count < ContentsInfoTableKey.slot_id_type_count)
                                {
                                    if (Ser2.Count > 0)
                                    {
                                        Ser2.Add(_Awake.tableID);
                                    }
                                }
                                else if (Ser3.Count < ContentsInfoTableKey.slot_id_type_count)
                                {
                                    if (Ser3.Count > 0)
                                    {
                                        Ser3.Add(_Awake.tableID);
                                    }
                                }
                            }

                            if (Ser1.Count > 0 && Ser2.Count > 0 && Ser3.Count > 0)
                            {
                                Debug.Log("Ser1 : " + Ser1[0] + "Ser2 : " + Ser2[0] + "Ser3 : " + Ser3[0]);
                                DictionaryIds.Add("A", Ser1);
                                DictionaryIds.Add("B", Ser2);
                                DictionaryIds.Add("C", Ser3);
                                NetworkProcessor.Inst.Request(new Torvaria.Net.Request.LeagueUp.Register(DictionaryIds), this.OnRegisterResponse);
                            }
                        }
                        else if(Id == 25)
                        {
                            // Content id 25 also appends a guild-join entry to mNoticeText,
                            // separated by a space from earlier entries; Text is then reassigned
                            // below.
                            Text = "[FFFFFF]" + "[" + "[E32121]" + StringTable.Get("$$Guild") + " " + StringTable.Get("$$Join") + "[FFFFFF]" + "]"; 
                            if(string.IsNullOrEmpty(mNoticeText))
                            {
                                mNoticeText += Text;
                            }
                            else
                            {
                                mNoticeText += " " + Text;
                            }
                        }
                        // The notice is the content name inside markup brackets, with "Lv. N"
                        // added for staged content. Identical strings are queued only once, so an
                        // unlock found again on a later scan is not repeated.
                        string ContentsName = StringTable.GetContentText(Id, ContentsTableKey.group_name_str, Contents);
                        if (IsLv2)
                        {
                            Text = "[FFFFFF]" + "[" + "[E32121]" + ContentsName + " " + "Lv. " + CurrentLevel.ToString() + "[FFFFFF]" + "]";
                        }
                        else
                        {
                            Text = "[FFFFFF]" + "[" + "[E32121]" + ContentsName + "[FFFFFF]" + "]";
                        }

                        if (!string.IsNullOrEmpty(Text))
                        {
                            if (!mNotices.Contains(Text))
                            {
                                mNotices.Add(Text);
                            }
                        }
                    }
                }
            }

            mNoticeCount = mNotices.Count;

            return IsLevelNotice;
        }

        /// <summary>
        /// Sums the values; an empty list gives 0.
        /// </summary>
        int GetPower(List<int> _Power)
        {
            int Power = 0;

            foreach (int Value in _Power)
            {
                Power += Value;
            }

            return Power;
        }

        /// <summary>
        /// If the error check fails, the response is dropped; otherwise the PvP info in the gamer
        /// data is updated from it.
        /// </summary>
        private void OnRegisterResponse(Msg.ResultRequestServer _msg)
        {
            if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            {
                return;
            }

            References._GamerData.SetPvPInfo(_msg);
        }
    }
}
