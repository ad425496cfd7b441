/*
 * Builds one world-map region panel each time it is enabled or refreshed. The general layout shows
 * the world number and perfect-reward panel for startStageID, then gives each StageInfoUI slot the
 * stage ID startStageID + j. Path segment j is marked discovered when that slot's Init returns
 * true. The guild layout instead reads slot stage IDs from the guild area table for worldNum,
 * which SetWorld must set first. IsRefresh is passed to every slot once and then cleared, so
 * Refresh() forces a single refreshed pass.
 */
using UnityEngine;
using static Fensanix.ABDR;
//using ABDR.Cache;
using Fensanix;


namespace Torvaria
{
	public class RegionInfoUI : MonoBehaviour
	{
		/// <summary>
		/// First stage ID of the region; slot j in stageInfos shows stage startStageID + j, so slot
		/// order must match stage order.
		/// </summary>
		public int startStageID;
		public SelectionProp selectionProp;
		public GameObject[] pathes;
		public StageInfoUI[] stageInfos;

		public UILabel titleLabel;
		public string title;
		public GameObject bossUI;

		public StageModeUI stageModeUI;
		public PathUI pathUI;
		public SubStageUI subStageUI;
		public StagePerfactRewardUI stagePerfactRewardUI;
		public Color disabledColor = new Color(1f, 1f, 1f, 1f);
		public Color titleColor = new Color(1f, 1f, 1f, 1f);

		public GameObject[] nextObject;

		public bool IsRefresh = false;

		/// <summary>
		/// Sets the flag before rerunning the enable logic so that the stage slots receive refresh
		/// = true on this pass only.
		/// </summary>
		public void Refresh()
		{
			IsRefresh = true;
			OnEnable();
		}

		void OnEnable()
		{
			StageModeUI.StageType testtype = StageModeUI.StageType.General;

			if (testtype == StageModeUI.StageType.General)
			{
				SetGeneralStage();
			}
			else
			{
				SetGuildDungeon();
			}
		}

		void SetGeneralStage()
		{
			SetNextBtn(true);
			stageModeUI.SetWorldNum(startStageID);
			stagePerfactRewardUI.Show(startStageID);


			int framePos = 1;
			if (References._GamerData.StageData.ClearStages.Count > 0)
			{
				framePos = -1;
			}

			int pathCount = 0;
			int j = 0;
			foreach (StageInfoUI obj in stageInfos)
			{
				// Init's result drives the path display: a slot that comes back locked leaves path
				// segment j undiscovered.
				if (obj.Init(startStageID + j, worldNum, IsRefresh) == false)
				{
					pathUI.SetDiscovered(j, false);
				}
				else
				{
					pathUI.SetDiscovered(j, true);
					++pathCount;
				}
				++j;
			}
			subStageUI.Init(startStageID);
			// Cleared after all slots are initialised, so later plain enables do not carry the
			// refresh flag.
			IsRefresh = false;

			if (bossUI != null)
			{
				// The boss marker hides once stage startStageID + 9 is normally cleared, for
				// example stage 20 when startStageID is 11.
				if (References._GamerData.StageData.IsNormalClearStage(startStageID + 9))
				{
					bossUI.SetActive(false);
				}
				else
				{
					bossUI.SetActive(true);
				}
			}
		}

		void SetGuildDungeon()
		{
			SetNextBtn(false);
			stageModeUI.SetWorldNum(startStageID);
			stagePerfactRewardUI.Hide();
			int pathCount = 0;
			int j = 0;
			subStageUI.Hide();
			Fensanix.ANewGDR.AData tagModeTableData = null;
			// worldNum comes from SetWorld and is 0 until that is called.
			tagModeTableData = GameDataRepository.Inst.GetGuildAreaTableData(worldNum);
			IsRefresh = false;


			foreach (StageInfoUI stageinfo in stageInfos)
			{
				// The key is Stage_ID, the array separator and the 1-based slot number, so slot 0
				// reads the first entry; IDs of zero or below are clamped to 0.
				int stage_id = tagModeTableData.GetValueInt(
					GuildAreaTabelKey.Stage_ID + Define.String.ArraySep + (j + 1).ToString());
				if (stage_id <= 0)
				{
					stage_id = 0;
				}
				if (stageinfo.Init(stage_id, worldNum, IsRefresh) == false)
				{
					pathUI.SetDiscovered(j, false);
				}
				else
				{
					pathUI.SetDiscovered(j, true);
					++pathCount;
				}
				++j;
			}
			
			if (bossUI != null)
			{
				if (References._GamerData.StageData.IsNormalClearStage(startStageID + 9))
				{
					bossUI.SetActive(false);
				}
				else
				{
					bossUI.SetActive(true);
				}
			}
		}

		private int worldNum = 0;

		public void SetWorld(int _WorldNum)
		{
			worldNum = _WorldNum;
		}

		void SetNextBtn(bool _IsActive)
		{
			foreach (GameObject _objNext in nextObject)
			{
				_objNext.SetActive(_IsActive);
			}
		}

		/// <summary>
		/// Starts a ping-pong alpha tween between selectionProp.from and .to over duration seconds,
		/// then applies the highlight colour and the selected shader to the texture.
		/// </summary>
		void SetSelectionEffect(UITexture _tex)
		{
			TweenAlpha tween = UITweener.Begin<TweenAlpha>(_tex.gameObject, selectionProp.duration);
			tween.from = selectionProp.from;
			tween.to = selectionProp.to;
			tween.style = UITweener.Style.PingPong;

			_tex.color = selectionProp.color;
			_tex.shader = selectionProp.selectedShader;
		}

		/// <summary>
		/// Inspector-editable settings for the selection highlight; the defaults pulse alpha
		/// between 0.01 and 0.5 over 1.5 seconds.
		/// </summary>
		[System.Serializable]
		public class SelectionProp
		{
			public Shader defaultShader;
			public Shader selectedShader;
			public float from = 0.01f;
			public float to = 0.5f;
			public float duration = 1.5f;
			public Color color = new Color(1f, 1f, 1f, 1f);
		}
	}
}
