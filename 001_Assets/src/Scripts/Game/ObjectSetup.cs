/*
 * Passes inspector-edited attributes to its base class and, in OnInit, tunes the NavMeshAgent on
 * the same object. A fixed object gets zero speed and turning, no avoidance and priority 1. A
 * movable one gets the global avoidance type, a scaled radius and a corrected speed.
 */
using UnityEngine;
//using Fensanix.Map;

namespace Torvaria {
	public class ObjectSetup : ABaseObjSetup {
	public Renderer[] materialTargets;

	/// <summary>
	/// Make sure that the target is available before used
	/// </summary>
	[System.Serializable]
	public class ActiveInfo {
	  public GameObject target;
	  public bool active;
	}

	public AttrInfo attrInfo;

	public override ABaseAttrInfo GetAttrInfo() {
	  return attrInfo;
	}

	protected override void OnInit() {

	  // OnInit expects a NavMeshAgent on this object.
	  NavMeshAgent nav = GetComponent<NavMeshAgent>();
	  if( attrInfo._fixed ) {
		nav.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		nav.avoidancePriority = 1;
		nav.speed = 0f;
		nav.angularSpeed = 0f;
	  } else {
		nav.obstacleAvoidanceType = Define.Value.GlobalNMAAvoidanceType;
		nav.radius *= Define.Value.GlobalNavMeshAgentScale;
		// A factor of exactly 1 leaves the speed untouched. For example, 1.2 turns speed 3.5 into
		// 4.2.
		if( Define.Value.CorrectMoveSpeed != 1f ) {
		  nav.speed *= Define.Value.CorrectMoveSpeed;
		}
	  }
	}

	[System.Serializable]
	  public class AttrInfo : ABaseObjSetup.ABaseAttrInfo {
		public bool _fixed = false;
		public bool moveAnim = true;
		public override bool Fixed {
		  get { return _fixed; }
		}
		public override bool MoveAnim {
		  get { return moveAnim; }
		}
	  }

	public ActiveInfo[] signalsOnlyBattle;

  }

}
