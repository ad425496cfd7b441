/*
 * At Start, attaches an action agent to this object using the inspector-set tableID and attribute
 * settings, then applies base stats. AttrInfo returns its two fields through the base class's
 * overridable properties.
 */
using UnityEngine;
using System;
using Fensanix.Action;

namespace Torvaria {

  public class ManualSetup : MonoBehaviour {

	public int tableID;

	ActionAgent agent;

	public AttrInfo attrInfo;

	void Start () {
	  agent = ActionAgentHelper.AttachAgent( gameObject, tableID, attrInfo );
	  ActionAgentHelper.SetBaseStat( agent );
	}

	[System.Serializable]
	public class AttrInfo : ABaseObjSetup.ABaseAttrInfo {

	  public bool moveAnim;
	  public bool _fixed = false;

	  public override bool MoveAnim {
		get { return moveAnim; }
	  }

	  public override bool Fixed {
		get { return _fixed; }
	  }
	}
	
  }

}
