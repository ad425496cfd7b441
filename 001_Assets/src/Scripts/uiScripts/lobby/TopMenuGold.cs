/*
 * Gold-refill panel that lets the player choose how many refills to buy, up to the number left
 * today, and shows the summed crystal and gold cost. The count changes by tapping plus or minus,
 * holding them to repeat, or pressing a fill-to-max button. Every change is redrawn through
 * SetPanel from the refill cost table. Buying sends AddGold with the count; on success it applies
 * the payment, plays the gold effects and redraws the panel from a count of 1. Hide destroys the
 * spawned effects and resets the count.
 */
using UnityEngine;
using Torvaria;
using Torvaria.Msg;
using Fensanix;

public class TopMenuGoldUI : BaseSceneUI
{
    public UIPanel mPanel;
    public Transform effectParticleSystem;
    public Transform effectTarget;

    public UILabel mCashLabel;
    public UILabel mGoldLabel;
    public UILabel mEffectGoldLabel;    
    public GameObject mUseBtn;
    public UILabel mTodayCountLabel;
    public GameObject mEffectTrans;
    public GameObject mFrontEffect;
    public GameObject mBackEffect;
    public UILabel mPlusCount;
    public UIProgressBar mPlusProgress;
    private GameObject mFrontEffectObj = null;
    private GameObject mBackEffectObj = null;

    private int mCount = 1;
    private int[] value = null;
    /// <summary>
    /// Refills left today: the VIP limit for gold resets minus the resets already used.
    /// </summary>
    private int diff;
    private int mMaxCount;
    /// <summary>
    /// Direction of the held button, +1 or -1, read by Update and Stop.
    /// </summary>
    private int mPlus;
    private bool IsPress;
    private float mPressTime = 0;
    private int mGold = 0;
    private int mCrystal = 0;
    void Start()
    {
        mEffectGoldLabel.gameObject.SetActive(false);
        SetLabel();
        mCount = 1;
    }
    void Awake()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // For the first 0.5 s of a hold nothing changes. After that the timer is set to 0.6, which
        // keeps it above the threshold, so the count moves by one every frame until Stop reports a
        // limit. Held 0.52 s: count +1 and timer 0.6, then +1 again on the next frame.
        if (IsPress == true)
        {
            if (Stop() == false)
                return;

            mPressTime += UnityEngine.Time.deltaTime;

            if (mPressTime <= 0.5f)
            {
                return;
            }

            mCount += mPlus;

            SetPanel();

            mPressTime = 0.6f;  
        }
        
    }
    void SetLabel()
    {

    }
    public void OnClickShowPlusGold()
    {
        window.SetActive(true);
        SetPanel();
    }

    public void SetPanel()
    {
        mUseBtn.SetActive(true);

        References.SetUIHide(References.UIBack.GoldGetUI, Hide);

        diff = References._GamerData.mVip.mResetCount.mGold  - References._GamerData.mGold.mResetCount;

        mMaxCount = diff;
        // With no refills left the count is forced to 0, so the loop below sums nothing and both
        // cost labels show 0.
        if(mMaxCount <= 0)
        {
            mCount = 0;
        }
        int gold = 0;
        int crystal = 0;
        value = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.money, 
            References._GamerData.mGold.mResetCount);
        // Costs are summed row by row from the current reset count: with mResetCount 3 and mCount
        // 2, rows 3 and 4 are added. Index 0 is crystal and index 1 is gold.
        for(int i = 0; i < mCount; ++i)
        {
            int[] cost = RefillCostTable.GetRefillCostTableData(RefillCostTable.typeId.money, 
            References._GamerData.mGold.mResetCount + i);
            gold += cost[1];
            crystal += cost[0];
        }
        mGold = gold;
        mCrystal = crystal;

        mPlusProgress.value = (float)(mCount)/(float)mMaxCount;

        string count = mCount.ToString()+ "/" + mMaxCount.ToString();
        mPlusCount.text = count;

        mCashLabel.text = string.Format("{0:N0}", crystal);
        mGoldLabel.text = string.Format("{0:N0}", gold);

        if(diff <= 0)
             mUseBtn.SetActive(false);

        // The front effect is created once and kept until Hide destroys it.
        if(mFrontEffectObj == null)
        {
            mFrontEffectObj = Fensanix.Util.InstantiatePrefab(mFrontEffect, mEffectTrans.transform);
            References.ChangeLayersRecursively(mFrontEffectObj.transform, "FadeOutFX");
        }
    }
    
    public override void Hide()
    {
        References.SetUIStatue();
        mEffectGoldLabel.gameObject.SetActive(false);
        if(mFrontEffectObj != null)
        {
            Destroy(mFrontEffectObj);
        }
        if(mBackEffectObj != null)
        {
            Destroy(mBackEffectObj);
        }  
        mFrontEffectObj = null; 
        mBackEffectObj = null;
        mCount = 1;

        if(LobbySceneLogic.Inst.IsNewAchievement() == true)
        {
            References.Inst.IsNewQuest = true;
        }
        else
        {
            References.Inst.IsNewQuest = false;
        }
        base.Hide();
    }


    public void OnClickAddGold()
    {
        // The crystal check uses mCrystal from the last SetPanel, which is the total shown for the
        // current count.
        if(!LobbySceneLogic.Inst.CheckCrystal(mCrystal))
            return;

        NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Charge.AddGold(mCount), OnResponseChargeGold );
        
    }
    private void OnResponseChargeGold(ResultRequestServer _msg)
    {
        if(!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
            return;

        LitJson.JsonData data = _msg.data["user"];

        References._GamerData.SetPayment(_msg);

        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.Gold);
        if(mBackEffectObj == null)
        {
            mBackEffectObj = Fensanix.Util.InstantiatePrefab(mBackEffect, effectTarget.transform);
            References.ChangeLayersRecursively(mBackEffectObj.transform, "FadeOutFX"); 
        }

        // Shows mGold from the last SetPanel, the gold total for the count just bought.
        mEffectGoldLabel.text = string.Format("{0:N0}", mGold);

        mEffectGoldLabel.gameObject.SetActive(true);
        // Each tween on the label is rewound and re-enabled so the gain animation replays on every
        // purchase.
        foreach(UITweener ani in mEffectGoldLabel.gameObject.GetComponents<UITweener>())
        {
            ani.ResetToBeginning();
            ani.enabled = true;
        }

        References._GamerData.SetAchievement(_msg.data["user"]);   
        // The count goes back to 1 before the panel is redrawn.
        mCount = 1;
    
        OnClickShowPlusGold();

        LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSkillUI.RequsetUpgradeSkill();
        
    }

    /// <summary>
    /// Returns false at a limit: going up at mCount &gt;= mMaxCount, going down at mCount &lt;= 1.
    /// Minus therefore never lowers a count of 1 or less.
    /// </summary>
    private bool Stop()
    {
        if(mPlus >= 0)
        {
            if( mCount >= mMaxCount )
                return false;
        }
        else
        {
            if(mCount <= 1)
                return false;
        }

        return true;
    }

    public void OnCountFullBtn()
    {
        if(mCount >= mMaxCount )
            return;
        mCount = mMaxCount;
        SetPanel();
    }

    /// <summary>
    /// Pressing only sets the direction; the count changes in Update while the button is held, or
    /// on release.
    /// </summary>
    public void OnPressMinus()
    {
        IsPress = true;
        mPlus = -1;
    }
    public void OnPressPlus()
    {
        IsPress = true;
        mPlus = 1;
        
    }
    /// <summary>
    /// A release within 0.5 s counts as a tap: one step if Stop allows it, then a redraw. After a
    /// hold past 0.5 s the timer is at least 0.6, so no extra step is taken.
    /// </summary>
    public void OnRelesePlus()
    {
        IsPress = false;
        if(mPressTime < 0.5f)
        {
            if(Stop() == true)
            {
                mCount++;
            }
            SetPanel();
        }
        mPressTime = 0;

    }
    public void OnReleseMinus()
    {
        IsPress = false;
        if(mPressTime < 0.5f)
        {
            if(Stop() == true)   
            {   
                mCount--;
            }
            SetPanel();
        }
        mPressTime = 0;
    }
}
