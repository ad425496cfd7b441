/*
 * A reusable scroll-list cell shows one servant, looked up by table ID, in one of two modes chosen
 * by Inven.IsClickUse. In normal mode SetData colours the equipment slots and sends clicks to
 * either an info handler or a summon-from-stones flow. That flow checks stones, asks for
 * confirmation, checks gold, then sends a Summon request whose response merges guardians and
 * items. In potion mode, pressing or holding the portrait queues experience potions into
 * servant.expWater and takes them from Inven.ExpCount. Update then fills the bar frame by frame,
 * levels up against LevelTable and uses up queued potions, capped by the totalLevel/totalExp
 * target from RemainExp.
 */
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using static Fensanix.ANewGDR;
using Torvaria.ServerDataScheme;
using Torvaria.Net.Request.Servant;
using Torvaria.Msg;
using Torvaria.Net;

namespace Torvaria
{
	public class ServantInfoBoxUI : UIReuseScrollViewCell
	{
		public ServantUI			servantUI;

		public GameObject			Exp;
		public UILabel				expAmount;
		public UILabel          level;
		public UISprite[]			itemBack;
		public UISprite[]			itemFrame;
		public GameObject           equips;
		public GameObject			stoneExp;
		public UIReuseSprite        charSprite;
		public UILabel				stoneExpLabel;
		public UILabel				charName;

		private int							servantId;
		private int							index;
		private Servant						servant;
		private UIProgressBar				ExpBar;
		private bool						IsPress;
		/// <summary>
		/// Base fill multiplier; expSpeed is reset to it whenever no queued potions are animating.
		/// </summary>
		private float						expPlus		= 50.0f;
		private bool						IsSpeedUp;
		/// <summary>
		/// Multiplier on the fill rate, tripled once after a 3-second hold, e.g. 50 becomes 150.
		/// </summary>
		private float						expSpeed	= 50.0f;
		/// <summary>
		/// Seconds the portrait has been held, clamped at 3 once the fast phase starts.
		/// </summary>
		private float						pressedTime;
		/// <summary>
		/// Seconds since the last potion was queued during a hold.
		/// </summary>
		private float						useTime;

		/// <summary>
		/// Level and leftover exp the animation must end at, computed by RemainExp from server exp
		/// plus all queued potions.
		/// </summary>
		private int							totalLevel;
		private int							totalExp;

		private int							mStoneId;

		/// <summary>
		/// The cell data is a boxed int servant table ID; the hold timers are cleared so a recycled
		/// cell does not carry over another servant's press state.
		/// </summary>
		public	override	void	UpdateData(object _CellData, int _index)
		{
			servantId = (int) _CellData;
			index = _index;

			SetData();
			pressedTime = 0;
			useTime = 0;
		}

		void	Update()
		{
			// While held, one potion is queued every 2 seconds at first, then every 0.03 seconds
			// after 3 seconds; useTime must strictly exceed the interval, so a 2.5-second press
			// queues one potion at just over 2 seconds.
			if (IsPress == true)
			{
				useTime += Time.deltaTime;
				pressedTime += Time.deltaTime;
				float speed = 2.0f;
				if (pressedTime >= 3.0f)
				{
					speed = 0.03f;
					pressedTime = 3.0f;
				}
				if (StopExp() == true && useTime > speed)
				{
					servant.expWater.Count++;
					servant.expWater.TotalCount++;
					References._GamerData.Inven.ExpCount--;
					useTime = 0;
					Debug.Log(servant.tableID + " TotalCount : " + servant.expWater.TotalCount + "Count : "+ servant.expWater.Count);
				}
			}

			// The speed-up is applied once per hold and undone in the else branch when nothing is
			// left to animate.
			if (pressedTime >= 3.0f && IsSpeedUp == false)
			{
				expSpeed = expSpeed * 3.0f;
				IsSpeedUp = true;
			}

			// The fill rate per second is (maxExp / 30) with integer division, times expSpeed; for
			// maxExp 600 at speed 50 that is 20 * 50 = 1000 exp per second, or 20 exp in a
			// 0.02-second frame.
			if (References._GamerData.Inven.IsClickUse == true && servant.expWater.Count > 0)
			{
				int levelIndex = servant.expWater.Level;
				int ConvertSec = 30; //전환 시간
				AData	levelTableData = null;
				levelTableData = LevelTable.GetLevelTable(levelIndex);
				int maxExp = levelTableData.GetValueInt(LevelTableKey.exp);
				servant.expWater.Exp += (maxExp / ConvertSec) * Time.deltaTime * expSpeed;
				servant.expWater.RemainExp += (maxExp / ConvertSec) * Time.deltaTime * expSpeed;

				RemainExp();
				
				// Overflow is carried through as many levels as it covers; the loop stops at
				// max_lv with exp zeroed, or at totalLevel with exp capped at totalExp.
				if (servant.expWater.Exp >= (float)maxExp)
				{
					AData characterTableData = GameDataRepository.Inst.GetCharacterTableData(servant.tableID);
					int maxLv = characterTableData.GetValueInt(CharacterTableKey.max_lv);
					servant.expWater.Level++;
					level.text = "Lv." + servant.expWater.Level.ToString();
					servant.expWater.Exp =  servant.expWater.Exp - (float)maxExp;

					bool loop = true;
					while(loop == true)
					{
						levelTableData = LevelTable.GetLevelTable(servant.expWater.Level);
						maxExp = levelTableData.GetValueInt(LevelTableKey.exp);
						if (servant.expWater.Exp >= (float)maxExp)
						{
							servant.expWater.Level++;
							servant.expWater.Exp =  servant.expWater.Exp - (float)maxExp;
						}
						else
							break;

						if (maxLv <= servant.expWater.Level)
						{
							servant.expWater.Level = maxLv;
							servant.expWater.Exp = 0;
							break;
						}
						
						if (totalLevel <= (float)servant.expWater.Level)
						{
							servant.expWater.Level = (int)totalLevel;
							if (servant.expWater.Exp >= (float)totalExp)
							{
								servant.expWater.Exp = (float)totalExp;
								break;
							}
						}
					}

					level.text = "Lv." + servant.expWater.Level.ToString();
					if (maxLv == servant.expWater.Level)
						servant.expWater.Exp = 0;
				}

				// RemainExp here counts exp shown since the last potion was used; every full
				// ExpAmount of it uses up one queued potion, so a fast frame can use several.
				if (servant.expWater.RemainExp >= References._GamerData.Inven.ExpAmount)
				{
					servant.expWater.RemainExp = servant.expWater.RemainExp - References._GamerData.Inven.ExpAmount;
					servant.expWater.Count--;
					bool loop = true;
					while(loop == true)
					{
						if (servant.expWater.Count <= 0)
							break;

						if (servant.expWater.RemainExp >= References._GamerData.Inven.ExpAmount)
						{
							servant.expWater.RemainExp = servant.expWater.RemainExp - References._GamerData.Inven.ExpAmount;
							servant.expWater.Count--;
						}
						else
							break;
					}
					
					// Once no queued potions remain, the bar snaps to the exact target so rounding
					// from the per-frame fill cannot leave it short or long.
					if (servant.expWater.Count <= 0)
					{
						RemainExp();
						servant.expWater.Exp = totalExp;
					}
				}

				SetExp();
			}
			else
			{
				IsSpeedUp = false;
				expSpeed = expPlus;
			}
		}

		/// <summary>
		/// Shows the "stone needed" message for a servant that cannot be acted on.
		/// </summary>
		public void	OnClickDummy()
		{
			References.Inst.sysMsgUI.Show(StringTable.Get("ServantNeedStone"));
		}
		/// <summary>
		/// The servant is null when the player does not own this table ID; that case shows the
		/// stone-count bar and routes clicks to the summon flow.
		/// </summary>
		public	void	SetData()
		{
			servant = References._GamerData.GetServantByTableID(servantId);
			Exp.SetActive(false);
			if (References._GamerData.Inven.IsClickUse == false)
			{
				if (servant != null) 
				{
					servantUI.Init(GameDataRepository.Inst.GetCharacterTableData(servantId), servant, ServantUI.StatType.Selected);

					// Empty slots and rarity 0 use the base rarity colour; other rarities use the
					// table colour for that rarity.
					for(int i = 0; i < itemFrame.Length; i++)
					{
						if (servant.servantSlot[i].IsEquiped() == false)
						{
							itemBack[i].color = Define.Color.rarityColorTop1;
							itemFrame[i].color = Define.Color.rarityColorTop1;
						}
						else
						{
							AData itemData = GameDataRepository.Inst.GetItemTableData(servant.servantSlot[i].tableID);
							int rarity = itemData.GetValueInt(ItemTableKey.rarity_type);
							if (rarity == 0) 
							{
								itemBack[i].color = Define.Color.rarityColorTop1;
								itemFrame[i].color = Define.Color.rarityColorTop1;
							}
							else
							{
								itemBack[i].color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity);
								itemFrame[i].color = ServantTable.GetRarityColor((ServantTable.RarityType)rarity);
							}
						}
					}

					// Recycled cells keep their click component, so only its message parameter is
					// rewritten to carry the current index.
					if (servantUI.GetComponent<UIClickEvent>()== null)
						UIClickEvent.AddSendMsgEvent(true, servantUI.gameObject, this.gameObject, string.Format("OnClickServantInfo,{0}", index));
					else
						servantUI.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = string.Format("OnClickServantInfo,{0}", index);
				}
				else 
				{
					servantUI.Init(GameDataRepository.Inst.GetCharacterTableData(servantId), servant, ServantUI.StatType.StoneCountBar);
					
					if (servantUI.GetComponent<UIClickEvent>()== null)
						UIClickEvent.AddSendMsgEvent(true, servantUI.gameObject, this.gameObject, string.Format("OnClickAddSubPC,{0}", servantId));
					else
						servantUI.GetComponent<UIClickEvent>().signalOnClick.functions[0].param2 = string.Format("OnClickAddSubPC,{0}", servantId);
				}
			}
			else
			{
				Exp.SetActive(true);
				ExpBar = Exp.GetComponent<UIProgressBar>();
				// A level of 0 or less means no preview is running yet, so it is seeded from the
				// servant's real level and exp.
				if (servant.expWater.Level <= 0)
				{
					servant.expWater.Level = servant.level;
					servant.expWater.Exp = servant.exp;
				}
				
				SetExp();

				servantUI.InitExp(GameDataRepository.Inst.GetCharacterTableData(servantId), servant);
				// The press and release handlers are attached only once per portrait object.
				if (servantUI.gameObject.GetComponent<UIEventTrigger>()== null)
				{
					servantUI.gameObject.AddComponent<UIEventTrigger>().onPress.Add(new EventDelegate(OnPressExpUp));
					servantUI.gameObject.GetComponent<UIEventTrigger>().onRelease.Add(new EventDelegate(OnReleseExpUp));
				}
			}
		}
		
		public	void	Refresh()
		{
			SetData();
		}

		void	OnClickServantInfo()
		{
		}

		/// <summary>
		/// Compares the stones held for this character with the grade's stone requirement, then
		/// passes the stone item ID and gold cost to the confirmation dialog's yes-handler.
		/// </summary>
		void	OnClickAddSubPC()
		{
			AData tableData = GameDataRepository.Inst.GetCharacterTableData(servantId);
			int grade = tableData.GetValueInt(CharacterTableKey.grade);
			Inventory.Item item = References._GamerData.Inven.InInvenToCharacterID(servantId);
			int itemCount = 0;
			if(item != null)
				itemCount = item.stackCount;
			
			int retentionStone = CostTable.GetStoneMax(grade);
			if(itemCount < retentionStone) {
				References.Inst.sysMsgUI.Show(StringTable.Get("ServantNeedStone"));
				return;
			}
			int usedgood = CostTable.GetGradeGoldMax(grade);
			References.Inst.sysMsgUI.SetFuncYes(new Fensanix.Util.BaseDelegateParams(this.OnRequestAddSubPC), item.tableID, usedgood );
			References.Inst.sysMsgUI.SetFuncNo(new Fensanix.Util.BaseDelegateParams(this.OnCancelAddSubPC));
			References.Inst.sysMsgUI.Show("진화 시 " + string.Format("{0:N0}", usedgood) + "골드를 사용합니다. 계속하시겠습니까?", false);
		}
		void	OnCancelAddSubPC(params object[] _params)
		{

		}
		/// <summary>
		/// Parameter 0 is the stone item table ID and parameter 1 is the gold cost, as set in
		/// OnClickAddSubPC.
		/// </summary>
		void	OnRequestAddSubPC(params object[] _params)
		{
			int tableID = (int) _params[0];
			int usedgood = (int) _params[1];
			if(!LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, usedgood))
				return;
			NetworkProcessor.Inst.Request(new Torvaria.Net.Request.Inventory.Summon(tableID), OnResponseAddSubPC);
		}
		/// <summary>
		/// After the error check, syncs server time, merges the new guardians and items, applies
		/// payment, then redraws this cell and the lobby.
		/// </summary>
		void	OnResponseAddSubPC(ResultRequestServer _msg)
		{
			if (Torvaria.Net.Response.CheckErrorMsg(_msg.error, _msg.result) == false) {
				return;
			}
			
			References._GamerData.NowTimePass(double.Parse(_msg.data["now"].ToJson()));			
			Dictionary<string, Servant> jsonGuardian = LitJson.JsonMapper.ToObject<Dictionary<string, Servant>>(_msg.data["guardians"].ToJson());
			References._GamerData.guardians.AddGuardian(jsonGuardian);
			Dictionary<string, NItem> addedItem = LitJson.JsonMapper.ToObject<Dictionary<string, NItem>>(_msg.data["items"].ToJson());
					
			References._GamerData.Inven.AddItem(addedItem);
			References._GamerData.SetPayment(_msg);
			
			Refresh();
			
			LobbySceneLogic.Inst.Refresh();
		}

		/// <summary>
		/// The bar shows Exp / maxExp for the preview level; within 1 of the maximum it adds 1 so,
		/// e.g., 999.5 of 1000 reads "100%". The label truncates, and ratios under 0.1 show an
		/// empty bar.
		/// </summary>
		void	SetExp()
		{
			float	exp = servant.expWater.Exp;

			AData levelTableData = LevelTable.GetLevelTable(servant.expWater.Level);
			float maxExp = levelTableData.GetValueInt(LevelTableKey.exp);

			if (servant.expWater.Exp >= maxExp - 1)
				exp++;

			float SetExpPoint = exp / maxExp;

			expAmount.text = SetExpPoint > 1.0f ? "100%" : ((int)(SetExpPoint * 100.0f)).ToString() + "%";

			if(SetExpPoint < 0.1f )
				SetExpPoint = 0;

			ExpBar.value = SetExpPoint > 1.0f ? 1 : SetExpPoint;
		}

		public void	OnPressExpUp()
		{
			IsPress = true;
		}
		/// <summary>
		/// Returns whether another potion may be queued: stock must remain, and replaying
		/// servant.exp plus ExpAmount for each potion already queued through the level table must
		/// not reach max_lv. Example: level 1, exp 0, ExpAmount 100, three queued, level 1 needs
		/// 150 gives 300 - 150 = 150 at level 2.
		/// </summary>
		bool	StopExp()
		{
			if (References._GamerData.Inven.ExpCount <= 0)
				return false;

			int totalExp = servant.exp + References._GamerData.Inven.ExpAmount * servant.expWater.TotalCount;
			int TestLevel = servant.level;
			AData tableData = GameDataRepository.Inst.GetCharacterTableData(servant.tableID);
			int maxLevel = tableData.GetValueInt(CharacterTableKey.max_lv);

			while(maxLevel > TestLevel)
			{
				AData levelTableData = LevelTable.GetLevelTable(TestLevel);
				int maxExp = levelTableData.GetValueInt(LevelTableKey.exp);

				if (totalExp < maxExp)
					break;

				totalExp -= maxExp;
				TestLevel++;
			}

			if (maxLevel == TestLevel)
			{
				AData levelTableData = LevelTable.GetLevelTable(TestLevel);
				int maxExp = levelTableData.GetValueInt(LevelTableKey.exp);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs the same replay as StopExp but stores the reached level and leftover exp as the
		/// animation target; reaching max_lv sets the target exp to 0.
		/// </summary>
		void	RemainExp()
		{
			int totalExp = servant.exp + References._GamerData.Inven.ExpAmount * servant.expWater.TotalCount;
			int TestLevel = servant.level;
			AData tableData = GameDataRepository.Inst.GetCharacterTableData(servant.tableID);
			int maxLevel = tableData.GetValueInt(CharacterTableKey.max_lv);
			
			while(maxLevel > TestLevel)
			{
				AData levelTableData = LevelTable.GetLevelTable(TestLevel);
				int maxExp = levelTableData.GetValueInt(LevelTableKey.exp);
				
				if (totalExp < maxExp)
					break;
				
				totalExp -= maxExp;
				TestLevel++;
			}
			
			if (maxLevel == TestLevel)
			{
				AData levelTableData = LevelTable.GetLevelTable(TestLevel);
				int maxExp = levelTableData.GetValueInt(LevelTableKey.exp);
				totalLevel = maxLevel;
				this.totalExp = 0;
				return;
			}
			totalLevel = TestLevel;
			this.totalExp = totalExp;
		}

		/// <summary>
		/// A release before 3 seconds counts as a tap and queues one potion; longer holds have
		/// already queued theirs in Update.
		/// </summary>
		public void	OnReleseExpUp()
		{
			if (IsPress == true && pressedTime < 3.0f)
			{
				pressedTime = 0.0f;
				if (StopExp() == true)
				{
					servant.expWater.Count++;
					servant.expWater.TotalCount++;
					References._GamerData.Inven.ExpCount--;
					useTime = 0;
				}
			}
			pressedTime = 0.0f;
			IsPress = false;
		}
		
		/// <summary>
		/// Dragging the list cancels the hold so scrolling does not queue potions.
		/// </summary>
		void	OnDrag(Vector2 delta)
		{
			IsPress = false;
			pressedTime = 0.0f;
		}
	}

}
