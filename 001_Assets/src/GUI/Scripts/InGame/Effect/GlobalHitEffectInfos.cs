/*
 * Scene-wide registry of hit-effect settings looked up by key. Awake registers the single instance
 * after checking that none exists yet, and Get returns the matching entry's info with the lookup
 * key written into it, or null when no entry has that key.
 */
using Fensanix;
using UnityEngine;
namespace Torvaria
{
	public class GlobalHitEffectInfos : HitEffectInfos
	{
		private static GlobalHitEffectInfos instGlobalHitEffectInfos;
		public static GlobalHitEffectInfos Inst
		{
			get
			{
				return GlobalHitEffectInfos.instGlobalHitEffectInfos;
			}
		}
		public EffectData.HitEffectInfo Get(string _key)
		{
			HitEffectInfos.HitEffectInfo withoutException = KeyData.GetWithoutException<HitEffectInfos.HitEffectInfo>(this.hitEffectInfos, _key);
			if (withoutException == null)
			{
				return null;
			}
			withoutException.info.key = _key;
			return withoutException.info;
		}
		private void Awake()
		{
			Util.CheckCondition(GlobalHitEffectInfos.instGlobalHitEffectInfos == null);
			GlobalHitEffectInfos.instGlobalHitEffectInfos = this;
		}
	}
}
