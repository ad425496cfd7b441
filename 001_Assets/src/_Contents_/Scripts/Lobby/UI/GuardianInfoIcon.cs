/*
 * Shows or hides a notice marker on a guardian info icon. Init stores the icon type and asks the
 * Servant the check that matches it; None, or any type without a case, leaves the marker hidden.
 */
using UnityEngine;
using Torvaria;
namespace Torvaria
{
	public class GuardianInfoIcon : MonoBehaviour
	{
		public enum InfoIconType
		{
			None,
			Equip,
			Evolution,
			Promotion,
			Skill,
		}

		public UISprite				mNotice;
		public GameObject			mEffect;
		private Servant				mGuardian;
		private int					mIndex;
		private InfoIconType		mIconType;

		public void Init(InfoIconType _Icon, Servant _Guardian, int _Index)
		{
			mIndex		= _Index;
			mGuardian	= _Guardian;
			bool bNextOpen	= false;

			mIconType = _Icon;
			switch (_Icon)
			{
			case InfoIconType.Equip:
				// Each case asks the Servant whether that info view should show the notice; the
				// result only toggles mNotice.
				bNextOpen = _Guardian.IsInfoEquipView();
				break;
			case InfoIconType.Promotion:
				bNextOpen = _Guardian.IsInfoSlotView();
				break;
			case InfoIconType.Evolution:
				bNextOpen = _Guardian.IsInfoEvolutionView();
				break;
			case InfoIconType.Skill:
				bNextOpen = _Guardian.IsInfoSkillView();
				break;
			}
			mNotice.gameObject.SetActive(bNextOpen);
		}

		void Start () 
		{

		}

		/// <summary>
		/// Raises the click icon event.
		/// </summary>
		public void OnClickIcon()
		{


		}

	}
}
