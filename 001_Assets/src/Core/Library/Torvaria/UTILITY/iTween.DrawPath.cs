/*
 * Draws editor gizmo paths for waypoint groups. Each child of a group that has more than one child
 * is one path, its own children sorted by name are the waypoints, and successive paths take colors
 * in turn from colors.
 */
using UnityEngine;
using System.Collections;
//=====================================================================//
//iTween 패스 툴
//=====================================================================//
public class iTweenDrawPath : MonoBehaviour {
	public Color[] colors;
	public Transform[] wayPointsGroup;
	
	System.Collections.Hashtable assignedColors = new System.Collections.Hashtable();
	/// <summary>
	/// Caches a randomly chosen color per key, so a key keeps the color it was first given.
	/// </summary>
	Color SelectRandomColor( object _key ){
		if( assignedColors.Contains( _key ) ){
			return (Color)assignedColors[_key];
		}
		Color col = colors[Random.Range(0,colors.Length)];
		assignedColors.Add( _key, col );
		return col;	
	}
	Color SelectColor( int _index  ){
		// Wraps the index; for example, index 5 with 3 colors picks colors[2].
		return colors[_index%colors.Length];
	}
	
	private Transform[] GetChildren( Transform _parent ){
		Transform[] wayP = new Transform[ _parent.childCount  ];
		for( int i=0; i<wayP.Length; ++i) wayP[i] = _parent.GetChild(i);

		// Waypoint order follows child names rather than hierarchy order, and the comparison is by
		// text, so "P10" sorts before "P2".
		System.Array.Sort( wayP,(Transform x, Transform y)=>{
			return x.name.CompareTo( y.name );
		});
		return wayP;
		
	}
	
	void OnDrawGizmos(){
		
		int count=0;
		foreach( Transform wg in wayPointsGroup ){
			if( wg==null ) continue;
			
			foreach( Transform it in wg ){
				//이동경로만 그림..
				if( it.childCount > 1 ) 
					iTween.DrawPath( GetChildren(it), SelectColor( count++ ) );
				
			}	
		}
		
	}
	
	
}
