/*
 * Drives one guild skill row. Init fills in the name, effect text and level for a skill type, and
 * shows the level-up button only to the guild master. Level-up first checks that a next-level row
 * exists and that the skill is below the guild's level. It then opens the info popup with the next
 * level and the type's value as the one-based index. SetEffect spawns a prefab under the slot on
 * the UIFX layer.
 */
using UnityEngine;

namespace Torvaria
{
	public class MyGuildSkillSlot : MonoBehaviour 
	{
        public MyGuildSkillInfoUI mMyGuildSkillInfoUI;
        public UISprite mIcon;
        public UILabel mName;
        public UILabel mDesc;
        public UILabel mLevel;
        public UILabel mBtnLabel;
        public GameObject mBtnObj;
        public Transform mEffectTrans;
        public string mEffectPath;

        private GuildSkillType mType;

        public void Init(GuildSkillType _Type)
        {
            string _name = string.Empty;

            mType = _Type;

            // A type outside these three leaves the name empty.
            if(mType == GuildSkillType.Item)
            {
                _name = StringTable.Get("$$RewardItem");
            }
            else if(mType == GuildSkillType.Gold)
            {
                _name = StringTable.Get("$$RewardGold");
            }
            else if(mType == GuildSkillType.Exp)
            {
                _name = StringTable.Get("$$Exp");
            }


            mName.text = _name;
            mDesc.text = References._GamerData.myGuild.GetEffect(mType);
           
            // Type values start at 1, so type 1 reads element 0 of mSkills.
            int _level = References._GamerData.myGuild.mSkills[(int)mType - 1];

            mLevel.text = "Lv." + _level.ToString();

            mBtnObj.SetActive(References._GamerData.myGuild.IsMaster);
        }

        public void OnClickLevelUp()
        {
            int _level = References._GamerData.myGuild.mSkills[(int)mType - 1];

            // This uses the guild level table; a missing row for the next level means the skill is
            // already at maximum.
            Fensanix.ANewGDR.AData _levelTable = GameDataRepository.Inst.GetGuildLevelTableData(_level + 1);

            if(_levelTable == null)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildSkillMax"));

                return;
            }

            // A skill may not reach the guild's own level: with guild level 3, a skill at 3 is
            // refused, while one at 2 may rise to 3.
            if(_level >= References._GamerData.myGuild.mLevel)
            {
                References.Inst.sysMsgUI.Show(StringTable.Get("$$GuildSkillRunningFailed"));
                return;
            }


            mMyGuildSkillInfoUI.Show(_level + 1, (int)mType);

        }

        public void SetEffect()
        {
            GameObject _effect = Resources.Load<GameObject>(mEffectPath);

            GameObject _instantEffect = Fensanix.Util.InstantiatePrefab(_effect, mEffectTrans);

            // The layer is set recursively, so child objects of the effect are moved to UIFX as
            // well.
            References.ChangeLayersRecursively(_instantEffect.transform, "UIFX");
        }

	}
}
