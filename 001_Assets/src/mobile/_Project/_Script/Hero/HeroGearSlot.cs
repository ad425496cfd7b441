/*
 * Draws one hero gear slot. Equipped gear shows its item icon; an empty slot shows a placeholder
 * with a status badge for gear of the given type.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria.ServerDataScheme;
namespace Torvaria
{
    public class HeroGearSlot : MonoBehaviour
    {
        public GameObject mMainIcon;
        public UISprite mIcon;

        public UISprite mEquipStatus;
        public UILabel mEquipStatusName;


        private HeroGear mSlot;
        private Servant mGuardian;

        public void Init(HeroGear _Slot, Servant _Guardian, ItemTable.ItemType _Type)
        {
            mSlot = _Slot;
            mGuardian = _Guardian;
            mEquipStatus.gameObject.SetActive(true);


            // A slot counts as filled only when it exists and has a tableID above zero.
            if (_Slot != null && _Slot.tableID > 0)
            {
                mMainIcon.SetActive(false);
               mIcon.gameObject.SetActive(true);

                AData itemTD = _Slot.GetTableData();

                mEquipStatus.gameObject.SetActive(false);
                mEquipStatusName.text = string.Empty;
                mIcon.spriteName = itemTD.GetValue(ItemTableKey.icon);

            }
            else
            {
                mMainIcon.SetActive(true);
                mIcon.gameObject.SetActive(false);
                // Equip status takes precedence: it shows when the inventory holds that type.
                // Otherwise Craft shows when IsHeroGearMaking reports it. With neither, the badge
                // is hidden and the None label is set.
                if (References._GamerData.Inven.TypeInInven(_Type))
                {
                    mEquipStatus.spriteName = ServantTable.GetSlotIconStatusImage(ServantTable.SlotIconStatus.Equip);
                    mEquipStatusName.text = ServantTable.GetSlotIconStatusLabel2(ServantTable.SlotIconStatus.Equip);
                }
                else if (References._GamerData.Inven.IsHeroGearMaking(_Type))
                {
                    mEquipStatus.spriteName = ServantTable.GetSlotIconStatusImage(ServantTable.SlotIconStatus.Craft);
                    mEquipStatusName.text = ServantTable.GetSlotIconStatusLabel2(ServantTable.SlotIconStatus.Craft);
                }
                else
                {
                    mEquipStatus.gameObject.SetActive(false);
                    mEquipStatusName.text = ServantTable.GetSlotIconStatusLabel2(ServantTable.SlotIconStatus.None);
                }

            }
        }
    }
}
