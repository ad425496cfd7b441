/*
 * In Awake, sets the stage scene state, adds a MamanSceneLauncher with startPos, loads the level,
 * then binds each madFuncs entry to the matching madness slot of MamanController.Inst. OnDestroy
 * releases the resource table.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
    public class MamanSceneStart : MonoBehaviour
    {
		public GameObject[] madFuncs; 
		public Transform startPos;

		private void Awake()
		{
			References.InitSecenStatue(References.SystemBack.Stage);
			gameObject.AddComponent<MamanSceneLauncher>().startPos = startPos;
			GameObject _last = Util.InstantiateResource("bossstage/MamanLevel");
			// MamanController.Inst is read right after the level is instantiated, and its madness
			// array needs at least madFuncs.Length entries.
			for (int i = 0; i < madFuncs.Length; i++)
			{
                MamanController.Inst.madness[i].funcTarget = madFuncs[i]; 
			}
		}

		private void OnDestroy()
		{
			SceneEnvInfo.ReleaseResourceTable();
		}
    }



}
