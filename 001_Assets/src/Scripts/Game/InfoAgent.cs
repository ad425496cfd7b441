/*
 * Keeps one game timer that excludes paused time. Awake registers the instance, each level load
 * resets the timer, and the static _Time reads elapsed seconds through that instance.
 */
using UnityEngine;
using Fensanix;

namespace Torvaria {

	/// <summary>
	/// アプリケーションを超えてなんか管理したいときに使う
	/// </summary>
	public class InfoAgent : MonoBehaviour {

	  static InfoAgent instInfoAgent = null;
	  public static InfoAgent Inst{get{ return instInfoAgent; }}



	  float pauseTime = 0f, startTime = 0f;

	  void Awake() {
		// A second instance fails this check because the static slot is already set.
		Util.CheckCondition( instInfoAgent== null );
		instInfoAgent = this;
	  }

	  void OnLevelWasLoaded( int _level ) {
		ResetTimer();
	  }


	  public static bool IsPause{ get{ return instInfoAgent.pauseTime > 0f; } }


	  public void ResetTimer() {
		startTime = Time.time;
		pauseTime = 0f;
		SingletonBase<DebugLog>.instance.DebugLogPlus( "ResetTimer", DebugLog.Type.DebugLog );
	  }

	  public void PauseTimer() {
		pauseTime = Time.time;
	  }

	  public void ResumeTimer() {
		if( pauseTime == 0f ) return;
		// This shifts the start forward by the paused span. For example, start 10, paused at 30
		// and resumed at 35 gives start 15, so _Time at 40 reads 25.
		startTime = startTime + ( Time.time - pauseTime );
		pauseTime = 0f;
	  }

	  public static float _Time { get { 
		  float time = Time.time;
		  // While paused, the clock is frozen at the moment of the pause.
		  if( instInfoAgent.pauseTime > 0f ) {
			time = instInfoAgent.pauseTime;
		  }

		  return time - instInfoAgent.startTime;
		}
	  }

	}

}
