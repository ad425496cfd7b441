using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fensanix
{
	namespace Action
	{
		public class BaseEffectInstance
		{
			public readonly IEffectData	effectData;
			public readonly List<IAbility> abils;
			public int sort		= 0;	//기능 종류(Plus는 1, Multiple은 2). 다른 종류끼리는 합쳐짐
			public int sortLV	= 0;	//기능 수준. 같은 종류끼리의 수준으로, BasicEffectInstance는 sortLV를 지닌 능력이 있어도 + 방식으로 합쳐짐.
			//ePlayRate에서는 sortLV가 1만 허용되고 sortLV가 0보다 높은 능력이 기존 능력을 덮어씀.

			public BaseEffectInstance( IEffectData _ed, List<IAbility> _abils )
			{
				effectData			= _ed;
				abils				= _abils;
				// Copied once from the effect data at construction.
				sort				= effectData.GetSort();
				sortLV				= effectData.GetSortLV();
			}
		}
	}
}
