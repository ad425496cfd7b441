/*
 * Configures a user icon. Init(bool) can show the guide but never hides it, Init(int) sets the
 * frame panel depth with the icon panel one below it, and Init(string) maps a name to a sprite
 * through References.GetIconName.
 */
using UnityEngine;

namespace Torvaria
{
    public class UserIcon : MonoBehaviour
    {
        public GameObject guide;
        public UISprite icon;
        public UIPanel framePanel;
        public UIPanel iconPanel;

        public void Init(bool _showGuide)
        {
            if (_showGuide)
            {
                guide.SetActive(true); 
            }
        }

        public void Init(int _depth)
        {
            framePanel.depth = _depth;
            // Depth 7 gives the frame 7 and the icon 6, so the frame draws above the icon.
            iconPanel.depth = _depth - 1; 
        }

        public void Init(string _sprite)
        {

            icon.spriteName = Torvaria.References.GetIconName(_sprite); 
        }
    }
}
