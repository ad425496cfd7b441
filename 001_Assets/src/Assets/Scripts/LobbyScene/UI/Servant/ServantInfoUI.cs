/*
 * A servant detail screen opens on one guardian and can step through the player's guardian list.
 * Init records the servant, the root to restore on close and its list index. OnShow fills the
 * class label, stats, skills, stars, combat power, upgrade buttons, equipment colours and a
 * freshly built, scaled 3D model. The first show after opening also builds the bottom portrait
 * strip and its scroll limits. Arrow buttons and portrait clicks switch servants and keep one
 * portrait tinted through bottomSprite. Grade and rarity upgrades go through server requests whose
 * responses update GamerData and redraw. Close tears down the model and the strip and sets
 * initFlag again so the next show rebuilds them.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;
using System.Collections.Generic;
using Torvaria.Msg;
using Torvaria.Net;
using Torvaria.Net.Request.Servant;
using Torvaria.ServerDataScheme;

namespace Torvaria
{
	public class ServantInfoUI : BaseSceneUI
	{
		public ServantUI servantUI;
		public ServantSkillListUI servantSkillListUI;
		public ServantItemInfoUI servantItemInfoUI;
		public ServantPromotionGearListUI servantPromotionGearListUI;

		public ServantStageStoneListUI servantStageStoneListUI; // 각성석 일람

		public GameObject ChangeLeftObj;
		public GameObject ChangeRightObj;
		public UIGrid creatureSlot;
		public GameObject portraitPrefab;

		public UIScrollView AbilityScroll;
		public UIGrid AbilityGrid;
		public ItemStatUI itemStatUI;

		public GameObject ButtonUpgradeRarity;
		public GameObject ButtonUpgradeGrade;
		public GameObject StarGrid;

		public GameObject objInfo;
		public GameObject objPromotionGears;
		public GameObject objBtnImage;

		public UISprite[]			itemBack;

		public Transform			t3DModel;
		public SystemMsgUI			sysMsgUI;
		public ServantEffectUI		servantEffectUI;
		public ServantUpgradeEquipUI servantUpgradeEquipUI;
		public EquipItemSlot[]		EquipItemSlots;
		public ServantSkillInfoBoxUI	tutorialSkill;
		public UILabel				className;

		private Servant             servant;
		private int                 index;
		private	GameObject			root;
		/// <summary>
		/// True until the first OnShow after opening; Close sets it back so the portrait strip and
		/// scroll limits are rebuilt.
		/// </summary>
		private bool                initFlag = true;

		private UIScrollView			uIScrollView;
		private float					IconScrolViewFirstPos;
		/// <summary>
		/// Portraits beyond MaxCount need scrolling; ViewCount is that excess, e.g. 15 guardians
		/// gives 3 right-scroll steps.
		/// </summary>
		private int						MaxCount = 12;
		private int						ViewCount;

		private	GameObject				EffectStarGrid;
		
		/// <summary>
		/// Maps servant table ID to its portrait; the current servant is tinted (0.4, 0.4, 1) and
		/// the others are white.
		/// </summary>
		private Dictionary<int, UISprite>	bottomSprite = new Dictionary<int, UISprite>();

		/// <summary>
		/// The tint is applied only if the strip already exists; on the first show OnShow builds
		/// the strip and tints it there.
		/// </summary>
		public	void	Init(Servant _servant, GameObject _root, int _index)
		{
			servant = _servant;
			root = _root;
			index = _index;
			
			if(bottomSprite.Count > 0 && bottomSprite.ContainsKey(servant.tableID)) {
				bottomSprite[servant.tableID].color = new Color(0.4f, 0.4f, 1.0f, 1.0f);
			}
		}
		/// <summary>
		/// Each old model is detached and deactivated before Destroy, because Unity destroys
		/// objects only at the end of the frame and the new model is parented under t3DModel
		/// straight away.
		/// </summary>
		private	void	ReleaseGameObjects()
		{
			if (t3DModel.childCount == 0) {
				return;
			}

			foreach(Transform trans in t3DModel)
			{
				trans.parent = null;

				trans.gameObject.SetActive(false);

				GameObject.Destroy(trans.gameObject);
	        }

		}
		protected override void OnShow(object _param)
		{
			// A negative index means the screen was opened without a list position, so the
			// previous and next arrows are hidden.
			if(index < 0) {
				ChangeLeftObj.SetActive(false);
				ChangeRightObj.SetActive(false);
			}
			else{
				ChangeLeftObj.SetActive(true);
				ChangeRightObj.SetActive(true);
			}
			if (servant != null)
			{
				float[] stats = servant.GetPlusParam();
				float[] servantSlotStat = servant.GetServantSlotStat();
				// Class types that map to 1, 2 or 3 set the label; any other value leaves the
				// previous text.
				int servantClass = ServantTable.GetTypeByClassType(servant.GetCharacterTableData().GetValueInt(CharacterTableKey.class_type));
				if (servantClass == 1) {className.text = StringTable.Get("$$Tanker");}
				else if (servantClass == 2) {className.text = StringTable.Get("$$Dealer");}
				else if (servantClass == 3) {className.text = StringTable.Get("$$Supporter");}

				itemStatUI.Init(stats, servantSlotStat);
				AbilityGrid.Reposition();
				AbilityScroll.ResetPosition();
				servantSkillListUI.Init(servant);
				servantSkillListUI.SetData();

				if (StarGrid.gameObject.activeSelf == true)
				{
					foreach(Transform t in StarGrid.transform)
						t.gameObject.SetActive(false);

					// StarGrid holds one child per grade, so grade 1 shows child 0.
					StarGrid.transform.GetChild(servant.grade - 1).gameObject.SetActive(true);
				}

				// Each of the first four entries of both stat arrays is truncated to int before
				// adding, so 10.7 and 5.6 add up to 15, not 16.
				int totalCombatPower = (int)stats[0] + (int)stats[1] + (int)stats[2] + (int)stats[3] 
					+ (int)servantSlotStat[0] + (int)servantSlotStat[1] + (int)servantSlotStat[2] + (int)servantSlotStat[3];

				servantUI.Init2(servant, totalCombatPower);

				ButtonUpgradeRarity.SetActive(servant.rarityId >= ServantTable.rarityIdMax ? false : true);
				ButtonUpgradeGrade.SetActive(servant.grade >= ServantTable.gradeMax ? false : true);

				ReleaseGameObjects ();
				
				string anim = Torvaria.Define.AnimName.LobbyIdle;
				GameObject created3DModel = ActionAgentHelper.CreatePrefabIP(servant.GetCharacterTableData(), t3DModel, anim);
				AgentVisualChanger av = created3DModel.GetComponent<AgentVisualChanger>();
				if(av!=null) {
					av.Do(servant.tableID, created3DModel);
				}

				// The model is scaled by its collider height, e.g. 0.3 gives 1.6, 0.5 gives 1.2
				// and 0.9 gives a slightly flattened 0.9/0.85/0.9; because the branches are tested
				// in order, 1.02 matches the third branch.
				float servantSize = created3DModel.collider.bounds.size.y;

				if(servantSize <= 0.35f)
				{
					created3DModel.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);	
				}
				else if(servantSize > 0.35f && servantSize <= 0.65f)
				{
					created3DModel.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);	
				}
				else if(servantSize >= 0.75f && servantSize <= 1.05f)
				{
					created3DModel.transform.localScale = new Vector3(0.9f, 0.85f, 0.9f);
				}
				else if(servantSize >= 1.0f)
				{
					created3DModel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				}
				if (initFlag == true)
				{
					servantPromotionGearListUI.Show(servant.tableID);
					objPromotionGears.SetActive(false);
					ShowServantList();
					if(bottomSprite.Count > 0 && bottomSprite.ContainsKey(servant.tableID)) {
						bottomSprite[servant.tableID].color = new Color(0.4f, 0.4f, 1.0f, 1.0f);
					}
					uIScrollView = creatureSlot.transform.parent.GetComponent<UIScrollView>();
					// The scroll panel's start x is the reference for both icon-scroll buttons.
					IconScrolViewFirstPos = uIScrollView.panel.transform.localPosition.x;
					ViewCount = References._GamerData.guardians.mGuardianList.Length - MaxCount;
				}

				int slotIndex = 0;
				foreach(ServantSlot slot in servant.servantSlot)
				{
					if(slot.IsEquiped() == true) {
						AData itemData = GameDataRepository.Inst.GetItemTableData(slot.tableID);
						int rarity = itemData.GetValueInt(ItemTableKey.rarity_type);
						if (rarity == 0) 
						{
							itemBack[slotIndex].color = Define.Color.rarityColorTop1;
						}
						else
						{
							itemBack[slotIndex].color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity);
						}
					}
					else {
						itemBack[slotIndex].color = Define.Color.rarityColorTop1;
					}
					slotIndex++;
				}
				initFlag = false;
				creatureSlot.Reposition();
			}
		}
		/// <summary>
		/// Creates one portrait per guardian whose click message carries
		/// "RefreshByServantId,&lt;tableID&gt;"; Dictionary.Add throws if two guardians share a
		/// table ID.
		/// </summary>
		public	void	ShowServantList()
		{
			bottomSprite.Clear();
			foreach(Servant servant in References._GamerData.guardians.mGuardianList)
			{
				GameObject go = Fensanix.Util.InstantiatePrefab(portraitPrefab, creatureSlot.transform);
				go.SetActive(true);
				go.GetComponent<UISprite>().spriteName = servant.GetCharacterTableData().GetValue(CharacterTableKey.character_icon);
				go.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = string.Format("RefreshByServantId,{0}", servant.tableID);
				bottomSprite.Add(servant.tableID, go.GetComponent<UISprite>());
			}
			creatureSlot.Reposition();
		}

		public	void	Refresh()
		{
			if(servant != null) {
				OnShow(null);
			}
		}
		/// <summary>
		/// Removes the old tint, re-initialises with the chosen servant (which tints it), clears
		/// any star effect and redraws; the list index is passed through unchanged.
		/// </summary>
		public	void	RefreshByServantId(int _servantId)
		{
			if(bottomSprite.Count > 0 && bottomSprite.ContainsKey(servant.tableID)) {
				bottomSprite[servant.tableID].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			Init(References._GamerData.GetServantByTableID(_servantId), root, index);
			SetStar();
			Refresh();
		}
		/// <summary>
		/// Resets the scroll position, the toggle button and the tweens, hides the window and
		/// model, then shows the caller's root if there is one, or refreshes the lobby otherwise.
		/// Destroying the portraits together with initFlag = true makes the next OnShow rebuild the
		/// strip.
		/// </summary>
		public	void	Close()
		{
			uIScrollView.ResetPosition();
			objBtnImage.GetComponent<UISprite>().spriteName = "ButtonItemListA";
			objBtnImage.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickPromotionGearList";
			Vector3 info = objInfo.transform.localPosition;
			Vector3 from = objInfo.GetComponent<TweenPosition>().from;
			if(info != from)
			{
				objInfo.GetComponent<TweenPosition>().ResetToBeginning();
				objPromotionGears.GetComponent<TweenPosition>().ResetToBeginning();
			}
			objInfo.SetActive(true);
			objPromotionGears.SetActive(false);

			servantUpgradeEquipUI.Hide();

			window.SetActive(false);
			ReleaseGameObjects();

			if (root != null)
			{
				root.SetActive(true);
			}
			else
			{
				LobbySceneLogic.Inst.Refresh();
			}
			initFlag = true;
			foreach(Transform t in creatureSlot.transform)
			{
				GameObject.Destroy(t.gameObject);
			}

			SetStar();
			LobbySceneLogic.Inst.ShowNotify();
		}
		void	OnClickChangeServantInfoLeft() {
			bottomSprite[servant.tableID].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			index--;
			// Stepping left from index 0 wraps to the last guardian; the right arrow wraps the
			// other way.
			if (index < 0) index = References._GamerData.guardians.mGuardianList.Length - 1;
			servant = References._GamerData.guardians.mGuardianList[index];
			bottomSprite[servant.tableID].color = new Color(0.4f, 0.4f, 1.0f, 1.0f);
			SetStar();
			OnShow(null);
		}
		void	OnClickChangeServantInfoRight() {
			bottomSprite[servant.tableID].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			index++;
			if (index >= References._GamerData.guardians.mGuardianList.Length) index = 0;
			servant = References._GamerData.guardians.mGuardianList[index];
			bottomSprite[servant.tableID].color = new Color(0.4f, 0.4f, 1.0f, 1.0f);
			SetStar();
			OnShow(null);
		}
		/// <summary>
		/// The first move snaps to a cell boundary and the second moves one cell, never below start
		/// - cellWidth * ViewCount. Example: cell 100, start 0, x = -150: move is -150, so +50
		/// gives -100, then -100 gives -200.
		/// </summary>
		void	OnClickChangeServantIconRight()
		{
			float move = uIScrollView.panel.transform.localPosition.x - IconScrolViewFirstPos;
			float OutMinLimit = IconScrolViewFirstPos - creatureSlot.cellWidth * ViewCount;

			if (ViewCount > 0)
			{
				if (OutMinLimit < uIScrollView.panel.transform.localPosition.x)
				{
					uIScrollView.MoveRelative(new Vector3(-move % creatureSlot.cellWidth, 0.0f, 0.0f));
					uIScrollView.MoveRelative(new Vector3(-creatureSlot.cellWidth, 0.0f, 0.0f));
				}
			}
		}

		/// <summary>
		/// From x = -150, move is 150 and 150 % 100 = 50, so the strip snaps back to -100; at an
		/// exact boundary such as -200 the remainder is 0 and it moves a full cell to -100.
		/// </summary>
		void	OnClickChangeServantIconLeft()
		{
			float move = IconScrolViewFirstPos - uIScrollView.panel.transform.localPosition.x;

			if (IconScrolViewFirstPos > uIScrollView.panel.transform.localPosition.x)
			{
				if (move % creatureSlot.cellWidth <= 0.0f)
					uIScrollView.MoveRelative(new Vector3(creatureSlot.cellWidth, 0.0f, 0.0f));
				else
					uIScrollView.MoveRelative(new Vector3(move % creatureSlot.cellWidth, 0.0f, 0.0f));
			}
		}

		/// <summary>
		/// The toggle button takes the class icon, and its pressed sprite swaps the last character
		/// for "B". The click is rewired to OnClickInfo, and the info panel is hidden after the
		/// 0.3-second slide.
		/// </summary>
		IEnumerator	OnClickPromotionGearList()
		{
			AData cert = servant.GetCharacterTableData();
			int classType = cert.GetValueInt(CharacterTableKey.class_type);
			string spriteName = ServantTable.GetServantTypeIcon(classType);
			objBtnImage.GetComponent<UIButton>().normalSprite = spriteName;
			objBtnImage.GetComponent<UIButton>().pressedSprite = spriteName.Substring(0, spriteName.Length-1) + "B";
			objBtnImage.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickInfo";

			objPromotionGears.SetActive(true);
			objPromotionGears.GetComponent<TweenPosition>().PlayForward();
			objInfo.GetComponent<TweenPosition>().PlayForward();
			yield return new WaitForSeconds(0.3f);
			objInfo.SetActive(false);
		}
		
		IEnumerator	OnClickInfo()
		{
			objBtnImage.GetComponent<UIButton>().normalSprite = "ButtonItemListA";
			objBtnImage.GetComponent<UIButton>().pressedSprite = "ButtonItemListB";
			objBtnImage.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = "OnClickPromotionGearList";

			objInfo.SetActive(true);
			objInfo.GetComponent<TweenPosition>().PlayReverse();
			objPromotionGears.GetComponent<TweenPosition>().PlayReverse();
			yield return new WaitForSeconds(0.3f);
			objPromotionGears.SetActive(false);
		}
		
		void	OnClickStageStoneList()
		{
			AData serantStoneData = GameDataRepository.Inst.GetServantStone(servant.tableID);
			int id = serantStoneData.GetValueInt(ItemTableKey.id);
			servantStageStoneListUI.Show(id);
		}

		/// <summary>
		/// _itemIdNo is 1-based, so slot number 1 maps to servantSlot[0].
		/// </summary>
		public	void	OnClickItemInfo(int _itemIdNo)
		{
			servantItemInfoUI.Init(servant.servantSlot[_itemIdNo - 1], servant.tableID, gameObject);
		}

		/// <summary>
		/// Stone and gold costs are looked up for the next grade; the gold amount travels to the
		/// yes-handler as dialog parameter 0.
		/// </summary>
		void OnClickUpgradeGrade()
		{
			Inventory.Item stone = servant.GetStoneInfo();

			if (CostTable.GetStoneMax(servant.grade + 1) > (stone != null ? stone.stackCount : 0)) 
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("ServantNeedStone"));
				return;
			}
			int needGold = CostTable.GetGradeGoldMax(servant.grade + 1);
			References.Inst.sysMsgUI.SetFuncYes(new Fensanix.Util.BaseDelegateParams(this.OnOKUpgradeGrade), needGold);
			References.Inst.sysMsgUI.SetFuncNo(new Fensanix.Util.BaseDelegateParams(this.OnCancelUpgradeGrade));
			References.Inst.sysMsgUI.Show("진화 시 " + string.Format("{0:N0}", needGold) + "골드를 사용합니다. 계속하시겠습니까?", false);
		}

		/// <summary>
		/// Gold is checked locally before the Evolute request is sent.
		/// </summary>
		void OnOKUpgradeGrade(params object[] _params)
		{
			int needGold = (int)_params[0];
			if (References._GamerData.mGold.mValue < needGold)
			{
				sysMsgUI.Show(StringTable.Get("NoGold"));
				return;
			}

			OnRequestUpgradeGrade();
		}

		public	void	OnRequestUpgradeGrade()
		{
			Inventory.Item stone = References._GamerData.Inven.InInvenToCharacterID(servant.tableID);
			int gradeStoneID = stone.tableID;

			NetworkProcessor.Inst.Request(new Evolute(servant.tableID, gradeStoneID), OnResponseUpgradeGrade);
		}

		/// <summary>
		/// Any running star effect is replaced with a new one for the upgraded servant before the
		/// guardian, inventory, payment and achievement data are merged and the screen is redrawn.
		/// </summary>
		void OnResponseUpgradeGrade(ResultRequestServer _msg)
		{
			if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false) {
				return;
			}
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			if (EffectStarGrid == null)
			{
				StarGrid.SetActive(false);
				EffectStarGrid = servantEffectUI.CreateStartEffect(servant);
			}
			else
			{
				GameObject.Destroy(EffectStarGrid);
				EffectStarGrid = servantEffectUI.CreateStartEffect(servant);
			}
			
			References._GamerData.SetPayment(_msg);
			Dictionary<string, Servant> jsonServant = LitJson.JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
			References._GamerData.guardians.SetGuardian(jsonServant);
			Dictionary<string, Torvaria.ServerDataScheme.Item> addITem = LitJson.JsonMapper.ToObject<Dictionary<string, Torvaria.ServerDataScheme.Item>>(_msg.data["inventory"].ToJson());
			References._GamerData.Inven.AddItem(addITem);
			References._GamerData.SetPayment(_msg);

			References._GamerData.SetAchievement(_msg.data["user"]);

			Refresh(); 
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			ReferencesSound.Inst.Play(GUIACType.snd_Victory);
			Igaw.Retention(IgawString.Guardian_promotion);
		}
		void OnCancelUpgradeGrade(params object[] _params)
		{

		}


		/// <summary>
		/// Rarity upgrades need every equipment slot filled and are sent without a confirmation
		/// dialog.
		/// </summary>
		void OnClickUpgradeRarity()
		{
			if (!servant.IsEquipAllServantSlot())
			{
				References.Inst.sysMsgUI.Show(StringTable.Get("GetAllServantSlot"));
				return;
			}

			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Servant.Rarity(servant.tableID), OnResponseUpgradeRarity);
		}
		void	OnResponseUpgradeRarity(ResultRequestServer _msg)
		{
			if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false) 
			{
				return;
			}

			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));

			Dictionary<string, Servant> jsonServant = LitJson.JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
			References._GamerData.guardians.SetGuardian(jsonServant);

			Refresh();
			LobbySceneLogic.Inst.UpdatePlayerInfo();
			ReferencesSound.Inst.Play(GUIACType.snd_pocket_success);
		}
		
		IEnumerator	RefreshTime(float _Time)
		{
			yield return new WaitForSeconds(_Time);
			Refresh();
		}

		/// <summary>
		/// Removes the upgrade star effect and shows the static stars again; it is called whenever
		/// the servant changes or the screen closes.
		/// </summary>
		void	SetStar()
		{
			if(EffectStarGrid != null)
			{
				GameObject.Destroy(EffectStarGrid);
				StarGrid.SetActive(true);
			}
		}

		void	ShowExpPotionUI()
		{
		}
	}

}
