/*
 * Shows the player's VIP level and progress, and lets the player page through the benefits of each
 * level from the VIP table. OnShow fills in the player's own block, then opens the page at the
 * level after the current one. The arrow handlers move that page one level at a time and redraw it
 * with SetPage. SetPage builds the benefit text from the table row and hides the arrow at either
 * end. SetMyVipInfo is public so it can refresh the player's block without reopening the screen.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.ANewGDR;

namespace Torvaria {
//VIP 정보.. 내 VIP 레벨/경험치와 레벨별 혜택(Vip 테이블)을 한 레벨씩 넘겨 본다.
public class VipInfoUI : BaseSceneUI {

    public UILabel mMyVipLv;            //내 VIP 레벨
    public UILabel mMyVipExp;           //경험치 (현재/다음 레벨까지)
    public UIProgressBar mMyVipExpBar;
    public UILabel mNextDesc;           //다음 레벨까지 필요한 크리스탈

    public UILabel mPageLv;             //보고 있는 레벨
    public UILabel mPageDesc;           //보고 있는 레벨의 혜택
    public GameObject mLeftBtn;
    public GameObject mRightBtn;

    /// <summary>
    /// This stays within 1..VipTableKey.max_lv, kept there by the clamp in OnShow and the bounds
    /// checks in the arrow handlers.
    /// </summary>
    private int mPageVipLv = 1;

    public void Show()
    {
        Show(null);
    }

    protected override void OnShow(object _param)
    {
        LobbySceneLogic.Inst.topMenuUpperObject.ShowUI(true, Hide);
        SetMyVipInfo();

        // For example, at level 3 the page opens on 4. At max_lv, the +1 is clamped back down to
        // max_lv.
        mPageVipLv = Mathf.Clamp(References._GamerData.mVip.mLv + 1, 1, VipTableKey.max_lv);
        SetPage();
    }

    //내 VIP 정보 (크리스탈 구매 뒤에도 불린다)
    public void SetMyVipInfo()
    {
        if (References._GamerData == null || References._GamerData.mVip == null)
        {
            return;
        }

        var vip = References._GamerData.mVip;
        // A next of zero or less is treated as maxed out: the label reads MAX, the bar is full and
        // no next-level text is shown.
        int next = vip.GetNextCount();

        if (mMyVipLv != null)
        {
            mMyVipLv.text = "VIP " + vip.mLv.ToString();
        }
        if (mMyVipExp != null)
        {
            mMyVipExp.text = (next > 0) ? (vip.mExp.ToString() + "/" + next.ToString()) : "MAX";
        }
        if (mMyVipExpBar != null)
        {
            // The float cast avoids integer division. For example, 30 exp out of 120 gives 0.25,
            // and exp above next is clamped to a full bar.
            mMyVipExpBar.value = (next > 0) ? Mathf.Clamp01((float)vip.mExp / next) : 1f;
        }
        if (mNextDesc != null)
        {
            if (next > 0 && vip.mLv < VipTableKey.max_lv)
            {
                // The format receives the amount still needed, never below zero, and the next
                // level number. For example, exp 30, next 120 and level 3 give 90 and 4.
                mNextDesc.text = string.Format(StringTable.Get("$$VipNextDesc"), Mathf.Max(0, next - vip.mExp), vip.mLv + 1);
            }
            else
            {
                mNextDesc.text = string.Empty;
            }
        }
    }

    void SetPage()
    {
        AData td = GameDataRepository.Inst.GetVipTableData(mPageVipLv);

        if (mPageLv != null)
        {
            mPageLv.text = "VIP " + mPageVipLv.ToString();
        }
        if (mPageDesc != null)
        {
            // A level with no table row shows an empty description.
            mPageDesc.text = (td != null) ? GetDesc(td) : string.Empty;
        }
        if (mLeftBtn != null)
        {
            mLeftBtn.SetActive(mPageVipLv > 1);
        }
        if (mRightBtn != null)
        {
            mRightBtn.SetActive(mPageVipLv < VipTableKey.max_lv);
        }
    }

    //레벨 혜택 설명
    string GetDesc(AData _Td)
    {
        // Numeric benefits are listed in this fixed order, each only when its value is above zero.
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        AddDesc(sb, "$$VipCrystalBonus", _Td.GetValueSingle(VipTableKey.crystal_bonus));
        AddDesc(sb, "$$VipGoldReset", _Td.GetValueInt(VipTableKey.gold_reset_count));
        AddDesc(sb, "$$VipTicketReset", _Td.GetValueInt(VipTableKey.ticket_reset_count));
        AddDesc(sb, "$$VipHardReset", _Td.GetValueInt(VipTableKey.hard_reset_count));
        AddDesc(sb, "$$VipSkillReset", _Td.GetValueInt(VipTableKey.skill_reset_count));
        AddDesc(sb, "$$VipArenaReset", _Td.GetValueInt(VipTableKey.arena_reset_count));
        AddDesc(sb, "$$VipStoreReset", _Td.GetValueInt(VipTableKey.store_reset_count));
        // The rare store line is added only when its flag is exactly 1. TrimEnd removes the
        // newline left after the last line.
        if (_Td.GetValueInt(VipTableKey.rare_store_open) == 1)
        {
            sb.AppendLine(StringTable.Get("$$VipRareStore"));
        }
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Int values widen to float here, so one helper serves every benefit. Values of zero or below
    /// add no line.
    /// </summary>
    static void AddDesc(System.Text.StringBuilder _Sb, string _Key, float _Value)
    {
        if (_Value > 0)
        {
            _Sb.AppendLine(StringTable.Get(_Key) + " " + _Value.ToString());
        }
    }

    public void OnClickLeftVip()
    {
        // This guard matches the hidden left arrow: at level 1 a click plays no sound and leaves
        // the page where it is.
        if (mPageVipLv <= 1)
        {
            return;
        }

        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
        mPageVipLv--;
        SetPage();
    }

    public void OnClickRightVip()
    {
        // At max_lv the click is ignored before the sound or the page changes.
        if (mPageVipLv >= VipTableKey.max_lv)
        {
            return;
        }

        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.UITab);
        mPageVipLv++;
        SetPage();
    }
}

}
