/*
 * Shows one consumed upgrade item and then fades and shrinks it away. Init sets icon and rarity
 * colour and starts the animation. After 1.1 seconds plus the given stagger, alpha drops by 0.2
 * and width and height by 20 every 0.1 seconds until the icon is invisible.
 */
using static Fensanix.ANewGDR;
using Fensanix;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Torvaria
{
    public class SevantItemEffectSlot : MonoBehaviour
    {
        public UISprite mItemImage;
        public UISprite mSlot;

        private Vector3 mFirstPos;
        public void Init(AData _td, float _Time)
        {
            mItemImage.spriteName = _td.GetValue(ItemTableKey.icon);

            int nGrade = _td.GetValueInt(ItemTableKey.rarity_type);

            // Rarity 0 leaves the slot sprite at its current colour.
            if (nGrade != 0)
            {
                Color c = ServantTable.GetRarityColor((ServantTable.RarityType)nGrade);
                mSlot.color = c; 
            }

            mFirstPos = this.gameObject.transform.localPosition;

            StartCoroutine(ItemAnimetion(_Time));
        }  

        IEnumerator ItemAnimetion(float _Time)
        {
            yield return new WaitForSeconds(1.1f + _Time);

            // Starting from alpha 1 this takes about five steps, about 0.5 seconds, shrinking each
            // sprite by about 100 pixels.
            while(mItemImage.alpha > 0)
            {
                mItemImage.alpha -= 0.2f;
                mSlot.alpha -= 0.2f;

                SetScale(ref mItemImage,20);
                SetScale(ref mSlot,20);
    
                yield return new WaitForSeconds(0.1f);
            }  

            // Both alphas are set to exactly zero after the stepwise fade.
            mItemImage.alpha = 0;
            mSlot.alpha = 0;
        }

        void SetScale(ref UISprite _Sprite, int _Scale)
        {
            _Sprite.width -= _Scale;
            _Sprite.height -= _Scale;
        }

        void Start()
        {

        }

        void Update()
        {

        }

        void OnDisable()
        {
        }
    }
}
