/*
 * Removes dead objects over time. AddCorpse turns off navigation and waits a fixed delay, then
 * each frame it either raises the alpha cutoff on materials that have one or sinks the object, and
 * finally destroys it. Corpses are tracked in a list, so Restore can cancel a pending removal and
 * ClearAll or a level load can stop all of them.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;
//using Fensanix.Asset;

namespace Torvaria {
  /// <summary>
  /// Static だと Assert のせいかエディタ上で死ぬ……。
  /// </summary>
  public class Mortuary : MonoBehaviour {

	readonly string CutoffKey = "_Cutoff";

	ArrayList	corpses = new ArrayList();

	bool HasCutoff( GameObject _go ) {
	  Renderer[] renderers = _go.GetComponentsInChildren<Renderer>();
	  foreach( Renderer r in renderers ) {
		// Renderer.materials returns this renderer's own material instances, so later cutoff
		// changes affect only this object.
		foreach( Material m in r.materials ) {
		  if( !m.HasProperty( CutoffKey ) ) continue;
		  return true;
		}
	  }
	  return false;
	}

	public void AddCorpse( GameObject _go ) {
	  AddCorpse( _go, null );
	}

	public void AddCorpse( GameObject _go, Util.BaseDelegateParams _eventOnDestroy ) {
	  GlobalFunctions.CheckSetDeathOutline( _go );
	  CorpseInfo ci = null;
	  corpses.Add( ci = new CorpseInfo(_go) );
	  // The fade or sink effect is chosen once, when the corpse is added.
	  if( HasCutoff( _go ) ) {
		StartCoroutine( CoroutineDestroyGameObject( ci, FadeOut, _eventOnDestroy ) );
	  } else {
		StartCoroutine( CoroutineDestroyGameObject( ci, MoveDown, _eventOnDestroy ) );
	  }
	}

	void MoveDown( GameObject _go ) {
	  _go.transform.position += Vector3.down * Time.deltaTime * Define.Value.SpeedFadeMobOut;
	}

	ArrayList GetCutOffMaterials( GameObject _go ) {
	  ArrayList temp = new ArrayList();
	  Renderer[] renderers = _go.GetComponentsInChildren<Renderer>();
	  foreach( Renderer r in renderers ) {
		foreach( Material m in r.materials ) {
		  if( !m.HasProperty( CutoffKey ) ) continue;
		  temp.Add( m );
		}
	  }
	  return temp;
	}

	void FadeOut( GameObject _go ) {
	  ArrayList mats = GetCutOffMaterials( _go );
	  if( mats.Count > 0 ) {
		float c = ( mats[0] as Material ).GetFloat( CutoffKey );
		// When the cutoff is already above 1 nothing changes. Otherwise the value read from the
		// first material gains 0.01, for example 0.95 becomes 0.96, capped at 1, and every cutoff
		// material receives that same value.
		if( c > 1f ) return;
		float cutoff = c + 0.01f;
		if( cutoff >= 1f ) cutoff = 1f;
		foreach( Material m in mats ) {
		  m.SetFloat( CutoffKey, cutoff );
		}
	  }
	}

	
	public void ClearAll() {
	  StopAllCoroutines();
	  foreach( CorpseInfo ci in corpses ) {
		// Each object is deactivated first, so it disappears this frame even though Destroy takes
		// effect later.
		ci.go.SetActive( false );
		Destroy( ci.go );
	  }
	  corpses.Clear();
	}

	public void Restore( GameObject _go ) {
	  CorpseInfo ci = GetInfo( _go );
	  if( ci == null ) return;
	  // The coroutine sees this flag on its next frame, drops the entry and leaves the object
	  // alive.
	  ci.restore = true;

	  // 色を戻しておく
	  ArrayList mats = GetCutOffMaterials( _go );
	  foreach( Material m in mats ) {
		m.SetFloat( CutoffKey, 0f );
	  }
	}

	void DisableGameObject( GameObject _go ) {
	  // 必要に応じて狙われないように
	  NavMeshAgent nav = _go.GetComponent<NavMeshAgent>();
	  if( nav != null ) nav.enabled = false;
	}

	IEnumerator CoroutineDestroyGameObject( CorpseInfo _ci, Util.BaseDelegateGO _func, Util.BaseDelegateParams _eventOnDestroy ) {

	  DisableGameObject( _ci.go );
	  // The corpse stays as it is for StartFadeMobOut seconds before the effect begins.
	  yield return new WaitForSeconds( Define.Value.StartFadeMobOut );
	  float prog = 0f;
	  string name = _ci.go.name;

	  while( true ) {
		yield return null;

		if( _ci.restore ) {
		  corpses.Remove( _ci );
		  yield break;
		}

		Util.CheckCondition( _ci.go != null, "Invalid: "+ name );
		_func( _ci.go );

		// Progress grows by SpeedFadeMobOut per second, so the effect runs for about
		// LengthFadeMobOut / SpeedFadeMobOut seconds after the delay.
		prog += Time.deltaTime * Define.Value.SpeedFadeMobOut;
		if( prog >= Define.Value.LengthFadeMobOut ) break;

	  }

	  corpses.Remove( _ci );
	  // The callback runs while the object is still active, before it is hidden and destroyed.
	  if( _eventOnDestroy != null ) _eventOnDestroy( _ci.go );
	  _ci.go.SetActive( false );
	  Destroy( _ci.go );
	}

	CorpseInfo GetInfo( GameObject _target ) {
	  foreach( CorpseInfo ci in corpses ) {
		if( ci.go == _target ) return ci;
	  }
	  return null;
	}

	/// <summary>
	/// Entries are forgotten without Destroy calls, unlike in ClearAll.
	/// </summary>
	void OnLevelWasLoaded( int _level ) {
	  StopAllCoroutines();
	  corpses.Clear();
	}

	class CorpseInfo {
	  public readonly GameObject go;
	  public bool restore = false;

	  public CorpseInfo( GameObject _go ) {
		go = _go;
	  }
	}

  }

}
