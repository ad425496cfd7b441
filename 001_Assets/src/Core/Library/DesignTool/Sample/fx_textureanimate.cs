/*
 * Scrolls the texture offset of the decal's current material from zero to offsetMax, driven by an
 * iTween value tween built from moveProp.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria{
	[RequireComponent(typeof(DS_Decals))]
	public class DS_AnimUV : MonoBehaviour {
		public Vector2 offsetMax;
		public iTweenEx.BaseProp moveProp;
		
		void Start(){
			var decal = GetComponent<DS_Decals>();
			selectedMaterial = decal.CurrentMaterial;
			System.Collections.Hashtable args = iTweenEx.Macro.Hash( moveProp );
			// The tween runs from 0 to 1 and UpdateFromValue scales offsetMax by it; for example,
			// offsetMax (2, 0) at 0.5 gives offset (1, 0).
			args.Add( "from", 0 );
			args.Add( "to", 1 );
			args.Add( "onupdatetarget", gameObject );
			args.Add( "onupdate", "UpdateFromValue" );
			iTween.ValueTo( gameObject, args );
		}
		
		Material selectedMaterial;
		void UpdateFromValue( float _new ){
			Vector2 pos = offsetMax * _new;
			selectedMaterial.SetTextureOffset("_MainTex", pos );	
		}
	}

}
