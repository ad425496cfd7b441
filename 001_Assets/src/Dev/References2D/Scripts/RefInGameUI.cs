/*
 * Drives the in-battle HUD: the hero portrait and gauge, up to one slot per summonerinfo root for
 * the other party members, per-character star and level panels, the speed toggle's initial look
 * and the stage title label. InitUltimateSkillUI takes a party list whose first entry is the hero
 * and whose remaining entries fill the summoner slots in order. Every slot is hidden before any
 * are filled, so slots beyond the party size stay off. The stage title comes from the selected
 * stage and party IDs in References._GamerData and is written to stageInfo, which may also scroll
 * it.
 */
using System;
using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;
using static Fensanix.ANewGDR;
using UnityEngine;
using Fensanix.Action ;

namespace Torvaria
{
public class RefInGameUI : MonoBehaviour
{
	/// <summary>
	/// Parallel arrays, one element per summoner slot; every array is indexed by the same slot
	/// number, so each needs at least as many elements as there are slots in use.
	/// </summary>
	[System.Serializable]
	public class SummonerInfo
	{
		public GameObject[] roots;
		public UISprite[] portraits;
		public UISprite[] classIcons;
		public UISprite[] portraitBacks;
		public UISprite[] portraitFrames;
		public UILabel[] coolTimes;
		public GameObject[] portLocks;
		public UISprite[] skillGauges;
		public UISprite[] skillGaugeFulls;
		public GameObject[] postEffectPos;
	}
	[System.Serializable]
	public class CharacterInfo
	{
		public UIGrid grid;
		public UISprite[] _stars;
		public UILabel level;
		public UILabel buff;
		public UILabel debuff;
	}

	public GameObject defaultUI;
	public CharacterInfo[] characterInfos;
	// Select FX
	public GameObject[] selectFXs;
	// Portrait
	public Transform[] portraitParents;
	// Portrait Effect
	public Transform[] portraitEffectParents;

	// Class Skill
	public Transform[] classSkills;
	// Class Skill Effect
	public Transform classSkillEffectParent;
	public AudioClip classSkillUseFXS;

	// real time skill Hero Buff
	public GameObject heroBuffIcon;

	
	// Replay
	public UISprite replay;
	public GameObject fxReplay;
	public UILabel lableReplay;

	// Auto Battle
	public UISprite autoBattle;
	public GameObject fxAutoBattle;
	public UILabel[] lableAutoBattles;

	// CameraAngle
	public UISprite camAngle;
	public GameObject fxCamAngle;
	public UILabel lableCamAngle;

	// fast Battle
	public UISprite  icon2X;
	public GameObject fx2X;
	public UILabel[] label2Xs;
	public Transform coinIconFXPos;

	public SummonerInfo summonerinfo;

	// real time skill Post Effect
	public GameObject heroPostEffectPos;

	
	
	public UISprite heroClassIcon;

	public UISprite mainCharacter;
	public UISprite mainCharacterBack;
	public GameObject mainCharacterLock;
	public UISprite devilGauge;
	public UISprite devilGaugeFull;
	public UISprite attackBtnSprite;
	
	public GameObject skills;
	public UISprite[] skillIcons;
	public UISprite[] skillIconBacks;
	public UISprite[] skillReady;
	public UISprite[] skillBacks;
	public UISprite mark;
	
	public Transform[] skillParents;

	public Transform parentAttachedUI;

	public GameObject gameClear;
	public GameObject gameOver;
	public CinematicUI cinematicUI;

	public BossHPBar bossHPBar;	// Special Boss HP Bar

	public UILabel stageInfo;
	public GameObject usBG;
	public GameObject fadeOut;		// Loading Event ( Fake )
	public GameObject fadeInOut;	// Loading Event ( Magic Circle )
	
	public AttackBtn4Joystick attackBtn;
	
	public JoystickFloat joystickFloat;
	
	public ScenarioSceneSystem scenarioSceneSystem;
	public ItemDescUI itemDescUI;

	public BossCameraActionUI bossCameraActionUI;
	
	
	public AudioSource grolbalAudioSource;

	public GameObject ultimateSkillNameNode;
	public UILabel ultimateSkillName;

	public GameObject nextCamera;
	
	public Transform autoBattleOnEffectPos;

	
	public GameObject[] fadeOutTargets;		// Fade out/in FX and So on ?
	

	void Awake()
	{
		// Starts the speed toggle in its off state: gray labels, effect hidden and the off sprite.
		foreach( UILabel _lable in label2Xs )
		{
			_lable.color = Color.gray;
		}
		
		fx2X.SetActive(false);
		icon2X.spriteName = "Battle_Off";
	}

	// Enhanced NGDR - ActionAgent based
	public UISprite[] allyHPs ;
	// Infos 
	public BattleUI_SkillInfo2	skillInfoView ;
	public BattleUI_HitInfo		hitInfoView ;
	//	active skill ultimate icon
	public void InitUltimateSkillUI( System.Collections.ArrayList _agents )
	{
		InitHeroUltimateSkillUI( (_agents[0] as ActionAgent).TableData ) ;

		ClearGuardianUltimateSkillUI() ;

		for( int i = 1 ; i < _agents.Count ; ++ i )
		{
			InitGuardianUltimateSkillUI( i-1 , (_agents[i] as ActionAgent).TableData ) ;
		}
	}
	
	public void InitHeroUltimateSkillUI( AData _hero )
	{
		// Portrait, backing, gauge and lock are written on the instance held by
		// References2D.Inst.refInGameUI; the class icon is written through this instance's
		// heroClassIcon.
		UISprite back = References2D.Inst.refInGameUI.mainCharacterBack;
		string _character_icon = _hero.GetValue(CharacterTableKey.character_icon);
		
		References2D.Inst.refInGameUI.mainCharacter.spriteName = _character_icon;
		back.spriteName = _character_icon;
		References2D.Inst.refInGameUI.mainCharacter.color = Color.white;
		References2D.Inst.refInGameUI.mainCharacter.fillAmount = 1f;
		References2D.Inst.refInGameUI.mainCharacterLock.SetActive(false);
		
		// The gauge starts empty and the full-gauge sprite hidden.
		References2D.Inst.refInGameUI.devilGauge.fillAmount = 0f;
		References2D.Inst.refInGameUI.devilGaugeFull.gameObject.SetActive(false);
		
		SetClassIcon(heroClassIcon, _hero);
	}
	
	private void UpdateCharacterInfoUI( CharacterInfo ci ,Servant _servant)
	{
		// Buff and debuff counts are always reset to 0 here; only grade and level come from the
		// servant.
		Torvaria.CharacterInfo.SetStar(_servant.grade, ci.grid, ci._stars);
		Torvaria.CharacterInfo.SetLevel(_servant.level, ci.level);
		
		Torvaria.CharacterInfo.SetBuff(0, ci.buff);
		Torvaria.CharacterInfo.SetDebuff(0, ci.debuff);
	}

	public void UpdateCharacterInfoUI(int _index ,Servant _servant)
	{
		UpdateCharacterInfoUI( characterInfos[_index], _servant );
	}
	
	/// <summary>
	/// Both tanker classes share one icon and all three dealer classes share another. Heroes get
	/// the Hero_ sprite names and all other character types get the ButtonClass names. Any other
	/// class type throws, so a new ClassType needs a case here before it reaches the HUD.
	/// </summary>
	public static string GetClassIcon ( AData _t )
	{
		string _classIcon = string.Empty ;
		
		bool _isHero = CharacterTable.GetCharacterType(_t) == CharacterType.Hero;
		
		switch(CharacterTable.GetClassType(_t))
		{
		case ClassType.PhyiscalTanker:
		case ClassType.MagicTanker:
			_classIcon = _isHero ? "Hero_Tanker" : "ButtonClassStrengthA";
			break;
		case ClassType.PhyiscalShortDealer:
		case ClassType.PhyiscalLongDealer:
		case ClassType.MagicDealer:
			_classIcon = _isHero ? "Hero_Dealer" : "ButtonClassIntelligenceA";
			break;
		case ClassType.Supporter:
			_classIcon = _isHero ? "Hero_Suppoter" : "ButtonClassAlacrityA";
			break;
		default:
			throw new Exception();
		}
		
		return _classIcon;
	}
	
	public void SetClassIcon ( UISprite _s, AData _t )
	{
		_s.spriteName = GetClassIcon(_t);
	}
	
	public void InitGuardianUltimateSkillUI( int _index, AData _guardian )
	{
		SummonerInfo _info = References2D.Inst.refInGameUI.summonerinfo;
		
		// Stops any running iTween on the slot and moves it back to local origin, so a slot left
		// mid-animation or offset by an earlier fight starts again in place.
		iTween.Stop(_info.roots[_index]);
		_info.roots[_index].transform.localPosition = new Vector3(0f,0f,0f);
		_info.roots[_index].SetActive(true);
		
		UISprite back = _info.portraitBacks[_index];
		string _character_icon = _guardian.GetValue(CharacterTableKey.character_icon);
		
		_info.portraits[_index].spriteName = _character_icon;
		back.spriteName = _character_icon;
		_info.portraits[_index].color = Color.white;
		_info.portraits[_index].fillAmount = 1f;
		// Frame alpha is forced back to 1 so a slot dimmed earlier shows fully again.
		_info.portraitFrames[_index].color = new Color(1f,1f,1f,1f);
		_info.portLocks[_index].SetActive(false);
		
		SkillTable.InitUltimateSkillSprites(_guardian, _info.skillGauges[_index], _info.skillGaugeFulls[_index]);
		
		SetClassIcon(summonerinfo.classIcons[_index], _guardian);
	}
	
	private void ClearGuardianUltimateSkillUI()
	{
		// Hides every slot so any slot not refilled afterwards stays invisible.
		foreach (GameObject _go in References2D.Inst.refInGameUI.summonerinfo.roots)
		{
			_go.SetActive(false);
		}
	}
	
	public void InitGuardianUltimateSkillUI(AData[] _guardians)
	{
		ClearGuardianUltimateSkillUI();
		
		for (int i = 0; i < _guardians.Length; ++i)
		{
			InitGuardianUltimateSkillUI(i, _guardians[i]);
		}
	}
	// ~Fin
	


	void OnEnable()
	{
		// nextCamera follows this component's enabled state.
		nextCamera.SetActive(true);
	}
	void OnDisable()
	{
		nextCamera.SetActive(false);
	}
	
	public void UpdateStageInfo()
	{
		SetStageInfo(GetStageInfo());
	}
	
	public void UpdateStageInfo(string _postFix)
	{
		// The suffix is appended after the looked-up title, so an empty title yields only the
		// suffix.
		SetStageInfo(GetStageInfo() + _postFix);
	}
	
	void SetStageInfo(string _info)
	{
		stageInfo.text = _info;
		
		// The scroller is optional; without it the label just shows the text.
		ScrollStageInfo scroll = stageInfo.GetComponent<ScrollStageInfo>();
		if(scroll != null)
			scroll.CheckStartAnim( stageInfo );
	}
	
	string GetStageInfo()
	{
		int _tableID = References._GamerData.selectStageID;
		int _partyID = References._GamerData.selectPartyID;
		
		//부대전투는 스테이지 ID를 기준으로 자료를 구한다.
		if( _partyID == 1 || _partyID == 2 )
		{
			AData _td = GameDataRepository.Inst.GetStageTableData(_tableID);
			
			return GetCampainInfo( _tableID, _td );
		}
		
		//그 이외의 경우는 Contents table에서 확인한다
		string _returnValue = string.Empty;
		
		AData _stageData = GameDataRepository.Inst.GetStageTableData(_tableID);
		if( _stageData != null )
		{
			_returnValue = StringTable.GetStageText(_tableID, StageTableKey.statge_name_str, _stageData);
		}
		else
		{
			AData _contentsData = GameDataRepository.Inst.GetContentsInfoTableData(_partyID);
			if( _contentsData != null)
			{
				_returnValue = StringTable.GetContentText(_partyID, ContentsTableKey.group_name_str, _contentsData);
			}
		}
		
		return _returnValue;
	}
	
	private string GetCampainInfo( int _StageId, AData _Td )
	{
		if(_Td == null)
			return string.Empty;
		
		string _stageName = StringTable.GetStageText(_StageId, StageTableKey.statge_name_str, _Td);
		
		// Both bounds are exclusive. With d = id - CampaignModeCompHell, m = d/6+1 and n = d%6; a
		// remainder of 0 is the sixth stage of the previous group. For d=7, m=2 and n=1 give "(2 -
		// 1)". For d=12, m=3 and n=0 become "(2 - 6)".
		if( _StageId > Define.Value.CampaignModeCompHell && _StageId < Define.Value.CampaignModeCompHard )
		{
			int _m = ( _StageId - Define.Value.CampaignModeCompHell ) / 6 + 1;
			int _n = ( _StageId - Define.Value.CampaignModeCompHell ) % 6;
			if (_n == 0)
			{
				_m -= 1;
				_n = 6;
			}
			
			return _stageName += " (" + _m + " - " + _n + ")";
		}
		
		if( !References._GamerData.IsSubStage )
		{
			// The last four digits give ten stages per group: id%10000/10+1 is the group and id%10
			// the stage, with 0 meaning stage 10 of the previous group. For 10023 this gives "(3 -
			// 3)". For 10030 the initial 4 and 0 become "(3 - 10)".
			int _which = (_StageId % 10000 / 10) + 1;
			int _level = _StageId % 10;
			if (_level == 0)
			{
				_which -= 1;
				_level = 10;
			}
			
			_stageName += " (" + _which.ToString() + " - " + _level + ")";
		}
		
		return _stageName;
	}
}
}
