/*
 * Fills the loading screen's labels once, when the component wakes. Awake resolves each TextInfo
 * through GetText, which reads a patch string by id or, for a custom type, a skill or character
 * table text whose numeric id is parsed from stringID, and then strips removeText. Each
 * KeywordTextInfo splits one string table entry into fields and writes them to its labels in
 * order. When tip.show is set, LoadingImage.SetTip chooses the tip or story line.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

using Debug = UnityEngine.Debug;

namespace Torvaria
{
    /// <summary>
    /// ロード画面のテキスト
    /// </summary>
    public class LoadingCanvas : MonoBehaviour
    {
        /// <summary>
        /// Inspector entry for one label: stringID is a string table key, or a numeric table id
        /// when customType is not None.
        /// </summary>
        [System.Serializable]
        public class TextInfo
        {
            public UILabel label;
            public string removeText;
            public string stringID;
            public bool contentStr;

            public CustomStringType customType;
        }

        /// <summary>
        /// Inspector entry that maps the fields of one string table entry onto several labels by
        /// position.
        /// </summary>
        [System.Serializable]
        public class KeywordTextInfo
        {
            public UILabel[] label;
            public string stringID;
        }

        public enum CustomStringType
        {
            None,
            SkillName,
            SkillType,
            SkillDesc,
            CharacterName,
        }

        [System.Serializable]
        public class TipInfo
        {
            public bool show;
            public GameObject storyIcon;
            public GameObject tipIcon;
            public UILabel tip;
        }

        public TextInfo[] texts;
        public KeywordTextInfo[] keywordTextInfo;
        public TipInfo tip;

        /// <summary>
        /// Both lookups parse the id with int.Parse, so a non-numeric stringID throws a
        /// FormatException for any custom type.
        /// </summary>
        Fensanix.ANewGDR.AData GetSkillData(string _id)
        {
            return GameDataRepository.Inst.GetSkillTableData(int.Parse(_id));
        }

        Fensanix.ANewGDR.AData GetCharacterData(string _id)
        {
            return GameDataRepository.Inst.GetCharacterTableData(int.Parse(_id));
        }

        string GetText(TextInfo _ti)
        {
            string text = string.Empty;

            if (_ti.customType == CustomStringType.None)
            {
                if (_ti.contentStr)
                {
                    text = StringTable.Inst.GetPatchString(_ti.stringID);
                }
                else
                {
                    text = StringTable.Inst.GetPatchString(_ti.stringID);
                }
            }
            else
            {
                switch (_ti.customType)
                {
                    case CustomStringType.SkillName:
                        text = StringTable.GetSkillText(int.Parse(_ti.stringID), SkillTableKey.name, GetSkillData(_ti.stringID));
                        break;
                    case CustomStringType.SkillType:
                        text = StringTable.GetSkillText(int.Parse(_ti.stringID), SkillTableKey.effect_desc, GetSkillData(_ti.stringID));
                        break;
                    case CustomStringType.SkillDesc:
                        text = StringTable.GetSkillText(int.Parse(_ti.stringID), SkillTableKey.desc, GetSkillData(_ti.stringID));
                        break;
                    case CustomStringType.CharacterName:
                        text = StringTable.GetCharacterText(int.Parse(_ti.stringID), CharacterTableKey.character_name, GetCharacterData(_ti.stringID));
                        break;
                }
            }

            // An empty removeText leaves the looked-up text as it is; otherwise every occurrence
            // is removed, e.g. removeText "-" turns "A-B" into "AB".
            if (_ti.removeText != string.Empty)
            {
                text = text.Replace(_ti.removeText, string.Empty);
            }

            return text;
        }

        void Awake()
        {
            foreach (TextInfo ti in texts)
            {
                ti.label.text = GetText(ti);
            }

            foreach (KeywordTextInfo info in keywordTextInfo)
            {
                // Field i goes to label[i], so label must hold at least as many entries as the
                // string has fields; extra labels keep their text.
                string[] texts = StringTable.GetFields(StringTable.GetOrg(info.stringID));

                for (int i = 0; i < texts.Length; ++i)
                {
                    info.label[i].text = texts[i];
                }
            }

            if (tip.show)
            {
                LoadingImage.SetTip(tip.storyIcon, tip.tipIcon, tip.tip);
            }
        }
     }
}
