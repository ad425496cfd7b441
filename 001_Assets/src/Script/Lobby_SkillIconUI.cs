/*
 * Sets up one skill-tree icon from a skill table row. A null row shows the closed, locked look and
 * returns false. A valid row shows the icon sprite named in the row's icon_path and returns true.
 * In both cases the selection marker and the level info are hidden. The SkillTreeData property
 * exposes the stored tree row as read-only.
 */
using UnityEngine;
//using ABDR.Cache;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;
//using Fensanix.ABDS;

namespace Torvaria
{
    public class SkillIconUI : MonoBehaviour
    {
        public GameObject closed;
        public UISprite icon;
        public GameObject levelInfo;
        public UILabel curLevel;
        public UILabel maxLevel;
        public GameObject select;

        TableData skillTreeData;

        public TableData SkillTreeData
        {
            get { return skillTreeData; }
        }

        //-------------------------------------------------------
        //스킬 트리 유아이 초기화 
        public bool InitWithSkillTableData(AData _skillTableData)
        {
            // The selection marker is cleared on every call, so a reused icon never keeps an old
            // selection.
            select.SetActive(false);

            if (_skillTableData == null)
            {
                closed.SetActive(true);
                icon.gameObject.SetActive(false);
                levelInfo.SetActive(false);
                return false;
            }

            icon.gameObject.SetActive(true);

            closed.SetActive(false);
            // Level labels stay hidden even for a valid skill.
            levelInfo.SetActive(false);
            curLevel.gameObject.SetActive(false);
            maxLevel.gameObject.SetActive(false);

            icon.spriteName = _skillTableData.GetValue(SkillTableKey.icon_path);

            return true;
        }
    }

}
