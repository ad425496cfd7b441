/*
 * Switches map path markers between discovered and undiscovered looks: PathUI forwards an index to
 * one PathSpriteInfoUI, which swaps the sprite name on its round marker and on each dot sprite
 * under dotParent.
 */
using UnityEngine;

namespace Torvaria
{
	public class PathSpriteInfoUI : MonoBehaviour
	{
		public UISprite round;
		public GameObject dotParent;

		UISprite[] dots;

		void Awake()
		{
			if( dots == null )
				dots = dotParent.GetComponentsInChildren<UISprite>(true);
		}

		public void SetDiscovered(bool _set)
		{
			if( round != null )
			{
				if( _set )
					round.spriteName = Define.SpriteName.Map_PathRoundOn;
				else
					round.spriteName = Define.SpriteName.Map_PathRoundOff;
			}
			
			string pathName = (_set) ? Define.SpriteName.Map_PathOn : Define.SpriteName.Map_PathOff;
			
			// The dots are collected here as well as in Awake, so a call arriving before Awake
			// still finds them; inactive children are included.
			if( dots == null )
				dots = dotParent.GetComponentsInChildren<UISprite>(true);
			
			foreach( UISprite s in dots )
			{
				s.spriteName = pathName;
			}
		}
	}

	public class PathUI : MonoBehaviour
	{
		public PathSpriteInfoUI[] ui;

		public void SetDiscovered(int _index, bool _set)
		{
			ui[_index].SetDiscovered(_set);
		}
	}
}
