/*
 * Holds a serializable list of name-to-transform entries, with a static factory that fills one
 * NodeInfo from a name and a transform.
 */
using UnityEngine;

namespace Torvaria{
	//계층 구조에 대한 정보를 갖고있는 객체
	public class HierarchyInfo : MonoBehaviour {
		public NodeInfo[] nodeInfos;
		[System.Serializable] public class NodeInfo{ public string name; public Transform target; }
		
		public static NodeInfo CreateNodeInfo( string _name, Transform _target ){
			NodeInfo tmp = new NodeInfo();
			tmp.name = _name;
			tmp.target = _target;
			return tmp;	
		}
	}
}
