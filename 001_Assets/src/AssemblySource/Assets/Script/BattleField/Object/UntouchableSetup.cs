/*
 * Sets up a fixed object: its attribute info reports no move animation, and its collider check and
 * rigidbody attachment overrides do nothing.
 */
using UnityEngine;

using Fensanix;
using static Fensanix.Util;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class UntouchableSetup : ABaseObjSetup 
	{
		/// <summary>
		/// Hides the base class's nested type with these fixed answers.
		/// </summary>
		[System.Serializable]
		public new class AttrInfo : ABaseObjSetup.ABaseAttrInfo
		{
			public override bool MoveAnim {get {return false;}}
			public override bool Fixed {get {return true;}}
		}
		public AttrInfo attrInfo;

		public override ABaseObjSetup.ABaseAttrInfo GetAttrInfo ()
		{
			return attrInfo;
		}

		protected override void CheckCollider ()
		{
		}

		protected override void AttachRigidbod ()
		{	
		}	
	}
}
