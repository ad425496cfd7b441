using UnityEngine;

namespace Torvaria
{
	/// <summary>
	/// 스테이지의 만질 수 있는 물건. 플레이어가 누르면(OnClick) 신호를 보낸다.
	/// node 인 것은 자동 이동(NavigationSystem)의 목적지가 된다.
	/// </summary>
	public class TouchEffect : MonoBehaviour
	{
		public bool node = true;                // 자동 이동의 목적지가 되는지
		public FCHelperEX signalOnTouch;
		public bool once = true;

		protected bool touched;

		public bool IsNode()
		{
			return node && !touched;
		}

		public bool Touched
		{
			get { return touched; }
		}

		protected virtual void OnTouch()
		{
		}

		void OnClick()
		{
			Touch();
		}

		public void Touch()
		{
			if (touched && once)
			{
				return;
			}

			touched = true;
			OnTouch();

			if (signalOnTouch != null)
			{
				signalOnTouch.Call();
			}
		}
	}
}
