/*
 * Fills one slot in the guardian gear UI with either an evolution-material widget or a plain item
 * icon. The choice depends on whether the evolution-material lookup for the item id returns data.
 * The three-argument Init also sets the icon alpha and a status badge and label from the slot's
 * equip state and the given level. It keeps the slot so that a later click can hand this component
 * to the promotion gear panel. Select and Release toggle the highlight object.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class GuardianItemSlot : MonoBehaviour
    {
        public UISprite mIcon;
        public UISprite mEquipStatus;
        public UILabel mEquipStatusName;
        public EvolutionMaterialSlot mMaterialSlot;
        public GameObject mSelect;
        public ServantSlot mSlot;
        public GameObject mEquipEffect;

        Servant mGuardian;

        public void Init(ServantSlot _Slot, Servant _Guardian, int _Level)
        {
            mSlot = _Slot;

            mGuardian = _Guardian;
            // Hide the badge first. It is turned back on below only when a status other than None
            // applies, so a reused slot does not keep an old badge.
            mEquipStatus.gameObject.SetActive(false);

            DataInfoExtractor.EvolutionMaterialInfo info = DataInfoExtractor.GetEvolutionMaterialInfo(_Slot.tableIDPreloaded);
            bool bMaterial = false;
            if (info != null)
                bMaterial = true;
            else
                bMaterial = false;

            // Both mMaterialSlot and mIcon are optional, and each is shown only for its own case.
            // When both are assigned, exactly one of them is visible.
            if (mMaterialSlot != null)
            {
                mMaterialSlot.gameObject.SetActive(bMaterial);
                if (bMaterial)
                {
                    mMaterialSlot.Init(_Slot, info);
                }
            }

            if (mIcon != null)
            {
                mIcon.gameObject.SetActive(!bMaterial);
                if (!bMaterial)
                {
                    //~~~~~~~~~~~~~~~~~~~~~~
                    // Get Slot about icon
                    //~~~~~~~~~~~~~~~~~~~~~~
                    ANewGDR.AData data = _Slot.GetTableDataPreloaded();

                    mIcon.spriteName = data.GetValue(ItemTableKey.icon);
                    // Icon alpha depends only on whether the slot is equipped.
                    mIcon.alpha = ServantTable.GetSlotIconAlpha(_Slot.IsEquiped());
                }
            }

            // An equipped slot always shows the Equip status; otherwise the status comes from the
            // item's table id and _Level.
            ServantTable.SlotIconStatus status = _Slot.IsEquiped() ? ServantTable.SlotIconStatus.Equip : ServantTable.GetSlotIconStatus(_Slot.tableIDPreloaded, _Level);
            if (status != ServantTable.SlotIconStatus.None)
            {
                mEquipStatus.gameObject.SetActive(true);
                mEquipStatus.spriteName = ServantTable.GetSlotIconStatusImage(status);
                mEquipStatus.color = ServantTable.GetSlotIconStatusColor(status);
            }

            // The label is set even when the status is None, using whatever text that status maps
            // to.
            if (mEquipStatusName != null)
            {
                mEquipStatusName.text = ServantTable.GetSlotIconStatusLabel2(status);
            }
        }

        /// <summary>
        /// Item-id variant: it sets no status badge and no alpha, and it leaves mSlot as it was.
        /// </summary>
        public void Init(int _ItemId)
        {
            DataInfoExtractor.EvolutionMaterialInfo info = DataInfoExtractor.GetEvolutionMaterialInfo(_ItemId);
            bool bMaterial = false;
            if (info != null)
                bMaterial = true;
            else
                bMaterial = false;

            if (mMaterialSlot != null)
            {
                mMaterialSlot.gameObject.SetActive(bMaterial);
                if (bMaterial)
                {
                    mMaterialSlot.Init(info);
                }
            }

            if (mIcon != null)
            {
                mIcon.gameObject.SetActive(!bMaterial);
                if (!bMaterial)
                {
                    ANewGDR.AData data = GameDataRepository.Inst.GetItemTableData(_ItemId);
                    mIcon.spriteName = data.GetValue(ItemTableKey.icon);
                }
            }
        }

        public void SetSlotEffect()
        {
            // Each call adds one more effect instance under this slot; nothing here removes
            // earlier ones.
            GameObject effect = Util.InstantiatePrefab(mEquipEffect, base.transform);
            References.ChangeLayersRecursively(effect.transform, "Default");
        }

        public void Select()
        {
            mSelect.SetActive(true);
        }

        public void Release()
        {
            mSelect.SetActive(false);
        }

        /// <summary>
        /// Relies on mSlot, which Init(ServantSlot, ...) sets. Clicks on equipped slots do nothing.
        /// Otherwise the slot is highlighted and handed to the promotion gear panel for its detail
        /// view. Other slots' highlights are not cleared here.
        /// </summary>
        void OnClickEquip()
        {
            if (mSlot.IsEquiped())
            {
                return;
            }

            Select();

            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            //      Call Detail Info
            //~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianPromotionGearUI.Refresh(this);
        }
    }
}
