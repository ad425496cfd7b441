/*
 * Keeps timed, non-repeating effects. New accepts an effect only when it repeats at most once, has
 * a nonzero tic and passes CheckSort, and uses the tic as its lifetime. Each update subtracts the
 * delta time, and expired instances release their abilities before removal.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Fensanix
{
	namespace Action
	{
		public class FiniteEffects : AFiniteEffects
		{
			private class FiniteInstance : BaseEffectInstance
			{
				public float time;
				public float backup;
				public FiniteInstance( IEffectData _ed, List<IAbility> _abils, float _time ) : base( _ed, _abils ) { backup = time = _time; }
			}

			public override BaseEffectInstance New( IEffectData _eff, List<IAbility> _abils )
			{
				//다수 반복기능이 아니어야 하고
				if( _eff.GetRepeat() > 1 )
					return null;

				//임시 능력이어야 하고
				float time = _eff.GetTic();
				// A rejected effect returns null and is not tracked.
				if( time == 0.0f )
					return null;

				//sort가 정상이어야 한다
				if( CheckSort( _eff ) == false )
					return null;

				FiniteInstance fi = new FiniteInstance( _eff, _abils, time );
				instances.Add( fi );
				return fi;
			}


			public override void Remove( BaseEffectInstance _bi )
			{
				foreach( IAbility abil in _bi.abils )
					abil.Release();
				base.Remove( _bi );
			}


			protected override void OnUpdate( object[] _params )
			{
				float deltaTime			= (float)_params[ 0 ];
				// Expired instances are removed after the loop, so the instances list stays
				// unchanged while it is being enumerated.
				ArrayList arr			= new ArrayList();

				foreach( FiniteInstance fi in instances )
				{
					fi.time				-= deltaTime;
					if( fi.time <= 0.0f )
						arr.Add( fi );
				}

				foreach( FiniteInstance fi in arr )
					Remove( fi );
			}
		}
	}
}
