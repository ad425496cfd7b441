/*
 * Holds a purchasable resource's charge value, its use and buy counts, event numbers and a VIP
 * reset count, copied from server payment data. The reset count is set to 0 whenever its end time
 * is at or before the current time passed in.
 */
using UnityEngine;
using System.Collections.Generic;
using Torvaria.ServerDataScheme;

namespace Torvaria {
/// <summary>
/// 크리스탈과 골드를 같이 사용하기때문에 새로 만듬
/// </summary>
[System.Serializable]
public class PaymentInfo 
{
    public int mValue;              //결제시 충전되는 자원의 값

    public int mUseCount;           //가질수있는 최대 UseCount 값은 무료 기본수치
    public int mBuyCount;           //현재 내가 가지고잇는 량
    public int mResetCount;         //vip에 의해 기본 count를 증가시킬수 있다.

    public int mResetEndTime;       //가지고 있는 만료 기간
    public int mUseTime;
    public int mBuyTime;            //구매 시간

    public int mUseEventNo;
    public int mBuyEventNo;

    public List<int> mDoudleEvent;

    public PaymentInfo()
    {

    }

    public PaymentInfo(Payment _Payment)
    {
        SetPayment(_Payment);
    }

    public void SetPayment(Payment _Payment)
    {
        mValue = _Payment.count;

        // All three values take the same count from the payment.
        mUseCount = _Payment.count;
        mBuyCount = _Payment.count;
    }

    public void SetPayment(CrystalPayment _Payment)
    {        
        mValue = _Payment.count;        
        
        // The server's use count is stored negated, so an n_use.count of -3 becomes 3.
        mUseCount = _Payment.n_use.count * -1;
        mBuyCount = _Payment.n_buy.count;

        mUseEventNo = _Payment.n_use.event_no;
        mBuyEventNo = _Payment.n_buy.event_no;

        mDoudleEvent = _Payment.first;
    }

    //2배 이벤트를 받았냐?(아이디)
    public bool IsFrist(int _Id)
    {
        // True when no double-event ids are recorded, whether the list is null or empty.
        if (mDoudleEvent == null) return true;
        return mDoudleEvent.Count <= 0;
    }

    public void SetPayment(int _Value)
    {
        mValue = _Value;
    }

    public void SetResetCount(int _ResetCount,int _mResetEndTime,int _NowTime)
    {
        mResetCount = _ResetCount;                
        mResetEndTime = _mResetEndTime;
        // Expiry is inclusive: an end time of 1000 with now at 1000 gives a reset count of 0.
        if (mResetEndTime <= _NowTime)
            mResetCount = 0;
    }

    public void SetResetCount(Payment _Payment,int _NowTime)
    {
        mResetCount = _Payment.vip.v_count;
        mResetEndTime = _Payment.vip.e_time;
        if (mResetEndTime <= _NowTime)
            mResetCount = 0;
    }

    public void SetResetCount(int _NowTime)
    {
        // Re-checks only the stored end time against the given time; the count is left alone until
        // it expires.
        if (mResetEndTime <= _NowTime)
            mResetCount = 0;
    }

}

}
