/*
 * Collects components found under this object at Start, including inactive ones, into static lists
 * so other code can query them without holding a reference to the collector. Each static getter
 * returns the first entry that is usable at the time of the call, and the mob getters look through
 * spawners' children for agents. AddCustomData can register objects at any time, and destroying
 * the collector empties every list.
 */
using UnityEngine;
using System.Collections;

namespace Torvaria {

  /* ゲームレベルごとの下記をStart時に自身の子から集める
   * ・ゲートキー
   * ・シナリオ切り替えトリガー
   * ・メモリ操作クラス
   * ・スポナー
   */
  public class GameLevelDataCollector : MonoBehaviour {

	/// <summary>
	/// These lists are static, so a second collector's Start appends to the same lists, and
	/// destroying either collector clears all of them.
	/// </summary>
	static ArrayList	gateMoveDownOnTouches = new ArrayList();
	static ArrayList	touchEffects = new ArrayList();
	static ArrayList	spawners = new ArrayList();
	static ArrayList	newSpawners = new ArrayList();

	static ArrayList	fcExtentionTrigger = new ArrayList();
	static ArrayList	fcHelperTrigger = new ArrayList();

	static ArrayList	customDatas = new ArrayList();


	/// <summary>
	/// ゲーム中、カスタムデータをセットする。
	/// </summary>
	public static void AddCustomData( GameObject _cd ) {
	  customDatas.Add( _cd );
	}


	/// <summary>
	/// Returns the first entry whose Collider and behaviour are both enabled, cast to T, or null
	/// when the list is empty or no entry qualifies. Entries keep the order GetComponentsInChildren
	/// returned at Start.
	/// </summary>
	static T Get<T>( ArrayList _list ) where T : MonoBehaviour {
	  foreach( MonoBehaviour o in _list ) {
		if( !o.GetComponent<Collider>().enabled ) continue;
		if( !o.isActiveAndEnabled ) continue;
		return o as T;
	  }
	  return null;
	}

	public static GateMoveDownOnTouch GetGateMoveDownOnTouch() {
	  return Get<GateMoveDownOnTouch>( gateMoveDownOnTouches );
	}

	public static TouchEffect GetTouchEffect() {
	  return Get<TouchEffect>( touchEffects );
	}

	/// <summary>
	/// An inactive spawner yields an empty list, not null, and only agents reporting IsActable are
	/// kept.
	/// </summary>
	static ArrayList GetMobs( MonoBehaviour _mb ) {
	  ArrayList temp = new ArrayList();
	  if( !_mb.isActiveAndEnabled ) return temp;
	  Fensanix.Action.ActionAgentContainer[] mobs = _mb.gameObject.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
	  if( mobs.Length == 0 ) return temp;
	  foreach( Fensanix.Action.ActionAgentContainer m in mobs ) {
		if( !m.Agent.IsActable() ) continue;
		temp.Add( m.Agent );
	  }
	  return temp;
	  
	}

	/// <summary>
	/// Returns the first non-empty group, so agents under later spawners are ignored while an
	/// earlier spawner still has actable ones. Returns null when no spawner has any.
	/// </summary>
	static ArrayList GetMobs( ArrayList _list ) {
	  // ステージ内のスポナーで、有効で生きているモブがある場合
	  foreach( MonoBehaviour mb in _list ) {
		ArrayList temp = GetMobs( mb );
		if( temp.Count > 0 ) return temp;
	  }
	  return null;
	}

	/// <summary>
	/// SpawnInfo spawners are checked first, then the spawners list. The result can be null.
	/// </summary>
	public static ArrayList GetMobs() {
	  ArrayList temp = GetMobs( newSpawners );
	  if( temp == null ) temp = GetMobs( spawners );
	  return temp;
	}

	/// <summary>
	/// An enabled FCExtensionTrigger takes precedence over any FCHelperTrigger.
	/// </summary>
	public static Transform GetEventTransform() {

	  // 指定先のトリガー
	  MonoBehaviour mb = Get<FCExtensionTrigger>( fcExtentionTrigger );
	  if( mb != null ) return mb.transform;

	  mb = Get<FCHelperTrigger>( fcHelperTrigger );
	  return mb != null ? mb.transform : null;
	}

	/// <summary>
	/// This checks activeSelf, so a custom object under an inactive parent still counts.
	/// </summary>
	public static Transform GetCustomTarget() {
	  foreach( GameObject go in customDatas ) {
		if( !go.activeSelf ) continue;
		return go.transform;
	  }
	  return null;
	}


	static void Clear() {
	  ArrayList[] temp = { gateMoveDownOnTouches, touchEffects, spawners, newSpawners, fcExtentionTrigger, fcHelperTrigger, customDatas };
	  foreach( ArrayList al in temp ) {
		al.Clear();
	  }
	}

	void OnDestroy() {
	  Clear();
	}



	/// <summary>
	/// GateFunction instances are removed from the TouchEffect set, so GetTouchEffect never returns
	/// one.
	/// </summary>
	ArrayList GetOriginalTouchEffect() {
	  // GateFunctionはキーによって処理スプライトの初期化タイミングが変わるのでTouchEffectなのにノータッチ扱い
	  ArrayList gfs = new ArrayList();
	  ArrayList temp = new ArrayList( GetComponentsInChildren<TouchEffect>(true) );
	  foreach( TouchEffect te in temp ) {
		if( te is GateFunction ) gfs.Add( te );
	  }
	  foreach( TouchEffect te in gfs ) {
		temp.Remove( te );
	  }
	  return temp;
	}

	/// <summary>
	/// Passing true includes inactive children, so objects enabled later are already registered,
	/// and Get filters them at query time.
	/// </summary>
	void Start() {
	  // 取れるときは子だけ取ろう
	  // ゲートキー
	  gateMoveDownOnTouches.AddRange( GetComponentsInChildren<GateMoveDownOnTouch>(true) );

	  // タッチエフェクト
	  touchEffects.AddRange( GetOriginalTouchEffect() );

	  // スポナー
	  newSpawners.AddRange( GetComponentsInChildren<SpawnInfo>(true) );

	  // シナリオ切り替えトリガー
	  fcExtentionTrigger.AddRange( GetComponentsInChildren<FCExtensionTrigger>(true) );

	  // メモリ操作
	  fcHelperTrigger.AddRange( GetComponentsInChildren<FCHelperTrigger>(true) );

	}
  }

}
