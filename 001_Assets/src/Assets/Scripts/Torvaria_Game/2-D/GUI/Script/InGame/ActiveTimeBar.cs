/*
 * Draws an active-time gauge that follows a target: UpdateTime sets the gauge width to the back
 * width times the current time over the table's active_time (for example 100 * 1.5 / 3 = 50), and
 * Update places the bar above the collider top and shifts it down by the bar's scaled height.
 */
using UnityEngine;

namespace Torvaria
{
	public class ActiveTimeBar : MonoBehaviour
	{
		public UISprite back;
		public UISprite gauge;

		private GameObject target;

		public void Init (GameObject _go)
		{
			target = _go;
		}

		public void UpdateTime (float _curTime)
		{
			ActionAgent agent = ActionAgent.Get (target);
			Fensanix.ANewGDR.AData tData = agent.TableData;
			float maxTime = tData.GetValueSingle (CharacterTableKey.active_time);
			gauge.width = (int)(back.width * _curTime / maxTime);
		}

		void Update ()
		{
			if (!ActionAgent.IsActable (target)) {
				return;
			}

			UnityEngine.Vector3 offset = new UnityEngine.Vector3 (0, target.collider.bounds.extents.y * Define.Value.UIHPBarHeightScale, 0);
			UnityEngine.Vector3 pos = ABaseAttachedUI.GetTargetPos (target.transform.position + offset);
			pos.y -= back.height * back.transform.parent.localScale.y;
			transform.localPosition = pos;
		}
	}
}
