/*
 * Fills a panel that describes a VIP level. Init shows the perks of the given level and a crystal
 * total summed over levels 0 through that level. InitNext lists only the perks that improve at the
 * following level, or shows max-level messages once the level reaches VipTableKey.max_lv. Both
 * paths build the perk text by chaining GetDesc overloads, one call per table column, and each
 * call returns either an NGUI colour-coded line or an empty string. Both then put the layout in
 * its simple state through MoveView and pass the level to VipGoodsInfoUI, which keeps a reference
 * back to this view so its toggle can call MoveView again.
 */
using UnityEngine;

namespace Torvaria
{
    public class VipDescView : MonoBehaviour
    {
        /// <summary>
        /// Goods panel that both Init paths fill; it receives this view so its toggle can switch
        /// the layout here.
        /// </summary>
        public VipGoodsInfoUI mVipGoodsInfoUI;
        public UILabel mVipLevelTitle;
        public UILabel mDesc;
        public UILabel mVipExpTitle;
        public UIScrollView mView;
        /// <summary>
        /// SetInfoObj swaps mInfoObj and mNothingObj, so only one of them is active at a time.
        /// </summary>
        public GameObject mInfoObj;
        public GameObject mNothingObj;
        public GameObject mDescObj;
        /// <summary>
        /// mNothingDesc and mThanksDesc are only written in the max-level branch of InitNext.
        /// </summary>
        public UILabel mNothingDesc;
        public UILabel mThanksDesc;

        private float Oriy;
        /// <summary>
        /// Local y that MoveView gives mDescObj in the detailed layout; the simple layout uses 0.
        /// </summary>
        private float Downy = -100f;

        /// <summary>
        /// Shows the perks of _VipLevel itself, with the title taken straight from the number
        /// passed in.
        /// </summary>
        public void Init(int _VipLevel)
        {
            SetInfoObj(true);
            this.mVipLevelTitle.text = "VIP " + _VipLevel.ToString();
            
            Fensanix.ANewGDR.AData TD = GameDataRepository.Inst.GetVipTableData(_VipLevel);
            // A level with no table row uses the level 0 row for its perk text instead.
            if (TD == null)
                TD = GameDataRepository.Inst.GetVipTableData(0);
            this.mDesc.text = GetDesc(TD);

            // Sums buy_crystal over every level from 0 to _VipLevel inclusive and skips levels
            // with no row. For example, at level 2 with rows holding 0, 100 and 300, the label
            // shows 400.
            int sum = 0;
            for (int i = 0; i <= _VipLevel; i++)
            {
                Fensanix.ANewGDR.AData NexTD = GameDataRepository.Inst.GetVipTableData(i);
                if (NexTD == null)
                    continue;
                sum += NexTD.GetValueInt(VipTableKey.buy_crystal);
            }
            int Total = sum;
            // The total is drawn in blue ([409FFF]), and the colour switches back to white before
            // the localized suffix.
            this.mVipExpTitle.text = "[409FFF]" + Total + "[FFFFFF] " + StringTable.Get("CrystalBenefit");

            // Init always opens in the simple layout; VipGoodsInfoUI can flip it later through
            // OnClickDown.
            bool IsAllSimpleView = true;
            MoveView(IsAllSimpleView);
            mVipGoodsInfoUI.Init(_VipLevel, IsAllSimpleView, this, false);
        }

        /// <summary>
        /// Describes what the next level adds over _VipLevel. Below max_lv, the title shows
        /// _VipLevel + 1 and the text lists only the perks whose value rises. At or above max_lv,
        /// the info block is swapped for the max-level messages.
        /// </summary>
        public void InitNext(int _VipLevel)
        {
            Fensanix.ANewGDR.AData NexTD = GameDataRepository.Inst.GetVipTableData(_VipLevel + 1);
            if (_VipLevel < VipTableKey.max_lv)
            {
                SetInfoObj(true);
                Fensanix.ANewGDR.AData TD = GameDataRepository.Inst.GetVipTableData(_VipLevel);
                // As in Init, a missing current row falls back to the level 0 row, so the
                // comparison runs against level 0's perks.
                if (TD == null)
                    TD = GameDataRepository.Inst.GetVipTableData(0);
                this.mVipLevelTitle.text = "VIP " + (_VipLevel + 1).ToString();
                this.mDesc.text = StringTable.Get("PerVipBenefit") +"\n" + GetDesc(TD, NexTD);

                bool IsAllSimpleView = true;
                // In this mode the header shows a fixed localized string in place of the crystal
                // total.
                this.mVipExpTitle.text = StringTable.Get("ThisVipBenefit");

                MoveView(IsAllSimpleView);
                // The goods panel is filled for the next level, not the current one.
                mVipGoodsInfoUI.Init(_VipLevel + 1, IsAllSimpleView, this, true);
            }
            else
            {
                SetInfoObj(false);
                this.mVipLevelTitle.text = "VIP " + StringTable.Get("MaxCount");
                this.mNothingDesc.text = StringTable.Get("MaxVipInfoDesc");
                this.mThanksDesc.text = StringTable.Get("MaxVipThanks");
            }
        }

        /// <summary>
        /// Shows either the perk block or the 'nothing' block; the other one is hidden.
        /// </summary>
        void SetInfoObj(bool _IsActive)
        {
            this.mInfoObj.SetActive(_IsActive);
            this.mNothingObj.SetActive(!_IsActive);
        }

        /// <summary>
        /// Switches between two layouts. In the simple layout, mDescObj sits at y 0 and the scroll
        /// panel is clipped to a 416 by 195 region centred at the origin. Otherwise mDescObj drops
        /// to Downy (-100), and the clip shrinks to 416 by 94 with its centre raised by 53. NGUI
        /// baseClipRegion is (centre x, centre y, width, height).
        /// </summary>
        public void MoveView(bool _IsSimple)
        {
            if (_IsSimple)
            {
                Vector3 Pos = this.mDescObj.transform.localPosition;
                Pos.y = 0;
                this.mDescObj.transform.localPosition = Pos;
                this.mView.panel.baseClipRegion = new Vector4(0, 0, 416, 195);

            }
            else
            {
                Vector3 Pos = this.mDescObj.transform.localPosition;
                Pos.y = Downy;
                this.mDescObj.transform.localPosition = Pos;
                this.mView.panel.baseClipRegion = new Vector4(0, 53, 416, 94.0f);
            }
            // Re-aligns the scroll content to the clip region that was just changed.
            this.mView.ResetPosition();
        }
        /// <summary>
        /// Concatenates one line per perk column of the row. The overloads drop values that are
        /// zero or less, or false, so the result holds only the perks this level has and can be
        /// empty. Every call passes _IsLast as false, so every line, including the last one, ends
        /// with a newline.
        /// </summary>
        public string GetDesc(Fensanix.ANewGDR.AData _VipTd)
        {
            string DescStr = string.Empty;
            
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.gold_reset_count), StringTable.Get("$$GoldCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.ticket_reset_count), StringTable.Get("$$LeafCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.hard_reset_count), StringTable.Get("$$HardModeCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.skill_reset_count), StringTable.Get("$$SkillPointCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena_reset_count), StringTable.Get("$$PvPCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena2_reset_count), StringTable.Get("$$SuperiorPvPCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.store_reset_count), StringTable.Get("$$NormalShopRefresh"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.store_reset_count), StringTable.Get("$$SoulStoneCharge"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena_store_reset_count), StringTable.Get("$$PvPShopRefresh"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena2_store_reset_count), StringTable.Get("$$SuperiorPvPShopRefresh"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.guild_store_reset_count), StringTable.Get("$$GuildShopRefresh"), false);
            // crystal_bonus is read as a float, so it goes through the percentage overload.
            DescStr += GetDesc(_VipTd.GetValueSingle(VipTableKey.crystal_bonus), StringTable.Get("$$CrystalBonuce"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.skill_max), StringTable.Get("$$skill_max"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.hard_max), StringTable.Get("$$hard_max"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena_max), StringTable.Get("$$arena_max"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena2_max), StringTable.Get("$$arena2_max"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.task_max), StringTable.Get("$$task_max"), false);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.bonus_contents_reset), StringTable.Get("$$bonus_contents_reset"), false);
            // rare_store_open counts as open only when it equals exactly 1.
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.rare_store_open) == 1, StringTable.Get("$$RareShopOpen"), false);

            return DescStr;
        }

        /// <summary>
        /// Uses the same column order as the single-row version, but each line appears only when
        /// the next row beats the current one. The line then shows the next row's value in gold
        /// ([FFC843]). If no perk improves, the result is empty and only the header line stays in
        /// mDesc.
        /// </summary>
        public string GetDesc(Fensanix.ANewGDR.AData _VipTd, Fensanix.ANewGDR.AData _NextVipTd)
        {
            string DescStr = string.Empty;
            string NextStr = string.Empty;

            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.gold_reset_count), _NextVipTd.GetValueInt(VipTableKey.gold_reset_count), StringTable.Get("$$GoldCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.ticket_reset_count), _NextVipTd.GetValueInt(VipTableKey.ticket_reset_count), StringTable.Get("$$LeafCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.hard_reset_count), _NextVipTd.GetValueInt(VipTableKey.hard_reset_count), StringTable.Get("$$HardModeCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.skill_reset_count), _NextVipTd.GetValueInt(VipTableKey.skill_reset_count), StringTable.Get("$$SkillPointCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena_reset_count), _NextVipTd.GetValueInt(VipTableKey.arena_reset_count), StringTable.Get("$$PvPCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena2_reset_count), _NextVipTd.GetValueInt(VipTableKey.arena2_reset_count), StringTable.Get("$$SuperiorPvPCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.store_reset_count), _NextVipTd.GetValueInt(VipTableKey.store_reset_count), StringTable.Get("$$NormalShopRefresh"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.store_reset_count), _NextVipTd.GetValueInt(VipTableKey.store_reset_count), StringTable.Get("$$SoulStoneCharge"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena_store_reset_count), _NextVipTd.GetValueInt(VipTableKey.arena_store_reset_count), StringTable.Get("$$PvPShopRefresh"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena2_store_reset_count), _NextVipTd.GetValueInt(VipTableKey.arena2_store_reset_count), StringTable.Get("$$SuperiorPvPShopRefresh"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.guild_store_reset_count), _NextVipTd.GetValueInt(VipTableKey.guild_store_reset_count), StringTable.Get("$$GuildShopRefresh"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueSingle(VipTableKey.crystal_bonus), _NextVipTd.GetValueSingle(VipTableKey.crystal_bonus), StringTable.Get("$$CrystalBonuce"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.skill_max), _NextVipTd.GetValueInt(VipTableKey.skill_max), StringTable.Get("$$skill_max"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.hard_max), _NextVipTd.GetValueInt(VipTableKey.hard_max), StringTable.Get("$$hard_max"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena_max), _NextVipTd.GetValueInt(VipTableKey.arena_max), StringTable.Get("$$arena_max"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.arena2_max), _NextVipTd.GetValueInt(VipTableKey.arena2_max), StringTable.Get("$$arena2_max"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.task_max), _NextVipTd.GetValueInt(VipTableKey.task_max), StringTable.Get("$$task_max"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.bonus_contents_reset), _NextVipTd.GetValueInt(VipTableKey.bonus_contents_reset), StringTable.Get("$$bonus_contents_reset"), false, ref NextStr);
            DescStr += GetDesc(_VipTd.GetValueInt(VipTableKey.rare_store_open) == 1, _NextVipTd.GetValueInt(VipTableKey.rare_store_open) == 1, StringTable.Get("$$RareShopOpen"), false, ref NextStr);

            return DescStr;
        }

        /// <summary>
        /// Builds a white label, then the count in blue followed by the localized count suffix,
        /// then a newline unless _IsLast is true. A count of 0 or less gives an empty string; for
        /// example, 3 gives "[FFFFFF]label [409FFF]3" plus the suffix and a newline.
        /// </summary>
        public string GetDesc(int _Count, string _Desc, bool _IsLast)
        {
            string DescStr = string.Empty;
            string Next = string.Empty;

            if (_IsLast == false)
                Next = "\n";

            if (_Count > 0)
            {
                DescStr += "[FFFFFF]" + _Desc + " [409FFF]" + _Count.ToString() + StringTable.Get("NumCount") + Next;
            }

            return DescStr;
        }

        /// <summary>
        /// Treats _Count as a fraction and shows it as a percentage, so 0.15 is shown as 15%. A
        /// value of 0 or less gives an empty string.
        /// </summary>
        public string GetDesc(float _Count, string _Desc, bool _IsLast)
        {
            string DescStr = string.Empty;
            string Next = string.Empty;

            if (_IsLast == false)
                Next = "\n";

            float Temp = _Count * 100;

            if (_Count > 0)
            {
                DescStr += "[FFFFFF]" + _Desc + " [409FFF]" + Temp.ToString() + "%" + Next;
            }

            return DescStr;
        }

        /// <summary>
        /// Shows only the perk name, in white, and only when _Open is true; no value is shown.
        /// </summary>
        public string GetDesc(bool _Open, string _Desc, bool _IsLast)
        {
            string DescStr = string.Empty;
            string Next = string.Empty;

            if (_IsLast == false)
                Next = "\n";

            if (_Open == true)
            {
                DescStr += "[FFFFFF]" + _Desc + Next;
            }

            return DescStr;
        }

        /// <summary>
        /// Returns a line only when the next level's count is strictly greater, and shows that next
        /// count in gold. Equal or lower counts, including both being zero, give an empty string.
        /// For example, 2 then 3 gives a line with 3, while 3 then 3 gives nothing.
        /// </summary>
        public string GetDesc(int _Count, int _NextCount, string _Desc, bool _IsLast, ref string _NextDesc)
        {
            string DescStr = string.Empty;
            string Next = string.Empty;

            if (_IsLast == false)
                Next = "\n";

            if (_NextCount > _Count)
            {
                DescStr += "[FFFFFF]" + _Desc + " [FFC843]" + _NextCount.ToString() + StringTable.Get("NumCount") + Next;
            }

            return DescStr;
        }

        /// <summary>
        /// Returns a line only when the next fraction is strictly larger, and shows it times 100 as
        /// a percentage. For example, 0.1 then 0.2 shows 20%.
        /// </summary>
        public string GetDesc(float _Count, float _NextCount, string _Desc, bool _IsLast, ref string _NextDesc)
        {
            string DescStr = string.Empty;
            string Next = string.Empty;

            if (_IsLast == false)
                Next = "\n";
            float Temp = _Count * 100;
            float nextTemp = _NextCount * 100;
            if (_NextCount > _Count)
            {
                DescStr += "[FFFFFF]" + _Desc + " [FFC843]" + nextTemp.ToString() + "%" + Next;
            }

            return DescStr;
        }

        /// <summary>
        /// Lists only a perk that goes from closed to open. A perk that is open at both levels, or
        /// that closes, gives nothing.
        /// </summary>
        public string GetDesc(bool _Open, bool _NextOpen, string _Desc, bool _IsLast, ref string _NextDesc)
        {
            string DescStr = string.Empty;
            string Next = string.Empty;

            if (_IsLast == false)
                Next = "\n";

            if (_Open == false && _NextOpen == true)
            {
                DescStr += "[FFC843]" + _Desc + Next;
            }

            return DescStr;
        }
    }
}
