/*
 * Fills a reusable scroll grid with servant cells filtered by class type, in this order: owned
 * servants, unowned ones whose summon stone requirement is met, unowned character_type 0 entries,
 * unowned character_type 1 entries, then ten placeholder cells. When the inventory's IsClickUse
 * flag is set, only the owned pass runs before the grid is redrawn. Closing the window sends each
 * servant's accumulated exp water count to the server in one request. The response writes back exp
 * and level, resets each servant's exp water, removes the used items and reopens the inventory's
 * Item tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ABDR;

using Torvaria.Net.Request.Gamer;
using Torvaria.Net.Request.Inventory;

namespace Torvaria
{
	public class ServantListUI : BaseSceneUI 
	{
		public UIToggle tab1;
		public UIReuseGrid creatureSlot;
		/// <summary>
		/// Table IDs of the owned servants that passed the filter on the last full show; the
		/// IsClickUse path returns before this is reassigned, so the previous array is kept.
		/// </summary>
		public int[] servantIDs = new int[0];
		public DummyServnat[] dummyServnat;
		
		/// <summary>
		/// 0 means no filter; any other value is compared with ServantTable.GetTypeByClassType of
		/// each row's class_type. It is kept so Refresh can rebuild the list with the same filter.
		/// </summary>
		private int classType;

		protected override void OnShow(object _param) 
		{
			// The grid is initialised only the first time, while it still has no child objects.
			if(creatureSlot.transform.childCount == 0)
			{	creatureSlot.InitData(null, null, string.Empty); }

			// The parameter must be a boxed int, otherwise the cast throws InvalidCastException.
			classType = (int)_param;
			creatureSlot.ClearItem(true);
			// Sorting first means owned cells are added in the sorted order of mGuardianList.
			References._GamerData.guardians.SortGuadianList();
			
			ArrayList ints = new ArrayList();
			
			foreach(Servant item in References._GamerData.guardians.mGuardianList)
			{
				if(classType == 0 || ServantTable.GetTypeByClassType( item.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type)) == classType)
				{
					ShowServantInfoBoxUI(item.tableID);	
					ints.Add(item.tableID);		
				}
			}
			
			//획득할 경우는 다시그림그려줌
			if(References._GamerData.Inven.IsClickUse)
			{
				// The scroll view is reset with y = 1, every cell is refreshed, then it is reset
				// again with y = 0, so it ends at the y = 0 position. On this path no unowned or
				// placeholder cells are added.
				creatureSlot.m_ReuseScrollView.relativePositionOnReset.y = 1.0f;
				creatureSlot.ResetPosition();
				creatureSlot.UpdateAllCellData();
				creatureSlot.m_ReuseScrollView.relativePositionOnReset.y = 0.0f;
				creatureSlot.ResetPosition();
				return;
			}
			else
			{
				// ToArray(typeof(int)) returns a typed Array, which can be cast to int[].
				servantIDs = (int[])ints.ToArray(typeof(int));
			}
			
			
			//오브젝트 캐릭터
			
			ANewGDR.AHandle characterHandle = GameDataRepository.GetHandleCharacter();
			// Hashtable enumeration order is unspecified, so within each pass below the order
			// follows the table's own enumeration.
			System.Collections.Hashtable contents = GameDataRepository.Inst.GetCharacterTable();
			//소환가능한 캐릭터를 미리 체크한다. obj_001 캐릭터들. 
			ArrayList nonObjArr = new ArrayList();
			foreach(DictionaryEntry ele in contents)
			{
				ANewGDR.AData data = ANewGDR.Inst.GetData(characterHandle, ele.Key as string);
				if(classType == 0 || ServantTable.GetTypeByClassType(data.GetValueInt(CharacterTableKey.class_type)) == classType)
				{				
					// Owned servants were already added above, so each pass below only considers
					// characters the player does not have.
					if (References._GamerData.GetServantByTableID(data.GetValueInt(CharacterTableKey.id)) == null)
					{
						//이전티어 모두보유중이면
						if (ServantSummon(data.GetValueInt(CharacterTableKey.id)))
						{
							// The view check runs after ServantSummon, so hidden rows are never
							// added to nonObjArr. If their character_type is 0 or 1, they hit the
							// same check again in a later pass and are skipped there too.
							if (data.GetValueInt(CharacterTableKey.view) == 0)
								continue;
							
							ShowServantInfoBoxUI(data.GetValueInt(CharacterTableKey.id));
							// The row object itself is stored, so the Contains checks below match
							// on that same object.
							nonObjArr.Add(ele.Value);
						}
					}
				}
			}
			
			// Second pass adds unowned, visible rows with character_type 0. Any other
			// character_type is left for the third pass or not shown at all.
			foreach(DictionaryEntry ele in contents)
			{
				TableData data = ele.Value as TableData;
				
				//이미 표현된 목록은 패스.
				if(nonObjArr.Contains(ele.Value))
					continue;
				
				if(classType == 0 || ServantTable.GetTypeByClassType(data.GetValueInt(CharacterTableKey.class_type)) == classType)
				{				
					if (References._GamerData.GetServantByTableID(data.GetValueInt(CharacterTableKey.id)) == null)
					{
						//기본0
						if (data.GetValueInt(CharacterTableKey.character_type) == 0)
						{
							if (data.GetValueInt(CharacterTableKey.view) == 0)
								continue;
							
							ShowServantInfoBoxUI(data.GetValueInt(CharacterTableKey.id));	
						}
					}
				}
			}
			
			// Third pass adds unowned, visible rows with character_type 1 that were not
			// summonable.
			foreach(DictionaryEntry ele in contents)
			{
				TableData data = ele.Value as TableData;
				
				//이미 표현된 목록은 패스.
				if(nonObjArr.Contains(ele.Value))
					continue;
				
				if(classType == 0 || ServantTable.GetTypeByClassType(data.GetValueInt(CharacterTableKey.class_type)) == classType)
				{				
					if (References._GamerData.GetServantByTableID(data.GetValueInt(CharacterTableKey.id)) == null)
					{
						//소모품1
						if (data.GetValueInt(CharacterTableKey.character_type) == 1)
						{
							if (data.GetValueInt(CharacterTableKey.view) == 0)
								continue;
							
							ShowServantInfoBoxUI(data.GetValueInt(CharacterTableKey.id));	
						}
					}
				}
			}
			
			
			// creature 더미
			dummyServnat = new DummyServnat[10];
			for(int i = 0; i < 10; i++)
			{	
				// Placeholder cell IDs run 0, -1, -2 … -9, since i = 0 gives 0.
				ShowServantInfoBoxUI( -1 * i);
				dummyServnat[i] = new DummyServnat();
			}
			
			// This must follow the loop, because SetDummyServnat writes into the entries created
			// there.
			SetDummyServnat();
			
			creatureSlot.m_ReuseScrollView.relativePositionOnReset.y = 1.0f;
			creatureSlot.ResetPosition();
			creatureSlot.UpdateAllCellData();
			creatureSlot.m_ReuseScrollView.relativePositionOnReset.y = 0.0f;
			creatureSlot.ResetPosition();
		}
		
		public class DummyServnat
		{
			public string mName;
			public string mSpriteName;
			public int mStoneMax;		
		}
		
		/// <summary>
		/// Re-runs OnShow through Show with the stored class filter.
		/// </summary>
		public void Refresh()
		{	Show(classType); }

		/// <summary>
		/// tab1 is switched on, then whichever toggle is active in its group is switched off.
		/// </summary>
		public void Close()
		{
			tab1.value = true; 
			UIToggle taggle = UIToggle.GetActiveToggle(tab1.group);
			if(taggle != null)
			{	taggle.value = false; }		
			creatureSlot.ClearPrefab();
			
			LobbySceneLogic.Inst.ShowNotify();
			
			// IsClickUse is cleared right after the request is sent, without waiting for the
			// response.
			if(References._GamerData.Inven.IsClickUse)
			{	RequestExpWaterUse(); }
			References._GamerData.Inven.IsClickUse = false;

			if(LobbySceneLogic.Inst.IsNewAchievement())
			{ References.Inst.IsNewQuest = true; }
			else
			{ References.Inst.IsNewQuest = false; }

			Hide();
		}
	
		/// <summary>
		/// Same as Close, except IsClickUse and IsNewQuest are not touched here. The flag is
		/// cleared only by RequestExpWaterUse's empty-list path or by a successful response.
		/// </summary>
		public void TutirialClose()
		{
			tab1.value = true; 
			UIToggle taggle = UIToggle.GetActiveToggle(tab1.group);
			if(taggle != null)
			{	taggle.value = false; }		
			creatureSlot.ClearPrefab();
			
			LobbySceneLogic.Inst.ShowNotify();
			
			if(References._GamerData.Inven.IsClickUse)
			{	RequestExpWaterUse(); }
			
			Hide();
		}

		/// <summary>
		/// The guardian update runs first, then the PvP data request when IsPvPUpdate is set, then
		/// Close.
		/// </summary>
		public void UIClose()
		{
			// 서번트 슬롯 순서 변경 갱신
			References._GamerData.IsGuardianUpdate();
			// 경험 물약 적용 시
			if(References._GamerData.IsPvPUpdate)
			{	References._GamerData.RquestPvPDatUpdata(null); }
			// 창 닫기
			Close();
		}

		/// <summary>
		/// Builds one UseExpPotion per servant with TotalCount &gt; 0, using tableID as
		/// guardian_no. For example, servants with counts 3 and 0 give a single entry with count 3.
		/// </summary>
		private void RequestExpWaterUse()
		{
			List<ServerDataScheme.UseExpPotion> listPotion = new List<ServerDataScheme.UseExpPotion>();
			
			foreach(Servant item in References._GamerData.guardians.mGuardianList)
			{
				if(item.expWater.TotalCount > 0)
				{
					ServerDataScheme.UseExpPotion servantExpUseRequest = new ServerDataScheme.UseExpPotion();
					servantExpUseRequest.guardian_no = item.tableID;
					servantExpUseRequest.count = item.expWater.TotalCount;
				
					listPotion.Add(servantExpUseRequest);			
				}
			}

			if(listPotion.Count > 0)
			{
				// One request carries every entry along with Inven.ExpTableId, and its result goes
				// to OnExpWaterUseResponse.
				NetworkProcessor.Inst.RequestOtherPath(new Potion(References._GamerData.Inven.ExpTableId, listPotion), OnExpWaterUseResponse);
			}
			else
			{
				// With nothing to send, the exp water is reset and the Item tab is reopened
				// locally, with no server call.
				foreach(Servant item in References._GamerData.guardians.mGuardianList)
				{
					ExpWater Expwater = new ExpWater();
					item.expWater = Expwater;
				}

				LobbySceneLogic.Inst.invenUpperObject.mInventoryUI.Show(InventoryUI.InventoryTab.Item);
				References._GamerData.Inven.IsClickUse = false;
			}
		}

		public void OnExpWaterUseResponse(Msg.ResultRequestServer _msg)
		{	
			// On an error result, every servant's exp water is reset and the method returns,
			// leaving inventory and IsClickUse unchanged.
			if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{	
				foreach(Servant item in References._GamerData.guardians.mGuardianList)
				{
					ExpWater Expwater = new ExpWater();
					item.expWater = Expwater;
				}

				return; 
			}

			References._GamerData.nowTime = double.Parse(_msg.data["now"].ToString());

			// The "guardians" object maps table-ID strings to exp/level pairs; each key is parsed
			// back to an int to find the servant.
			Dictionary<string, ServerDataScheme.ServantExp> guardians = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.ServantExp>>(_msg.data["guardians"].ToJson());
			foreach(KeyValuePair<string, ServerDataScheme.ServantExp> pair in guardians)
			{
				Servant servant = References._GamerData.GetServantByTableID(int.Parse(pair.Key));
				servant.exp = pair.Value.exp;
				servant.level = pair.Value.level;
				
				// Only servants named in the response have their exp water reset here.
				ExpWater Expwater = new ExpWater();
				servant.expWater = Expwater;
			}

			LitJson.JsonData inventories = _msg.data["inventory"];
			// Only the first inventory entry is applied: its count is deleted for its table_id.
			References._GamerData.Inven.DeleteItem(int.Parse(inventories[0]["table_id"].ToString()), int.Parse(inventories[0]["count"].ToString()));

			LobbySceneLogic.Inst.invenUpperObject.mInventoryUI.Show(InventoryUI.InventoryTab.Item);
			References._GamerData.Inven.IsClickUse = false;
		}

		
		private void ShowServantInfoBoxUI(int _servantId)
		{	creatureSlot.AddItem(_servantId, false); }		

		/// <summary>
		/// 해당 가디언 소환이 가능한지 체크 (이미 소환된 가디언은 체크할 필요가 없다)
		/// </summary>
		/// <param name="_servantId"></param>
		private bool ServantSummon(int _servantId)
		{
			// 이전 티어 소환에 필요한 가디언 조각 수
			ANewGDR.AData data = GameDataRepository.Inst.GetCharacterTableData(_servantId);

			// Grade 0 rows are never summonable.
			if(data.GetValueInt(CharacterTableKey.grade) == 0)
			{	return false; }

			// A character with no matching inventory item counts as 0 stones.
			Inventory.Item item = References._GamerData.Inven.InInvenToCharacterID(_servantId);
			int itemCount = item == null ? 0 : item.stackCount;

			int summonStone = 0;

			// The requirement is the sum of CostTable.GetStoneMax over grades 1 to the row's
			// grade. For grade 3 it is GetStoneMax(1) + GetStoneMax(2) + GetStoneMax(3), and the
			// method returns true when the stone count is at least that total.
			for(int i = 1; i <= (int)data.GetValueInt(CharacterTableKey.grade); i++)
			{	summonStone += CostTable.GetStoneMax(i); }

			if(itemCount >= summonStone)
			{	return true; }

			return false;
		}
		
		/// <summary>
		/// Writes fixed values into indexes 0 to 9, so dummyServnat must already hold ten created
		/// entries.
		/// </summary>
		void SetDummyServnat ()
		{
			dummyServnat[0].mName = "붉은돼지";
			dummyServnat[0].mSpriteName = "MB4";
			dummyServnat[0].mStoneMax = 10;
		
			dummyServnat[1].mName = "엘리스";
			dummyServnat[1].mSpriteName = "hara1";
			dummyServnat[1].mStoneMax = 30;
			
			dummyServnat[2].mName = "바이킹스";
			dummyServnat[2].mSpriteName = "toto4";
			dummyServnat[2].mStoneMax = 10;
			
			dummyServnat[3].mName = "토르";
			dummyServnat[3].mSpriteName = "thor4";
			dummyServnat[3].mStoneMax = 10;
			
			dummyServnat[4].mName = "티프";
			dummyServnat[4].mSpriteName = "baron3";
			dummyServnat[4].mStoneMax = 80;
			
			dummyServnat[5].mName = "휴고";
			dummyServnat[5].mSpriteName = "caca2";
			dummyServnat[5].mStoneMax = 10;
			
			dummyServnat[6].mName = "타르트";
			dummyServnat[6].mSpriteName = "popo4";
			dummyServnat[6].mStoneMax = 10;
			
			dummyServnat[7].mName = "철가면무사";
			dummyServnat[7].mSpriteName = "thor1";
			dummyServnat[7].mStoneMax = 30;
			
			dummyServnat[8].mName = "특수부대원";
			dummyServnat[8].mSpriteName = "Kang_Attacker_Babarian";
			dummyServnat[8].mStoneMax = 50;
			
			dummyServnat[9].mName = "메데이아";
			dummyServnat[9].mSpriteName = "hara4";
			dummyServnat[9].mStoneMax = 30;
		}
	}
}
