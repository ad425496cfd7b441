/*
 * Result popup for an expedition. Show opens the window and switches on either the success or the
 * fail object. On success it also spawns the victory effect under mEndObj, plays a sound and fills
 * the reward slots. Rewards are the expedition's gold and drops, scaled by a multiplier chosen
 * from mTotalTimeInfo.
 */
using UnityEngine;
using Torvaria;
using Fensanix;

namespace Torvaria
{
    public class ExpeditionResultUI : BaseSceneUI
    {
        public GameObject mSuccess;
        public GameObject mFail;
        public UILabel mGold;
        public ShopItemSlot[] mItemSlots;
        public UILabel mSuccessLabel;
        public UILabel mFailLabel;

        public GameObject mEndObj;
        public GameObject mVictoryEffect;
       
        private void Start()
        {
            SetLabel();
        }

        public void Show(bool _IsSuccess, ExpeditionUI.ExpeditionData _ExpeditionData)
        {
            Show(null);

            mSuccess.SetActive(_IsSuccess);
            mFail.SetActive(!_IsSuccess);
                        
            if (_IsSuccess)
            {
                GameObject _Victory = Util.InstantiatePrefab(mVictoryEffect, mEndObj.transform);
                ReferencesSound.Inst.Play(GUIACType.snd_Star);

                // Moves the spawned effect and its children onto the FadeOutFX layer.
                References.ChangeLayersRecursively(_Victory.transform, "FadeOutFX");

                SetItem(_ExpeditionData);
            }            
        }

        private void SetItem(ExpeditionUI.ExpeditionData _ExpeditionData)
        {
            // mTotalTimeInfo 4 gives a multiplier of 3 and 10 gives 7; any other value keeps 1.
            // For example, 200 gold with 10 shows 1400, and a drop stack of 2 shows 14.
            int _Multi = 1;

            if (_ExpeditionData.mTotalTimeInfo == 4)
                _Multi = 3;
            else if (_ExpeditionData.mTotalTimeInfo == 10)
                _Multi = 7;

            Inventory.Item[] _Items = _ExpeditionData.GetDrop();

            mGold.text = (_ExpeditionData.GetGold() * _Multi).ToString();

            // Drops are read by slot index, so GetDrop must return at least as many items as there
            // are slots. A tableID of 0 or less hides that slot.
            for (int i = 0; i < mItemSlots.Length; ++i)
            {
                mItemSlots[i].gameObject.SetActive(true);

                if (_Items[i].tableID <= 0)
                {
                    mItemSlots[i].gameObject.SetActive(false);
                    continue;
                }

                mItemSlots[i].InitData(_Items[i].tableID, _Items[i].stackCount * _Multi, true);
            } 
        }

        protected override void OnShow(object _param)
        {

        }

        public void SetLabel()
        {
            mSuccessLabel.text = StringTable.Get("Tresure_Success");
            mFailLabel.text = StringTable.Get("Tresure_Faild");
        }

        #region UI Event

        public void OnClickOk()
        {
            Hide();
        }

        public override void Hide()
        {
            base.Hide();
        }

        #endregion
    }
}
