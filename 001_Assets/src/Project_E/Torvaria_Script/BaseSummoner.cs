/*
 * Holds inspector references for a row of summon slots (portraits, icons, cooldown labels, gauges
 * and locks) and shakes a slot's root to show damage.
 */
using Fensanix;
//using Fensanix.ExUI;
using UnityEngine;

namespace Torvaria
{
	public class BaseSummoner : MonoBehaviour
	{
		[System.Serializable]
		public class Info
		{
			public PlayerController pc;
			public Transform parent;
			public Color colorInfiniteCooltime;
			public GameObject[] roots;
			public UISprite[] portraits;
			public UISprite[] portraitBacks;
			public UISprite[] classIcons;
			public UISprite[] portraitFrames;
			public UILabel[] coolTimes;
			public UISprite[] skillGauges;
			public UISprite[] skillGaugeFulls;
			public GameObject[] portLocks;
			public Vector3 shakeValue;	
		}
		public Info info;

		protected void SetDamageEffect(int _index)
		{
			// Shakes only when no iTween is already on the root, so repeated hits within the
			// one-second shake do not stack.
			if(info.roots[_index].GetComponent<iTween>() == null)
			{
				iTween.ShakePosition(info.roots[_index], iTween.Hash( "amount", info.shakeValue, "time", 1f));
			}

			Vector3 prand = new Vector3(Random.Range(-40f, 40f), Random.Range(-50f, 50f), 0);
		}
	}
}
