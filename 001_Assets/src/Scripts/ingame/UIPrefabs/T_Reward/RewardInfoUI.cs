/*
 * Reward popup that fills a grid with slots cloned from a template, one for each non-null reward
 * entry. It sizes the frame and confirm button for either a plain layout or a taller layout with
 * three star-condition labels. Each Show overload sets the title, description and layout and then
 * opens the window; Hide destroys the spawned slots so the next Show starts with an empty grid.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
public class RewardInfoUI : BaseSceneUI 
{
    public UIGrid mGrid;
    public GameObject mReward;
    public UILabel mDesc;
    public UILabel mTitle;
    public UISprite mBox;
    public GameObject mOKBtn;
    public UILabel mOKBtnLabel;
    public GameObject mStarObj;
    public UILabel mStar1Desc;
    public UILabel mStar2Desc;
    public UILabel mStar3Desc;

    /// <summary>
    /// Set to true only by ShowNoramlAchieve and to false only by the description Show; the star
    /// overloads leave the previous value.
    /// </summary>
    private bool IsAchievementUI;
    /// <summary>
    /// Frame height and button y for the plain layout (334, -159); the star layout uses 420 and
    /// -240 to make room for the star labels.
    /// </summary>
    private int mBoxHeight = 334;
    private int mStarBoxHeight = 420;
    private float mBtnPosY = -159;
    private float mStarBtnPosY = -240;

    void Start()
    {
        SetLabel();
    }
    public void SetLabel()
    {
        mOKBtnLabel.text = StringTable.Get("$$Confirm");
    }

    /// <summary>
    /// localPosition returns a copy, so y is changed on a local value and written back.
    /// </summary>
    void SetBox(int _BoxHeight, float _BtnPosY)
    {
        Vector3 pos = mOKBtn.transform.localPosition;
        pos.y = _BtnPosY;
        mOKBtn.transform.localPosition = pos;
        mBox.height = _BoxHeight;
    }

    void AddRewardSlot(AttendUI.AttendRewardData _Data)
    {
        // Each slot is a clone of mReward parented under the grid and initialised with its data
        // before it is activated.
        GameObject slot = Fensanix.Util.InstantiatePrefab(mReward, mGrid.transform);

        slot.GetComponent<AttendRewardSlot>().Init(_Data);
        slot.SetActive(true);
    }

    void ClearIcon()
    {
        // Unity defers Destroy to the end of the frame, so the children stay in the grid until
        // then.
        foreach (Transform child in mGrid.transform)
        {
            Destroy(child.gameObject);
        }
    }
    public void Show(AttendUI.AttendRewardData[] _Datas, string _Desc)
    {
        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.MailSend);        
        SetReward(_Datas, false);
        mTitle.text = StringTable.Get("$$Reward");
        mDesc.text = _Desc;
        SetBox(mBoxHeight, mBtnPosY);
        IsAchievementUI = false;
        Show();
    }

    public void ShowNoramlAchieve(AttendUI.AttendRewardData[] _Datas)
    {
        LobbySceneLogic.Inst.PlayAudio(LobbyAudio.MailSend);        
        IsAchievementUI = true;
        SetReward(_Datas, false);
        mTitle.text = StringTable.Get("$$Reward");
        mDesc.text = StringTable.Get("$$AchievementReward");
        SetBox(mBoxHeight, mBtnPosY);
        Show();
    }


    /// <summary>
    /// _IsReward picks the layout. True plays the sound, hides the star labels and uses the plain
    /// box; false shows the perfect-clear star labels in the taller box. SetReward turns the star
    /// object on, and the next line sets its final state.
    /// </summary>
    public void Show(AttendUI.AttendRewardData[] _Datas, int _StarCount, int _MaxCount, bool _IsReward)
    {
        if (_IsReward)
        {
            LobbySceneLogic.Inst.PlayAudio(LobbyAudio.MailSend);            
        }
        SetReward(_Datas, true);
        mStarObj.SetActive(!_IsReward);
        mDesc.text = string.Empty;
        if (_IsReward)
        {
            mTitle.text = StringTable.Get("$$Reward");
            mDesc.text = StringTable.Get("$$GetRewardDesc");
            SetBox(mBoxHeight, mBtnPosY);
        }
        else 
        {
            mTitle.text = StringTable.Get("$$PerfactClearReward");
            mStar1Desc.text = StringTable.Get("$$1star");
            mStar2Desc.text = StringTable.Get("$$2star");
            mStar3Desc.text = StringTable.Get("$$3star");
            SetBox(mStarBoxHeight, mStarBtnPosY);
        }


        Show();
    }

    public void Show(AttendUI.AttendRewardData[] _Datas, int _StarCount, int _MaxCount)
    {

        SetReward(_Datas, true);
        mStarObj.SetActive(true);
        mDesc.text = string.Empty;
        mTitle.text = StringTable.Get("$$PerfactClearReward");
        // Hell-stage labels run from three stars down to one.
        mStar1Desc.text = StringTable.Get("$$HellStageStarCount3");
        mStar2Desc.text = StringTable.Get("$$HellStageStarCount2");
        mStar3Desc.text = StringTable.Get("$$HellStageStarCount1");
       
        SetBox(mStarBoxHeight, mStarBtnPosY);

        Show();
    }

    /// <summary>
    /// Null entries are skipped, and the grid is repositioned once after all slots are added.
    /// </summary>
    void SetReward(AttendUI.AttendRewardData[] _Datas, bool _IsActive)
    {
        mStarObj.SetActive(_IsActive);

        for (int i = 0; i < _Datas.Length; ++i)
        {
            if (_Datas[i] != null)
            {
                AddRewardSlot(_Datas[i]);
            }
        }
        mGrid.Reposition();
    }

    protected override void OnShow(object _param)
    {
        References.SetUIHide(References.UIBack.RewardGetUI, Hide);
    }
    /// <summary>
    /// Clears the slots before hiding so that a later Show does not add new slots on top of old
    /// ones.
    /// </summary>
    public override void Hide()
    {
        ClearIcon();
        References.SetUIStatue();
        window.SetActive(false);
    }

    public void OnClickOk()
    {
        if (IsAchievementUI)
        {
            LobbySceneLogic.Inst.CheckLobbyTutorial();
        }      
        Hide();
    }
}

}
