/*
 * Drives a tutorial dialogue box that shows scenario text from table rows. Show loads a row by id,
 * reveals the root and the left portrait, and pauses game time when in game. Each row's
 * description is wrapped to the first script label's width, split into lines, and shown up to
 * three lines at a time on fixed label slots with staggered delays, while the row's voice clip
 * plays. NextScenario shows any remaining chunk, then follows next_group_id to the next row. On
 * 99999 it restores time, hides the box and hands control to the in-game or out-of-game tutorial
 * system.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Torvaria
{
    /// <summary>
    /// RequireComponent ensures the AudioSource that PlayVoice fetches with GetComponent is
    /// present.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class TutorialScenarioSystem : MonoBehaviour
    {
        /// <summary>
        /// Raised at the start of Show with the requested scenario id as its single argument.
        /// </summary>
        public event Fensanix.Util.BaseDelegateParams eventOnShow;

        public GameObject root;
        /// <summary>
        /// A non-zero value makes OnEnable show this scenario id one frame later.
        /// </summary>
        public int testID;
        public TutorialSystem tutorialSystem;
        public TutorialSystemInGame tutorialSystemInGame;
        public bool IsStopActive;
        public UILabel TitleLabel;
        public UILabel AnakiLabel;
        public UILabel NextObj;
        /// <summary>
        /// Hidden again when the scenario ends, unless IsIntroduction is set.
        /// </summary>
        public SideInfo leftInfo;

        [System.Serializable]
        public class SideInfo
        {
            public UITexture portrait;
            public GameObject nameParent;

            public void SetActive(bool _active)
            {
                portrait.gameObject.SetActive(_active);
                nameParent.SetActive(_active);
            }
        }

        public bool IsIntroduction = false;

        public bool IsInGame = false;

        public bool IsTimeActive;
        public bool IsNoNextActive;
        public bool IsNextActiveNoTouch;

        public float activeTime;

        public float portraitScale = 1.5f;

        public UILabel[] scriptLabels;
        public float intervalScripts = 0.5f;

        /// <summary>
        /// Current scenario row; set by Show and NextScenario, and cleared when the scenario ends.
        /// </summary>
        private Fensanix.ANewGDR.AData curTD;
        private int curId;
        /// <summary>
        /// Lines left over after the chunk on screen; null when the row has nothing more, which
        /// lets NextScenario move on to the next row.
        /// </summary>
        private string[] nextScript;
        /// <summary>
        /// Points to WaitOnStart until Start swaps in Set, so Show only renders once the labels
        /// have been prepared.
        /// </summary>
        private Fensanix.Util.BaseDelegate setFunc;
        private float blockTime;
        private bool IsLines = false;
        private bool IsLeft = true;
        private bool one;
        private int nowNum;
        private int nowCount;
        private bool IsNow;
        private string[] nowScript;


        void WaitOnStart(){
           
        }

        /// <summary>
        /// Show can run before Start. Because setFunc starts as a no-op, that early call only
        /// stores the row, and Start renders it afterwards.
        /// </summary>
        void Awake()
        {
            setFunc = this.WaitOnStart;
            SetLable();
        }

        private void SetLable()
        {
            if (TitleLabel != null)
            {
                TitleLabel.text = StringTable.Get("$$Tutorial");
            }
            // Unlike TitleLabel, AnakiLabel is used without a null check, so it must be assigned.
            AnakiLabel.text = StringTable.Get("$$Anaki");
        }

        void OnEnable()
        {
            if (testID == 0)
            {
                return; 
            }
            StartCoroutine(CoroutineTest());
        }

        /// <summary>
        /// Empties every script label, enables rendering through setFunc, and renders the current
        /// row after waiting one frame.
        /// </summary>
        IEnumerator Start()
        {
            foreach (var l in scriptLabels)
            {
                l.gameObject.SetActive(true);
                l.text = string.Empty;
            }
            setFunc = Set;

            yield return null;
            Set();
        }

        IEnumerator CoroutineTest()
        {
            yield return null;
            Show(testID);
        }

        public void Show(int _startID)
        {
            if (eventOnShow != null)
            {
                this.eventOnShow.Invoke(new object[]{
                    _startID
                });
            }
            // Loads the row with sub-index 0. curId is kept alongside it because the text lookup
            // in SetScript is keyed by id.
            curTD = GameDataRepository.Inst.GetScenarioSceneTableData(_startID, 0);
            curId = _startID;
            nowScript = new string[scriptLabels.Length];
            if(!IsIntroduction)
            {
                leftInfo.SetActive(true);
            }
            root.SetActive(true);
            if (IsInGame)
            {
                // Freezes scaled time while the dialogue is open; NextScenario restores
                // BaseAppLauncher.DefaultTimeScale when the scenario ends.
                Time.timeScale = 0;
            }

            setFunc();
        }

        public void StopCharacter(bool _IsStop)
        {
            ArrayList agents = new ArrayList();
            ActionAgentHelper.PauseAgents(_IsStop, agents);
        }

        void InactivateScripts()
        {
            // Stops pending delayed-line coroutines, so a chunk that is still revealing cannot
            // write into labels after they have been cleared.
            StopAllCoroutines();
            foreach (var script in scriptLabels)
            {
                script.gameObject.SetActive(false);
            }
        }

        Color GetNameColor(Fensanix.ANewGDR.AData _td)
        {
            // Table values are 0–255 integers scaled to Unity's 0–1 range. For example, 255
            // becomes 1.0 and 128 about 0.502.
            return new Color(_td.GetValueInt(ScenarioSceneDataKey.name_r) / 255f, _td.GetValueInt(ScenarioSceneDataKey.name_g) / 255f, _td.GetValueInt(ScenarioSceneDataKey.name_b) / 255f);
        }

        Color GetDescColor(Fensanix.ANewGDR.AData _td)
        {
            return new Color(_td.GetValueInt(ScenarioSceneDataKey.desc_r) / 255f, _td.GetValueInt(ScenarioSceneDataKey.desc_g) / 255f, _td.GetValueInt(ScenarioSceneDataKey.desc_b) / 255f);
        }

        /// <summary>
        /// Waits the delay through the real-seconds helper, fills and shows the label, then counts
        /// the line in nowNum. When nowNum reaches nowCount, the counters reset and the next
        /// indicator appears.
        /// </summary>
        IEnumerator CoroutineShowScipt(int _index, float _delay, string _script, Fensanix.ANewGDR.AData _td)
        {
            if (_delay > 0)
            {
                yield return StartCoroutine(Fensanix.Util.CoroutineWaitForRealSeconds(_delay));
            }

            scriptLabels[_index].text = _script;
            CallMessageUI.SetColor(_td, scriptLabels[_index]);
            scriptLabels[_index].gameObject.SetActive(true);
            nowNum++;
            if (nowCount <= nowNum)
            {
                nowNum = 0;
                nowCount = 0;
                NextObj.gameObject.SetActive(true);
                IsNow = false;
            }
        }

        void ShowNowScript(int _index, string _script, Fensanix.ANewGDR.AData _td)
        {
            scriptLabels[_index].text = _script;
            CallMessageUI.SetColor(_td, scriptLabels[_index]);
            scriptLabels[_index].gameObject.SetActive(true);
        }

        void ShowScript(int _index, float _delay, string _script, Fensanix.ANewGDR.AData _td)
        {
            StartCoroutine(
                CoroutineShowScipt(_index, _delay, _script, _td)
                );
        }

        /// <summary>
        /// Takes up to three leading lines as one chunk. A field equal to a single space acts as a
        /// chunk break. A break in first position is dropped by recursing on the rest.
        /// </summary>
        void SetScript(Fensanix.ANewGDR.AData _td,string[] _fields)
        {
            bool IsBlank = false;

            ArrayList temp = new ArrayList();

            for (int i = 0, max = Mathf.Min(_fields.Length, 3); i < max; i++)
            {
                if (_fields[i] != " ")
                {
                    temp.Add(_fields[i]);
                }
                else
                {
                    if (i == 0)
                    {
                        string[] tempSecond = new string[_fields.Length-1];
                        System.Array.Copy(_fields, 1, tempSecond, 0, tempSecond.Length);
                        SetScript(_td,tempSecond);
                        return;
                    }
                    // A break after at least one line ends the chunk here, and the lines after it
                    // become nextScript.
                    IsBlank = true;
                    break;
                }
            }
            // The chunk size chooses the slots: one line uses label 1, two lines use labels 3 and
            // 4, and three lines use labels 0–2, each delayed by another intervalScripts.
            if (temp.Count == 1)
            {
                ShowScript(1 , 0f, temp[0] as string, _td);
                nowScript[1] = temp[0] as string;
                nowNum = 1;
                nowCount = 2;
                IsNow = true;
            }
            else if (temp.Count == 2)
            {
                ShowScript(3 , 0f, temp[0] as string, _td);
                ShowScript(4 , intervalScripts, temp[1] as string, _td);
                nowScript[3] = temp[0] as string;
                nowScript[4] = temp[1] as string;
                nowNum = 3;
                nowCount = 5;
                IsNow = true;
            }
            else if (temp.Count == 3)
            {
                ShowScript(0 , 0f, temp[0] as string, _td);
                ShowScript(1 , intervalScripts, temp[1] as string, _td);
                ShowScript(2 , intervalScripts * 2f, temp[2] as string, _td);
                nowScript[0] = temp[0] as string;
                nowScript[1] = temp[1] as string;
                nowScript[2] = temp[2] as string;
                nowNum = 0;
                nowCount = 3;
                IsNow = true;
            }

            if (IsBlank == true)
            {
                // Skips the taken lines plus the break. For example, ["a","b"," ","c"] shows a and
                // b, then start = 3 leaves nextScript = ["c"].
                int start = temp.Count + 1;
                nextScript = new string[_fields.Length - start];
                System.Array.Copy(_fields, start, nextScript, 0, nextScript.Length);
            }
            else if (_fields.Length > 3)
            {
                nextScript = new string[_fields.Length - 3];
                System.Array.Copy(_fields, 3, nextScript, 0, nextScript.Length);
            }
            else
            {
                nextScript = null;
            }

        }

        int ScriptCount(string[] _fields)
        {
            ArrayList temp = new ArrayList();

            for (int i = 0, max = Mathf.Min(_fields.Length, 3); i < max; i++)
            {
                if (_fields[i] != " ")
                {
                    temp.Add(_fields[i]);
                }
            }

            return temp.Count;
        }

        /// <summary>
        /// Label 0 is briefly enabled and refreshed so NGUIText wraps with its font and width.
        /// Double quotes are removed, and each wrapped line becomes its own field. For example, two
        /// entries where the first wraps once give three fields.
        /// </summary>
        string[] ProcessStrArray(string[] _fields)
        {
            scriptLabels[0].gameObject.SetActive(true);
            scriptLabels[0].UpdateNGUIText();
            string resultStr = string.Empty;
            ArrayList resultList = new ArrayList();
            for (int i = 0; i < _fields.Length; i++)
            {
                NGUIText.WrapText(_fields[i].Replace("\"", string.Empty), out resultStr);
                resultList.Add(resultStr);
            }

            string buffStr = (string)resultList[0];
            for (int i = 1; i < resultList.Count; i++)
            {
                buffStr = buffStr + "\n" + (string)resultList[i];
            }
            scriptLabels[0].gameObject.SetActive(false);
            return buffStr.Split(new char[] { '\n' });
        }

        void SetScript(Fensanix.ANewGDR.AData _td)
        {
            InactivateScripts();
            IsLeft = true;

            // The description is split on Define.String.LineSep before wrapping, so a field
            // written as a lone space stays a chunk break.
            string[] fields = ProcessStrArray(StringTable.GetScenarioText(curId, 0, ScenarioSceneDataKey.desc, _td).Split(new string[] { Define.String.LineSep }, System.StringSplitOptions.None));
            Color descColor = GetDescColor(_td);
            SetScript(_td, fields);
        }

        void NextScript()
        {
            InactivateScripts();

            SetScript(curTD, nextScript);
        }

        void PlayVoice()
        {
            // Voice playback follows the effect-sound setting. Rows with an empty voice_path play
            // nothing.
            if (References.Inst.settingData.IsEffectSound == false)
            {
                return;
            }
            var path = curTD.GetValue(ScenarioSceneDataKey.voice_path);
            if (path == string.Empty)
            {
                return;
            }

            // The path is loaded as a Resources asset and played once, so it overlaps rather than
            // replaces a clip that is still sounding.
            var clip = (AudioClip)Resources.Load(path);
            GetComponent<AudioSource>().PlayOneShot(clip);
        }

        void Set()
        {
            PlayVoice();
            SetScript(curTD);
        }

        /// <summary>
        /// Advances one step: first the leftover chunk of the current row, then the next row by
        /// next_group_id.
        /// </summary>
        public void NextScenario()
        {
            if (blockTime > 0f)
            {
                return;
            }

            NextObj.gameObject.SetActive(false);
            if (nextScript != null)
            {
                NextScript();
                return;
            }

            int nextId = curTD.GetValueInt(ScenarioSceneDataKey.next_group_id);
            // next_group_id = 99999 ends the scenario
            if (nextId == 99999)
            {
                Time.timeScale = BaseAppLauncher.DefaultTimeScale;

                root.SetActive(false);
                // Introductionは非表示にしない
                if (!IsIntroduction)
                {
                    leftInfo.SetActive(false);
                }

                curTD = null;
                if (IsInGame)
                {
                    // IsNoNextActive and IsNextActiveNoTouch choose which call hands control back
                    // to the owning tutorial system after the box closes.
                    if(IsNoNextActive)
                        tutorialSystemInGame.SetTouchInActiveInGame();
                    else
                        tutorialSystemInGame.SetActive();
                }
                else
                {
                    if(IsNextActiveNoTouch)
                        tutorialSystem.NoTouchSetActive(1f);
                    else
                        tutorialSystem.SetActive();
                }
                return;
            }

            curTD = GameDataRepository.Inst.GetScenarioSceneTableData(nextId, 0);
            curId = nextId;
            // Set plays the new row's voice before laying out its text, just as in Start.
            Set();
        }

	    void Update()
        {
        }
    }
}
