/*
 * Shows one sub-stage entry and starts it. Init tints the entry white and shows the enter button
 * only when the stage id equals the given last stage id; any other entry is gray and locked. Click
 * opens the stage info panel for an active entry. StartGame sends a stage-begin request with the
 * selected party's members, and the response updates ticket and time data, records the begun
 * stage's id, drop items and uuid, then loads the scene named in the stage table. IsClick blocks a
 * second request until the response or an early exit clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Fensanix;

namespace Torvaria
{
	public class SubStageSlot : MonoBehaviour 
	{
		public UISprite mBack;
		public UILabel mName; 
		public GameObject mBtnObj;
		public GameObject mLockObj;
		public UILabel mBtnLabel;
		
		private int mStageIndex;
		/// <summary>
		/// Set only by Init and checked by Click; false means the entry is locked.
		/// </summary>
		private bool IsActive = false;
		/// <summary>
		/// Raised by StartGame and lowered on every exit path of StartGame and OnResponseBegin, so
		/// repeated taps send at most one begin request at a time.
		/// </summary>
		private bool IsClick = false;

		public int GetStageIndex()
		{
			return mStageIndex;
		}
		public void Init(int _StageId, int _LastStageID)
		{
			Color tCol = Color.gray;
			mBtnLabel.text = StringTable.Get("$$EnterNoSpace");	

			Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetStageTableData(_StageId);
			IsActive = false;
			mStageIndex = _StageId;

		
			// Only the exact last stage is enterable: Init(5, 7) gives a gray locked entry, while
			// Init(7, 7) gives a white one with the button.
			if (_StageId == _LastStageID)
			{
				IsActive = true;
				tCol = Color.white;
			}
		
			mBtnObj.SetActive(IsActive);
			mLockObj.SetActive(!IsActive);
			SetStageDesc(_StageId, td, tCol);
		}
		
		void SetStageDesc(int _StageId, Fensanix.ANewGDR.AData _Td, Color _Col)
		{
			mName.text =  StringTable.GetStageText(_StageId, StageTableKey.statge_name_str, _Td);

			mBack.color = _Col;
		}

		void RequestBegin()
		{	
			List<int> charList = new List<int>();
			
			foreach(int index in References._GamerData.GetPartyTableIDs(References._GamerData.selectPartyID))
			{
				// Party slots holding 0 are left out, so a party of [12, 0, 30] sends [12, 30].
				if( index != 0 )//파티 인덱스가 0이면 비어있는거니 넘김.
					charList.Add(index);
			}
			
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Stage.Begin(mStageIndex, charList), OnResponseBegin);
		}

		void OnResponseBegin(Torvaria.Msg.ResultRequestServer _msg)
		{
			// On an error response the guard is lowered so the player can try again.
			if (!Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				IsClick = false;
				return;
			}
			
			References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson() ));
			
			LitJson.JsonData user = _msg.data["user"];

			LitJson.JsonData ticket = user["ticket"];
			References._GamerData.GetTicket = int.Parse(ticket["count"].ToString());
			References._GamerData.ticketUTime = double.Parse(ticket["u_time"].ToString());
			References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson() ));
			
			// The item array is turned back into JSON text and mapped to a list of ints.
			List<int> items = LitJson.JsonMapper.ToObject<List<int>>(user["stage"]["items"].ToJson());
			string uuid = user["stage"]["uuid"].ToString();
			
			References._GamerData.StageData.BeginStage.StageID = mStageIndex;
			References._GamerData.StageData.BeginStage.SetDropItems(items.ToArray());
			// Any leading or trailing double quotes are stripped before the uuid is stored.
			References._GamerData.StageData.BeginStage.uuID = uuid.Trim ('\"'); 
			
			References.Inst.storageData.startStages.Add(mStageIndex);
			
			Fensanix.ANewGDR.AData td = GameDataRepository.Inst.GetStageTableData(mStageIndex);
			Util.CheckCondition( td != null);
			string SceneName = td.GetValue(StageTableKey.SceneFile);
			
			References.Inst.sceneMgr.LoadLevel(SceneName);
			// The guard is lowered only after the scene load has been requested.
			IsClick = false;
			return;
		}


		public void Click()
		{
			if (!IsActive)
				return;

			ClickGeneralStage();
		}

		void ClickGeneralStage()
		{
			ReferencesSound.Inst.Play(GUIACType.snd_button_press);
			
			// The selected id and the sub-stage flag are stored before the info panel opens.
			References._GamerData.selectStageID = mStageIndex;
			References._GamerData.IsSubStage = true;
			
			LobbySceneLogic.Inst.worldUpperObject.mStageInfoPanelUI.Show(mStageIndex, StageSelectUI.StageType.General);
		}
		

		public void StartGame()
		{
			if (IsClick)
			{
				return;
			}
			IsClick = true;
			
			Fensanix.ANewGDR.AData sd = GameDataRepository.Inst.GetStageTableData(mStageIndex);
			if (sd == null)
			{
				IsClick = false;
				return;
			}

			RequestBegin();
	
			return;
		}
	}
}
