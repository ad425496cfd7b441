using UnityEngine;

namespace iTweenEx{
	//모든 자식객체의 Helper에 지정된 오브젝트의 트랜스폼을 이용하도록 설정한다..
	public class SetHelperTarget : MonoBehaviour {
		public GameObject target;
		void Awake(){
			// Direct children only, and each must carry a Helper.
			foreach( Transform child in transform ){
				Helper helper = child.GetComponent<Helper>();
				helper.target = target;
			}
		}
	}
}
