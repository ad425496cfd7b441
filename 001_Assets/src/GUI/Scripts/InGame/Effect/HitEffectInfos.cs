/*
 * An Inspector-edited list of keyed hit-effect settings, each pairing a KeyData key with an
 * EffectData.HitEffectInfo.
 */
using Fensanix;
using System;
using UnityEngine;
namespace Torvaria
{
	public class HitEffectInfos : MonoBehaviour
	{
		[Serializable]
		public class HitEffectInfo : KeyData
		{
			public EffectData.HitEffectInfo info;
		}
		public HitEffectInfos.HitEffectInfo[] hitEffectInfos;
	}
}
