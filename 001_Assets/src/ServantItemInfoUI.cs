/*
 * Shows the detail popup for one seal slot of a servant and drives equipping or combining that
 * seal. Init uses the slot's preloaded item to choose the confirm button's label and the handler
 * it names through signalOnClick, picking between equipped, owned, craftable and obtain-elsewhere
 * cases. Opening the combination tree runs OnClickShowItemCombination2 and then ShowItemDownLevel,
 * which fill the recipe state (tdSealCreation, the four ingredient ids, combinationTargetItemId)
 * that OnClickCombination later reads, so the tree must be shown before a combine request. Server
 * replies update time, inventory and slot data, then play particle effects and sound.
 */
using System.Collections.Generic;
using UnityEngine;
using Fensanix;
using static Fensanix.FunctionCollection;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ServantItemInfoUI : BaseSceneUI
	{
		public Transform effectParticleSystemForPutOn;
		/// <summary>
		/// Indexed by servantSlot.position - 1, so slot positions are treated as 1-based: position
		/// 1 uses element 0. The array needs an entry for every position.
		/// </summary>
		public Transform[] effectTargetsForPutOn;
		/// <summary>
		/// Spawned once at each ingredient slot that is active when a combine request is sent.
		/// </summary>
		public Transform effectParticleSystemForCombineSub;

		public ServantItemUI servantItemUI;
		public UIClickEvent buttonCfm;
		public UIClickEvent buttonToge; // 조합법
		public GameObject objLeft;
		public GameObject objRight;
		public UISprite stickIcon;
		public UISprite itemBack;
		public UISprite itemFrame;

		public GameObject itemDownLevel;
		public GameObject itemCombinationLevel;
		public GameObject needQty;

		public GameObject objTree;

		public GameObject objHowToGet;
		public GameObject back;
		public SealEffectUI sealEffectUI;
		public UIScrollView itemDescScroll;

		/// <summary>
		/// Recipe row of the item currently shown in the tree. Only ShowItemDownLevel sets it, and
		/// OnClickCombination reads its counts and gold.
		/// </summary>
		private AData tdSealCreation;
		private int combinationTargetItemId;

		/// <summary>
		/// Ingredient ids from the recipe row, in slot order. An id of 0 means that ingredient slot
		/// is unused.
		/// </summary>
		private int downLevelItem1Id;
		private int downLevelItem2Id;
		private int downLevelItem3Id;
		private int downLevelItem4Id;

		private string message;
		/// <summary>
		/// Depth of the current item in the breadcrumb row under itemCombinationLevel, where 0 is
		/// the slot's own seal.
		/// </summary>
		private int itemCombinationLevelSelected;

		/// <summary>
		/// Count of non-zero ingredients. It is passed with itemMixIds to the combine effect.
		/// </summary>
		private int itemMixSize;
		private int[] itemMixIds;

		private Servant servant;
		private ServantSlot servantSlot;
		GameObject root;

		/// <summary>
		/// Loads the recipe for _itemId and shows one child slot per non-zero ingredient. The
		/// overload's return values are summed into itemMixSize, and the connector icon is sized to
		/// match.
		/// </summary>
		private void ShowItemDownLevel(int _itemId)
		{
			combinationTargetItemId = _itemId;
			tdSealCreation = GameDataRepository.Inst.GetServantSealCreationTableData(combinationTargetItemId);
			downLevelItem1Id = tdSealCreation.GetValueInt(SealCreationTableKey.item1_id);
			downLevelItem2Id = tdSealCreation.GetValueInt(SealCreationTableKey.item2_id);
			downLevelItem3Id = tdSealCreation.GetValueInt(SealCreationTableKey.item3_id);
			downLevelItem4Id = tdSealCreation.GetValueInt(SealCreationTableKey.item4_id);

			int psibCount = 0;
			psibCount += ShowItemDownLevel(downLevelItem1Id, 0);
			psibCount += ShowItemDownLevel(downLevelItem2Id, 1);
			psibCount += ShowItemDownLevel(downLevelItem3Id, 2);
			psibCount += ShowItemDownLevel(downLevelItem4Id, 3);
			itemMixSize = psibCount;
			UIGrid itemDownLevelGrid = itemDownLevel.GetComponent<UIGrid>();
			itemDownLevelGrid.Reposition();
			// The cast applies to cellWidth before the multiply. The connector spans from the
			// first shown cell to the last: with 3 ingredients and cellWidth 100, the height is
			// 100 * 2 = 200.
			stickIcon.height = (int)itemDownLevelGrid.cellWidth * (psibCount - 1);
		}

		/// <summary>
		/// Returns 1 when the ingredient slot at _index is shown and 0 when it is hidden, so the
		/// caller can count ingredients by summing. itemDownLevel must have a child at every index
		/// from 0 to 3.
		/// </summary>
		private int ShowItemDownLevel(int _itemId, int _index)
		{
			int result = 0;

			if (_itemId != 0) {
				itemDownLevel.transform.GetChild(_index).gameObject.SetActive(true);
				// Clicking an ingredient drills one level deeper. The text after the comma has the
				// id_depth form that OnClickShowItemCombination3 splits on '_': at depth 0,
				// ingredient 5012 gives "5012_1".
				itemDownLevel.transform.GetChild (_index).GetComponentInChildren<UIClickEvent> ().signalOnClick.functions [0].param2 = "OnClickShowItemCombination3," + _itemId + "_" + (itemCombinationLevelSelected+1);
				result++;
			} else {
				itemDownLevel.transform.GetChild(_index).gameObject.SetActive(false);
			}

			return result;
		}

		protected override void OnInit()
		{
		}

		
		#region Start

		/// <summary>
		/// A null slot changes nothing, because both blocks check for null. Each call resets the
		/// tree depth to 0 and re-enables the confirm button.
		/// </summary>
		public void Init(ServantSlot _servantSlot, int _id, GameObject _root)
		{
			if (_servantSlot != null )
			{
				back.SetActive(true);
				window.SetActive(true);
				itemDescScroll.ResetPosition();

				// This servant's level is compared with the seal's required level in the branches
				// below and again in OnClickOwnSeal.
				servant = References._GamerData.GetServantByTableID(_id);
				root = _root;
				servantSlot = _servantSlot;
				itemCombinationLevelSelected = 0;
				buttonCfm.enabled = true;

				AData tdItem = GameDataRepository.Inst.GetItemTableData(_servantSlot.tableIDPreloaded);
				Util.CheckCondition(tdItem != null, "Invalid Item Table: " + _servantSlot.tableIDPreloaded);

				AData tdItemParam = GameDataRepository.Inst.GetItemParamTableData(_servantSlot.tableIDPreloaded);
				Util.CheckCondition(tdItemParam != null, "Invalid Item Param Table: " + _servantSlot.tableIDPreloaded);

				int itemLevel = tdItem.GetValueInt(ItemTableKey.servant_level);	//필요 용력 레벨 가져오기
				message = string.Empty;

				// For an equipped seal, the button only closes the popup. The quantity display is
				// hidden here, and Close shows it again.
				if (servantSlot.IsEquiped()) //시전중인 인장
				{
					buttonCfm.GetComponentInChildren<UILabel>().text = StringTable.Get("Confirm");
					message = StringTable.Get("ServantNeedLevel") + " : " + itemLevel;
					needQty.SetActive(false);
					buttonCfm.signalOnClick.functions[0].param2 = "Close";

				}
				else if (_servantSlot.GetItemCount() > 0) //보유중인 인장
				{
					buttonCfm.GetComponentInChildren<UILabel>().text = StringTable.Get("PutOn");

					// An owned seal always gets the put-on handler. The message only tells whether
					// the servant's level is high enough.
					if (tdItem.GetValueInt(ItemTableKey.servant_level) > servant.level)
					{
						message = StringTable.Get("ServantNeedLevel") + " : " + itemLevel;
					}
					else
					{
						message = StringTable.Get("ServantGetIt");
					}
					buttonCfm.signalOnClick.functions[0].param2 = "OnClickOwnSeal";
					buttonCfm.signalOnClick.functions[1].inactive = false;
				}
					
				else //미보유 인장
				{
					// For a seal that is not owned, a missing recipe row means it cannot be
					// crafted. The button then opens the how-to-get list with the item id, and the
					// background is hidden. Otherwise the button opens the combination tree.
					AData tdServentSealCreation = GameDataRepository.Inst.GetServantSealCreationTableData(tdItem.GetValueInt(ItemTableKey.id));

					if (tdServentSealCreation == null)
					{
						buttonCfm.GetComponentInChildren<UILabel>().text = StringTable.Get("GetPath");
						buttonCfm.signalOnClick.functions[0].param2 = "OnClickShowHowToGet," + _servantSlot.tableIDPreloaded;
						back.SetActive(false);
					}
					else
					{
						buttonCfm.GetComponentInChildren<UILabel>().text = StringTable.Get("Combination");
						buttonCfm.signalOnClick.functions[0].param2 = "OnClickShowItemCombination";
					}

					if(tdItem.GetValueInt(ItemTableKey.servant_level) > servant.level)
						message = StringTable.Get("ServantNeedLevel") + " : " + itemLevel;
					else
						message = StringTable.Get("ServantGetIt");
				}

				servantItemUI.Init(tdItem, tdItemParam, message);	
			} 

			// The block above does not return, so this second null check stops the rarity coloring
			// for a null slot.
			if (_servantSlot == null)
				return;
			var Item = GameDataRepository.Inst.GetItemTableData(_servantSlot.tableIDPreloaded);
			int rarity_type = Item.GetValueInt(ItemTableKey.rarity_type);
			// Rarity 0 falls back to rarityColorTop1. Every rarity coloring in these files uses
			// the same rule.
			if (rarity_type != 0)
			{
				itemBack.color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity_type);
				itemFrame.color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity_type);
			}
			else
			{
				itemBack.color = Define.Color.rarityColorTop1;
				itemFrame.color = Define.Color.rarityColorTop1;
			}
		}

		/// <summary>
		/// Rewinds both slide tweens and restores the panel layout, so the next Init opens with the
		/// left panel in place, the right panel hidden and the quantity display back on.
		/// </summary>
		private void Close()
		{
			objLeft.GetComponent<TweenPosition>().ResetToBeginning();
			objRight.GetComponent<TweenPosition>().ResetToBeginning();
			window.SetActive(false);
			objLeft.SetActive (true);
			objRight.SetActive (false);
			needQty.SetActive(true);
		}

		#endregion

		#region Current(Put on Stone) Code Zone

		/// <summary>
		/// Checks the level again at click time. Only a servant whose level meets the seal's
		/// requirement sends the equip request.
		/// </summary>
		public void OnClickOwnSeal()
		{
			var item = servantSlot.GetTableDataPreloaded();
			var level = item.GetValueInt(ItemTableKey.servant_level);

			//용력 레벨 충분한지 체크
			if (level > servant.level)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("ServantNeedLevel") + " : " + level);	// 용력 레벨 부족
			}
			else
			{
				OnRequestPutOnItem();	// 시전
			}
		}

		// 인벤토리에 있던 인장 장착 성공시 Call
		public void SetPutOnItem()
		{
			// Applies an equip locally by copying the preloaded id into tableID, with no server
			// data involved.
			servantSlot.tableID = servantSlot.tableIDPreloaded;
			Close();
			// The effect plays at the target for this slot's 1-based position.
			Instantiate(effectParticleSystemForPutOn, effectTargetsForPutOn[servantSlot.position - 1].position, new Quaternion());
			ReferencesSound.Inst.Play(GUIACType.snd_inventorymove_rune);
		}

		#endregion

		#region send to Server
		/// <summary>
		/// Sends the servant's table id, the slot position as a string and the seal id. The reply
		/// is handled by OnResponsePutOnItem.
		/// </summary>
		public void OnRequestPutOnItem()
		{
			var request = new Torvaria.Net.Request.Servant.ItemEquip(servant.tableID, servantSlot.position.ToString(), servantSlot.tableIDPreloaded);
			NetworkProcessor.Inst.Request(request, OnResponsePutOnItem);
		}

		private void OnResponsePutOnItem(Msg.ResultRequestServer _msg)
		{
			// On an error result the handler returns at once and the popup stays open.
			bool success = Net.Response.CheckErrorMsg(_msg.error, _msg.result);
			if (success == false)
			{
				return;
			}

			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			// 장착된 용력 정보 갱신
			var items = _msg.data["guardians"][0]["equips"];
			// The slot takes the table_id of the first equip entry of the first guardian in the
			// reply, so the stored id comes from the server, not from tableIDPreloaded.
			servantSlot.tableID = int.Parse(items[0]["table_id"].ToString());

			// The reply's items object is deserialized as a map of item schemes and merged into
			// the inventory.
			Dictionary<string, ServerDataScheme.Item> ss = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Item>>(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(ss);

			Close();
			Instantiate(effectParticleSystemForPutOn, effectTargetsForPutOn[servantSlot.position - 1].position, new Quaternion());
			ReferencesSound.Inst.Play(GUIACType.snd_inventorymove_rune);
		}
        #endregion


		#region Item Combination

		/// <summary>
		/// Slides the right panel in and roots the tree at the slot's seal, using the current
		/// depth, which Init set to 0. The confirm button stays disabled until
		/// OnResponseItemCombine finishes a combine for that same seal.
		/// </summary>
		public void OnClickShowItemCombination()
		{
			objRight.SetActive(true);
			objLeft.GetComponent<TweenPosition>().Play();
			objRight.GetComponent<TweenPosition>().Play();
			buttonCfm.GetComponentInChildren<UILabel>().text = StringTable.Get("PutOn");
			OnClickShowItemCombination2(servantSlot.tableIDPreloaded, itemCombinationLevelSelected);
			buttonCfm.enabled = false;
		}

		/// <summary>
		/// Acts only when the item has no recipe. It shows the stage list, hides the tree and
		/// recipe button, and places the item as the only breadcrumb entry at depth 0.
		/// </summary>
		public void OnClickShowHowToGet(int _ItemId)
		{
			int itemId = _ItemId;
			AData tdServentSealCreation = GameDataRepository.Inst.GetServantSealCreationTableData(itemId);

			if (tdServentSealCreation == null)
			{
				objRight.SetActive(true);
				objLeft.GetComponent<TweenPosition>().Play();
				objRight.GetComponent<TweenPosition>().Play();

				objTree.SetActive(false);
				buttonToge.gameObject.SetActive(false);
				objHowToGet.GetComponent<ServantStageStoneListUI>().Show(itemId);
				AData tdItem = GameDataRepository.Inst.GetItemTableData(itemId);
				ServantItemUI itemDownLevelUI = itemDownLevel.GetComponent<ServantItemUI>();
				itemDownLevelUI.InitRightName(tdItem);

				Color selectedColor = Color.white;
				int sealRarityType = tdItem.GetValueInt(ItemTableKey.rarity_type);

				if (sealRarityType != 0)
				{
					selectedColor = ServantTable.GetRarityColor((ServantTable.RarityType)sealRarityType);
				}


				SetHowToGetItem(0, true, tdItem.GetValue(ItemTableKey.icon), selectedColor);	
			}
		}

		/// <summary>
		/// Works like SetItemCombinationLevel, except the click text is not an integer, so
		/// OnClickShowItemCombination3 returns at its TryParse and clicking this entry does
		/// nothing.
		/// </summary>
		public void SetHowToGetItem(int _index, bool flag, string _spriteName, Color _rarityColor)
		{
			// An index beyond the number of breadcrumb children is ignored.
			if (_index >= itemCombinationLevel.transform.childCount)
				return;

			itemCombinationLevel.transform.GetChild(_index).gameObject.SetActive(flag);

			if (flag)
			{
				itemCombinationLevel.transform.GetChild(_index).transform.FindChild("ItemImg").GetComponent<UISprite>().spriteName = _spriteName;
				itemCombinationLevel.transform.GetChild(_index).transform.FindChild("slotback").GetComponent<UISprite>().color = _rarityColor;
				itemCombinationLevel.transform.GetChild(_index).transform.FindChild("Frame").GetComponent<UISprite>().color = _rarityColor;
				itemCombinationLevel.transform.GetChild(_index).GetComponentInChildren<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickShowItemCombination3, NoSelect";
                itemCombinationLevel.transform.GetChild(_index).transform.FindChild("Select").gameObject.SetActive(true);

                // Deeper breadcrumb entries are hidden, and every other entry loses its Select
                // marker. With 4 children and _index 1, child 0 stays visible, and children 2 and
                // 3 are hidden.
                for (int i = 0; i < itemCombinationLevel.transform.childCount; i++)
                {
					if(i == _index)
						continue;

					if (i > _index)
						itemCombinationLevel.transform.GetChild(i).gameObject.SetActive(false);
						
					itemCombinationLevel.transform.GetChild(i).transform.FindChild("Select").gameObject.SetActive(false);
                }
                    
			}
		}

		/// <summary>
		/// Input has the form "id_depth". If the id does not parse, nothing happens. An item with a
		/// recipe opens as a tree node; an item without one shows its obtain list at that
		/// breadcrumb depth.
		/// </summary>
		public void OnClickShowItemCombination3(string _input)
		{
			string[] inputs = _input.Split(new char[]{'_'});
			int itemId = 0;
			if (int.TryParse(inputs[0], out itemId) == false)
				return;
			Debug.Log("--> OnClickShowItemCombination3 : " + itemId);

			AData tdServentSealCreation = GameDataRepository.Inst.GetServantSealCreationTableData(itemId);

			//레시피가 없다면
			if (tdServentSealCreation == null)
			{
				back.SetActive(false);
				objTree.SetActive(false);
				buttonToge.gameObject.SetActive(false);
				objHowToGet.GetComponent<ServantStageStoneListUI>().Show(itemId);
				AData tdItem = GameDataRepository.Inst.GetItemTableData(itemId);
				ServantItemUI itemDownLevelUI = itemDownLevel.GetComponent<ServantItemUI>();
				itemDownLevelUI.InitRightName(tdItem);

				Color selectedColor = Color.white;
				int sealRarityType = tdItem.GetValueInt(ItemTableKey.rarity_type);

				if (sealRarityType != 0)
				{
					selectedColor = ServantTable.GetRarityColor((ServantTable.RarityType)sealRarityType);
				}

				SetItemCombinationLevel(int.Parse(inputs[1]), true, tdItem.GetValue(ItemTableKey.icon), selectedColor);	
			}
			else
				OnClickShowItemCombination2(itemId, int.Parse(inputs[1]));
		}

		/// <summary>
		/// Order matters. Depth is stored first, because ShowItemDownLevel builds the ingredient
		/// click texts from depth + 1. ShowItemDownLevel must also run before
		/// SetItemCombinationLevel, which puts combinationTargetItemId into the breadcrumb click
		/// text.
		/// </summary>
		public void OnClickShowItemCombination2(int _itemId, int _itemCombinationLevelSelected)
		{
			back.SetActive(true);
			objTree.SetActive(true);
			objHowToGet.SetActive(false);
			buttonToge.gameObject.SetActive(true);
			itemCombinationLevelSelected = _itemCombinationLevelSelected;

			ServantItemUI itemDownLevelUI = itemDownLevel.GetComponent<ServantItemUI>();
			AData tdItem = GameDataRepository.Inst.GetItemTableData(_itemId);
			itemDownLevelUI.Init2(tdItem);
			ShowItemDownLevel(_itemId);

			Color selectedColor = Color.white;
			int sealRarityType = tdItem.GetValueInt(ItemTableKey.rarity_type);

			if (sealRarityType != 0)
			{
				selectedColor = ServantTable.GetRarityColor((ServantTable.RarityType)sealRarityType);
			}

			SetItemCombinationLevel(itemCombinationLevelSelected, true, tdItem.GetValue(ItemTableKey.icon), selectedColor);	
		}
		
		/// <summary>
		/// Marks breadcrumb entry _index as the current item. Its click text returns to
		/// combinationTargetItemId at the same depth, and deeper entries are hidden.
		/// </summary>
		public void SetItemCombinationLevel(int _index, bool flag, string _spriteName, Color _rarityColor)
		{
			if (_index >= itemCombinationLevel.transform.childCount)
				return;

			itemCombinationLevel.transform.GetChild(_index).gameObject.SetActive(flag);

			if (flag)
			{
				itemCombinationLevel.transform.GetChild(_index).transform.FindChild("ItemImg").GetComponent<UISprite>().spriteName = _spriteName;
				itemCombinationLevel.transform.GetChild(_index).transform.FindChild("slotback").GetComponent<UISprite>().color = _rarityColor;
				itemCombinationLevel.transform.GetChild(_index).transform.FindChild("Frame").GetComponent<UISprite>().color = _rarityColor;
				itemCombinationLevel.transform.GetChild(_index).GetComponentInChildren<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickShowItemCombination3," + combinationTargetItemId + "_"+ _index;
                itemCombinationLevel.transform.GetChild(_index).transform.FindChild("Select").gameObject.SetActive(true);

                for (int i = 0; i < itemCombinationLevel.transform.childCount; i++)
                {
					if(i == _index)
						continue;
					
					if (i > _index)
						itemCombinationLevel.transform.GetChild(i).gameObject.SetActive(false);

					itemCombinationLevel.transform.GetChild(i).transform.FindChild("Select").gameObject.SetActive(false);
                }
                    
			}
		}
		#endregion

        #region Send to Server
        /// <summary>
        /// Uses the recipe last loaded by ShowItemDownLevel. Since &amp;&amp; binds tighter than
        /// ||, each id/count pair forms one test: if ingredient 1 needs 3 and the inventory holds
        /// 2, the notice is shown and nothing is sent.
        /// </summary>
        public void OnClickCombination()
		{
			//필요한 하위 인장이 있는데 갯수가 충분치 않다면 
			int downLevelItem1Count = tdSealCreation.GetValueInt(SealCreationTableKey.item1_count);
			int downLevelItem2Count = tdSealCreation.GetValueInt(SealCreationTableKey.item2_count);
			int downLevelItem3Count = tdSealCreation.GetValueInt(SealCreationTableKey.item3_count);
			int downLevelItem4Count = tdSealCreation.GetValueInt(SealCreationTableKey.item4_count);

			if ( (downLevelItem1Id != 0) && (References._GamerData.Inven.GetItemCount(downLevelItem1Id) < downLevelItem1Count) ||
				 (downLevelItem2Id != 0) && (References._GamerData.Inven.GetItemCount(downLevelItem2Id) < downLevelItem2Count) ||
				 (downLevelItem3Id != 0) && (References._GamerData.Inven.GetItemCount(downLevelItem3Id) < downLevelItem3Count) ||
				 (downLevelItem4Id != 0) && (References._GamerData.Inven.GetItemCount(downLevelItem4Id) < downLevelItem4Count))
			{
				References.Inst.sysMsgUI.Show("하위 인장 우선조합");
				return;
			}
			// Gold is checked only after every ingredient count passes.
			int needGold = tdSealCreation.GetValueInt(SealCreationTableKey.gold);

			if (References._GamerData.mGold.mValue < needGold) {
				References.Inst.sysMsgUI.Show (StringTable.Get ("NoGold"));
				return;
			}


			// Only ingredient slots left active by ShowItemDownLevel get an effect.
			foreach (Transform item in itemDownLevel.transform)
			{
				if (item.gameObject.activeSelf)
					Instantiate(effectParticleSystemForCombineSub, item.position, new Quaternion());
			}

			//192021 설명 -> downLevelItem1Id, downLevelItem2Id downLevelItem3Id downLevelItem4Id 들이 좌표 정보 값 사라질 염려가 있어서 따로 값을 복사
			//인장효과 연출을 위한 하위 아이템 Id 값들

			List<int> temp = new List<int>();
			if(downLevelItem1Id != 0)
				temp.Add(downLevelItem1Id);
			if(downLevelItem2Id != 0)
				temp.Add(downLevelItem2Id);
			if(downLevelItem3Id != 0)
				temp.Add(downLevelItem3Id);
			if(downLevelItem4Id != 0)
				temp.Add(downLevelItem4Id);

			// Non-zero ids are packed in slot order. For the same recipe, the array length equals
			// itemMixSize.
			itemMixIds = temp.ToArray();

			var request = new Net.Request.Inventory.ItemCombine (combinationTargetItemId);
			NetworkProcessor.Inst.RequestOtherPath (request, OnResponseItemCombine);
		}

		/// <summary>
		/// On success, syncs time, plays the combine effect, applies payment and adds rewards. It
		/// then refreshes both panels, so owned counts and ingredient counts show the new
		/// inventory.
		/// </summary>
		void OnResponseItemCombine (Msg.ResultRequestServer _msg)
		{
			if (Net.Response.CheckErrorMsg (_msg.error, _msg.result) == false)
				return;

			References._GamerData.NowTimePass (double.Parse (_msg.data ["now"].ToJson ()));
			sealEffectUI.CreateItemMixEffect (itemMixSize, itemMixIds);

			LitJson.JsonData rewards_items = _msg.data ["rewards"] ["items"];
			LitJson.JsonData rewards_material = _msg.data ["rewards"] ["materials"];

			References._GamerData.SetPayment (_msg);
			
			#region 그룹으로 구분
			// Only the first entry of rewards.items is added. Every entry of rewards.materials is
			// added.
			int tableID = int.Parse (rewards_items [0] ["table_id"].ToString ());
			int cnt = int.Parse (rewards_items [0] ["count"].ToString ());
			References._GamerData.Inven.AddItem (tableID, cnt);

			for (int i = 0, iend = rewards_material.Count; i < iend; i++) {
				References._GamerData.Inven.AddItem (int.Parse (rewards_material [i] ["table_id"].ToString ()), int.Parse (rewards_material [i] ["count"].ToString ()));
			}
			#endregion
			
			AData tdItem = GameDataRepository.Inst.GetItemTableData(servantSlot.tableIDPreloaded);
			AData tdItemParam = GameDataRepository.Inst.GetItemParamTableData(servantSlot.tableIDPreloaded);
			// Reuses the message built in Init, so the level text is not recomputed here.
			servantItemUI.Init(tdItem, tdItemParam, message);
			
			
			// When the crafted item is the slot's own seal, the button switches to the put-on
			// handler and is re-enabled.
			if (combinationTargetItemId == servantSlot.tableIDPreloaded)
			{
				buttonCfm.signalOnClick.functions[0].param2 = "OnClickOwnSeal";
				buttonCfm.enabled = true;
			}
			itemDownLevel.GetComponent<ServantItemUI>().Init2(GameDataRepository.Inst.GetItemTableData(combinationTargetItemId));	// 조합 끝난 후 하위아이템 다시 갱신
			LobbySceneLogic.Inst.UpdatePlayerInfo ();
			buttonCfm.signalOnClick.functions[1].inactive = false;
		}

		#endregion
	}
}
