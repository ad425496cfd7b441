/*
 * Holds the skill tree screen's settings and state: the icon prefab and its parent, the grid
 * spacing, the skill-point labels, the system message and detail panels, a hashtable of skills
 * with changed levels, the list of created icons, and the active skills that were equipped at the
 * start with their count.
 */
using UnityEngine;
using System.Collections;
//using ABDR.Cache;
//using ABDM;
using static Fensanix.ABDR;
using static Fensanix.ANewGDR;
//using Fensanix.ABDS;

namespace Torvaria
{
    public class SkillTreeUI : BaseSceneUI
    {
        public GameObject skillIconPrefab;

        public Transform parentUI;

        public float widthInterval;
        public float heightInterval;

        public UILabel skillPoint;
        public UILabel skillPointUsed;

        public SystemMsgUI sysMsgUI;

        public SkillInfoUI skillInfoUI;

        Hashtable skillsChangedLevel = new Hashtable();

        ArrayList icons = new ArrayList();

        ArrayList orgEquippedActiveSkills;
        int numOrgActiveSkills;
    } 
}
