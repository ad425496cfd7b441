/*
 * Label that floats above a unit's object with a given name and colour. It sits at the target's
 * height scaled by Define.Value.UIHPBarHeightScale, plus a fixed offset of 20.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.Util;


namespace Torvaria
{
	public class AttachedName : ABaseAttachedUI
	{
		public UILabel			nameText;
		GameObject				target;

		
		protected override GameObject GetTarget()
		{
			return target;
		}
		protected override Vector3 GetOffset()
		{
			float height	= GetTargetHeight(target);
			
			return new Vector3(0, height * Define.Value.UIHPBarHeightScale, 0);
		}
		protected override float GetHeightOffset()
		{
			return 20.0f;
		}
		
		protected override void OnInit(
			params object[]	_params)
		{
			// Params: Stat, text, colour and a flag; only with the flag set does the label remove
			// itself when the unit dies.
			var st				= _params[0] as Stat;
			var s				= _params[1] as string;
			var cl				= (Color)_params[2];
			var removeByCaptain	= (bool)_params[3];

			if (removeByCaptain == true)
				st.eventOnDie	+= OnDie;
			
			nameText.text		= s;
			nameText.color		= cl;
			
			target				= st._GameObject;
		}

		void OnDie(
			params object[]	_params)
		{
			// Unity's null test is also true for a destroyed object, so a death event arriving
			// after destruction is ignored.
			if (gameObject == null)
				return;

			var st				= _params[0] as Stat;
			st.eventOnDie		-= OnDie;

			gameObject.SetActive(false);
			Object.Destroy(gameObject);
		}
	}
}
