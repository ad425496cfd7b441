/*
 * Starts the lobby scene. OnInit first checks whether the tutorial stage is selected and, if so,
 * swaps in the tutorial lobby prefab. It then resets the time scale and may reload string tables.
 * The tutorial lobby stops there; a normal lobby also loops animations, clears 2D references,
 * hides the 3D root, makes sure gamer data is attached and shows the battle UI. OnTerminate turns
 * the in-game UI back on and resets the inventory's click flag.
 */
using Fensanix;
using UnityEngine;

namespace Torvaria
{
	public class LobbySceneLauncher : BaseAppLauncher
	{
		public GameObject background;
		public Transform uiRoot;

		public GameObject[] loopObjects;

		/// <summary>
		/// This flag is static, so it survives scene loads until CheckCustomLobby sets it again.
		/// </summary>
		public static bool CustomLobby = false;

		protected override bool OnSkipStartMsg()
		{
			return true;
		}

		void CheckCustomLobby()
		{
			// Cleared first so a true value left by an earlier tutorial lobby does not carry into
			// a normal one.
			CustomLobby = false;

			if (References._GamerData.selectStageID != Define.Value.TutorialStageID)
				return;

			background.SetActive(false);

			var custom = Util.InstantiateResource("UIPrefabs/Tutorial_2995").GetComponent<TutorialLobby_2995>();
			custom.Init(uiRoot);

			CustomLobby = true;

			if (null != References2D.Inst)
			{
				References2D.Inst.refInGameUI.gameObject.SetActive(false);
			}
		}

		protected override void OnStart()
		{
			base.OnStart();

			References.Inst.Check2D(false);
		}

		protected override void OnInit()
		{
			base.OnInit();

			CheckCustomLobby();

			// Time.timeScale is global, so a value changed in another scene would otherwise stay
			// in force in the lobby.
			Time.timeScale = 1f;

			if (GameDataRepository.Inst.LoadOther())
			{
				StringTable.Inst.LoadAll();
			}

			// The tutorial lobby skips all of the normal lobby setup below.
			if (CustomLobby)
				return;

			foreach (var loopGo in loopObjects)
			{
				loopGo.AddComponent<InitAnimLoop>();
			}

			if (null != References2D.Inst)
			{
				References2D.Clear2D();
			}

			References.Inst.root3D.SetActive(false);
			References.Inst.pc.ManumalContent = false;

			var gdc = GetComponent<GamerDataContainer>();
			// A container is added only when none exists; an existing one keeps its current data.
			if (null == gdc)
			{
				gdc = gameObject.AddComponent<GamerDataContainer>();
				gdc.data = References._GamerData;
			}

			References.Inst.ShowBattleUI(true);
		}

		protected override void OnTerminate()
		{
			base.OnTerminate();

			// Restoring the UI needs both singletons, so the method stops if either one is
			// missing.
			if (null == References.Inst)
				return;

			if (null == References2D.Inst)
				return;

			References2D.Inst.refInGameUI.parentAttachedUI.gameObject.SetActive(true);
			References2D.Inst.refInGameUI.gameObject.SetActive(true);
			References._GamerData.Inven.IsClickUse = false;
		}
	}
}
