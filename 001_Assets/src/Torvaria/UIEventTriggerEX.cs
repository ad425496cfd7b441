/*
 * On each click of this collider, sets every listed target to its configured active state and
 * flips every listed helper's enabled flag. Helpers therefore alternate between clicks, while the
 * targets end in a fixed state.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace Torvaria
{
	using iTween = iTweenEx;
	[RequireComponent(typeof(BoxCollider))]
	public class UIEventTriggerEX : MonoBehaviour
	{
		
		[System.Serializable]
		public class SetActiveInfo
		{
			public GameObject target;
			public bool active;
		}

		void Awake()
		{
			UIEventTrigger trigger = gameObject.AddComponent<UIEventTrigger>();
			trigger.onClick.Add(new EventDelegate(Call));
		}

		void Call()
		{
			foreach (SetActiveInfo info in activationInfos)
			{
				info.target.SetActive(info.active);
			}

			foreach (iTween.Helper helper in helperSwitchers)
			{
				helper.enabled = !helper.enabled;
			}
		}

		public SetActiveInfo[] activationInfos;
		public iTween.Helper[] helperSwitchers;
	}
}
