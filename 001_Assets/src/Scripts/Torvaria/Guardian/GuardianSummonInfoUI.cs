/*
 * Fills a guardian info popup with its icon, localized name and history text, a title chosen by
 * character type, and the class and regular skill icons. It also offers links to the gacha shop
 * and to the soul stone source list. Show stores the guardian before SetInfo, which reads
 * mGuardian for its text lookups.
 */
using static Fensanix.ANewGDR;
using UnityEngine;

namespace Torvaria
{
    public class GuardianSummonInfoUI : BaseSceneUI
    {
        public UISprite mIcon;
        public UILabel mName;
        public UILabel mDesc;

        public SkillIconSlot mClassSkill;
        public SkillIconSlot[] mSkills;
        public UILabel mTitle;

        Servant mGuardian;

        public void Show(Servant _Gauridan)
        {
            mGuardian = _Gauridan;
            SetInfo(_Gauridan);
            SetSkill(_Gauridan);
            base.Show(null);
        }

        public void SetInfo(Servant _Gauridan)
        {
            AData _Data = GameDataRepository.Inst.GetCharacterTableData(_Gauridan.tableID);

            mIcon.spriteName = _Data.GetValue(CharacterTableKey.character_icon);
            mName.text = StringTable.GetCharacterText(mGuardian.tableID, CharacterTableKey.character_name, _Data);
            mDesc.text = StringTable.GetCharacterText(mGuardian.tableID, CharacterTableKey.history_desc, _Data);

            // Character type 0 gets the hero title; every other type gets the guardian title.
            if (_Data.GetValueInt(CharacterTableKey.character_type) == 0)
            {
                mTitle.text = StringTable.Get("$$HeroSlot");
            }
            else
            {
                mTitle.text = StringTable.Get("$$MenuGuardian");
            }
        }

        public void SetSkill(Servant _Gauridan)
        {
            mClassSkill.Init(_Gauridan);
            // Each regular skill icon gets its slot index, from 0 up to mSkills.Length - 1.
            for (int i = 0; i < mSkills.Length; i++)
            {
                mSkills[i].InitNoGray(_Gauridan, i);
            }
        }

        public void OnClickShop()
        {
            LobbySceneLogic.Inst.topMenuUpperObject.HideUI();
            // The guardian-shop flag is set before the gacha shop opens.
            LobbySceneLogic.Inst.IsGuardianShop = true;
            LobbySceneLogic.Inst.shopUpperObject.mShopMainUI.Show(ShopMainUI.ShopType.eShopType_Gacha);
        }

        public void OnClickGetPath()
        {
            // Without a held stone item, the stone ID is looked up by guardian and the held count
            // shown as 0; either way the maximum is the stone count for the next grade (grade +
            // 1).
            Inventory.Item item = mGuardian.GetStoneInfo();

            if (item == null)
            {
                int itemId = References._GamerData.Inven.GetSoulStoneID(mGuardian.tableID);
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.Show(itemId, 0, CostTable.GetStoneMax(mGuardian.grade + 1));
            }
            else
            {
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.Show(item.tableID, item.stackCount, CostTable.GetStoneMax(mGuardian.grade + 1));
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
