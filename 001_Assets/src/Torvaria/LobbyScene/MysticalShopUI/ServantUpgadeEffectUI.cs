/*
 * Runs the animation content inside effect prefabs: the upgrade item fade-outs, star-grade
 * reveals, item-mix slots and gacha results. mNoSelect is a blocking collider. It is shown while a
 * star animation plays and hidden after mAnimtionTime. Item-mix setup hides it. The upgrade setup
 * shows it and does not hide it. Gacha card reveals enable the card's collider only after the
 * animation time.
 */
using static Fensanix.ANewGDR;
using Fensanix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;   

namespace Torvaria
{
    public class ServantUpgadeEffectUI : MonoBehaviour
    {
        /// <summary>
        /// Callback that SetUpgradeEffect runs 0.1 seconds after it starts the item animations.
        /// </summary>
        public delegate void DelegateRefresh();

        public SevantItemEffectSlot[] mItems;
        public GameObject[] mStars;

        public GameObject mItemGird;

        public ShopItemSlot mGachOne;
        public ShopItemSlot[] mGachTen;
        public GameObject[] mGachTenAnis;

        public GameObject mGachCardEffect;

        public float mAnimtionTime;

        public BoxCollider mNoSelect;

        public AudioClip mGachaAudio;
        public iTweenEx.SetHelperTarget mTargetSet;

        public void SetUpgradeEffect(ServantSlot[] _Slots, DelegateRefresh _Refresh)
        {
            mNoSelect.gameObject.SetActive(true);
            mNoSelect.center = new Vector3(150, -150, 1);
            int i = 0;
            foreach (ServantSlot slot in _Slots)
            {
                // The delay is (i-1, never below 0) × 0.05, so slots 0 and 1 start together, slot
                // 2 waits 0.05 s and slot 3 waits 0.1 s; mItems needs at least as many entries as
                // _Slots.
                mItems[i].Init(slot.GetTableDataPreloaded(), (i-1 < 0 ? 0 : i-1) * 0.05f);
                ++i;
            }
      
            StartCoroutine(SetDelegate(_Refresh));
        }

        IEnumerator SetDelegate(DelegateRefresh _Refresh)
        {
            yield return new WaitForSeconds(0.1f);
            _Refresh();
        }

        public void SetStarEffect(int _Grade)
        {
            mNoSelect.gameObject.SetActive(true);

            // _Grade is 0-based here. The star at _Grade is shown and the one before it hidden, so
            // only the newest star stays visible.
            mTargetSet.target = mStars[_Grade];

            if (_Grade != 0)
            {
                mStars[_Grade - 1].SetActive(false);
            }

            mStars[_Grade].SetActive(true);

            StartCoroutine(InActiveNoSelect());
        }

        public void SetItemMixEffect(int _Size, int[] _ItemLv)
        {
            mNoSelect.gameObject.SetActive(false);

            for (int i = 0; i < _Size; ++i)
            {
                // Each grid child's first child holds the ShopItemSlot; the grid needs _Size
                // children and _ItemLv needs _Size entries.
                mItemGird.transform.GetChild(i).GetChild(0).GetComponent<ShopItemSlot>().InitData(_ItemLv[i],0,false);
            }
        }

        IEnumerator InActiveNoSelect()
        {
            yield return new WaitForSeconds(mAnimtionTime);
            mNoSelect.gameObject.SetActive(false);
        }

        public void SetGachaOne(int _TableID, int _Count)
        {
            mGachOne.InitData(_TableID, _Count, true);


            StartCoroutine(SetCollier());
        }

        IEnumerator SetCollier()
        {
            // Waits a little past mAnimtionTime so the card is clickable only once its animation
            // ends, then adds the card effect and coin sound.
            yield return new WaitForSeconds(mAnimtionTime + 0.05f);
            mGachOne.gameObject.GetComponentInChildren<BoxCollider>().enabled = true;

            GameObject FX = Instantiate(mGachCardEffect, mGachOne.transform.position, new Quaternion()) as GameObject;
            References.ChangeLayersRecursively(FX.transform, "TransparentFX");

            ReferencesSound.Inst.Play(GUIACType.CoinGet);
        }

        public void SetGachaTen(ShopGachaUI.GachaItem[] _Items)
        {
            // mGachTen must have at least as many slots as _Items.
            for(int i = 0; i < _Items.Length; i++)
            {
                if (i < 5)
                {
                    mGachTen[i].InitData(_Items[i].nTableID, _Items[i].nCount, true);
                }
                else
                {
                    mGachTen[i].InitData(_Items[i].nTableID, _Items[i].nCount, true);
                }
            }
        }
    }
}
