/*
 * Draws one gear in an item slot: icon, name, description, level, grade stars, the info marker,
 * and for super gear a different frame. Init stores the gear, the guardian and the slot index and
 * redraws; Refresh repeats the last Init from those fields, with IsSuperGear choosing the
 * overload. Effect objects are spawned under the icon and removed by DestoryEffect. Clicking marks
 * the slot selected and passes it to the guardian equip UI or the hero gear UI on the lobby's
 * servant screen.
 */
namespace Torvaria
{
    using Torvaria.ServerDataScheme;
    //using Torvaria.Vo;
    //using Torvaria.ContentHolder;
    //using GDConst;
    using UnityEngine;
    //using CDT;
    //using CDT.Ad;
    using Fensanix;
    using static Fensanix.ANewGDR;

    public class EquipItemSlot : MonoBehaviour
    {
        public UISprite mIcon;
        public UILabel mLv;
        public UILabel mName;
        public UILabel mDesc;

        public UIGrid mStarGrid;
        public GameObject[] mStars;

        public UISprite mFrame;

        public GameObject mInfoView;
        public GameObject mSelect;

        public UILabel mMaxLabel;

        Servant mGuardian;

        public ServantGear mServantGear;
        public ServantSuperGear mServantSuperGear;

        public bool IsSuperGear;
        public int mPostion;

        public GameObject mLevelEffect;
        public GameObject mLimitBreakEffect;

        GameObject mLevelEffectObj;
        GameObject mLimitBreakEffectObj;

        /// 칸 번호는 장비 위치에서 (position - 1: GuardianEquipUI 와 같은 0 부터의 칸)
        public void Init(ServantGear _ServantGear, Servant _Servant)
        {
            Init(_ServantGear, _Servant, _ServantGear.position - 1);
        }

        /// <summary>
        /// Same position-to-index rule for super gear.
        /// </summary>
        public void Init(ServantSuperGear _ServantSuperGear, Servant _Servant)
        {
            Init(_ServantSuperGear, _Servant, _ServantSuperGear.position - 1);
        }

        /// <summary>
        /// Levelled-gear draw. The name and description come from the gear's tableID, and the icon
        /// comes from the guardian's table data for the gear's position.
        /// </summary>
        public void Init(ServantGear _ServantGear, Servant _Servant, int _Postion)
        {
            mPostion = _Postion;

            mServantGear = _ServantGear;
            mGuardian = _Servant;

            mLv.text = "Lv." + mServantGear.level;

            // mMaxLabel may be unassigned; when it is set, it shows only at max level.
            if (mMaxLabel != null)
            {
                mMaxLabel.text = StringTable.Get("$$MaxLevel");
                mMaxLabel.gameObject.SetActive(_ServantGear.IsMaxLevel());
            }

            AData gearData = GameDataRepository.Inst.GetItemTableData(_ServantGear.tableID);
            string name = StringTable.GetItemText(_ServantGear.tableID, ItemTableKey.name_str, gearData);
            string desc = StringTable.GetItemText(_ServantGear.tableID, ItemTableKey.desc_str, gearData);

            mName.text = name;
            mDesc.text = desc;
            mIcon.spriteName = _Servant.GetGearItemTableData(_ServantGear.position).GetValue(ItemTableKey.icon);

            // The first grade stars are turned on and the rest off, so grade 3 with five stars
            // lights indices 0 to 2. Grade must not exceed mStars.Length.
            for (int i = 0; i < mServantGear.grade; i++)
            {
                mStars[i].SetActive(true);
            }

            mStarGrid.Reposition();

            for (int i = mServantGear.grade; i < mStars.Length; i++)
            {
                mStars[i].SetActive(false);
            }

            mStarGrid.Reposition();

            IsSuperGear = false;

            SetInfoView(_ServantGear);
        }

        /// <summary>
        /// Super-gear draw: blank level text, max label hidden and the frame set to "goldbox".
        /// </summary>
        public void Init(ServantSuperGear _ServantSuperGear, Servant _Servant, int _Postion)
        {
            mPostion = _Postion;

            mServantSuperGear = _ServantSuperGear;
            mGuardian = _Servant;

            mLv.text = string.Empty;

            AData gearData = GameDataRepository.Inst.GetItemTableData(_ServantSuperGear.tableID);
            string name = StringTable.GetItemText(_ServantSuperGear.tableID, ItemTableKey.name_str, gearData);
            string desc = StringTable.GetItemText(_ServantSuperGear.tableID, ItemTableKey.desc_str, gearData);

            if (mMaxLabel != null)
            {
                mMaxLabel.gameObject.SetActive(false);
            }

            mName.text = name;
            mDesc.text = desc;
            mIcon.spriteName = _Servant.GetGearItemTableData(_ServantSuperGear.position).GetValue(ItemTableKey.icon);

            for (int i = 0; i < mServantSuperGear.grade; i++)
            {
                mStars[i].SetActive(true);
            }

            for (int i = mServantSuperGear.grade; i < mStars.Length; i++)
            {
                mStars[i].SetActive(false);
            }

            mStarGrid.Reposition();

            IsSuperGear = true;

            mFrame.spriteName = "goldbox";

            SetInfoView(_ServantSuperGear);
        }

        /// <summary>
        /// Redraws from the stored gear, guardian and index, so it needs an earlier Init.
        /// </summary>
        public void Refresh()
        {
            if (IsSuperGear)
            {
                Init(mServantSuperGear, mGuardian, mPostion);
            }
            else 
            {
                Init(mServantGear, mGuardian, mPostion);
            }
        }

        /// <summary>
        /// Spawns the level effect under the icon and moves it and its children to the "UIFX"
        /// layer. The reference is kept for DestoryEffect.
        /// </summary>
        public void SetGearEffect() 
        {
            mLevelEffectObj = Util.InstantiatePrefab(mLevelEffect, mIcon.transform);
            References.ChangeLayersRecursively(mLevelEffectObj.transform, "UIFX");
        }

        public void SetGearLimitBreakEffect() 
        {
            mLimitBreakEffectObj = Util.InstantiatePrefab(mLimitBreakEffect, mIcon.transform);
            References.ChangeLayersRecursively(mLimitBreakEffectObj.transform, "UIFX");
        }

        /// <summary>
        /// Destroys whichever effects exist and clears both references; an effect that was never
        /// spawned is skipped.
        /// </summary>
        public void DestoryEffect()
        {
            if (mLevelEffectObj != null)
            {
                UnityEngine.GameObject.Destroy(mLevelEffectObj);
            }

            if (mLimitBreakEffectObj != null)
            {
                UnityEngine.GameObject.Destroy(mLimitBreakEffectObj);
            }

            mLevelEffectObj = null;
            mLimitBreakEffectObj = null;
        }

        public void SetInfoView(bool _IsInfoView)
        {
            mInfoView.SetActive(_IsInfoView);
        }

        /// <summary>
        /// For levelled gear the marker depends on the guardian's level, so it needs mGuardian,
        /// which Init assigns before calling it.
        /// </summary>
        public void SetInfoView(ServantGear _ServantGear)
        {
            mInfoView.SetActive(_ServantGear.IsInfoView(mGuardian.level));
        }

        public void SetInfoView(ServantSuperGear _ServantSuperGear)
        {
            mInfoView.SetActive(_ServantSuperGear.IsInfoView());
        }

        /// <summary>
        /// Highlights this slot and hands it to the guardian equip UI, which refreshes from it.
        /// </summary>
        public void OnClickItem()
        {
            Select();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianEquipUI.Refresh(this);
        }

        public void OnClickHeroItem()
        {
            Select();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianHeroGearUI.Refresh(this);
        }

        /// <summary>
        /// Select and Release only toggle the highlight object.
        /// </summary>
        public void Select()
        {
            mSelect.SetActive(true);
        }

        public void Release()
        {
            mSelect.SetActive(false);
        }
    }
}
