/*
 * Event panel whose start, show and hide add nothing beyond BaseSceneUI's own Hide.
 */
using UnityEngine;

namespace Torvaria
{
	public class MonthEvent : BaseSceneUI
	{
		public GameObject mNewObj;

		void Start()
		{
			SetLabel();
		}

		void SetLabel()
		{
		}

		protected override void OnShow (object _param)
		{
		}

		public override void Hide ()
		{
			base.Hide ();
		}
	}
}
