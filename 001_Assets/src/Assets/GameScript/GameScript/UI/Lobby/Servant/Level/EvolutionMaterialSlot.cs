/*
 * Draws one evolution material icon in one of two layouts chosen by style. Style 0 shows a
 * material with a back, an icon, an alpha icon, a tint and grade stars; any other style shows a
 * piece layout with its own back sprites. The overload that takes a slot draws the same icon, then
 * sets the visible layout's back alpha from whether the slot is equipped.
 */
namespace Torvaria
{
    using UnityEngine;

    public class EvolutionMaterialSlot : MonoBehaviour
    {
        public GameObject mMaterialObject;
        public GameObject mPiceObject;

        public UISprite mMaterialBack;
        public UISprite mMaterial;
        public UISprite mMaterialAlpha;

        public UIGrid mStarGrid;
        public GameObject[] mStars;

        public UISprite mMaterialPiceBack;
        public UISprite mPiceBack;
        public UISprite mPice;
        public UISprite mPiceAlpha;

        /// <summary>
        /// The alpha goes on the back of whichever layout Init just made visible.
        /// </summary>
        public void Init(ServantSlot _Slot, DataInfoExtractor.EvolutionMaterialInfo _MaterialInfo)
        {
            Init(_MaterialInfo);

            if (_MaterialInfo.style == 0)
            {
                mMaterialBack.alpha = ServantTable.GetSlotIconAlpha(_Slot.IsEquiped());
            }
            else 
            {
                mMaterialPiceBack.alpha = ServantTable.GetSlotIconAlpha(_Slot.IsEquiped());            
            }
        }

        public void Init(DataInfoExtractor.EvolutionMaterialInfo _MaterialInfo)
        {
            // Both layouts are hidden first, so a reused slot shows only the chosen one.
            mMaterialObject.SetActive(false);
            mPiceObject.SetActive(false);

            if (_MaterialInfo.style == 0)
            {
                mMaterialObject.SetActive(true);

                mMaterialBack.spriteName = _MaterialInfo.GetBackName();
                mMaterial.spriteName = _MaterialInfo.GetIconName(false);
                mMaterialAlpha.spriteName = _MaterialInfo.GetIconName(true);
                mMaterial.color = _MaterialInfo.GetColor();

                // The star count must not exceed mStars.Length; a count of 2 with five stars
                // lights the first two.
                int count = _MaterialInfo.GetStarCount();

                for (int i = 0; i < count; i++)
                {
                    mStars[i].SetActive(true);
                }

                mStarGrid.Reposition();

                for (int i = count; i < mStars.Length; i++)
                {
                    mStars[i].SetActive(false);
                }

                mStarGrid.Reposition();
            }
            else 
            {
                mPiceObject.SetActive(true);

                mMaterialPiceBack.spriteName = _MaterialInfo.GetPiceBackName();
                mPiceBack.spriteName = _MaterialInfo.GetBackName();
                mPice.spriteName = _MaterialInfo.GetIconName(false);
                mPiceAlpha.spriteName = _MaterialInfo.GetIconName(true);
                mPice.color = _MaterialInfo.GetColor();            
            }
        }
    }

}
