/*
 * Runs named commands by reflection: a caller passes a method name and an argument list to Call on
 * the Inst singleton, and the matching private handler below runs. The handlers drive scene
 * objects: iTween moves and shakes, spawner clean-up, game clear and game over, effects and
 * abilities on ActionAgent hierarchies, HP invincibility thresholds, party gauges and tutorial
 * state. Many handlers take UnityEngine.Object arrays, cast the elements to GameObject and search
 * their children for ActionAgentContainer or spawner components. State is read from and written to
 * the References, References2D and GameDataRepository singletons, not kept here. Several handlers
 * only forward to TorvariaFunctions.Call under the same name, and Inst stays null until Awake has
 * run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using Fensanix;
using Torvaria;
using static Torvaria.Define;

namespace Extension
{
	/// <summary>
	/// MonoBehaviour that holds the command handlers; it keeps no fields of its own except the
	/// static instance used for dispatch.
	/// </summary>
	public class NCustomFunctions : MonoBehaviour
	{
		// -----------------------------------------------------------------
		// source ----------------------------------------------------------
		// -----------------------------------------------------------------

		// singleton
		static NCustomFunctions sInstFuctionCollection;
        /// <summary>
        /// Set by Awake, so it is null until a component has awoken, and if several instances exist
        /// the last one to run Awake replaces the earlier ones.
        /// </summary>
        public static NCustomFunctions Inst { get { return sInstFuctionCollection; } }

		public void Awake()
		{
			sInstFuctionCollection = this;
		}

		// -----------------------------------------------------------------
		// method ----------------------------------------------------------
		// -----------------------------------------------------------------

		public void Call( string _Function, params object[] _Param )
		{
			// The params array reaches InvokeFunction unchanged, so each element must match, in
			// order and type, one parameter of the target handler.
			InvokeFunction( _Function, _Param );
		}

		private void InvokeFunction( string _Function, object[] _Param )
		{
			// Only private or other non-public instance methods are searched, so the public Call
			// and Awake cannot be reached this way; an unknown name leaves mi null and the Invoke
			// below throws a NullReferenceException.
			MethodInfo mi = this.GetType().GetMethod( _Function, BindingFlags.NonPublic|BindingFlags.Instance );
			// Reflection invoke throws if the argument count or types do not fit the handler's
			// signature; exceptions thrown inside the handler come back wrapped in
			// TargetInvocationException.
			mi.Invoke( this, _Param );
		}

		private void OnShake( GameObject _target, Vector4 Position, float Delay, float ShakeTime, string EaseType )
		{
			// Only x, y and z of the Vector4 are used as shake amounts; w is ignored. Leading
			// whitespace is stripped from the ease type name before iTween reads it.
			iTween.ShakePosition( _target, iTween.Hash( "x", Position.x, "y", Position.y, "z", Position.z, "delay", Delay, "time", ShakeTime, "easetype", EaseType.TrimStart() ) );
		}

		private void Shake( UnityEngine.Object[] Objects, Vector4 Position, float Delay, float ShakeTime, string EaseType )
		{
			// Exactly one object is accepted; if it is not a GameObject, the cast yields null and
			// that null is what gets shaken.
			Util.CheckCondition( Objects.Length == 1 );
			OnShake( Objects[0] as GameObject, Position, Delay, ShakeTime, EaseType );
		}

		private void ShakeMainCamera( Vector4 Position, float Delay, float ShakeTime, string EaseType )
		{
			// Same shake as above, applied to whatever camera Camera.main returns at call time.
			OnShake( Camera.main.gameObject, Position, Delay, ShakeTime, EaseType );
		}

		private void FTC_NewTarget( UnityEngine.Object[] LookAt, UnityEngine.Object[] Pivot )
		{
			// Only LookAt is length-checked, but Pivot[0] is read as well, so Pivot must hold at
			// least one element.
			Util.CheckCondition( LookAt.Length == 1 );

			GameObject lookAt = LookAt[0] as GameObject;
			GameObject pivot = Pivot[0] as GameObject;

			// Both the target and the pivot of the camera component on References are replaced
			// together.
			References.Inst.ftc.target = lookAt.transform;
			References.Inst.ftc.pivot = pivot.transform;
		}

		private void MainCamera_MoveRotateTo( UnityEngine.Object[] MoveObject, float MoveTime )
		{
			Util.CheckCondition( MoveObject.Length == 1 );

			// The camera takes both position and rotation from this object's transform, sampled
			// once now; later changes to the object are not followed.
			Transform t = (MoveObject[0] as GameObject).transform;
			// Move and rotate share MoveTime, so the two tweens run side by side and finish
			// together.
			iTween.MoveTo( Camera.main.gameObject, t.position, MoveTime );
			iTween.RotateTo( Camera.main.gameObject, t.rotation.eulerAngles, MoveTime );
		}

        private void iTween_MoveRotateTo(UnityEngine.Object[] MoveObject, UnityEngine.Object[] Destination, float MoveTime)
        {
			Util.CheckCondition( MoveObject.Length == 1 );
			Util.CheckCondition( Destination.Length == 1 );

            GameObject moveobj = MoveObject[0] as GameObject;
            Transform t = (Destination[0] as GameObject).transform;
            // Destination's position and Euler rotation are captured at call time and tweened over
            // the same duration.
            iTween.MoveTo(moveobj, t.position, MoveTime);
            iTween.RotateTo(moveobj, t.rotation.eulerAngles, MoveTime);
        }

        private void iTween_MoveTo(UnityEngine.Object[] MoveObject, Vector4 Position, float MoveTime)
        {
            Util.CheckCondition(MoveObject.Length == 1);

            GameObject moveobj = MoveObject[0] as GameObject;
            // The w component is dropped; only x, y and z form the world-space target.
            Vector3 target = new Vector3(Position.x, Position.y, Position.z);
            iTween.MoveTo(moveobj, target, MoveTime);
        }

        private void iTween_RotateTo(UnityEngine.Object[] RotObject, UnityEngine.Object[] Destination, Vector4 Rotation, float RotTime)
        {
			// A non-empty Destination wins: its Euler angles are used and the Rotation argument is
			// ignored. In that branch RotObject is not length-checked, yet its first element is
			// read.
			if( Destination.Length >= 1 )
			{
				iTween.RotateTo( RotObject[0] as GameObject, ( Destination[0] as GameObject ).transform.eulerAngles, RotTime );
			}
			else
			{
				Util.CheckCondition( RotObject.Length == 1 );
				// Fallback when Destination is empty: rotate to the literal x, y, z of Rotation,
				// for example (0, 90, 0) turns the object to face along world +X.
				GameObject rotobj = RotObject[0] as GameObject;
				Vector3 target = new Vector3(Rotation.x, Rotation.y, Rotation.z);
				iTween.RotateTo(rotobj, target, RotTime);
			}
        }

        private void iTween_Stop(UnityEngine.Object[] Objects)
        {
            // foreach with a GameObject loop variable casts each element, so a non-GameObject
            // entry throws InvalidCastException partway through the list.
            foreach (GameObject gobj in Objects)
            {
                iTween.Stop(gobj);
            }
        }

        private void iTween_StopInChildren(UnityEngine.Object[] Objects)
        {
            foreach (GameObject gobj in Objects)
            {
                // The true flag also stops tweens on the children of each object.
                iTween.Stop(gobj, true);
            }
        }

        private void MamanController_Enable( UnityEngine.Object[] Maman, bool IsEnabled )
        {
			// Precondition check made before the controller on the first element is toggled.
			Util.CheckCondition( false );

            ( Maman[0] as GameObject ).GetComponent<MamanController>().enabled = IsEnabled;
        }

		private void Ally_SetEffect( int EffID )
		{
			// Gathers the GameObject of every party agent so the call can go through the same
			// array-based handler that scene commands use.
			System.Collections.ArrayList gobjs = new System.Collections.ArrayList();
			foreach( ActionAgent agent in Summoner.GetParty() )
			{
				gobjs.Add( agent.gameObject );
			}
			// ToArray with a type yields an array typed as UnityEngine.Object, so the cast to
			// Object[] succeeds.
			ActionAgent_SetEffect( ( UnityEngine.Object[] )gobjs.ToArray( typeof( UnityEngine.Object ) ), EffID );
		}

        private void PlayerController_FillDevilGauge( float Amount )
        {
            // Adds the amount to the gauge of the player's devil trigger.
            References.Inst.pc._DevilTrigger.FillGauge( Amount );
        }

        private void PlayerController_FixDevilGauge()
        {
            // Stops the trigger's countdown so the gauge no longer drains.
            References.Inst.pc._DevilTrigger.StopCountDown = true;
        }

        private void PlayerController_ResetDevilGauge()
        {
            // Ends the devil state at once.
            References.Inst.pc._DevilTrigger.ForceEndDevil();
        }

        private void PlayerController_Move( UnityEngine.Object[] MoveObject )
        {
			Util.CheckCondition( MoveObject.Length == 1 );
			// The player's agent is told to walk to the target's position, so pathing is handled
			// by the agent and not done here as a teleport.
			Fensanix.Action.AActionAgent player = ActionAgent.Get( References.Inst.pc.PlayerGameObject );
			player.Go( ( MoveObject[0] as GameObject ).transform.position );
        }

        private void PlayerController_SetTransform(UnityEngine.Object[] Destination)
        {
			Util.CheckCondition(Destination.Length == 1);

            GameObject playerobj = References.Inst.pc.PlayerGameObject;
            Transform t = (Destination[0] as GameObject).transform;
            // Position and rotation are copied straight to the player transform, so the player
            // jumps there in one frame.
            playerobj.transform.position = t.position;
            playerobj.transform.rotation = t.rotation;
        }

        private void PlayerController_EnableNavMeshAgent( bool IsEnable )
        {
            // Throws if the player has no NavMeshAgent component.
            References.Inst.pc.PlayerGameObject.GetComponent<NavMeshAgent>().enabled = IsEnable;
        }

        private void PlayerController_iTweenStop()
        {
            iTween.Stop( References.Inst.pc.PlayerGameObject );
        }

        private void ScenarioScene_Show(int ID)
        {
            References.Inst.scenarioSceneSystem.Show(ID);
        }

        private void ScenarioScene_SetGameClear()
        {
            // Guards against a second clear: once the player controller reports the game ended,
            // only a warning is logged.
            if ( References.Inst.pc.GameEnd )
            {
                Debug.LogWarning( "GameEnd == true" );
                return;
            }

            // The end flag is set before the scenario clear runs, so a re-entrant call from the
            // clear sequence takes the guard above.
            References.Inst.pc.SetGameEnd();
            References.Inst.scenarioSceneSystem.SetGameClear();
        }

        private void SetGameClear( UnityEngine.Object[] KillThemAll )
		{
			// Each root is searched for both spawner types; GetComponentsInChildren without an
			// argument skips inactive children.
			foreach( GameObject killThemAll in KillThemAll )
			{
				ANSpawner[] spawners = killThemAll.GetComponentsInChildren<ANSpawner>();
				foreach( ANSpawner spawner in spawners )
				{
					spawner.KillThemAll();
				}
				ASpawner[] spawners2 = killThemAll.GetComponentsInChildren<ASpawner>();
				foreach( ASpawner spawner in spawners2 )
				{
					spawner.KillThemAll();
				}
			}
			// Clear is signalled only after every matching spawner has killed its units.
			ScenarioScene_SetGameClear();
		}

		private void SetGameClear2( UnityEngine.Object[] KillThemAll, UnityEngine.Object[] Exclusion )
		{
			// Unlike SetGameClear, the clear is signalled first and the spawners are emptied
			// afterwards.
			ScenarioScene_SetGameClear();

			System.Collections.ArrayList exclusions = new System.Collections.ArrayList();
			// Exclusion may be null, which means nothing is excluded.
			if( Exclusion != null )
			{
				foreach( GameObject exclusion in Exclusion )
				{
					// The true flag includes inactive spawners in the exclusion list, while the
					// kill loop below only finds active ones.
					ANSpawner[] spawners = exclusion.GetComponentsInChildren<ANSpawner>( true );
					foreach( ANSpawner spawner in spawners )
					{
						exclusions.Add( spawner );
					}
				}
			}

			foreach( GameObject killThemAll in KillThemAll )
			{
				ANSpawner[] spawners = killThemAll.GetComponentsInChildren<ANSpawner>();
				foreach( ANSpawner spawner in spawners )
				{
					// ArrayList.Contains is a linear scan, so the cost grows with the number of
					// excluded spawners times the number of spawners found.
					if( exclusions.Contains( spawner ) )
						continue;
					spawner.KillThemAll();
				}
			}
		}

        private void ActionAgent_Disappear( UnityEngine.Object[] Objects )
        {
            foreach (GameObject obj in Objects)
            {
                // Every agent container under each object, including the object itself, is handled
                // in turn.
                Fensanix.Action.ActionAgentContainer[] agents = obj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach (Fensanix.Action.ActionAgentContainer agent in agents)
                {
                    Fensanix.Action.AActionAgent aa = agent.Agent;

                    // The NavMeshAgent is turned off before the move below, so the position is
                    // written without the agent in play.
                    NavMeshAgent nav = aa.GetComponent<NavMeshAgent>();
                    if (nav != null)
                    {
                        nav.enabled = false;
                    }

                    // The old position is kept for the effect: an agent at (3, 0, 5) is sent to
                    // (3, -100, 5) and the disappear effect plays at (3, 0, 5).
                    Vector3 pos = aa.transform.position;
                    aa.transform.position = pos + ( Vector3.down * 100f );
                    Util.InstantiateResource( EffectPath.DisappearEffect, pos, new Quaternion() );
                    // After being moved out of sight, the agent's stat is marked for instant
                    // death.
                    aa._Stat.SetInstantlyFatal();
                }
            }
        }

        /* GDR SkillEffect의 설정된 데이터로 이펙트를 플레이 시킴 */
        private void ActionAgent_SetSkill( UnityEngine.Object[] Agent, int SkillID )
		{
			// Only the first element of Agent is used; its children supply the containers the
			// effects are applied to.
			Fensanix.ANewGDR.AData skillData = GameDataRepository.Inst.GetSkillTableData( SkillID );
			Fensanix.Action.ActionAgentContainer[] aacs = ( Agent[0] as GameObject ).GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
			// Effect slots are numbered from 1 to count_effect inclusive, and the key for slot 2
			// is effect_id, then ArraySep, then 2.
			for( int i = 1 ; i <= SkillTableKey.count_effect ; ++i )
			{
				int id = skillData.GetValueInt( SkillTableKey.effect_id + Define.String.ArraySep + i );
				// An id of 0 marks the end of the list, so later slots are not read even if they
				// hold values.
				if( id == 0 )
					break;

				Fensanix.ANewGDR.AData data = GameDataRepository.Inst.GetSkillEffectTableData( id );
				EffectData.HitEffectInfo effdata = GlobalHitEffectInfos.Inst.Get( data.GetValue( SkillEffectKey.effect_key ) );
				// Each effect key must resolve to a registered hit effect entry before any effect
				// is created.
				Util.CheckCondition( effdata != null );

				foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
				{
					// One effect instance is created per container for every listed effect, so 3
					// effects on 2 containers give 6 creations.
					Fensanix.Action.ActionEffectManager.Instance.CreateEffect( new EffectData( aac.Agent, skillData, data, effdata ) );
				}
			}
		}

        /* GDR SkillEffect의 설정된 데이터로 이펙트를 플레이 시킴 */
        private void ActionAgent_SetEffect( UnityEngine.Object[] Agents, int EffectID )
		{
			// The effect table row is fetched once and shared by every agent below.
			Fensanix.ANewGDR.AData data = GameDataRepository.Inst.GetSkillEffectTableData( EffectID );

			foreach( UnityEngine.Object o in Agents )
			{
				Fensanix.Action.ActionAgentContainer[] aacs = ( o as GameObject ).GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
				foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
				{
					// Applied as abilities with no skill data and no hit effect info, so only the
					// effect table row drives the result.
					aac.Agent.SetAbilities( new EffectData( aac.Agent, null, data, null ) );
				}
			}
		}

        /* 캐릭터의 Ability 중에 조건이 있는 태그가 설정되어있지만 조건이 불만족스러운 경우 해당 Ability를 제거함 */
        private void ActionAgent_ReleaseEffect( UnityEngine.Object[] Agents, int EffectID )
        {
            // Removes the abilities tied to this effect id from each container's agent found under
            // every object.
            foreach( GameObject o in Agents )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = o.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
                    aac.Agent.ReleaseAbilities( EffectID );
                }
            }
        }

        private void AI_Enabled( UnityEngine.Object[] Objects, bool IsEnabled )
        {
			foreach( UnityEngine.Object o in Objects )
			{
				// The true flag includes inactive children, so AI on disabled objects is switched
				// too.
				AIController[] ais = ( o as GameObject ).GetComponentsInChildren<AIController>( true );
				foreach( AIController ai in ais )
				{
					ai.SetEnabled( IsEnabled );

					// The agent is looked up on the same GameObject as the AI component.
					Fensanix.Action.AActionAgent aa = ActionAgent.Get( ai.gameObject );
					// 무브 인게이지의 경우 이곳으로 들어옴
					if( !ai.Action )
					{
						( aa.GetAC() as Fensanix.Action.AActionController )._MovingAnimation.SetActive( IsEnabled );
					}
				}
			}
        }

        /* 게임을 끝냄 */
        private void GameClear()
        {
            // Same guarded clear path as the scenario command, so repeated calls only log a
            // warning.
            ScenarioScene_SetGameClear();
        }

        private void GameOver()
        {
            // Hands the game over flow entirely to the processor.
            GameOverProcessor.Do();
        }

        private void BattleUI_SetActive( bool IsActive )
        {
			// Shows or hides the whole in-game UI root.
			References2D.Inst.refInGameUI.gameObject.SetActive( IsActive );
        }

        IEnumerator CoroutineSetActive( GameObject _target, bool _active, float _delay )
        {
            // WaitForSeconds counts scaled time, so a time scale of 0 holds the change back.
            yield return new WaitForSeconds( _delay );
            _target.SetActive( _active );
        }

        /* 조이스틱 사용 no */
        private void Joystick_Disabled( float Delay )
        {
			// Only logs a warning; the delay argument is not used.
			Debug.LogWarning( "Joystick_Disabled" );
        }

        /* 씨네마틱 시작 */
        private void Cinematic_Start()
        {
            // Starts the cinematic UI mode.
            References2D.Inst.refInGameUI.cinematicUI.StartCinematic();
        }

        /* 씨네마틱 끝 */
        private void Cinematic_End()
        {
            // Ends the cinematic UI mode started by Cinematic_Start.
            References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
        }

		// 네비게이션 시스템 사용 여부
        private void NavigationSystem_Enabled( bool IsEnable )
        {
            // Toggles the NavigationSystem on the player controller object; throws if that
            // component is missing.
            References.Inst.pc.GetComponent<NavigationSystem>().enabled = IsEnable;
        }

		// 도플갱어 생성
		private void SetDoppelganger( UnityEngine.Object[] _targets, int _num )
		{
			// Forwards the same name and arguments to TorvariaFunctions, which holds the actual
			// handler.
			TorvariaFunctions.Call( "SetDoppelganger", new object[]{ _targets, _num } );
		}

		// BossHP 열기/닫기
		private void InGameUI_BossHPGaugeEnabled( UnityEngine.Object[] Boss, bool IsEnable )
		{
			// The bar is shown or hidden first; Boss is only read when enabling, so it may be
			// empty when hiding.
			References2D.Inst.refInGameUI.bossHPBar.gameObject.SetActive( IsEnable );
			if( IsEnable )
			{
				// 본인이 붙어있는 오브젝트에서 컴포넌트 확인
				GameObject gobj = Boss[0] as GameObject;
				// The agent is looked for on the object itself and, failing that, in its children.
				Fensanix.Action.AActionAgent aa = ActionAgent.Get( gobj );

				// 없으면 하위 오브젝트에서 컴포넌트 확인
				if( aa == null )
				{
					aa = ActionAgent.GetInChildren( gobj );
					Util.CheckCondition( aa != null );
				}

				// The bar is bound to the agent's stat, which is expected to be of the Stat type.
				References2D.Inst.refInGameUI.bossHPBar.Init( aa._Stat as Stat );
			}
		}

        private void Spawner_KillAll( UnityEngine.Object[] Spawner )
        {
            foreach (GameObject kill in Spawner)
            {

                // Both active ANSpawner components and active SpawnInfo components under each
                // object kill their units.
                var ASpawners = kill.GetComponentsInChildren<ANSpawner>();

                foreach (var ASpawner in ASpawners)
                {
                    ASpawner.KillThemAll();
                }

                var events = kill.GetComponentsInChildren<SpawnInfo>();

                foreach (var spawnEvent in events)
                {
                    spawnEvent.KillThemAll();
                }
            }
        }

        private void App_LoadLevel( string SceneName )
        {
            if ( References.Inst.pc.PlayerGameObject != null )
            {
				// The player's NavMeshAgent is switched off before the scene change; this step is
				// skipped when no player object exists.
				References.Inst.pc.PlayerGameObject.GetComponent<NavMeshAgent>().enabled = false;
            }

            // Enum.Parse is case-sensitive and throws ArgumentException when the string matches no
            // SceneName member.
            SceneManager.SceneName sceneName = ( SceneManager.SceneName )Enum.Parse( typeof( SceneManager.SceneName ), SceneName );
            References.Inst.sceneMgr.LoadLevel( sceneName );
        }

        private void Gate_MoveDown( UnityEngine.Object[] Objects )
        {
            foreach( GameObject gobj in Objects )
            {
                // Each object must carry a GateFunction on itself; children are not searched.
                gobj.GetComponent<GateFunction>().Down();
            }
        }

        private void Gate_MoveUp( UnityEngine.Object[] Objects )
        {
            foreach( GameObject gobj in Objects )
            {
                // Counterpart of Gate_MoveDown, with the same component rule.
                gobj.GetComponent<GateFunction>().Up();
            }
        }

        private void NSpawner_AddTimerDelay( UnityEngine.Object[] Objects, float Delay )
        {
            foreach( GameObject gobj in Objects )
            {
                // The NSpawner must sit on the object itself, and the check below stops on a
                // missing one.
                NSpawner spawner = gobj.GetComponent<NSpawner>();
				Util.CheckCondition( spawner != null );
                spawner.AddTimerDelay( Delay );

                // The same delay is also added to every time-based signal of the SpawnEvent on
                // that object, so spawn timing and signal timing stay in step.
                SpawnEvent spawnEvt = spawner.GetComponent<SpawnEvent>();
                foreach( TimeSpawnEvent t in spawnEvt.signalsOnTime )
                {
                    t.AddDelay( Delay );
                }
            }
        }

        private void Particle_ChangeColor( UnityEngine.Object[] Objects, int Step )
        {
            foreach( GameObject gobj in Objects )
            {
                // Only the first ParticleColorChanger found on the object or its children is
                // changed.
                ParticleColorChanger pc = gobj.GetComponentInChildren<ParticleColorChanger>();
                pc.SetStep( Step );
            }
        }

        private void ActionAgentHelper_Add( UnityEngine.Object[] Targets, bool Add )
        {
            foreach( GameObject gobj in Targets )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
                    // Registers or removes each agent's GameObject with the helper, depending on
                    // the flag.
                    ActionAgentHelper.AddAgent( aac.Agent.gameObject, Add );
                }
            }
        }

		/* ActionAgent에 TweenColorBlending 한번 실행. AdditionalSettings.InGameOnly 양측 해야함!!! */
        private void ActionAgent_TweenColorBleding( UnityEngine.Object[] Targets, bool Revert )
        {
            foreach( GameObject gobj in Targets )
            {
				// Objects without the component on themselves are skipped silently; children are
				// not searched.
				TweenColorBlending tcb = gobj.GetComponent<TweenColorBlending>();
				if( tcb == null )
					continue;
			
				// Direction is set before Do so the run uses the requested direction.
				tcb.revert = Revert;
				tcb.Do();
            }
        }

        private void Guardians_FillGauge( float Amount )
        {
	        // Four servant slots, 0 to 3, are visited; empty slots and slots whose agent is
	        // missing or cannot act are skipped.
	        for( int i = 0 ; i < 4 ; ++i )
	        {
		        ServantUltimateSkill suskill = References.Inst.summoner.GetServantUltimateSkill( i );
		        if( suskill == null )
			        continue;
		        if( suskill.Agent == null || !suskill.Agent.IsActable() )
			        continue;

		        suskill.FillGauge( Amount );
				// A fill effect is spawned at each slot that was filled, so three acting servants
				// give three effects.
				Util.InstantiateResource( suskill.GetFillGaugeFX(), suskill.PostEffectPos );
	        }
        }
		
        private void Guardians_InstantlyFatal()
        {
			foreach( GameObject go in References.Inst.summoner.Creatures )
			{
				ActionAgent agent = ActionAgent.Get( go );
				// Creatures that cannot be targeted are left alive.
				if( !agent.IsTargetable() )
					continue;

				// Each targetable creature dies at once with the boss failure result code.
				InstantlyFatal.Do( agent , WRDefine.ResultValue.FAILED_BOSS );
			}
        }

        private void Party_SetActiveAI( bool Active )
        {
	        for( int i = 0 ; i < 4 ; ++i )
	        {
		        ServantUltimateSkill suskill = References.Inst.summoner.GetServantUltimateSkill( i );
		        if( suskill == null )
			        continue;
		        if( suskill.Agent == null || !suskill.Agent.IsActable() )
			        continue;

		        // Uses the same slot filter as Guardians_FillGauge; each acting servant must have
		        // an AIController or this line throws.
		        suskill.Agent.GetComponent<AIController>().SetEnabled( Active );
	        }
        }

        private void Party_FillGauge( float Amount )
        {
			// Forwards to the handler of the same name in TorvariaFunctions.
			TorvariaFunctions.Call( "Party_FillGauge", new object[]{ Amount } );
        }

        private void Guardians_FullGauge()
        {
			// Fills by the event maximum value, with the same skip rules as Guardians_FillGauge.
			Guardians_FillGauge( Define.Value.GaugeEventMax );
        }

        private void ActiveSkill_SetActive( bool Active )
        {
			// Forwards to the handler of the same name in TorvariaFunctions.
			TorvariaFunctions.Call( "ActiveSkill_SetActive", new object[]{ Active } );
        }

        private void ActionAgent_SetCurAnimForever( UnityEngine.Object[] Targets )
        {
            foreach( GameObject gobj in Targets )
            {
                // Each agent's controller is cast to ActionController so its animation processor
                // can hold the current animation.
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
                    ( aac.Agent.GetAC() as ActionController )._ActionAnimProcessor.SetCurAnimForever();
                }
            }
        }

        private void ActionAgent_ForceAnim( UnityEngine.Object[] Targets, int SkillID )
        {
            // The skill row is looked up once and forced as an animation on every agent's
            // controller.
            Fensanix.ANewGDR.AData skillData = GameDataRepository.Inst.GetSkillTableData( SkillID );
            foreach( GameObject gobj in Targets )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
                    ( aac.Agent.GetAC() as Fensanix.Action.AActionController ).ForceAnim( skillData );
                }
            }
        }

        private void ActionAgent_ForcePlay( UnityEngine.Object[] Targets, int SkillID )
        {
            // The skill row is looked up once for all targets.
            Fensanix.ANewGDR.AData skillData = GameDataRepository.Inst.GetSkillTableData( SkillID );
            foreach( GameObject gobj in Targets )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
                    // Agents already playing this skill data are skipped, so the skill is not
                    // restarted.
                    if( aac.Agent.PlayingData == skillData )
                        continue;

                    // The current action is stopped before the new one is played.
                    aac.Agent.GetAC().Stop();
                    aac.Agent.GetAC().Play( skillData );

                    AIController ai = aac.Agent.gameObject.GetComponent<AIController>();
                    if( ai != null )
                    {
                        // When an AI is present it is pushed into its action state so it follows
                        // the forced skill.
                        ai.ForceActionState();
                    }
                }
            }
        }

		// 길후 적 한정
		private void Party_DisableSkill()
		{
			// Turns the player's active skills off, then marks the player and every summoned
			// creature to skip skills.
			References.Inst.pc.ActiveSkillsSetAcive( false );
			ActionAgent.Get( References.Inst.pc.PlayerGameObject ).SkipSkill = true;

			foreach( GameObject go in References.Inst.summoner.Creatures )
			{
				ActionAgent.Get( go ).SkipSkill = true;
			}
		}

        private void PC_InvincibleHPRate( float Rate )
        {
            // Wraps the player object so the shared per-agent handler can be reused.
            ActionAgent_InvincibleHPRate( new UnityEngine.Object[] { References.Inst.pc.PlayerGameObject }, Rate );
        }

        private void ActionAgent_InvincibleHPRate( UnityEngine.Object[] Targets, float Rate )
        {
            foreach( GameObject gobj in Targets )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
					( aac.Agent._Stat as Stat ).SetInvincibleRate( Rate / 100.0f );
                }
            }
        }

        private void ActionAgent_InvincibleHPRateCond( UnityEngine.Object[] Targets, float Rate, float Cond, bool Above )
        {
            foreach( GameObject gobj in Targets )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
					Stat stat = aac.Agent._Stat as Stat;
					// The current HP is expressed as a percentage of HPMax and compared with Cond.
					float cond_rate = stat.HP / stat.HPMax * 100f;
					// Bounds are inclusive: with Cond 50, a rate of exactly 50 passes in both
					// modes, 60 passes only when Above and 40 only when not.
					if( Above )
					{
						if( cond_rate >= Cond )
	                    	stat.SetInvincibleRate( Rate / 100.0f );
					}
					else
					{
						if( cond_rate <= Cond )
	                    	stat.SetInvincibleRate( Rate / 100.0f );
					}
                }
            }
        }

        private void Ally_Move( UnityEngine.Object[] Dest, float Radius )
        {
			// Auto mode is switched off first when it is on, so the move command is not
			// overridden.
			if( App2DButtonFunction.Auto )
			{
				ReferencesUIRoot.Inst.buttonFunction.SwitchAuto();
			}

            Fensanix.Action.AActionAgent player = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            Vector3 dest = (Dest[0] as GameObject).transform.position;
			// Every collider on the Player layer within Radius of the player is considered, and
			// the player variable is reused for each hit.
			Collider[] colliders = Physics.OverlapSphere( player.transform.position, Radius, ( int )Util.ToLayerMask( LayerName.Player ) );
			foreach( Collider c in colliders )
			{
				player = ActionAgent.Get( c.gameObject );
				if( !player.IsActable() )
					continue;

				AIController ai = player.GetComponent<AIController>();
				if( ai != null )
				{
					// The AI is switched off before the stop and go so it does not give a new
					// order in place of the move.
					ai.SetEnabled( false, false );
				}
				player.GetAC().Stop();
				player.Go( dest );
			}
        }

        private void Ally_UpdateStatParams( float StageFactor, float Radius )
        {
            Fensanix.Action.AActionAgent player = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
			// Same sphere query as Ally_Move; every actable hit gets the new factor.
			Collider[] colliders = Physics.OverlapSphere( player.transform.position, Radius, ( int )Util.ToLayerMask( LayerName.Player ) );
			foreach( Collider c in colliders )
			{
				player = ActionAgent.Get( c.gameObject );
				if( !player.IsActable() )
					continue;

				Stat stat = player._Stat as Stat;
				stat.StageFactor = StageFactor;
				// Parameters are recomputed after StageFactor changes so the new factor takes
				// effect.
				stat.UpdateParam();
			}
        }

        private void Ally_UpdateStatParamsOnFriday( float StageFactor, float Radius )
        {
			// Stays -1 when there is no gamer data.
			int day = -1;
			if( References._GamerData != null )
				day = Util.GetCurrentDayOfWeek( References._GamerData.resetTime ) % 3;

			int[] classTypes = null;
			if( day == 0 )
			{
	            classTypes = new int[]{ 0 , 1 };
			}
			else if( day == 1 )
			{
	            classTypes = new int[]{ 2 , 3 , 4 };
			}
			else if( day == 2 )
			{
				classTypes = new int[]{ 5 };
			}
			else if( day == -1 )
			{
	            // Fallback group used when there is no gamer data.
	            classTypes = new int[]{ 1 , 2 , 3, 4, 5 };
			}

            System.Collections.ArrayList arrTypes = new System.Collections.ArrayList( classTypes );
            Fensanix.Action.AActionAgent player = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
			Collider[] colliders = Physics.OverlapSphere( player.transform.position, Radius, ( int )Util.ToLayerMask( LayerName.Player ) );
			foreach( Collider c in colliders )
			{
				player = ActionAgent.Get( c.gameObject );
				if( !player.IsActable() )
					continue;

				// Only allies whose class_type is in the chosen group are updated; the boxed
				// integers compare by value.
				if( !arrTypes.Contains( player.TableData.GetValueInt( CharacterTableKey.class_type ) ) )
					continue;

				Stat stat = player._Stat as Stat;
				stat.StageFactor = StageFactor;
				stat.UpdateParam();
			}
        }

        private void ActionAgent_AddMortuary( UnityEngine.Object[] Dest )
        {
            foreach( GameObject gobj in Dest )
            {
                Fensanix.Action.ActionAgentContainer[] aacs = gobj.GetComponentsInChildren<Fensanix.Action.ActionAgentContainer>();
                foreach( Fensanix.Action.ActionAgentContainer aac in aacs )
                {
                    ActionAgent ally = aac.Agent as ActionAgent;
                    // Agents that cannot act are not added.
                    if( !ally.IsActable() )
                        continue;

                    // 모든 AgentAppearanceModifier_Position에 Collider가 달려있지 않으니까 검사
                    if( ally.collider != null )
                    {
                        ally.collider.enabled = false;
                    }

                    // The collider, if any, and the NavMeshAgent, if any, are both turned off
                    // before the corpse is handed over.
                    NavMeshAgent nav = ally.GetComponent<NavMeshAgent>();
                    if( nav != null )
                    {
                        nav.enabled = false;
                    }

                    // Each remaining agent's GameObject is passed to the mortuary as a corpse.
                    References.Inst.mortuary.AddCorpse( ally.gameObject );
                }
            }
        }

        private void Timer_Pause()
        {
            // Pauses the in-game timer; Timer_Resume continues it.
            InfoAgent.Inst.PauseTimer();
        }

        private void Timer_Resume()
        {
            InfoAgent.Inst.ResumeTimer();
        }

        private void FTC_AutoPause( bool _pause )
        {
			// Returns early with an error log when the camera or its AutoFTCameraModifier is
			// missing.
			if( References.Inst.ftc == null )
			{
				Debug.LogError( "References.Inst.ftc == null" );
				return;
			}
            AutoFTCameraModifier fta = References.Inst.ftc.GetComponent<AutoFTCameraModifier>();
			if( fta == null )
			{
				Debug.LogError( "References.Inst.ftc == null" );
				return;
			}

			// The camera is set to the far view distance whether pausing or resuming.
			References.Inst.ftc.distance = Define.Value.CameraDistFarView;

            fta.pause = _pause;
        }

        private void PartyFillGauge()
        {
            object[] p = new object[1];
            // Sends 0 as the amount to the party gauge fill handler.
            p[0] = 0.0f;
            TorvariaFunctions.Call("Party_FillGauge", p);
        }
        
        private void Tutorial3FillGuage()
        {
            object[] p = new object[1];
            // Gauge gain is enabled, 35 is added, and gain is disabled again, so the fill happens
            // only within that window.
            p[0] = true;
            TorvariaFunctions.Call("Party_SetActiveGaugeUp", p);
            p[0] = 35.0f;
            TorvariaFunctions.Call("Party_FillGauge", p);
            p[0] = false;
            TorvariaFunctions.Call("Party_SetActiveGaugeUp", p);
        }

        private void PartySetActiveGaugeUp(bool _IsActive)
        {
            object[] p = new object[1];
            // Forwards the flag to Party_SetActiveGaugeUp.
            p[0] = _IsActive;
            TorvariaFunctions.Call("Party_SetActiveGaugeUp", p);
        }

        private void TutorialSystemActive()
        {
            // Does nothing without gamer data or when the selected stage is already cleared.
            if (References._GamerData == null) return;

            if (References._GamerData.StageData.IsClearStage(References._GamerData.selectStageID))
                return;
            
            // Starts the in-game tutorial for the currently selected stage.
            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().SetTutorialInGame( References._GamerData.selectStageID );
        }
         
        private void TutorialSystemActiveNoStop( float _Time )
        {
            if (References._GamerData == null) return;
            // Only changes state when a tutorial is running and the tutorial system is not yet
            // marked in-game; the time argument is not used.
            if (References._GamerData.IsTutorial && !References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().
               tutorialObj.GetComponent<TutorialSystem>().IsInGame)
            {
                References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().tutorialObj.GetComponent<TutorialSystem>().IsInGame = true;
            }
        }

		private void Party_SetGuard( UnityEngine.Object[] _Dest )
		{
			// Forwards the destination array to the handler of the same name in TorvariaFunctions.
			TorvariaFunctions.Call( "Party_SetGuard", new object[]{ _Dest } );
		}
	}
}
