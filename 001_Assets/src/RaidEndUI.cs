/*
 * Runs a repeated clear-up of the selected stage and shows the results one row per run. OnShow
 * reads the run count, hides the buttons and sends a CleanUp request. OnResponseStageSweep copies
 * the returned user, ticket, mail, item and achievement data into References._GamerData. If the
 * window is still active it then starts ShowRewardInfo, which adds a row every half second, adds
 * one summary row of all potions, and shows the buttons again. ReRaid checks tickets and entry
 * points, then repeats the same request; Close clears the rows before each new request and when
 * the window hides.
 */
using Fensanix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
	public class RaidEndUI : BaseSceneUI
	{
		/// <summary>
		/// Rows are parented to this table; its parent holds the UIScrollView that Close and
		/// ShowRewardInfo reposition.
		/// </summary>
		public UITable creatureSlot;

		public GameObject portraitPrefab;
		public StageInfoPanelUI stageInfoPanelUI;
		
		public UILabel mTitle;			// 연속 전투
		public UILabel mReRaidBtnLabel;	// 연속 전투
		public UILabel mOkBtnLabel;		// 확인

        public GameObject mBtns;
        public int nowTime;

        /// <summary>
        /// Number of runs per request, taken from the show parameter and reused unchanged by ReRaid
        /// and the button label.
        /// </summary>
        private int mCount;

        /// <summary>
        /// Shape of one entry of the response's "sweeps" array as mapped by LitJson, so field names
        /// must match the JSON keys; ShowRewardInfo reads potion entries as int.
        /// </summary>
        class Stages{
			public int team_exp;
			public int gold;
			public ArrayList items;
			public ArrayList potion;
		}
		public override void Hide()
		{
            // Close runs first so the rows do not outlive the window.
            Close();
            References.SetUIStatue();

            base.Hide();
		}

		private void Close()
		{
			UIScrollView uiScrollView = creatureSlot.transform.parent.GetComponent<UIScrollView>();
			// Resetting to Top lets the next result list start at its first row; ShowRewardInfo
			// switches to Bottom as rows pile up.
			uiScrollView.contentPivot = UIWidget.Pivot.Top;
			uiScrollView.ResetPosition();

			foreach (Transform tranTemp in creatureSlot.transform)
			{
				Destroy(tranTemp.gameObject);
			}

			StopCoroutine("ShowRewardInfo");
		}

		protected override void OnShow(object _param)
		{
			// _param must be a boxed int, otherwise the cast throws InvalidCastException.
			mCount = (int)_param;

			References.SetUIHide(References.UIBack.StageCleanUpUI, Hide);
			// Buttons stay hidden until ShowRewardInfo has added the summary row.
			mBtns.SetActive(false);
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.CleanUp(References._GamerData.selectStageID, mCount), OnResponseStageSweep);


			mTitle.text 		= StringTable.Get("$$Raid");
			mOkBtnLabel.text 	= StringTable.Get("$$Confirm");
			// With mCount 5 the label reads the raid string followed by " X5".
			mReRaidBtnLabel.text= StringTable.Get("$$Raid") + " X" + mCount.ToString();

		}
		public void ReRaid()
		{
			int nowStage = References._GamerData.selectStageID;
			Inventory.Item item = References._GamerData.Inven.InInven(Define.Value.CleanTicket);
			// A missing ticket item counts as zero tickets.
			int currentTicket = (item == null) ? 0 : item.stackCount;

			Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetStageTableData(nowStage);
			Stage.Clear curclear = References._GamerData.StageData.GetStageInfo(nowStage);

			// Hard stages also need at least mCount entries left on their Clear record, which must
			// exist for the stage.
			if (nowStage >= Stage.hardModeIndex)
			{
				if (curclear.Count < mCount)
				{
					References.Inst.sysMsgUI.Show(StringTable.Get("$$NonCount"));
					return;
				}
			}

			if (currentTicket <= 0 || currentTicket < mCount )
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoRaidTicket"));
				return;
			}
			else
			if (References._GamerData.ticket < mCount * infoStage.GetValueInt(StageTableKey.need_enter_point))
			{
				// Entry points scale with the run count, e.g. need_enter_point 6 and mCount 5
				// require 30. When points are short, the message offers BuyTicket as its callback
				// and no request is sent.
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoLeaf"), BuyTicket);
			}
			else
			{
				mBtns.SetActive(false);
				// Old rows are cleared before the new response can add its own.
				Close();
				NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.CleanUp(References._GamerData.selectStageID, mCount), OnResponseStageSweep);
			}
		}


		public void BuyTicket(params object[] _params)
		{
			LobbySceneLogic.Inst.topMenuUpperObject.BuyTicket();
		}

		void OnResponseStageSweep(Torvaria.Msg.ResultRequestServer _msg)
		{
			// CheckErrorMsg decides whether the response is usable; on failure nothing is updated.
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
				return;

			LitJson.JsonData user = _msg.data["user"];
			LitJson.JsonData ticket = user["ticket"];
			Fensanix.ANewGDR.AData infoStage = GameDataRepository.Inst.GetStageTableData(References._GamerData.selectStageID);

            nowTime = (int)References._GamerData.nowTime;

            int level = int.Parse(user["level"].ToString());
            int reminingTicketCount = int.Parse(ticket["count"].ToString());

            // Runs before teamLevel and teamExp are overwritten below, so GamerData still holds
            // the previous level when it is called.
            References._GamerData.ShowLevelUpDescUI((int)level, reminingTicketCount, infoStage);
            References._GamerData.GetTicket			= int.Parse(ticket["count"].ToString());
            References._GamerData.ticketUTime		= double.Parse(ticket["u_time"].ToString());
            

            References._GamerData.SetMails(_msg);
			References._GamerData.SetPayment(_msg);

			References._GamerData.teamLevel 	= int.Parse (user ["level"].ToString ());
			References._GamerData.teamExp 		= int.Parse (user ["exp"].ToString ());

            LobbySceneLogic.Inst.ShowAchievemnet();

            References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

            // The items object is keyed by string; every value is added to the inventory.
            Dictionary<string, NItem> jsonItems = LitJson.JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());

			foreach (var pair in jsonItems)
			{
                References._GamerData.Inven.AddItem(pair.Value);
            }

            References._GamerData.SetAchievement(_msg.data["user"]);

            // One entry per run, in the order the server sent them.
            Stages[] stages = LitJson.JsonMapper.ToObject<Stages[]>(_msg.data["sweeps"].ToJson());

			LobbySceneLogic.Inst.UpdatePlayerInfo();
			{
				// Unity cannot start a coroutine on an inactive object, so if the window closed
				// before the response arrived the rows are skipped while the data above is still
				// applied.
				if (gameObject.activeSelf)
				{
					StartCoroutine(ShowRewardInfo(stages));
				}
			}


            // Hard-stage entry counts are updated from the response only while the stage select is
            // in hard mode.
            if(StageSelectUI.stageMode == StageSelectUI.StageMode.hard)
            {
			    References._GamerData.SetStageCount(_msg);
            }

            LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.SetRefreshHardStageCount();
            LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.SetCleanUpTicket();

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.RefreshRaid();
        }

        IEnumerator ShowRewardInfo(Stages[] _stages)
		{
			ArrayList Potions = new ArrayList();
			for (int i = 0; i < _stages.Length; i++)
			{
				GameObject port = Util.InstantiatePrefab(this.portraitPrefab, this.creatureSlot.transform);
				port.SetActive(true);

				RaidEndInfoUI raid = port.GetComponent<RaidEndInfoUI>();
				raid.SetData(i + 1, _stages[i].team_exp, _stages[i].gold, _stages[i].items, false);

				this.creatureSlot.Reposition();

				UIScrollView uiScrollView = this.creatureSlot.transform.parent.GetComponent<UIScrollView>();
				// From the third row (i = 2) on, the pivot moves to Bottom so the newest row stays
				// in view.
				if (i >= 2)
				{
					uiScrollView.contentPivot = UIWidget.Pivot.Bottom;
					uiScrollView.ResetPosition();
				}

				// Potions from every run are gathered here and shown together in the summary row.
				foreach (int potion in _stages[i].potion)
				{
					Potions.Add(potion);
				}
				
				ReferencesSound.Inst.Play(GUIACType.FX_CardRote);
				// Rows arrive half a second apart, so three runs take about 1.5 seconds before the
				// summary.
				yield return new WaitForSeconds(0.5f);
			}

			ReferencesSound.Inst.Play(GUIACType.FX_CardRote);

			GameObject port1 = Util.InstantiatePrefab(this.portraitPrefab, this.creatureSlot.transform);
			port1.SetActive(true);
			RaidEndInfoUI raid1 = port1.GetComponent<RaidEndInfoUI>();

			// The summary row is numbered one past the last run, has zero exp and gold, and its
			// final flag is true.
			raid1.SetData(_stages.Length + 1, 0, 0, Potions, true);

			this.creatureSlot.Reposition();
			UIScrollView uiScrollView1 = this.creatureSlot.transform.parent.GetComponent<UIScrollView>();
			uiScrollView1.contentPivot = UIWidget.Pivot.Bottom;
			uiScrollView1.ResetPosition();

			mBtns.SetActive(true);

		}
	}
}
