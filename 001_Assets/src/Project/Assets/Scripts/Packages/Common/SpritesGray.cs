/*
 * Grays out every listed sprite and disables the collider together, so a grayed group also stops
 * taking clicks; false restores both.
 */
using UnityEngine;

namespace Torvaria
{
    public class SpritesGray : MonoBehaviour
    {
        public UIReuseSprite[] Sprites;
        public Collider mCollider;

        public void SetGray( bool _IsGray)
        {
            mCollider.enabled = !_IsGray;
            for(int i =0; i<Sprites.Length;i++)
            {
                Sprites[i].GrayScale(_IsGray);
            }
        }
    }
}
