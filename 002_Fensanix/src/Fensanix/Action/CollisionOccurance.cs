/*
 * Raises eventOnCollision with the entering Collider, but only when that collider belongs to a
 * registered agent that is currently targetable.
 */
using UnityEngine;

namespace Fensanix
{
	namespace Action
	{
		public class CollisionOccurance : MonoBehaviour
		{
			public event Util.BaseDelegateParams eventOnCollision;

			void OnTriggerEnter( Collider _other )
			{
				AActionAgent agt = ActionAgentContainer.Get( _other.gameObject );
				if( agt == null || agt.IsTargetable() == false )
					return;

				if( eventOnCollision != null )
					eventOnCollision( _other );
			}
		}
	}
}
