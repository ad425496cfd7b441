/*
 * Plays table-driven dialogue scenes: each scenario row, looked up by group ID and main character
 * ID, supplies a speaker portrait, name, voice clip, text and the next group ID. Show applies the
 * stage and mission clear checks, which set NoScenario and return. Rows with port_loc 2 or 3 are
 * passed to callMsgUI; any other row freezes Time.timeScale, hides the joystick, opens root and
 * runs setFunc. setFunc stays a no-op until Start has reset the labels; Start then shows any row
 * loaded early. NextScenario, called per player input, steps through three-line pages, then
 * through rows, until next_group_id 99999 restores time, hides the scene, runs any pending clear
 * handler and raises eventOnEnd.
 */
using System.Collections ;
using System.Collections.Generic ;
using Fensanix;
//using Fensanix.Contents;
using static Fensanix.ANewGDR;
using static Fensanix.ANewGDR;
using Fensanix.Action ;
using UnityEngine;

namespace Torvaria
{
[RequireComponent(typeof(AudioSource))]
public class ScenarioSceneSystem : MonoBehaviour
{
	private	bool IsLeft = true;
	/// <summary>
	/// Raised at the start of Show(int, bool) with the requested start ID, before any skip check.
	/// </summary>
	public event Fensanix.Util.BaseDelegateParams eventOnShow;
	public event Fensanix.Util.BaseDelegate eventOnEnd;
	
	[System.Serializable]
	public class SideInfo
	{
		/// <summary>
		/// Portrait texture for one side of the dialogue; SetActive toggles only its GameObject.
		/// </summary>
		public UITexture	portrait;
		
		[HideInInspector]
		public	string		charName			= string.Empty;
		
		
		public void SetActive( bool _active )
		{
			portrait.gameObject.SetActive( _active );
		}
	}
	
	/// <summary>
	/// When nonzero, enabling the object shows this scenario one frame later.
	/// </summary>
	public int				testID;
	public GameObject	joystickFloat;
	public GameObject	root;
	public CallMessageUI	callMsgUI;
	/// <summary>
	/// Applied after MakePixelPerfect, so it multiplies the texture's native pixel size.
	/// </summary>
	public float			portraitScale		= 1.5f;
	
	public SideInfo	leftInfo;
	public SideInfo	rightInfo;
	
	public UILabel		charName;
	/// <summary>
	/// Name of the speaker shown last; SetSide skips the portrait update when the next row's
	/// speaker name matches it.
	/// </summary>
	public string		 charNameCheck;
	/// <summary>
	/// Indices 0–2 hold one- and three-line pages and indices 3–4 two-line pages, so at least five
	/// labels are needed.
	/// </summary>
	public UILabel[]	scriptLabels;
	
	public UILabel StageName;
    public GameObject Back;
	public GameObject nextScriptObj;
	
	/// <summary>
	/// Side highlighted last; it is dimmed when a different speaker takes over.
	/// </summary>
	private SideInfo perSideInfo;
	private AData curTD = null ;
	private int curId = 0 ;
	private int curChar = 0 ;
	
	/// <summary>
	/// Lines left in the current row after the page on screen; null when the row has no more pages.
	/// </summary>
	private string[] nextScript = null;
	/// <summary>
	/// Real-time delay in seconds between lines of a page; the "next" marker follows the last line
	/// by a further 0.5 seconds.
	/// </summary>
	public float intervalScripts = 0.5f ;
	
	/// <summary>
	/// Set by SetGameClear when the clear screen must wait for the dialogue to end; NextScenario
	/// consumes it at the end.
	/// </summary>
	private bool clearGame = false ;
	private bool NoScenario = false ;
	private	Fensanix.Util.BaseDelegate	setFunc	;

	
	/// <summary>
	/// Realtime deadline before which NextScenario ignores input; 0 means no block.
	/// </summary>
	float blockTime = 0f;

	
	bool IsLines = false;
	private bool one = false;
	int Count = 0;
	/// <summary>
	/// Lines of the page last laid out, so ShowAllScript can show them without delays.
	/// </summary>
	System.Collections.ArrayList perValidFields;

	void Awake()
	{
		// A no-op until Start runs, so Show called earlier only loads curTD; Start then calls Set
		// itself.
		setFunc    = WaitOnStart ;
	}
	
	void OnEnable()
	{
		if( testID == 0 )
			return ;
		
		StartCoroutine( CoroutineTest() );
	}

	IEnumerator Start ()
	{
		// Labels are activated and emptied here, which is why Set must not run before Start.
		foreach( UILabel l in scriptLabels )
		{
			l.gameObject.SetActive( true );
			l.text = string.Empty;
		}
		
		perSideInfo = null;
			
		setFunc    = Set ;
		
		// 필드가 활성화되므로 한프레임 넘어간 다음에 use를 체크해준다
		yield return null ;
		
		if( curTD != null )
			Set() ;
	}
	
	private IEnumerator CoroutineTest()
	{
		yield return null ;
		
		Show( testID );
	}
	
	/// <summary>
	/// Returns 4 when there is no gamer data or the stored party is empty. Otherwise it uses the
	/// hero in the current party, then falls back to the first party member saved for the last
	/// server group.
	/// </summary>
	private int GetMainPCID()
	{
		if (References._GamerData == null)
		{
			return 4;
		}
		Servant mainPC = References._GamerData.GetHeroInParty();
		if (mainPC != null)
		{
			return mainPC.tableID;
		}
		else
		{
			References.ClientServerData servers = UserData.GetValue (Define.Value.UserServerDataKey) as References.ClientServerData;
			References.ClientData client = UserData.GetValue ((object)servers.mLastServer.mGroupNum) as References.ClientData;
			
			if (client.mParty.Length > 0)
			{
				return client.mParty[0].tableId;
			}
			else
			{
				return 4;
			}
		}
	}
	
	// 이벤트 시나리오용 ( 타겟 오브젝트 전달 인자 할당 + AHL? )
	public void Show( int _startID, GameObject _Target, Fensanix.Action.ActionAgentContainer[] _Targets )
	{
		// Runs the same clear-state skips as Show(int, bool), then always hands the row and
		// targets to callMsgUI; curTD is not set, so this path never pauses time or uses the
		// dialogue panel.
		int MainPCId = GetMainPCID ();
		AData _td = GameDataRepository.Inst.GetScenarioSceneTableData ( _startID, MainPCId );
		
		if (References._GamerData != null)
		{
			if (References._GamerData.StageData.IsNormalClearStage (References._GamerData.selectStageID)) // 이미첫스테이지클리어
			{
				NoScenario = true;
				return ;
			}
			// Above hardModeIndex only start IDs strictly between HardModeScenarioStartId and
			// HardModeScenarioEndId play; any other ID is skipped.
			if (References._GamerData.selectStageID > Stage.hardModeIndex)
			{
				if (References._GamerData.StageData.IsClearHardStage(References._GamerData.selectStageID))
				{
					NoScenario = true;
					return ;
				}
				else if (_startID > Define.Value.HardModeScenarioStartId && _startID < Define.Value.HardModeScenarioEndId)// 이벤트대사
				{
				}
				else
				{
					NoScenario = true;
					return ;
				}
			}
			if (References._GamerData.StageData.IsClearHellStage (References._GamerData.selectStageID))
			{
				NoScenario = true;
				return ;
			}
			if (References._GamerData.selectStageID > Stage.guildDungeonIndex
			         && References._GamerData.selectPartyID == 25)
			{
				// 어밴던시에 엔드콜 대사가 터지고 메인 콜 화이트 아웃이 겹쳐서 발생한 버그
				// 해당 던전 기능 첢배치시 다시 확인 
				NoScenario = true;
				return ;
			}
		}
		
		callMsgUI.Show( _td, _startID, MainPCId, _Target, _Targets );
	}
	
	
	/// <summary>
	/// With curTD cleared, SetGameClear shows the clear screen at once.
	/// </summary>
	public void RestCurTD()
	{
		curTD = null;
	}
	
	public void Show( int _startID )
	{
		Show(_startID, true);
	}
	/// <summary>
	/// _checkInGame gates only the normal-clear check; the hard, hell, party and mission checks
	/// always apply.
	/// </summary>
	public void Show( int _startID, bool _checkInGame)
	{
		if (this.eventOnShow != null)
			this.eventOnShow(_startID);
		
		// 이미첩보기를누른겅우
		NoScenario = false ;
		
		int MainPCId = GetMainPCID ();
		
		curChar = MainPCId ;
		
		curId = _startID ;
		curTD = GameDataRepository.Inst.GetScenarioSceneTableData ( _startID, MainPCId );
		
		// Each skip sets NoScenario, which SetGameClear reads to show the clear screen directly.
		if(_checkInGame && References._GamerData != null &&
		   References._GamerData.StageData.IsNormalClearStage(References._GamerData.selectStageID) ) // 이미첫스테이지클리어
		{
			NoScenario = true ;
			curTD = null;
			return ;
		}
		if(References._GamerData != null && References._GamerData.selectStageID > Stage.hardModeIndex )
		{	
			if( References._GamerData.StageData.IsClearHardStage( References._GamerData.selectStageID) )
			{
				NoScenario = true ;
				curTD = null;
				return ;
			}
		}

		if( References._GamerData != null &&
		    References._GamerData.StageData.IsClearHellStage( References._GamerData.selectStageID) )
		{
			NoScenario = true ;
			return ;
		}
		if(References._GamerData != null && // 노멀 콜로세움
		   References._GamerData.selectStageID > Stage.hardModeIndex &&
		   References._GamerData.selectPartyID <= 2 )
		{
			if( _startID > Define.Value.HardModeScenarioStartId && _startID < Define.Value.HardModeScenarioEndId )// 이벤트대사
			{
			}
			else
			{
				NoScenario = true ;
				curTD = null;
				return ;
			}
		}
		if(References._GamerData != null &&
		   References._GamerData.selectStageID > Stage.guildDungeonIndex
		   && References._GamerData.selectPartyID == 25)
		{
			// 어밴던시에 엔드콜 대사가 터지고 메인 콜 화이트 아웃이 겹쳐서 발생한 버그
			// 해당 던전 기능 첢배치시 다시 확인 
			NoScenario = true ;
			curTD = null;
			return ;
		}
		
		// 미션시나리오
		if (curTD.GetValueInt (ScenarioSceneDataKey.port_loc) > 1 && curTD.GetValueInt (ScenarioSceneDataKey.port_loc) < 4) {
			callMsgUI.Show( curTD, curId, curChar );
			return ;
		}
		
		if (References._GamerData != null)
		{
			if(References._GamerData.IsClearMission( References._GamerData.selectPartyID ) )// 이미 클리어한 미션은 패스
			{
				NoScenario = true ;
				curTD = null;
				return ;
			}
		}
		
		// Time freezes, so every later delay uses real seconds, and Update clears blockTime from
		// realtime.
		Time.timeScale = 0f;
		
		if (curTD.GetValueInt (ScenarioSceneDataKey.port_loc) == 0) {
			IsLeft = true;
		} else {
			IsLeft = false;
		}
		 
		// in inGame ( Experience Only Condition is default. )
		// 조이스틱 없는 상태에서도 안타깝지만 호출하지 않는다 또 켜는 용도로 사용되면 어떡하나..
		if( joystickFloat != null )
			joystickFloat.SetActive(false);

		root.SetActive(true);
		
		// Blocks NextScenario for one real second so an input that opened the scene does not skip
		// its first page.
		blockTime = Time.realtimeSinceStartup + 1f;
		
		if(setFunc != null)
			setFunc();
	}
	
	void OnEndEvent()
	{
		References2D.Inst.refInGameUI.gameClear.SetActive(true);
	}
	
	void OnUDEndEvent()
	{
		References2D.Inst.gameUDEndUI.End ();
	}
	
	/// <summary>
	/// Called on stage clear. With no scenario it shows gameClear at once. A clear stage or missing
	/// gamer data shows gameClear and resets NoScenario. A call-message row defers the end screen
	/// to callMsgUI's end, using gameUDEndUI for party 16. Otherwise clearGame defers it to
	/// NextScenario's last row.
	/// </summary>
	public void SetGameClear()
	{
		// 빠른전투로 시나리오가 없을경우 
		if( curTD == null )
		{
			References2D.Inst.refInGameUI.gameClear.SetActive(true) ;
			
			return ;
		}
		
		
		if(References._GamerData != null &&
		   References._GamerData.StageData.IsNormalClearStage (References._GamerData.selectStageID) )// 이미첫스테이지클리어
		{
			NoScenario = true ;
		}
		
		if(References._GamerData != null &&
		   References._GamerData.selectStageID > Stage.hardModeIndex )
		{	
			if( References._GamerData != null &&
		   References._GamerData.StageData.IsClearHardStage( References._GamerData.selectStageID) )
			{
				NoScenario = true ;
			}
		}
		
		if( References._GamerData != null &&
		    References._GamerData.StageData.IsClearHellStage( References._GamerData.selectStageID) )
		{
			NoScenario = true ;
		}
		
		if(References._GamerData == null)	// 이미첫스테이지클리어
		{
			NoScenario = true ;
		}
		
		// 보스(미션) 와 클리어 대화 표시여부 
		if (NoScenario == true)
		{
			References2D.Inst.refInGameUI.gameClear.SetActive(true);
			
			NoScenario = false ;
			curTD = null;
			return ;
		}
		
		
		// 시나리오를 보고 클리어 대사 출력
		// 마지막 대사
		if (curTD.GetValueInt (ScenarioSceneDataKey.port_loc) > 1 && curTD.GetValueInt (ScenarioSceneDataKey.port_loc) < 4)
		{
			if(References._GamerData != null)
			{
				if(References._GamerData.selectPartyID == 16)
				{
					callMsgUI.SetEventOnEnd(OnUDEndEvent);
				}
				else
				{
					callMsgUI.SetEventOnEnd(OnEndEvent);
				}
			}
			else
			{				
				callMsgUI.SetEventOnEnd(OnEndEvent);
			}
			return ;
		}
		
		clearGame = true ;
	}
	
	/// <summary>
	/// Stopping coroutines also cancels lines and the "next" marker still waiting on their delays.
	/// </summary>
	private void InactivateScripts()
	{
		StopAllCoroutines();
		
		foreach(UILabel _l in scriptLabels)
		{
			_l.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// port_loc 0 or 4 selects the left side; any other value selects the right.
	/// </summary>
	private SideInfo GetInfo( AData _td )
	{
		if(_td.GetValueInt(ScenarioSceneDataKey.port_loc) == 0 ||
		   _td.GetValueInt(ScenarioSceneDataKey.port_loc) == 4)
		{
			return leftInfo;
		}
		
		return rightInfo;
	}
	
	private bool GetDirection( AData _td )
	{
		if(_td.GetValueInt(ScenarioSceneDataKey.port_loc) == 0 ||
		   _td.GetValueInt(ScenarioSceneDataKey.port_loc) == 4)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Table values are 0–255 per channel; for 255, 128, 0 this gives roughly (1, 0.502, 0).
	/// </summary>
	private Color GetNameColor( AData _td )
	{									
		return new Color(
			_td.GetValueInt(ScenarioSceneDataKey.name_r)/255f,
			_td.GetValueInt(ScenarioSceneDataKey.name_g)/255f,
			_td.GetValueInt(ScenarioSceneDataKey.name_b)/255f);
	}
	
	private Color GetDescColor( AData _td )
	{	
		return new Color(
			_td.GetValueInt(ScenarioSceneDataKey.desc_r)/255f,
			_td.GetValueInt(ScenarioSceneDataKey.desc_g)/255f,
			_td.GetValueInt(ScenarioSceneDataKey.desc_b)/255f);
	}
	
	private void SetSide( AData _td )
	{
		SideInfo info = GetInfo(_td);

		// Same speaker as before: the portraits and name stay as they are.
		if( false == CheckSetCharName(StringTable.GetScenarioText(curId, curChar, ScenarioSceneDataKey.desc_name, _td)) )
			return;
		
		if( null != perSideInfo )
		{
			// The previous speaker is grayed, put behind (depth 0) and shrunk to 0.95.
			perSideInfo.portrait.color = Color.gray;
			perSideInfo.portrait.depth = 0;
			perSideInfo.portrait.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
		}
		
		perSideInfo = info;
		
		// Scale is reset to 1 before MakePixelPerfect so the native size is taken cleanly before
		// portraitScale is applied.
		info.portrait.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		info.portrait.color = Color.white;
		info.portrait.depth = 1;
		info.portrait.mainTexture = Resources.Load( _td.GetValue(ScenarioSceneDataKey.port_file) ) as Texture2D;
		info.portrait.MakePixelPerfect();
		info.portrait.transform.localScale = new Vector3(portraitScale, portraitScale, portraitScale);
		
		info.portrait.gameObject.SetActive(true);

		this.charName.text = StringTable.GetScenarioText(curId, curChar, ScenarioSceneDataKey.desc_name, _td);

		info.SetActive(true);
	}

	public void SetActive( bool _active )
	{
		// Only false has an effect: forgetting the last name makes the next SetSide redraw even
		// for the same speaker.
		if( false == _active )
		{
			this.charNameCheck = string.Empty;
		}
	}

	/// <summary>
	/// Returns false for a repeated name; otherwise clears the stored name and stores the new one.
	/// </summary>
	public bool CheckSetCharName( string _newCharName )
	{
		if( this.charNameCheck == _newCharName )
			return false;

		SetActive(false);

		this.charNameCheck = _newCharName;

		return true;
	}
	
	private IEnumerator CoroutineShowScipt(int _index, float _delay, string _script, AData _td)
	{
		// delay
		if( _delay > 0f )
		{
			// Waits in real seconds, so the delay runs while timeScale is 0.
			yield return StartCoroutine( Fensanix.Util.CoroutineWaitForRealSeconds(_delay) );
		}

		scriptLabels[_index].text = _script;
		scriptLabels[_index].gameObject.SetActive(true);
	}
	
	private IEnumerator CoroutineShowNextScprit( float _delay )
	{
		if( _delay > 0f )
		{
			yield return StartCoroutine( Fensanix.Util.CoroutineWaitForRealSeconds(_delay) );
		}
		
		nextScriptObj.SetActive(true);
	}
	
	private void ShowScript(int _index, float _delay, string _script, AData _td)
	{
		StartCoroutine(CoroutineShowScipt(_index, _delay, _script, _td));
	}
	
	private void ShowShowNextScript( float _delay )
	{
		StartCoroutine( CoroutineShowNextScprit(_delay) );
	}
	
	/// <summary>
	/// Takes at most the first three lines as one page; a " " line ends the page early, and a
	/// leading " " is dropped by recursing on the rest. For ["a","b"," ","c","d"], a and b go on
	/// labels 3 and 4 and nextScript becomes ["c","d"]. For five lines without a separator, the
	/// first three show and nextScript holds the last two.
	/// </summary>
	private void SetScript(AData _td, string[] _fields)
	{
		bool _isLine = false ;
		
		nextScriptObj.SetActive(false);
		
		System.Collections.ArrayList validFields = new System.Collections.ArrayList() ;
		
		int _length = Mathf.Min( _fields.Length, 3 ) ;
			
		for(int i = 0 ; i < _length ; ++ i)
		{
			if(_fields[i] != " ")
			{
				validFields.Add( _fields[i] ) ;
			}
			else
			{
				if( i == 0)
				{
					string[] newFields = new string[_fields.Length-1];
					System.Array.Copy (_fields, 1, newFields, 0, newFields.Length);
					SetScript (_td, newFields);
					return;
				}
				_isLine = true ;
				break;
			}
		}
		
		if( validFields.Count == 1 )
		{
			ShowScript(0, 0.0f, validFields[0] as string, _td) ;
			ShowShowNextScript(intervalScripts);
		}
		else if( validFields.Count == 2 )
		{
			ShowScript(3, 0.0f, validFields[0] as string, _td) ;
			ShowScript(4, intervalScripts, validFields[1] as string, _td) ;
			ShowShowNextScript(intervalScripts+0.5f);
		}
		else if( validFields.Count == 3 )
		{
			ShowScript(0, 0.0f, validFields[0] as string, _td) ;
			ShowScript(1, intervalScripts, validFields[1] as string, _td) ;
			ShowScript(2, intervalScripts*2.0f, validFields[2] as string, _td) ;
			ShowShowNextScript(intervalScripts*2.0f+0.5f);
		}
		
		// Prev Copy (ref : ShowAllScript() )
		perValidFields = validFields ;
		
		if( _isLine )
		{
			// Skips the page's lines plus the separator itself.
			int _headCount = validFields.Count+1 ; // " " Count + 1
			
			nextScript = new string[_fields.Length - _headCount];
			System.Array.Copy(_fields, _headCount, nextScript, 0, nextScript.Length);
		}
		else
		{
			if(_fields.Length > 3)
			{
				nextScript = new string[_fields.Length - 3];
				System.Array.Copy (_fields, 3, nextScript, 0, nextScript.Length);
			}
			else
			{
				nextScript = null;
			}
		}
	}
	
	/// <summary>
	/// Counts the lines before the first " " among at most the first three, the same rule SetScript
	/// uses for a page.
	/// </summary>
	int ScriptCount(string[] _fields)
	{
		System.Collections.ArrayList validFields = new System.Collections.ArrayList() ;
		int _length = Mathf.Min( _fields.Length, 3 ) ;
		
		for(int i = 0 ; i < _length ; ++ i)
		{
			if(_fields[i] != " ")
			{
				validFields.Add( _fields[i] ) ;
			}
			else
			{
				return validFields.Count;
			}
		}
		return validFields.Count;
	}
	
	/// <summary>
	/// Label 0 is enabled and UpdateNGUIText called so NGUIText wraps with that label's font and
	/// width. Each field is wrapped with quotes removed, then all are joined and split on newlines,
	/// so every wrapped visual line becomes its own entry and pages count screen lines. The field
	/// array must be non-empty, since result[0] is read.
	/// </summary>
	string[] ProcessStrArray(string[] _fields)
	{
		scriptLabels [0].gameObject.SetActive (true);
		scriptLabels [0].UpdateNGUIText ();
		string resultText = string.Empty;
		
		System.Collections.ArrayList result = new System.Collections.ArrayList ();
		for (int i=0; i<_fields.Length; i++) {
			NGUIText.WrapText (_fields[i].Replace("\"", string.Empty), out resultText);
			result.Add (resultText);
		}
		string temp = (string)result[0];
		for (int i=1; i<result.Count; i++) {
			temp += "\n"+(string)result[i];
		}
		scriptLabels [0].gameObject.SetActive (false);
		return temp.Split('\n');
	}
	
	private void SetScript(AData _td)
	{
		InactivateScripts();
		IsLeft = true;
		// The row's text is split into fields on Define.String.LineSep before wrapping.
		string[] _fields = ProcessStrArray( StringTable.GetScenarioText(curId, curChar, ScenarioSceneDataKey.desc, _td).Split(new string[] { Define.String.LineSep }, System.StringSplitOptions.None) ) ;
		
		Color _c = GetDescColor( _td ) ;
		
		SetScript( _td, _fields ) ;
	}
	
	private void NextScript()
	{
		InactivateScripts();
		
		SetScript( curTD, nextScript ) ;
	}
	
	void PlayVoice()
	{
		// Nothing plays when effect sound is off or the row has no voice path.
		if( References.Inst.settingData.IsEffectSound == false )
			return;
		
		string _voice = curTD.GetValue( ScenarioSceneDataKey.voice_path );
		
		if( _voice == string.Empty )
			return;
		
		AudioClip _clip = Resources.Load<AudioClip>( _voice );
		
		GetComponent<AudioSource>().PlayOneShot(_clip);
	}
	
	// 후행 콜로세움 같은경우 웨이브 제너레이션 전에 시나리오가 끝날수도 있다.
	private void WaitOnStart()
	{
		return;
	}
	
	void Set()
	{
		// Order matters: the portrait and name are set before the labels are reset and filled.
		PlayVoice();

		SetSide(this.curTD);
		
		SetScript(this.curTD);
	}
	
	public void NextScenario()
	{
		// Pages left in the current row are shown before moving to the next row.
		if (blockTime > 0f) {
			return;
		}
		if (nextScript != null) {
			NextScript();
			return;
		}
		
		int _nextGroupId = curTD.GetValueInt(ScenarioSceneDataKey.next_group_id);
		curId = _nextGroupId;
		
		// 99999 ends the scene. A pending clear goes to gameUDEndUI for party 16, otherwise to
		// gameClear. Time is restored to the default scale, the joystick and panels are hidden,
		// state is reset, and eventOnEnd fires last.
		if(_nextGroupId == 99999)
		{
			if(clearGame)
			{
				if( References._GamerData != null &&
					References._GamerData.selectPartyID == 16 )
				{
					OnUDEndEvent();
				}
				else
				{
					OnEndEvent();
				}
				
				clearGame = false;
			}
			
			Time.timeScale = BaseAppLauncher.DefaultTimeScale;
			
			if( joystickFloat != null )
				joystickFloat.SetActive(true);

			root.SetActive(false);
			
			curTD = null ;
			curChar = 0 ;
			curId = 0 ;
			
			// Bug 황혼모드 마지막 전 시나리오 스킵시 Client NPC 스프라이트가 출력됨
			SetActive(false);
			leftInfo.SetActive(false);
			rightInfo.SetActive(false);
			
			// Next Event
			if(eventOnEnd != null)
				eventOnEnd();
			
			return;
		}
		
		// Puts every line of the current page on screen at once, with the "next" marker after 0.5
		// seconds.
		ShowAllScript( perValidFields, curTD ) ;
		
		// Check From
		int POS = curTD.GetValueInt(ScenarioSceneDataKey.port_loc);
		
		int MainPCId = GetMainPCID ();
		AData _nextTD = GameDataRepository.Inst.GetScenarioSceneTableData(_nextGroupId, MainPCId);
		string[] _newfields = null;
		
		// The next row must exist: it is dereferenced here and becomes curTD.
		int _toPOS = _nextTD.GetValueInt(ScenarioSceneDataKey.port_loc);

		curTD = GameDataRepository.Inst.GetScenarioSceneTableData(_nextGroupId, MainPCId);
		curChar = MainPCId;
		
		if( POS == curTD.GetValueInt(ScenarioSceneDataKey.port_loc) )
		{
			IsLeft = !IsLeft;
		}
		
		Set();
	}
	
	/// <summary>
	/// Same label layout as SetScript, without per-line delays.
	/// </summary>
	private void ShowAllScript(System.Collections.ArrayList _PerScript, AData _td)
	{
		if(_PerScript == null)
			return;
		
		StopAllCoroutines();
		
		int _length = _PerScript.Count;
		if( _length == 1 )
		{
			ShowScript(0, _PerScript[0] as string, _td) ;
			ShowShowNextScript(0.5f);
		}
		else if( _length == 2 )
		{
			ShowScript(3, _PerScript[0] as string, _td) ;
			ShowScript(4, _PerScript[1] as string, _td) ;
			ShowShowNextScript(0.5f);
		}
		else if( _length == 3 )
		{
			ShowScript(0, _PerScript[0] as string, _td) ;
			ShowScript(1, _PerScript[1] as string, _td) ;
			ShowScript(2, _PerScript[2] as string, _td) ;
			ShowShowNextScript(0.5f);
		}
	}
	
	private void ShowScript(int _index, string _script, AData _td)
	{
		scriptLabels[_index].text = _script;
		scriptLabels[_index].gameObject.SetActive(true);
	}
	
	void Update ()
	{
		// Reads realtime, so the one-second block expires while the game is paused.
		if( blockTime == 0f )
			return ;
		
		if( blockTime < Time.realtimeSinceStartup )
		{
			blockTime = 0f ;
		}
	}
}
}
