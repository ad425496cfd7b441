/*
 * Shows how many soul stones a guardian holds toward its next grade and runs the grade-up. OnShow
 * stores the Servant passed in and calls SetStone, which fills the counter, the bar and the button
 * label, and spawns a ready effect when enough stones are held. The button handler does one of two
 * things. If stones are short, it opens a stone-source list. If the feature is unlocked, it shows
 * a gold confirmation whose callback checks gold and sends the evolve request. The response
 * updates game data, clears the spawned effect and redraws this panel and related lobby views.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria{
public class GuardianGredeUpInfoUI : BaseSceneUI {

	public GuardianGradeUpUI mGuardianGradeUpUI;
	public UILabel mStoneCount; 
	public UISprite mStoneBar;
	public UILabel mTitle;
	public GameObject mGradeUpBtn;
	public UILabel mGradeUpBtnLable;
	public GameObject mGradeUpEffect;
	public GameObject mGradeUpEffectTrans;
	
	/// <summary>
	/// Effect instance spawned by SetEffect, held so it can be destroyed after a successful
	/// grade-up and on Hide.
	/// </summary>
	private GameObject mGradeUpEffectObj;
	
	Servant mGuardian;
	/// <summary>
	/// Guardian power captured just before the new grade data is applied, so the card shown
	/// afterwards gets the old power alongside the guardian.
	/// </summary>
	int mPerPower;
	
	void Start(){
		SetLable();
	}
	
	void SetLable(){
		mTitle.text = StringTable.Get("$$GearGradeUp");
	}
	
	protected override void OnShow(object _param){
		mGuardian = _param as Servant;
		SetStone();
	}

	public void SetStone(){
		Inventory.Item item = mGuardian.GetStoneInfo();
		int temp = item == null? 0 : item.stackCount;
		// At max grade the target is -1, which selects the MAX display below; otherwise it is the
		// stone count the next grade needs.
		int max = mGuardian.grade >= ServantTable.gradeMax? -1 : CostTable.GetStoneMax(mGuardian.grade+1);
		// Ratio of held to needed stones, e.g. 12 held of 20 needed gives 0.6; it is only read in
		// the non-max branch.
		float bar = (float)temp / (float)max;
		mGradeUpBtn.SetActive(mGuardian.grade < ServantTable.gradeMax);
		if(max == -1){
			mStoneCount.text = "MAX";
			mStoneBar.fillAmount = 1f;
		}else{
			mStoneCount.text = temp.ToString() + "/" + max.ToString();
			mStoneBar.fillAmount = (bar >= 1)? 1 : bar;
			// A full bar spawns the ready effect and labels the button as grade-up; a partial bar
			// labels it as the way to get more stones.
			if(bar >= 1f){
				SetEffect();
				mGradeUpBtnLable.text = StringTable.Get("$$GearGradeUp");
			}else{
				mGradeUpBtnLable.text = StringTable.Get("$$GetPath");
			}
		}
	}
	
	public void SetEffect(){
		mGradeUpEffectObj = Instantiate(mGradeUpEffect, mGradeUpEffectTrans.transform.position, new Quaternion()) as GameObject;
		References.ChangeLayersRecursively(mGradeUpEffectObj.transform,"UIFX");
	}
	
	public void OnClickUpgradeGrade(){
		if(mGuardian.grade >= ServantTable.gradeMax){
			return;
		}

		Inventory.Item item = mGuardian.GetStoneInfo();

		// Too few stones: instead of upgrading, open the stone-source list with held and needed
		// counts, using the guardian's soul-stone id and a held count of 0 when no stone item
		// exists. Character type 0 uses ShowHeroStone; any other type uses Show.
		if(CostTable.GetStoneMax(mGuardian.grade+1) > (item == null ? 0 : item.stackCount)){
			if(mGuardian.GetCharacterTableData().GetValueInt(CharacterTableKey.character_type) == 0){
				// 일반 영웅
				if(item == null){
					int tableID = (int)References._GamerData.Inven.GetSoulStoneID(mGuardian.tableID);
					LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.ShowHeroStone(tableID, 0, CostTable.GetStoneMax(mGuardian.grade+1));
				}else{
					LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.ShowHeroStone(item.tableID, item.stackCount, CostTable.GetStoneMax(mGuardian.grade+1));
				}
			}else{
				// 정예 영웅
				if(item == null){
					int tableID = References._GamerData.Inven.GetSoulStoneID(mGuardian.tableID);
					LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.Show(tableID, 0, CostTable.GetStoneMax(mGuardian.grade+1));
				}else{
					LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianStageStoneListUI.Show(item.tableID, item.stackCount, CostTable.GetStoneMax(mGuardian.grade+1));
				}
			}
			return;
		}
		
		// Grade-up stays blocked until the system unlocks it; the message names the team level
		// read from the table.
		if(!SystemOpenTable.IsAvailable(SystemOpenTable.Type.CharacterGradeUp)){
			int level = SystemOpenTable.GetAvailableLevel(SystemOpenTable.Type.NormalEquipLevelUp);
			References.Inst.sysMsgUI.Show(StringTable.Get("$$Team")+" "+level.ToString()+" "+StringTable.Get("$$TeamPossible"));
			return;
		}
		// Gold cost of the next grade, shown as a single gold reward entry in the confirmation
		// dialog; UpgradeGrade runs only from that dialog's callback.
		int needGradeGold = CostTable.GetGradeGoldMax(mGuardian.grade+1);
		AttendUI.AttendRewardData[] datas = new AttendUI.AttendRewardData[1];
		datas[0] = new AttendUI.AttendRewardData(AttendRewardSlot.RewardType.Gold,0,needGradeGold,0);
		LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianSystemMsgUI.Show(datas,0,StringTable.Get("$$GearGradeUp"),StringTable.Get("$$SetGearGradeUp"),new GuardianSystemMsgUI.Click(UpgradeGrade));	
	}
	
	void UpgradeGrade()
	{
		// The cost is recomputed from the current grade rather than kept from the dialog; if
		// CheckGold fails, nothing is sent.
		int needGradeGold = CostTable.GetGradeGoldMax(mGuardian.grade+1);
		if( LobbySceneLogic.Inst.CheckGold(References._GamerData.tempGold, needGradeGold) == false){
			// 비용 갯수 부족
			return;
		}

		OnRequestUpgradeGrade();
	}

	public void OnRequestUpgradeGrade()
	{
		// The evolve request names both the guardian and the soul-stone item found in the
		// inventory by the guardian's character id.
		Inventory.Item soulStone = References._GamerData.Inven.InInvenToCharacterID(mGuardian.tableID);
		int SoulStoneID = soulStone.tableID; 
		Net.Request.Servant.Evolute request = new Net.Request.Servant.Evolute(mGuardian.tableID, SoulStoneID);
		NetworkProcessor.Inst.Request(request, OnResponseUpgradeGrade);
	}

	void OnResponseUpgradeGrade(Msg.ResultRequestServer _msg)
	{
		if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result))
			return;

		References._GamerData.NowTimePass( double.Parse(_msg.data["now"].ToJson()));
		// Read before the guardian grades are replaced, so this is the power before the grade-up.
		mPerPower = mGuardian.GetPower();
		// 가디언 정보를 갱신합니다.
		Dictionary<string, ServerDataScheme.Servant> guardians = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.Servant>>(_msg.data["guardians"].ToJson());
		References._GamerData.guardians.SetGuardianGrade(guardians);
			
		// 아이템 정보를 갱신합니다.
		Dictionary<string, ServerDataScheme.NItem> items = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
		References._GamerData.Inven.AddItem(items);
		References._GamerData.SetPayment(_msg);
		References._GamerData.SetAchievement(_msg.data["user"]);
		// The old ready effect is removed before SetStone, which spawns a new one if the stones
		// still cover the next grade.
		if(mGradeUpEffectObj != null) {
			Destroy(mGradeUpEffectObj);
		}
		mGradeUpEffectObj = null;
		SetStone();
		LobbySceneLogic.Inst.shopUpperObject.mShopServantCard.Show(mGuardian, mPerPower);
		mGuardian.IsUpdata = true;
		LobbySceneLogic.Inst.UpdatePlayerInfo();
		LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
		ReferencesSound.Inst.Play(GUIACType.snd_Victory);
		Igaw.Retention(IgawString.Guardian_promotion);
	}
	
	/// <summary>
	/// Destroys any ready effect so it does not stay in the scene after the panel closes.
	/// </summary>
	public override void Hide(){
		if(mGradeUpEffectObj != null) {
			Destroy(mGradeUpEffectObj);
		}
		mGradeUpEffectObj = null;
		base.Hide ();
	}
}
}
