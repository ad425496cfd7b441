/*
 * Drives the screen for upgrading a servant's equipment slot, either by feeding items for
 * experience and paying gold, or by paying crystals for a full upgrade. OnShow takes the
 * ServantSlot and fills the icon, stats, stars and the list of feedable items. Each selection
 * change goes through SetMaterialItems, which rebuilds the preview in SetExp by walking grades
 * with GetMaxExp. GetMaxExp and GetGold also write IsNextGrade, mCash and mGold as side effects,
 * so call order decides the shown values. Server replies update the slot and rerun OnShow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Fensanix.ANewGDR;

namespace Torvaria
{
	public class ServantUpgradeEquipUI : BaseSceneUI
	{
		public UISprite					mIcon;							// 아이콘 이미지
		public UISprite					mFrame;							// 프레임
		public UIGrid					mStarGrid;

		public GameObject[]				mStars;
		public GameObject				mSkill;

		public UILabel					mExp;						
		public UILabel					mGoldLabel;
		public UILabel					mCashLabel;
		public UILabel					mItemName;
		public UILabel					mItemDesc;
		public UIProgressBar			ExpBar;
		
		public UIReuseGrid				mItemList;
		public UIScrollView				mItemDescView;

		public GameObject				mGoldBtn;
		public GameObject				mCashBtn;

		public UILabel					mMaterialItemDescLabel;
		public UILabel					mUpgradeBtn;
		public UILabel					mMaxUpgradeBtn;

		/// <summary>
		/// Set by OnShow from its parameter; every lookup and both server requests read this slot.
		/// </summary>
		private ServantSlot				mServantSlot = null;					// 슬롯 정보
		/// <summary>
		/// Must be set through SetServnat before an upgrade is confirmed, since both requests and
		/// both replies read its tableID.
		/// </summary>
		private Servant					mServant = null;						// 서번트 정보
		private int						mSlotNum;

		/// <summary>
		/// Sum of per-grade COST values built by GetGold calls; it is not what the gold label
		/// shows.
		/// </summary>
		private int						mGold;									// 필요 골드
		/// <summary>
		/// Gold shown and checked for a feed upgrade: material experience times mExpGold.
		/// </summary>
		private int						mTotalGold;								// 전체 비용
		/// <summary>
		/// MAX_COST of the last row GetMaxExp read; this is the crystal price shown and checked for
		/// the full upgrade.
		/// </summary>
		private int						mCash;									// 필요 캐쉬
		
		/// <summary>
		/// E.g. materials worth 30 experience cost 30 × 100 = 3000 gold.
		/// </summary>
		private int						mExpGold = 100;							// 1 경험치 당 골드


		private int						mGrade;									// 등급
		private int						mMaxGrade;								// 최대 등급

		/// <summary>
		/// Total experience needed from the slot's current grade to the maximum grade, summed in
		/// EquipInfoInit.
		/// </summary>
		private float					mMaxExp;								// 최대 경험치
		/// <summary>
		/// Slot experience plus selected material experience; SetMaterialItems zeroes it before
		/// SetExp adds to it.
		/// </summary>
		private float					mExpValue;								// 나올 경험치

		/// <summary>
		/// Written by each GetMaxExp and GetGold call: true when the looked-up grade row was
		/// missing or belonged to another rarity, so the previous row was used.
		/// </summary>
		private bool					IsNextGrade;							// 다음 등급

		/// <summary>
		/// Selected feed items as table id to count; IsMaxExp and SetExp sum it, and the feed
		/// request sends it.
		/// </summary>
		private Dictionary<int, int>	mMaterialItems;							// 먹일 아이템 리스트
		private List<int>				mMaterialItemList;						// 아이템 리스트

		protected override void			OnShow(object _param)
		{
			// New collections on each show, so reopening the screen or a server reply drops any
			// earlier selection.
			mMaterialItems = new Dictionary<int, int>();
			mMaterialItemList = new List<int>();

			mServantSlot = (ServantSlot)_param;

			EquipInfoInit();
			SetLabel();			// 텍스트 초기화

			if (mItemList.transform.childCount == 0)
			{
				mItemList.InitData();
			}

			mItemList.ClearItem();

			Dictionary<int, Inventory.Item> Items = References._GamerData.Inven.GetInvenItems();

			// Upgrade materials are added in a first pass so they appear ahead of the experience
			// items from the second pass.
			foreach (Inventory.Item item in Items.Values)								// 전체 아이템 목록에서 재료아이템 추출
			{
				if (ItemTable.GetItemType(item.GetTableData()) == ItemTable.ItemType.UpgradeMaterial)	// 재료 아이템일 시
				{
					MaterialItemSlot.Item	MaterialItems	= new MaterialItemSlot.Item(item.tableID, item, gameObject);
					mItemList.AddItem(MaterialItems);
				}
			}

			foreach (Inventory.Item item in Items.Values)								// 전체 아이템 목록에서 경험치를 주는 아이템 추출
			{
				if (ItemTable.GetItemType(item.GetTableData()) != ItemTable.ItemType.UpgradeMaterial)	// 재료 아이템이 아닐 시
				{
					int		Exp	= item.GetTableData().GetValueInt(ItemTableKey.ITEM_EXP);
					if (Exp > 0)
					{
						MaterialItemSlot.Item	MaterialItems	= new MaterialItemSlot.Item(item.tableID, item, gameObject);
						mItemList.AddItem(MaterialItems);
					}
				}
			}

			mItemList.UpdateAllCellData();
			mItemList.ResetPosition();

			mItemDescView.ResetPosition();
		}

		public void							SetLabel()
		{
			mMaterialItemDescLabel.text	= StringTable.Get("$$MaterialItemSelect");
			mUpgradeBtn.text			= StringTable.Get("$$SkillEnchant");
			mMaxUpgradeBtn.text			= StringTable.Get("$$MaxCount") + StringTable.Get("$$SkillEnchant");
		}

		public void							SetServnat(Servant _servnat)
		{
			mServant	= _servnat;
		}

		public void							SetSlotNum(int _Num)
		{
			mSlotNum	= _Num;
		}

		private void						EquipInfoInit()
		{
			// 업그레이드 버튼 활성화
			mCashBtn.SetActive(true);
			// Both buttons are re-enabled first because the max-grade branch below hides them and
			// the panel is reused.
			mGoldBtn.SetActive(true);

			AData						itemTable		= GameDataRepository.Inst.GetItemTableData(mServantSlot.tableID);

			mIcon.spriteName						= itemTable.GetValue(ItemTableKey.icon);				// 아이템 썸네일 이미지
			int					RareType			= itemTable.GetValueInt(ItemTableKey.rarity_type);		// 등급 타입 지정
			Color				RareColor			= ServantTable.GetRarityColor((ServantTable.RarityType)RareType);	// 등급 컬러 지정
			mFrame.color											= RareColor;							// 프레임 등급 컬러 지정
			
			mItemName.text											= itemTable.GetValue(ItemTableKey.name_str);	// 아이템 이름

			mGrade					= mServantSlot.grade;													// 아이템 등급 반환
			mMaxGrade				= itemTable.GetValueInt(ItemTableKey.MAX_UPGRADE);						// 아이템 최대 등급 반환
			SetEquipmentState(mServantSlot.tableID);

			// E.g. grade 1 with MAX_UPGRADE 4 adds the requirements of grades 1, 2 and 3.
			mMaxExp					= 0;
			for (int i = mServantSlot.grade; i < mMaxGrade; i++)
			{
				mMaxExp				+= GetMaxExp(RareType, i);
			}

			mStarGrid.gameObject.SetActive(true);

			// Stars 0 to grade-1 are lit and the rest hidden, so mStars needs at least grade
			// entries.
			for (int i = 0; i < mServantSlot.grade; i++)
			{
				mStars[i].SetActive(true);
			}

			for (int i = mServantSlot.grade; i < mStars.Length; i++)
			{
				mStars[i].SetActive(false);
			}

			// Adds the current grade's COST to mGold, which is not reset here.
			GetGold(itemTable.GetValueInt(ItemTableKey.rarity_type), mGrade);
			mStarGrid.Reposition();

			if (mMaxGrade > mGrade)
			{
				SetExp(itemTable);
			}
			else
			{
				mExp.text				= "Max";

				ExpBar.value			= 1;
				mCashBtn.SetActive(false);
				mGoldBtn.SetActive(false);
			}

			// mCash holds whatever the last GetMaxExp call stored; at max grade no call runs here,
			// so it keeps an earlier value.
			mCashLabel.text				= mCash.ToString();

		}

		/// <summary>
		/// Joins the stat lines with CRLF between them and none after the last, e.g. "A" and "B"
		/// give "A\r\nB"; the collider is then resized to the new text.
		/// </summary>
		public void							SetEquipmentState(int _ItemID)
		{
			string[]			StatusStrings	= ItemTable.GetItemStatDesc(_ItemID, mGrade);
			string				ResultString	= string.Empty;

			for (int i = 0; i < StatusStrings.Length; i++)
			{
				if (i < StatusStrings.Length - 1)
				{
					ResultString += StatusStrings[i] + "\r\n";
				}
				else
				{
					ResultString += StatusStrings[i];
				}
				
			}

			mItemDesc.text			= ResultString;
			mItemDesc.ResizeCollider();

		}

		/// <summary>
		/// True at max grade, or when slot experience plus each selected item's ITEM_EXP × count
		/// reaches mMaxExp; e.g. mMaxExp 500, exp 100 and two items of 150 give 400, so false.
		/// </summary>
		public bool							IsMaxExp(int _TableID, int _Count)					// 경험치 만땅 체크
		{
			if (mMaxGrade <= mGrade)														// 아이템을 그만 먹일 수 있는지 알려줌
			{
				return true;
			}

			AData						itemTable		= GameDataRepository.Inst.GetItemTableData(mServantSlot.tableID);

			int					RareType			= itemTable.GetValueInt(ItemTableKey.rarity_type);		// 등급 타입 지정
			AData				upgradeTable		= null;

			if (RareType == 1)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_two_start);
			}
			else if (RareType == 2)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_three_start + mGrade);
			}
			else if (RareType == 3)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_four_start + mGrade);
			}

			float						MaxExp			= upgradeTable.GetValueInt(ItemUpgradeTableKey.UPGRADE_EXP);


			float							ExpValue	= 0;								// 전체 경험치 계산용 변수

			AData							itemTData;											// 아이템 데이터 변수

			if (mMaterialItems.Count <= 0)														// 먹일 아이템이 없을 때
			{
				ExpValue							= mServantSlot.exp;				// 먹일 아이템이 없을 시 기본 경험치 값으로 설정
			}

			else
			{
				ExpValue							+= mServantSlot.exp;				// 모인 경험치 추가

				foreach (KeyValuePair<int, int> kvp in mMaterialItems)							// 먹일 경험치 값 계산
				{
					itemTData						= GameDataRepository.Inst.GetItemTableData(kvp.Key);					// 먹는 아이템 데이터 테이블 받아오기

					float				Exp			= itemTData.GetValueInt(ItemTableKey.ITEM_EXP) * kvp.Value;
					ExpValue						+= Exp;
				}
			}

			if (ExpValue < mMaxExp)
			{

				return false;
			}
			else
			{

				return true;
			}
			
		}

		/// <summary>
		/// A new id is added with the given count, even zero; an existing id is removed at count
		/// zero or below and otherwise overwritten.
		/// </summary>
		public void							SetMaterialItems(int _TableID, int _Count)			// 아이템 먹인 데이터 갱신용
		{
			if (!mMaterialItems.ContainsKey(_TableID))										// 아이템의 갯수 따라 갱신
			{
				mMaterialItems.Add(_TableID, _Count);
			}
			else if (_Count <= 0)
			{
				mMaterialItems.Remove(_TableID);
			}
			else
			{
				mMaterialItems[_TableID] = _Count;
			}

			// mExpValue is zeroed here because SetExp adds to it rather than assigning it.
			AData						itemTable		= GameDataRepository.Inst.GetItemTableData(mServantSlot.tableID);
			mExpValue				= 0;
			SetExp(itemTable);
		}

		/// <summary>
		/// The loop keeps the last match, so a repeated id loses only its last occurrence; an id
		/// not in the list leaves it unchanged.
		/// </summary>
		public void							MinusMaterialItems(int _TableID)					// 아이템 삭제 명령
		{
			int NoFind = -1;																// 만약 아이템이 없을 시 -1을 던짐
			for (int i = 0; i < mMaterialItemList.Count; i++)
			{
				if (mMaterialItemList[i] == _TableID)
				{
					NoFind				= i;
				}
			}

			if (NoFind == -1)																// 아이템 미 발견 시 return
			{
				return;
			}

			mMaterialItemList.RemoveAt(NoFind);												// 아이템 삭제


		}
		
		public void							SetMaterialItems(int _TableID)						// 슬롯에 넣을 용 아이템 리스트 넣는 용
		{
			mMaterialItemList.Add(_TableID);
		}

		/// <summary>
		/// Rebuilds the label, bar and gold preview from mServantSlot and mMaterialItems; with no
		/// selection it shows the slot's own experience against its current grade and zero gold.
		/// </summary>
		private void						SetExp(AData _ItemTd)								// 실제 표시되는 계산 값
		{
			int					RareType			= _ItemTd.GetValueInt(ItemTableKey.rarity_type);	// 아이템 종류 설정

			float				MaxExp				= 0;											// 최대 경험치 량
			int					ItemGrade			= mServantSlot.grade;							// 아이템 리스트 종류
			float				ExpValue			= 0;											// 전체 경험치 계산용 변수
			float				MaterialExp			= 0;											// 재료 경험치량만 계산
			float				TotalExp			= 0;							
			int					MaxItemGrade		= mServantSlot.grade;

			if (mMaterialItems.Count <= 0)																// 먹일 아이템이 없을 때
			{
				ExpValue													= mServantSlot.exp;				// 먹일 아이템이 없을 시 기본 경험치 값으로 설정
				mGrade														= ItemGrade;

				MaxExp														= GetMaxExp(RareType, ItemGrade);

				mTotalGold													= 0;									
				mGold														= 0;

				TotalExp													= MaxExp;
				ExpValue													= mServantSlot.exp;
			}

			else
			{
				int					ItemCount			= 0;													// 아이템 갯수만 계산
				int					IsItemCount			= 0;													// 계산된 값이 하나도 없으면 초기 세팅

				mTotalGold														= 0;

				mExpValue													+= mServantSlot.exp;				// 모인 경험치 추가
				ExpValue													+= mServantSlot.exp;

				foreach (KeyValuePair<int, int> kvp in mMaterialItems)										// 먹일 경험치 값 계산
				{
					AData				itemTData		= GameDataRepository.Inst.GetItemTableData(kvp.Key);	// 먹는 아이템 데이터 테이블 받아오기

					float				Exp				= itemTData.GetValueInt(ItemTableKey.ITEM_EXP) * kvp.Value;
					mExpValue												+= Exp;
					ExpValue												+= Exp;
					MaterialExp												+= Exp;
				}

				// Gold depends only on material experience, not on the slot's stored experience.
				mTotalGold														= (int)(MaterialExp * mExpGold);

				if (mExpValue < mMaxExp)																	// 만약 계산한 경험치가 최대 경험치보다 낮을 시
				{
					ExpValue												= mExpValue;

					TotalExp												= ExpValue;
																											// 경험치 계산
					for (int i = mServantSlot.grade; i < mMaxGrade; i++)
					{
						// Each grade whose requirement is met raises the preview grade and carries
						// the rest forward; e.g. requirements 50 then 60 with 120 experience give
						// two grades and 10 left over when the following rows exist.
						MaxExp												= GetMaxExp(RareType, i);			// 등급에 따른 필요경험치 검색

						if (ExpValue >= MaxExp)																// 경험치가 넘칠 시
						{
							ItemGrade++;
							// This call rewrites IsNextGrade for grade i + 1, so the branch below
							// depends on whether that next row exists in this rarity.
							float			NextMaxExp										= GetMaxExp(RareType, i + 1);
																											// 캐릭터 자체만으로 등급을 건너 뛸 수 있을 시
							if (!IsNextGrade)
							{
								ExpValue															-= MaxExp;
								MaxExp																= NextMaxExp;
							}
							else																			// 캐릭터 자체만으로는 부족할 시
							{
								// When the next row fell back, experience is pinned to the current
								// requirement and the walk stops.
								ExpValue															= MaxExp;
								IsNextGrade															= false;
								break;
							}
						}
						else
						{
							break;
						}
					}

					mGrade														= ItemGrade;

				}
				else																// 계산한 경험치가 최대 경험치보다 클 시
				{
					// At or above the total, the preview jumps to max grade with a full bar, using
					// the requirement read for mMaxGrade.
					ExpValue													= GetMaxExp(RareType, mMaxGrade);

					MaxExp														= ExpValue;
					mGrade														= mMaxGrade;			
				}

				if (mServantSlot.grade == mGrade)
				{
					if (ExpValue <= mServantSlot.exp)
					{
						ExpValue												= mServantSlot.exp;
					}
				}

				// 최대 등급이 아닐 시
				if (mGrade < mMaxGrade)
				{
					// mGold is rebuilt as the COST sum of grades 0 through mGrade, e.g. mGrade 2
					// adds three rows.
					mGold														= 0;
					for (int i = 0; i < mGrade + 1; i++)
					{
						GetGold(RareType, i);
					}
				}
			}

			mExp.text			= ExpValue.ToString() + "/" + MaxExp.ToString();									// UI 갱신
			// A zero requirement makes this float division give NaN or infinity rather than throw.
			ExpBar.value		= ExpValue / MaxExp;
			mGoldLabel.text		= mTotalGold.ToString();
		}

		/// <summary>
		/// The row id is the rarity band start plus the grade, for rarity types 1 to 3. If that row
		/// is missing or its RARITY_ID differs, the previous row id is used and IsNextGrade is set.
		/// mCash is overwritten with the used row's MAX_COST on every call.
		/// </summary>
		private float						GetMaxExp(int _rarityType, int _Grade)			// 각 등급에 필요한 경험치 량을 찾는 곳
		{
			AData				upgradeTable		= null;															// 등급에 따른 필요수치 리턴
			float				MaxExp				= 0;															// 필요 경험치
			IsNextGrade								= false;														// 다음 등급으로 넘어갈 수 있는지 체크
			int					CheckRareType		= 0;
			if (_rarityType == 1)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_two_start + _Grade);
				CheckRareType	= ItemUpgradeTableKey.rarity_two_start + _Grade;
			}
			else if (_rarityType == 2)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_three_start + _Grade);
				CheckRareType	= ItemUpgradeTableKey.rarity_three_start + _Grade;
			}
			else if (_rarityType == 3)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_four_start + _Grade);
				CheckRareType	= ItemUpgradeTableKey.rarity_four_start + _Grade;
			}

			if (upgradeTable == null)
			{
				IsNextGrade		= true;
			}

			if (upgradeTable != null && upgradeTable.GetValueInt(ItemUpgradeTableKey.RARITY_ID) == _rarityType)
			{
				MaxExp			= upgradeTable.GetValueInt(ItemUpgradeTableKey.UPGRADE_EXP);
			}
			else
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(CheckRareType-1);
				MaxExp			= upgradeTable.GetValueInt(ItemUpgradeTableKey.UPGRADE_EXP);
				IsNextGrade		= true;
			}

			mCash				= upgradeTable.GetValueInt(ItemUpgradeTableKey.MAX_COST);

			return MaxExp;
		}

		/// <summary>
		/// Same row choice and fallback as GetMaxExp, including the IsNextGrade update, but adds
		/// the row's COST to mGold.
		/// </summary>
		private void						GetGold(int _rarityType, int _Grade)				// 필요 골드 획득
		{
			AData				upgradeTable		= null;															// 등급에 따른 필요수치 리턴
			float				MaxExp				= 0;															// 필요 경험치
			IsNextGrade								= false;														// 다음 등급으로 넘어갈 수 있는지 체크
			int					CheckRareType		= 0;
			if (_rarityType == 1)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_two_start + _Grade);
				CheckRareType	= ItemUpgradeTableKey.rarity_two_start + _Grade;
			}
			else if (_rarityType == 2)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_three_start + _Grade);
				CheckRareType	= ItemUpgradeTableKey.rarity_three_start + _Grade;
			}
			else if (_rarityType == 3)
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(ItemUpgradeTableKey.rarity_four_start + _Grade);
				CheckRareType	= ItemUpgradeTableKey.rarity_four_start + _Grade;
			}

			if (upgradeTable == null)
			{
				IsNextGrade		= true;
			}

			if (upgradeTable != null && upgradeTable.GetValueInt(ItemUpgradeTableKey.RARITY_ID) == _rarityType)
			{
				MaxExp			= upgradeTable.GetValueInt(ItemUpgradeTableKey.UPGRADE_EXP);
			}
			else
			{
				upgradeTable	= GameDataRepository.Inst.GetItemUpgardeTableData(CheckRareType - 1);
				MaxExp			= upgradeTable.GetValueInt(ItemUpgradeTableKey.UPGRADE_EXP);
				IsNextGrade		= true;
			}

			mGold		+= upgradeTable.GetValueInt(ItemUpgradeTableKey.COST);
		}

		/// <summary>
		/// Sends every selected item id and count, along with the servant id, the slot item id and
		/// the position as a string.
		/// </summary>
		private void						OnOKUpgradeItem(params object[] _params)
		{
			List<ServerDataScheme.SellItem> sellItem = new List<ServerDataScheme.SellItem>();
			foreach (var items in mMaterialItems)
			{
				sellItem.Add(new ServerDataScheme.SellItem() { item_no = items.Key, count = items.Value });

			}

			NetworkProcessor.Inst.Request(new Net.Request.Inventory.Enhance(mServant.tableID, mServantSlot.tableID
				, mServantSlot.position.ToString(), sellItem), OnResponseUpgradeItem);
		}

		private void						OnCancelUpgradeItem(params object[] _params)
		{
		}

		/// <summary>
		/// On an error reply nothing changes. Otherwise payment is applied, and grade and exp are
		/// read from guardians, servant id, p_equips and position in the reply. The returned items
		/// go to the inventory, and OnShow redraws with a cleared selection.
		/// </summary>
		private void						OnResponseUpgradeItem(Msg.ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

			References._GamerData.SetPayment(_msg);

			LitJson.JsonData			slotData		= _msg.data["guardians"][mServant.tableID.ToString()]["p_equips"][mServantSlot.position.ToString()];
			mServantSlot.grade						= int.Parse(slotData["grade"].ToString());
			mServantSlot.exp						= int.Parse(slotData["exp"].ToString());

			var itemData = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
			References._GamerData.Inven.AddItem(itemData);

			OnShow(mServantSlot);
			LobbySceneLogic.Inst.UpdatePlayerInfo();
		}

		/// <summary>
		/// Requires at least one selected item and enough gold for mTotalGold before asking for
		/// confirmation; the yes handler sends the request.
		/// </summary>
		public void							OnClickUpgrade()
		{
			if (mMaterialItems.Count <= 0)
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("$$NoMaterialItems"));
				return;
			}

			if (!(LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, mTotalGold)))
			{
				return;
			}

			References.Inst.sysMsgUI.SetFuncYes(OnOKUpgradeItem);
			References.Inst.sysMsgUI.SetFuncNo(OnCancelUpgradeItem);
			References.Inst.sysMsgUI.Show(StringTable.Get("$$EnchantConfirm"), false);
		}

		/// <summary>
		/// The full upgrade request carries no item list, only the servant, slot item and position.
		/// </summary>
		private void						OnOKMaxUpgradeItem(params object[] _params)
		{
			NetworkProcessor.Inst.Request(new Net.Request.Charge.Enhance(mServant.tableID, mServantSlot.tableID
				, mServantSlot.position.ToString()), OnResponseFullUpgradeItem);
		}

		/// <summary>
		/// Same grade and experience update as the feed reply, without an inventory update,
		/// followed by the hammer sound.
		/// </summary>
		private void						OnResponseFullUpgradeItem(Msg.ResultRequestServer _msg)
		{
			if (!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			{
				return;
			}

			References._GamerData.SetPayment(_msg);

			LitJson.JsonData			slotData		= _msg.data["guardians"][mServant.tableID.ToString()]["p_equips"][mServantSlot.position.ToString()];
			mServantSlot.grade						= int.Parse(slotData["grade"].ToString());
			mServantSlot.exp						= int.Parse(slotData["exp"].ToString());

			OnShow(mServantSlot);
			LobbySceneLogic.Inst.UpdatePlayerInfo();

			ReferencesSound.Inst.Play(GUIACType.snd_Hammer);
		}

		private void						OnCancelMaxUpgradeItem(params object[] _params)
		{
		}

		public void							OnClickMaxUpgrade()
		{
			if (!(LobbySceneLogic.Inst.CheckCrystal( mCash)))
			{
				return;
			}
			
			References.Inst.sysMsgUI.SetFuncYes(OnOKMaxUpgradeItem);
			References.Inst.sysMsgUI.SetFuncNo(OnCancelMaxUpgradeItem);
			References.Inst.sysMsgUI.Show(StringTable.Get("$$EnchantConfirm"), false);
		}

		/// <summary>
		/// Resets the gold preview and selection; the null check covers Hide before the first
		/// OnShow.
		/// </summary>
		public override void				Hide()
		{
			mTotalGold	= 0;
			mSkill.SetActive(true);

			if (mMaterialItems != null)
				mMaterialItems.Clear();
			
			base.Hide();
		}
	}
}
