/*
 * A patch-time dialog that shows one of several fixed messages with either an OK button or a
 * Yes/No pair, and runs the callback registered for the button pressed. Callers register callbacks
 * through SetFuncYes, SetFuncNo and SetFuncOk before calling Show. Each button handler invokes its
 * callback once and then clears it. The class also loads its own key-to-text table from BaseTable
 * through SetLanguage and resolves '#'-marked references on lookup. The button captions and
 * messages, however, come from StringTable.Inst.GetPatchString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using UnityEngine;

namespace Torvaria
{
    public class PatchSystemMsgUI : ABDR
    {
        /// <summary>
        /// Selects the message that Show displays. TestTime prints the _size argument as raw text.
        /// </summary>
        public enum SystemType
        {
            PatchError,
            ApkVersionUp,
            DownloadSizeCheck,
            PatchVersionError,
            TestTime,
        }

        public GameObject window;
        public UILabel label;

        public GameObject yesOrNo;
        public GameObject ok;

        /// <summary>
        /// Each callback is paired with its argument array, and a pair is cleared after its button
        /// fires.
        /// </summary>
        public Fensanix.Util.BaseDelegateParams funcYes;
        public object[] funcYesParams;

        public Fensanix.Util.BaseDelegateParams funcNo;
        public object[] funcNoParams;

        public Fensanix.Util.BaseDelegateParams funcOK;
        public object[] funcOKParams;

        public UILabel okBtnLabel;
        public UILabel YesBtnLabel;
        public UILabel noBtnLabel;

        /// <summary>
        /// The code character repeated numCodes times forms the prefix that Get strips from keys.
        /// </summary>
        private static readonly char code = '$';
        private static readonly int numCodes = 2;

        private int indexStringTable = 0;
        [SerializeField]
        public StringTable.StringLanguage language = StringTable.StringLanguage.Korean;

        private string tableKey = string.Empty;
        private string codes = string.Empty;

        public TextAsset BaseTable;

        Dictionary<string, string> table = new Dictionary<string, string>();

        private string orgOKText = string.Empty;

        public override void OnVerify()
        {
        }

        public TableData GetStringTableData(object _id)
        {
            return GetData(indexStringTable, _id);
        }

        public System.Collections.Hashtable GetStringTableData()
        {

            return GetTable(indexStringTable);
        }

        /// <summary>
        /// The button captions are set once at wake, from StringTable rather than from this class's
        /// own table.
        /// </summary>
        void Awake()
        {
            SetLabel();
        }

        /// <summary>
        /// Must run before Get. It builds the prefix string, picks the column for the chosen
        /// language and refills table from BaseTable. A language other than the two handled leaves
        /// tableKey as it was.
        /// </summary>
        public void SetLanguage()
        {
            char[] _codes = new char[numCodes];
            for (int i = 0; i < numCodes; i++)
            {
                _codes[i] = code;
            }
            codes = new string(_codes);

            switch (language)
            {
                case StringTable.StringLanguage.Korean: tableKey = StringTableKey.text; break;
                case StringTable.StringLanguage.Englash: tableKey = StringTableKey.text_en; break;
            }

            table.Clear();
            LoadStringTable();
        }

        void LoadStringTable()
        {
            // LoadTable returns an index that GetStringTableData uses to reach the parsed rows.
            indexStringTable = LoadTable(BaseTable.text,true);

            foreach (System.Collections.DictionaryEntry item in GetStringTableData())
            {
                TableData _data = item.Value as TableData;

                string _key = _data.GetValue(StringTableKey.key);

                string _text = _data.GetValue(tableKey);

                // When the same key appears more than once, the first row wins.
                if (!table.ContainsKey(_key))
                {
                    table.Add(_key, _text);
                }
            }
        }


        /// <summary>
        /// Splits the text on '#'. Odd-numbered pieces are keys that are looked up again, and
        /// even-numbered pieces are kept literally. For example, "Hi #name# there" becomes "Hi " +
        /// table["name"] + " there". A key that is missing from table throws KeyNotFoundException.
        /// </summary>
        private string ConvertWildcards(string _id)
        {
            string[] tokens = table[_id].Split('#');
            string _str = tokens[0];
            for (int j = 1; j < tokens.Length; j++)
            {
                if (j % 2 > 0)
                {
                    _str += table[tokens[j]];
                }
                else
                {
                    _str += tokens[j];
                }
            }

            return _str;
        }

        public string Get(string _code)
        {
            // Removes every occurrence of the prefix, so "$$Yes" becomes the key "Yes". Escaped \n
            // sequences in the text then become real newlines.
            string _id = _code.Replace(codes, string.Empty);
            return ConvertWildcards(_id).Replace(@"\n", "\n");
        }

        private void SetLabel()
        {
            okBtnLabel.text = StringTable.Inst.GetPatchString("$$Confirm");
            YesBtnLabel.text = StringTable.Inst.GetPatchString("$$Yes");
            noBtnLabel.text = StringTable.Inst.GetPatchString("$$ApplicationQuit");
        }

        public void SetFuncYes(Fensanix.Util.BaseDelegateParams _func, params object[] _params)
        {
            funcYes = _func;
            funcYesParams = _params;
        }

        public void SetFuncNo(Fensanix.Util.BaseDelegateParams _func, params object[] _params)
        {
            funcNo = _func;
            funcNoParams = _params;
        }

        public void SetFuncOk(Fensanix.Util.BaseDelegateParams _func, params object[] _params)
        {
            funcOK = _func;
            funcOKParams = _params;
        }

        public void Show(SystemType _type, float _size, bool _ok)
        {
            window.SetActive(true);

            switch (_type)
            {
                case SystemType.PatchError:
                    label.text = StringTable.Inst.GetPatchString("$$DownLoadError");
                    break;
                case SystemType.DownloadSizeCheck:
                    // The size is shown with two decimals, so 12.345 is shown as "(12.35MB)".
                    // Group and decimal separators follow the current culture.
                    label.text = StringTable.Inst.GetPatchString("$$DownLoadConfirm") + "\n\n(" + _size.ToString("N2") + "MB)";
                    break;
                case SystemType.ApkVersionUp:
                    label.text = StringTable.Inst.GetPatchString("$$ChangeVersion");
                    break;
                case SystemType.PatchVersionError:
                    label.text = StringTable.Inst.GetPatchString("$$CurrentVersionHigher");
                    break;
                case SystemType.TestTime:
                    label.text = "Test time: " + _size;
                    break;
            }

            // Only one button group is visible at a time. OnNo reads whether ok is active to tell
            // which mode the dialog is in.
            if (_ok == true)
            {
                ok.SetActive(true);
                yesOrNo.SetActive(false);
            }
            else
            {
                yesOrNo.SetActive(true);
                ok.SetActive(false);
            }
        }

        public void OnYes()
        {
            // funcYes is called without a null check, so a Yes press needs SetFuncYes first. Both
            // the Yes and No callbacks are then cleared, so the Hide that follows, which routes
            // through OnNo, just closes the window.
            funcYes(funcYesParams);
            funcYes = null;
            funcYesParams = null;
            funcNo = null;
            funcNoParams = null;
            Hide();
        }

        public void OnNo()
        {
            // In OK mode, the No path, including Hide, behaves as the OK button.
            if (ok.activeSelf)
            {
                OnOK();
                return;
            }

            if (funcNo == null)
            {
                SetHide();
                return;
            }

            funcNo(funcNoParams);

            funcYes = null;
            funcYesParams = null;
            funcNo = null;
            funcNoParams = null;
            SetHide();
        }

        public void OnOK()
        {
            if (funcOK == null)
            {
                SetHide();
                return;
            }

            funcOK(funcOKParams);
            funcOK = null;
            funcOKParams = null;
            SetHide();
        }

        /// <summary>
        /// Hide goes through OnNo, so it fires any pending No or OK callback rather than only
        /// closing the window.
        /// </summary>
        public void Hide()
        {
            OnNo();
        }

        private void SetHide()
        {
            window.SetActive(false);
        }
    }
}
