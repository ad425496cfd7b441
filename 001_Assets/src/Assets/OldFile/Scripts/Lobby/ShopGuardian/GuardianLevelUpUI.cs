/*
 * Lets the player feed experience potions to a guardian and animates the experience bar as levels
 * are gained. OnShow seeds the guardian's ExpWater from its saved level and exp, and sets the bar
 * width and the per-level maximum. Each potion AddPotion accepts adds to a remaining pool, which
 * Update drains frame by frame, stepping levels and stopping at the team level cap. Chosen potions
 * are counted by id and only sent to the server in Hide; the response overwrites level and exp
 * with the server's values. The static GuardianSelectUI.IsPotinUse flag gates both the animation
 * and the request.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torvaria{
public class GuardianLevelUpUI : BaseSceneUI {

	public PotionSlot[] mPotions;
	public UILabel mTitle;
	
	Servant mGuardian;
	
	int oriLevel; 		// 레벨 업 전의 레벨
	float remainder;	// 경험치의 게이지 값? 경험치
	/// <summary>
	/// Sum of exp from every potion accepted since the panel was last hidden; StopExp adds it to
	/// the saved exp to test the team level cap.
	/// </summary>
	int totalExp;
	float fullWidth;	// 경험치 바의 최대 값
	
	Dictionary<int, int> mUsePotions = new Dictionary<int, int>();	// 소비 물약 <아이디, 개수>

	// Motion을 제어하기 위해서 필요한 상태 모음.
	private float expSpeed = 2000;
	private float max;		// 레벨당 경험치의 최대 값
	private float cur;		// 현재 width
	private float dest;		// 목표  width
	private float selectExp;

	/// <summary>
	/// Moves the bar toward dest each frame. Once dest is reached, one level's maximum is taken
	/// from the pool. E.g. with max 100 and remainder 250, the pool drops to 150, the level rises
	/// and max is reloaded for the new level; later frames repeat this until the pool is spent.
	/// </summary>
	void Update(){
		if(GuardianSelectUI.IsPotinUse == false) return;
		if(remainder <= 0 || !(mUsePotions.Count > 0)) return;
		Debug.Log(References._GamerData.Inven.IsClickUse);
		var tableData = GameDataRepository.Inst.GetCharacterTableData(mGuardian.tableID);
		int charMaxLv = tableData.GetValueInt(CharacterTableKey.max_lv);
        // dest is capped at a full bar, so one pass never draws more than one level.
        dest = fullWidth * Mathf.Min(1, remainder / max);


        cur += UnityEngine.Time.deltaTime * expSpeed;
        mGuardian.expWater.Exp += cur;
        if (cur < dest) 
        {
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.SetExp(mGuardian.expWater.Exp, max);
            return;
        }

        // ex keeps the pool as it was before this level's share is taken.
        float ex = remainder;
        remainder -= max;

        int nextLvl = mGuardian.expWater.Level + 1;

        // The guardian is at the team level and may not pass it. At the player max level, exp is
        // zeroed and the animation stops. Otherwise exp is clamped to this level's requirement and
        // the bar is set to match.
        if (References._GamerData.teamLevel < nextLvl && References._GamerData.teamLevel == mGuardian.expWater.Level)
        {
            if(References._GamerData.teamLevel >= Define.Value.PlayerMaxLv)
            {
                ex = 0;
                mGuardian.expWater.Exp = 0f;
                LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.SetExp(mGuardian.expWater.Exp, 100);
                cur = 0;
                remainder = 0;
                mGuardian.expWater.IsStart = false;
                return;
            }
            Fensanix.ANewGDR.AData levelInfo = LevelTable.GetLevelTable(mGuardian.expWater.Level);
            float needExp = levelInfo.GetValueInt(LevelTableKey.exp);
            float val = 0;
            if(ex >= needExp)
            {
                cur = fullWidth;
                val = needExp;
            }
            else
            {
                val = ex;
            }
            mGuardian.expWater.Exp = val;

            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.SetExp(mGuardian.expWater.Exp, needExp);
            cur = fullWidth * (val / needExp);
            remainder = val;
            mGuardian.expWater.IsStart = false;
            return;
        }

        // The pool covered more than a whole level, so the level rises on both ExpWater and the
        // guardian, the effect plays, views refresh and exp restarts at zero.
        if (ex > max)
        {
            Transform pos = LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.mModelCenterPos;
            // 레벨업 들어가서 순간 보정.
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mEffectUI.SetLevelEffect(pos);
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.SetExp(++mGuardian.expWater.Level);
            mGuardian.level++;
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.RefreshLevel(mGuardian.expWater.Level);
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.RefreshStatus(mGuardian.expWater.Level);
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
            mGuardian.expWater.Exp = 0;
            mGuardian.IsUpdata = true;
        }
        // Pool spent: the leftover exp is shown and kept as remainder, so the bar rests at its
        // share of max.
        if (remainder <= 0)
        {
            // 종료 조건.
            mGuardian.expWater.Exp = ex;
            
            LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.SetExp(mGuardian.expWater.Exp, max);
            mGuardian.expWater.IsStart = false;

            remainder = ex;
            cur = fullWidth * (ex / max);
            return;
        }
        // 레벨 초기화.,
        Fensanix.ANewGDR.AData data = LevelTable.GetLevelTable(mGuardian.expWater.Level);
        cur = 0;
        // Pool left over: the bar restarts from zero against the new level's maximum.
        max = data.GetValueInt(LevelTableKey.exp);

        LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.SetExp(mGuardian.expWater.Exp, max);
    }
	
	void Start(){
		SetLabel();	
	}
	
	public void SetLabel(){
		mTitle.text = StringTable.Get("$$ExpPotion");
	}
	
	/// <summary>
	/// Rebuilds the animation state from the guardian's saved values; cur and dest start equal, so
	/// nothing animates until a potion is added.
	/// </summary>
	protected override void OnShow(object _param){
		mGuardian = _param as Servant;

		// Slot i is initialised with potion index i+1.
		for(int i=0; i<mPotions.Length; ++i){
			mPotions[i].Init(mGuardian, i+1,7000000);
		}

		// 먼저 인포들을 설정해주고
		mGuardian.expWater.Level = mGuardian.level;
		mGuardian.expWater.Exp = mGuardian.exp;
		
		// 컨트롤 조건들을 설정한다.
		oriLevel = mGuardian.level;
		remainder  = mGuardian.expWater.Exp;
		fullWidth = LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.mExpBar.width;
		// max는 레벨당 경험치 최댓 값이다 모든 계산은 이 max를 기준으로 한다.
		Fensanix.ANewGDR.AData data = LevelTable.GetLevelTable(mGuardian.expWater.Level);
		max = data.GetValueInt(LevelTableKey.exp); // 연산이므로 exp는 다를 수 없다.
		cur = fullWidth * (mGuardian.expWater.Exp / max); // 한 개페이이니까 1/1로 연산해도 가능
		dest = fullWidth * (remainder / max);
	}

	public void Refresh(){
		for(int i=0; i<mPotions.Length; ++i){
			mPotions[i].Init(mGuardian, i+1,7000000);
		}
	}
	
	// 레벨을 넘어가지 못하도록 게이지 값이로 조작
	private bool StopExp(){
		// 이미 열려 있는 시점의 레벨 값.
		int expTemp = mGuardian.exp + totalExp;
		// Walks from the level at open time up to the team level, spending each level's
		// requirement from saved exp plus totalExp. Returns true when what is left stays below the
		// team level's requirement. E.g. if every level needs 100, with level 5, team level 6, exp
		// 30 and totalExp 150: 180 becomes 80 at level 6, below 100, so true. With totalExp 200 it
		// is 130, so false.
		int tempLevel = oriLevel;
		while(References._GamerData.teamLevel > tempLevel){ // 다른 레벨 보다 높을 때.
			Fensanix.ANewGDR.AData levelInfo = LevelTable.GetLevelTable(tempLevel);  
			int exp = levelInfo.GetValueInt(LevelTableKey.exp);
			if(expTemp < exp) {
				// 현재 레벨에서 가지고 있는 경험치를 모두 흡수할 수 있다면.
				break;
			}
			expTemp -= exp;
			++tempLevel;
		}
		if(References._GamerData.teamLevel == tempLevel){
			// 해당 레벨입니다.
			Fensanix.ANewGDR.AData currentLevelInfo = LevelTable.GetLevelTable(tempLevel);
			int exp = currentLevelInfo.GetValueInt(LevelTableKey.exp);
			if(expTemp < exp) return true;
			return false;
		}
		// The exp ran out below the team level, so more can still be taken.
		return true;  
	}


	private bool StopExp(int _Exp){
		// 이미 열려 있는 시점의 레벨 값.
		int expTemp = mGuardian.exp + _Exp;
		// Same walk for a given amount of exp, except that it returns false whenever the team
		// level is at or above the player max level, unless the guardian starts above the team
		// level and the walk never runs.
		int tempLevel = oriLevel;
		while(References._GamerData.teamLevel > tempLevel){ // 다른 레벨 보다 높을 때.
            if (References._GamerData.teamLevel >= Define.Value.PlayerMaxLv)
            {
                return false;
            }

			Fensanix.ANewGDR.AData levelInfo = LevelTable.GetLevelTable(tempLevel);  
			int exp = levelInfo.GetValueInt(LevelTableKey.exp);
			if(expTemp < exp) {
				// 현재 레벨에서 가지고 있는 경험치를 모두 흡수할 수 있다면.
				break;
			}
			expTemp -= exp;
			++tempLevel;
		}
		if(References._GamerData.teamLevel == tempLevel){
            //레벨업 맥스 조건 & last arg


            if (References._GamerData.teamLevel >= Define.Value.PlayerMaxLv)
            {
                return false;
            }
			// 해당 레벨입니다.
			Fensanix.ANewGDR.AData currentLevelInfo = LevelTable.GetLevelTable(tempLevel);
			int exp = currentLevelInfo.GetValueInt(LevelTableKey.exp);
			if(expTemp < exp) return true;
			return false;
		}
		return true;  
	}

	public bool AddPotion(int _PotionId, int _PotionExp){

		// Previous total, kept to test the cap as it stood without this potion.
		int expTemp = totalExp;
		totalExp += _PotionExp;
		// A potion is refused only when both the new total and the previous total fail the cap
		// checks, so the potion that first crosses the cap is still taken; on refusal totalExp is
		// rolled back.
		if(StopExp() == false && !StopExp(expTemp)){
            totalExp -= _PotionExp;
			return false; 
		}
		selectExp = _PotionExp;
		// Setting these flags lets Update animate and makes Hide send the request.
		References._GamerData.Inven.IsClickUse = true;
		GuardianSelectUI.IsPotinUse = true;
		if(mUsePotions.ContainsKey(_PotionId))
			mUsePotions[_PotionId]++;
		else
			mUsePotions.Add(_PotionId, 1);
		// Feeds the pool that Update drains.
		remainder += _PotionExp;
		return true;
	}

	public void RequestExpWaterUse()
	{
		// 서버에 사용할 물약들을 요청합니다.
		List<ServerDataScheme.UsePotion> pots = new List<ServerDataScheme.UsePotion>();

		// Each potion id is sent once with its count, and that count is removed from the local
		// inventory right away, before the server answers.
		foreach(var pot in mUsePotions){
			ServerDataScheme.UsePotion data = new ServerDataScheme.UsePotion(); // 초기에 초기화 하고 넣어줌.
			data.item_no = pot.Key;
			data.count = pot.Value;
			pots.Add(data);
			References._GamerData.Inven.DeleteItemCount(data.item_no, data.count);
		}

		// No chosen potions means no request.
		if(pots.Count <= 0){
			return;
		}

		Net.Request.Servant.Potion req = new Net.Request.Servant.Potion(mGuardian.tableID, pots);
		NetworkProcessor.Inst.Request(req, OnExpWaterUseResponse);
	}

	private void SetPotionLog(Dictionary<string, ServerDataScheme.NItem> _items){
	}

	public void OnExpWaterUseResponse(Msg.ResultRequestServer _msg){
		// On error, the guardian's pending ExpWater is replaced with a new one and its update flag
		// is cleared.
		if(!Net.Response.CheckErrorMsg(_msg.error, _msg.result)){
			ExpWater expWater = new ExpWater();
			mGuardian.expWater = expWater;
			mGuardian.IsUpdata = false;
			return;
		}

		// On success, the server's now value, level and exp replace the local ones, and each
		// returned guardian gets a fresh ExpWater.
		References._GamerData.nowTime = double.Parse( _msg.data["now"].ToString());
			
		Dictionary<string, ServerDataScheme.ServantExp> guardians = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.ServantExp>>(_msg.data["guardians"].ToJson());
		foreach(var guardian in guardians){
			Servant data = References._GamerData.GetServantByTableID(int.Parse(guardian.Key));
			data.exp = guardian.Value.exp;
			data.level = guardian.Value.level;
			ExpWater inst = new ExpWater();
			data.expWater = inst;
		}

		Dictionary<string, ServerDataScheme.NItem> items = LitJson.JsonMapper.ToObject<Dictionary<string, ServerDataScheme.NItem>>(_msg.data["items"].ToJson());
		SetPotionLog(items);
		References._GamerData.Inven.AddItem(items);
		
		LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.Refresh();
		LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.Refresh();
		LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.ChangeTab();
	}

	private void DestoryPotionEffect(){
		for(int i=0; i<mPotions.Length; ++i)
			mPotions[i].DestoryEffect();
	}
	
	public override void Hide(){
		// Potions are committed only here, when the panel closes; all selection state is then
		// reset.
		if(GuardianSelectUI.IsPotinUse)
			RequestExpWaterUse(); 
		GuardianSelectUI.IsPotinUse = false;
		DestoryPotionEffect();
		LobbySceneLogic.Inst.servantUpperObject.mGuardianSelectUI.mGuardianInfoUI.DeleteEffect();
		mUsePotions.Clear();
		totalExp = 0;
		base.Hide ();
	}
}
}
