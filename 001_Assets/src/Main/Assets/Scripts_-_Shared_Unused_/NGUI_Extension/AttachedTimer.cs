/*
 * Countdown label that floats above a unit; when time runs out it shows 0 and activates each
 * object in setActive. OnInit sets a deadline on InfoAgent's clock, OnUpdate shows the remaining
 * time until the deadline passes, AddTime moves the deadline back, and the unit's death destroys
 * the label.
 */
using UnityEngine;
using Fensanix;
using static Fensanix.Util;


namespace Torvaria
{
	public class AttachedTimer : ABaseAttachedUI
	{
		public UILabel			nameText;
		public Object			[]setActive;
		GameObject				target;
		float					timer;
		float					offset				= 0f;
		/// <summary>
		/// Starts at float.MaxValue so the first update runs; once it reaches zero or below,
		/// updates stop, so expiry is handled only once.
		/// </summary>
		float					lastTime		= 3.4028234663852886e+38f;
		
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
			return 20.0f + offset;
		}

		protected override void OnInit(
			params object[]	_params)
		{
			var st			= _params[0] as Stat;
			var life		= (float)_params[1];
			var cl			= (Color)_params[2];
			// Params: Stat, lifetime in seconds, colour and an extra height offset added to the
			// base 20.
			var os			= (float)_params[3];
			
			st.eventOnDie	+= OnDie;
			
			nameText.text	= life.ToString();
			nameText.color	= cl;
			target			= st._GameObject;
			timer			= InfoAgent._Time + life;
			offset			= os;
		}

		void OnDie(
			params object[]	_params)
		{
			var st			= _params[0] as Stat;
			st.eventOnDie	-= OnDie;
			
			gameObject.SetActive(false);
			Object.Destroy(gameObject);
		}

		protected override void OnUpdate()
		{
			if (lastTime <= 0)
				return;

			float lifeTime		= lastTime		= timer - InfoAgent._Time;

			if (lifeTime <= 0)
			{
				nameText.text	= 0.ToString();

				if (setActive != null && setActive.Length > 0)
				{
					// Each entry must be a GameObject, or the cast in this foreach throws.
					foreach (GameObject _go in setActive)
						_go.SetActive(true);
				}
			}
			else
			{
				nameText.text	= lifeTime.ToString("0.00");
			}
		}

		public void AddTime(
			float	_add)
		{
			// Takes effect only while the countdown runs; after expiry OnUpdate no longer reads
			// timer.
			timer	+= _add;
		}
	}
}
