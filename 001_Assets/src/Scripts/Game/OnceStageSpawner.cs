/*
 * Runs a wave-based battle for one stage. After one frame it groups the spawn points under each
 * child, reads each wave's creature count from the stage table, and spawns the first wave. Each
 * death is checked a frame later. When the wave's list of living creatures is empty, the next wave
 * spawns, and after the last wave the game is marked cleared. An optional camera path animation
 * activates target objects when it finishes.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using static Fensanix.ANewGDR;
using Fensanix.Action;

namespace Torvaria {

  /// <summary>
  /// シナリオに進まないで、1場面だけ出現して死ぬタイプの敵専用のスポナー
  /// </summary>
  public class OnceStageSpawner : MonoBehaviour {

	public static readonly string key_id = "id";
	public static readonly string key_level = "level";
	public static readonly string key_hp_rate = "hp_rate";

	public static readonly string key_wave = "wave";
	public static readonly string key_cid = "cid";

	/// <summary>
	/// The table is read for at most this many waves.
	/// </summary>
	public static readonly int MaxWaves = 5;

	/// <summary>
	/// Holds cumulative creature counts per wave. For example, waves of 3 and 2 give {3, 5}.
	/// </summary>
	ArrayList indexInfo = new ArrayList();

	/// <summary>
	/// Holds one Transform array per direct child, indexed by wave.
	/// </summary>
	ArrayList spawnPoints = new ArrayList();

	int currentIndex;

	public float lastHPRate;

	public int scenarioOnClear;

	public float startDelay;

	public bool pauseAI;

	public bool manualDirection;

	public bool disappearSpawnFX;

	public bool quickSpawn;

	public bool disappearStartMsg;

	public CameraPathAnimatorTrigger camPathAnimTrigger;

	[System.Serializable]
	public class CameraPathAnimatorTrigger {
	  public CameraPathAnimator cpa;
	  public GameObject[] targets;
	}

	System.Collections.IEnumerator Start() {
	  yield return null; // ステージ切替が終わるまで
	  InitSPs();
	  InitSpawnInfo();
	  SpawnNext();

	  CheckCamPathAnimTrigger();
	}

	void OnFinishedCutScene() {
	  foreach( GameObject go in camPathAnimTrigger.targets ) {
		go.SetActive( true );
	  }
	}

	void CheckCamPathAnimTrigger() {
	  if( camPathAnimTrigger.cpa == null ) return;
	  camPathAnimTrigger.cpa.AnimationFinishedEvent += OnFinishedCutScene;
	}

	void InitSPs() {

	  foreach( Transform t in transform ) {
		ArrayList list = new ArrayList();
		foreach( Transform tt in t ) {
		  list.Add( tt );
		}
		Transform[] tarray = (Transform[])list.ToArray( typeof(Transform) );

		// Points are sorted by name, compared as text rather than numerically, so creature n of a
		// wave always goes to the same point.
		System.Array.Sort( tarray, ( x, y ) => x.name.CompareTo( y.name ) );
		spawnPoints.Add( tarray );
	  }
	}

	AData GetStageTableData() {
	  int id = 0;
	  // The stage selected in player data wins, and CurrentStageID is used only when no player
	  // data exists.
	  if( References._GamerData != null ) {
		id = References._GamerData.selectStageID;
	  } else {
		id = References.CurrentStageID;
	  }
	  return GameDataRepository.Inst.GetOnceStageTableData( id );
	}

	void InitSpawnInfo() {
	  AData td = GetStageTableData();
	  int temp = 0;
	  for( int i = 0; i < MaxWaves; i ++ ) {
		// Keys combine "wave", the separator and a two-digit number from 01 to 05. The first zero
		// count ends the list, so any later waves are ignored.
		int tnum = td.GetValueInt( key_wave +Define.String.ArraySep +( i +1 ).ToString("00") );
		if( tnum == 0 ) break;
		temp += tnum;
		indexInfo.Add( temp );
	  }
	  currentIndex = 0;
	}

	void SetGameClear() {
	  if( scenarioOnClear > 0 ) {
		References.Inst.scenarioSceneSystem.Show( scenarioOnClear );
	  }
	  TorvariaFunctions.SetLastDir();
	  References.Inst.scenarioSceneSystem.SetGameClear();
	}

	void OnCheckDied( object[] _params ) {
	  AActionAgent aaa = ( _params[0] as Stat ).Agent;
	  if( aaa._Stat.HP > 0f ) return; // DebugKill()

	  SpawnInfo.ReleaseAgent( aaa.gameObject );

	  // 全滅
	  creatures.Remove( aaa ); // オブジェクト内の死亡フラグが先に立っているから
	  if( creatures.Count > 0 ) return;

	  SpawnNext();
	}

	void OnDied( object[] _params ) {
		// The death check is deferred one frame through the shared helper.
		MonoBehaviourFunctions.Inst.CallFuncOnNextFrame( OnCheckDied, _params );
	}

	ArrayList creatures = new ArrayList();

	void OnSpawn( params object[] _params ) {
	  // Parameters arrive boxed in Spawn's order: cid, level, HP rate, parent and first-wave flag.
	  ActionAgent aa = SpawnInfo.CreateCreature( (int)_params[0], (int)_params[1], (float)_params[2], manualDirection, OnDied, (Transform)_params[3] );
	  creatures.Add( aa );

	  // AI is paused only for first-wave creatures, and only when pauseAI is set.
	  if( pauseAI && (bool)_params[4] ) aa.PauseAI( true );
	
	}

	void Spawn( int _cid, int _level, float _hpRate, Transform _parent, bool _first ) {
	  if( disappearSpawnFX ) {
		OnSpawn( _cid, _level, _hpRate, _parent, _first );
		return;
	  }
	  Util.InstantiateResource( Define.EffectPath.SpawnEffect, _parent.position, default(Quaternion) );
	  // The creature appears SpawnEffectDuration seconds after the effect is created.
	  MonoBehaviourFunctions.Inst.CallFuncAfterSeconds( Define.Value.SpawnEffectDuration, OnSpawn, new object[]{ _cid, _level, _hpRate, _parent, _first } );
	}

	void OnInitStartMsg( object[] _params ) {
	  References2D.Inst.startMsg.text = (string)_params[0];
	  References2D.Inst.startMsg.gameObject.SetActive( true );
	}

	float GetHPRate( AData _td, bool _end ) {
	  // lastHPRate applies only to the final creature of the final wave, and only when it is
	  // non-zero. Every other creature uses the table's hp_rate.
	  if( lastHPRate == 0f || !_end || currentIndex < indexInfo.Count -1 ) return _td.GetValueSingle( key_hp_rate );
	  return lastHPRate;
	}

	void OnSpawnNext( object[] _params ) {

	  int start = 0;
	  if( currentIndex > 0 ) {
		// For example, indexInfo {3, 5} with currentIndex 1 gives start 3 and end 5, so cids 04
		// and 05 spawn at points 0 and 1 of the second group.
		start = (int)indexInfo[currentIndex -1];
	  }

	  int end = (int)indexInfo[currentIndex];
	  AData td = GetStageTableData();
	  int lvl = td.GetValueInt( key_level );
	  Transform[] sps = (Transform[])spawnPoints[currentIndex];

	  int cnt = 0;
	  bool first = currentIndex == 0;
	  for( int i = start +1; i <= end; i ++ ) {
		int cid = td.GetValueInt( key_cid +Define.String.ArraySep +i.ToString("00") );
		Spawn( cid, lvl, GetHPRate( td, i == end ), sps[cnt ++], first );
	  }
	  
	  // The index is incremented only after the loop, because GetHPRate compares currentIndex with
	  // the last wave during it.
	  currentIndex ++;
	}

	string GetStartMsg() {
	  string msg = StringTable.Get( "StartBattle" );
	  // With a single wave the localized start text is used. Otherwise currentIndex 1, for
	  // example, shows "Wave 02".
	  if( indexInfo.Count > 1 ) msg = "Wave " + ( currentIndex +1 ).ToString("00");
	  return msg;
	}

	void SpawnNext() {
	  // This is also reached at Start when the table lists no waves, so the game clears
	  // immediately.
	  if( currentIndex >= indexInfo.Count ) {
		SetGameClear();
		return;
	  }

	  if( !disappearStartMsg ) {
		MonoBehaviourFunctions.Inst.CallFuncAfterSeconds( 0.1f, OnInitStartMsg, new object[]{ GetStartMsg() } );
	  } else {
		References2D.Inst.startMsg.text = StringTable.Get( "StartBattle" );
	  }

	  if( quickSpawn ) {
		OnSpawnNext( null );
	  } else {
		// The first wave waits startDelay, or 1 second when startDelay is 0. Later waves are
		// scheduled with no delay.
		MonoBehaviourFunctions.Inst.CallFuncAfterSeconds( currentIndex > 0 ? 0f : ( startDelay == 0f ? 1f : startDelay ), OnSpawnNext, null );
	  }
	}


  }

}
