/*
 * Sends target's NavMeshAgent to the terrain point under each input-down, after registering with
 * the UserInputProcessor on this object.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	[RequireComponent(typeof(UserInputProcessor))]
	public class SimpleController : UserInputProcessor.MonoBehaviourListener
	{
		public FollowTargetCamera	ftc;
		public Transform			target;
		
		private LayerMask			terrainLayerMask;
		
		private void Start()
		{
			terrainLayerMask	= Util.ToLayerMask(Define.LayerName.Terrain);
			
			GetComponent<UserInputProcessor>().AddListener(this);
			
			// Without an assigned target, the follow camera's target is used.
			if (target == null && ftc != null && ftc.target != null)
				target	= ftc.target;
		}
		
		public override void OnInputDown(Vector3 _point)
		{
			Ray					ray	= Camera.main.ScreenPointToRay(_point);
			RaycastHit	hit;

			// Input that hits no terrain leaves the destination unchanged.
			if (Physics.Raycast(ray, out hit, float.MaxValue, terrainLayerMask) == false)
				return;
			
			target.GetComponent<NavMeshAgent>().destination	= hit.point;
		}
	}
}
