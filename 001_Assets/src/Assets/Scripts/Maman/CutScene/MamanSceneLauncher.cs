/*
 * Scene launcher for the boss cutscene stage. It answers ISceneInfo with fixed stage values and no
 * global effects, and forwards the background, spawn-info and particle arrays from
 * MamanController.Inst. OnInit hides the game info, shows the 3D root and default UI, disables the
 * ftc camera and detaches it from the player controller, and only then registers itself as
 * SceneInfo.Inst. OnStart moves the player to startPos, and OnTerminate reattaches the camera.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria
{
	public class MamanSceneLauncher : BaseAppLauncher, ISceneInfo
	{
        public Transform startPos;

		public GameObject worldBossSetting;

		public override void OnClickCamAngle()
		{
		}

		public int TestStageID { get { return 0; } }
		public void ReleaseCurrentStageID()
		{
		}
		public int CurrentStageID
		{
			get
			{
				return 0;
			}
			set
			{

			}
		}

		public void ResetStartingPoint(float _radius)
		{
		}

		public void SkipSetStartingPoint()
		{
		}

		public bool GetAppearGuardians()
		{
			return true;
		}

		public GameObject[] Backgrounds
		{
			get
			{
                return MamanController.Inst.backgrounds; 
			}
		}

		public GameObject[] SpawnInfos
		{
			get
			{
                return MamanController.Inst.spawnInfos; 
			}
		}

		public GameObject[] Particles
		{
			get
			{
                return MamanController.Inst.particles; 
			}
		}

		public GlobalEffect[] GlobalEffects
		{
			get 
			{
				// An empty array, so GlobalEffect's helpers apply nothing in this scene.
				return new GlobalEffect[0]; 
			}
		}

		protected override void OnInit()
		{
			CheckPrerequisites();
			base.OnInit();

			References2D.Inst.gameInfo.SetActive(false);

            // 월드보스 스테이지
			References.Inst.root3D.SetActive(true);
			References2D.Inst.refInGameUI.defaultUI.SetActive(true);


			// Setting Camera
			AutoFTCameraModifier afm = References.Inst.ftc.GetComponent<AutoFTCameraModifier>();
			if (afm != null)
			{
				afm.enabled = false;
			}
			// Detached so the player controller stops driving the camera. OnTerminate restores the
			// link.
			References.Inst.pc.ftc = null;
			References.Inst.ftc.enabled = false;

			if (References._GamerData != null)
			{
				CheckTimeLimit(References._GamerData.selectStageID);
			}
			SceneInfo.Inst = this;
		}

		protected override void OnStart()
		{
			base.OnStart();
			References.Inst.pc.Reset(startPos);
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();
			// References may already be destroyed during teardown, so the camera is reattached
			// only while it still exists.
			if (References.Inst != null)
			{
				References.Inst.pc.ftc = References.Inst.ftc;
			}
		}
	}
}
