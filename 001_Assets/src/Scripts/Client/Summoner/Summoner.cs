/*
 * Manages a fixed number of summoned creature slots for the player. Each slot's CreatureInfo owns
 * an empty holder object under a shared "Summoned Creatures" root, and the spawned creature is
 * that holder's first child. Init, or Replace for one slot, builds the slot info, binds its
 * portrait UI through Init2D, then calls Summon to spawn the creature and subscribe to its death
 * and HP events, which drive portrait tinting and death handling. OnSummon reacts to portrait
 * input by firing the creature's ultimate skill, either at once or through
 * UltimateSkillProcessFacade, whose callbacks come back into OnUsedAction and OnPlayUltimateSkill.
 * The UI arrays in info are indexed by the same slot index as creatures.
 */
namespace Torvaria{
	using UnityEngine;
	using System.Collections;
	using Fensanix;
	using static Fensanix.ANewGDR; using static Fensanix.Util; using Fensanix.Action;
	
	public class Summoner : BaseSummoner
	{
		public UltimateSkillAction UltimateCamera;
		
		/// <summary>
		/// Parent of every slot holder. Awake or Init creates it on first need and places it under
		/// info.parent.
		/// </summary>
		GameObject root;
		/// <summary>
		/// One entry per slot, sized by Define.Value.SummonCreatureCount. Entries stay null for
		/// slots Init never filled, and an entry's go becomes null once ClearGameObject has run.
		/// </summary>
		CreatureInfo[] creatures;
		/// <summary>
		/// ActionAgents that GetOrder falls back to when a target is not a slot creature. Clear
		/// sets this to null.
		/// </summary>
		ArrayList substitute;
		
		/// <summary>
		/// Returns the spawned creature of every slot that still has a holder, in slot order. Dead
		/// creatures are included because only the holder is checked, and GetPartyIncludeDead
		/// depends on that.
		/// </summary>
		public GameObject[] Creatures{
			get{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				
				foreach(CreatureInfo info in creatures){
					
					if(info==null) continue;
					if(info.go == null) continue;
					
					list.Add(info._GameObject);
				}
				
				return (GameObject[])list.ToArray(typeof(GameObject));
			}
		}
		
		
		/// <summary>
		/// Uses the same filter and slot order as Creatures, but returns the ArrayList without
		/// converting it. No sorting is done here.
		/// </summary>
		public System.Collections.ArrayList SortedCreatures{
			get{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				
				foreach(CreatureInfo info in creatures){
					if(info==null) continue;
					if(info.go == null) continue;
					
					list.Add(info._GameObject);
				}
				
				return list;
			}
		}
		
		/// <summary>
		/// Raised by OnDisapear with the creature id, the creature object and
		/// References.MyGameObject.
		/// </summary>
		public event BaseDelegateParams eventOnDisappearCreature;
		
		public void SetSusbstitute(ArrayList _list){
			substitute = _list;
		}
		
		/// <summary>
		/// Searches slots first and returns the slot index. If the target is not a slot creature,
		/// it returns the target's position in substitute instead, so a third substitute gives 2.
		/// Returns -1 when the target is in neither.
		/// </summary>
		public int GetOrder(GameObject _target){
			
			for(int i=0;i<creatures.Length;i++){
				if(creatures[i]==null) continue;
				if(creatures[i].go == null) continue;
				if(creatures[i]._GameObject != _target) continue;
				
				return i;
			}
			
			if(substitute != null){
				int i=0;
				foreach(ActionAgent agent in substitute){
					if(agent.gameObject == _target){
						return i;	
					}
					i++;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Returns null for an index at or past the slot count, an empty or cleared slot, a holder
		/// with no spawned creature, or a creature that is not actable.
		/// </summary>
		public ServantUltimateSkill GetServantUltimateSkill(int _index){
			
			if(creatures.Length <= _index) return null;
			
			if(creatures[_index]==null) return null;
			if(creatures[_index].go == null) return null;
			if(creatures[_index].go.transform.childCount == 0) return null;
			
			if(!ActionAgent.IsActable(creatures[_index]._GameObject)) return null;
			
			return creatures[_index].servantUltimateSkill;
		}
		
		/// <summary>
		/// Copies the slot UI arrays from the shared in-game UI into info. CreateCreatureInfo,
		/// Init2D, Summon and OnDie index these by slot, so they must be filled before those run.
		/// </summary>
		public void InitRefInGameUI(){
			
			info.roots = References2D.Inst.refInGameUI.summonerinfo.roots;
			info.classIcons = References2D.Inst.refInGameUI.summonerinfo.classIcons;
			info.portraits = References2D.Inst.refInGameUI.summonerinfo.portraits;
			info.portraitBacks = References2D.Inst.refInGameUI.summonerinfo.portraitBacks;
			info.portraitFrames = References2D.Inst.refInGameUI.summonerinfo.portraitFrames;
			info.coolTimes = References2D.Inst.refInGameUI.summonerinfo.coolTimes;
			info.skillGauges = References2D.Inst.refInGameUI.summonerinfo.skillGauges;
			info.skillGaugeFulls = References2D.Inst.refInGameUI.summonerinfo.skillGaugeFulls;
			info.portLocks = References2D.Inst.refInGameUI.summonerinfo.portLocks;
		}
		
		/// <summary>
		/// Each field is set only when missing, so Init repeating the same lazy setup does no harm.
		/// The check ties the portrait count to the slot count because a single index addresses
		/// both.
		/// </summary>
		void Awake(){
			if(info.pc == null){
				info.pc = GetComponent<PlayerController>();
			}
			
			if(root == null){
				root = new GameObject("Summoned Creatures");
				root.transform.parent = info.parent;
			}
			
			if(creatures == null){
				creatures = new CreatureInfo[Define.Value.SummonCreatureCount];
			}
			
			CheckCondition(info.portraits.Length == creatures.Length);
		}
		
		/// <summary>
		/// Overwrites the slot entry with fresh info bound to that slot's cool-time label, portrait
		/// and frame. It then makes a holder named index+1 (slot 0 becomes "1") at zero local pose
		/// under root. An earlier holder in the slot must be torn down first, as Replace and Init
		/// do.
		/// </summary>
		void CreateCreatureInfo(int _index, int _id, AData _td, int _grade, int _lv){
			
			creatures[_index] = new CreatureInfo(
				_index,
				_id,
				_td,
				_grade,
				_lv,
				info.coolTimes[_index],
				info.portraits[_index],
				info.portraitFrames[_index],
				info.colorInfiniteCooltime,
				info.pc,
				false);
			
			creatures[_index].go = new GameObject( (_index+1).ToString() );
			creatures[_index].go.transform.parent = root.transform;
			creatures[_index].go.transform.localPosition = Vector3.zero;
			creatures[_index].go.transform.localRotation = Quaternion.identity;
			
			// Forwards the slot's disappearance to eventOnDisappearCreature through OnDisapear.
			creatures[_index].eventOnDisappear += OnDisapear;
		}
		
		/// <summary>
		/// _params[0] is the CreatureInfo that raised eventOnDisappear. The payload is built only
		/// when someone is subscribed.
		/// </summary>
		void OnDisapear(object[] _params){
			
			if(eventOnDisappearCreature != null){
				CreatureInfo info = _params[0] as CreatureInfo;
				eventOnDisappearCreature.Invoke(new object[]{
					info.id,
					info._GameObject,
					References.MyGameObject
				});
			}
		}
		
		/// <summary>
		/// Skips slots that are already cleared. The handlers that Summon attached are removed
		/// before the creature is destroyed. This expects the holder to contain a creature with a
		/// stat and servantUltimateSkill to be set, both of which Summon provides.
		/// </summary>
		void ClearCreatureInfo(CreatureInfo _ci){
			if(_ci.go == null) return;
			
			GameObject target = _ci._GameObject;
			AActionAgent agent = ActionAgent.Get(target);
			agent._Stat.eventOnChangeHP -= OnChangeHP;
			agent._Stat.eventOnDie -= OnDie;
			_ci.servantUltimateSkill.Clear();
			_ci.ClearGameObject();
		}
		
		/// <summary>
		/// Cleared entries stay in the array with go null, so later loops skip them.
		/// StopAllCoroutines also ends the cooldown coroutines, because CreatureInfo starts them on
		/// this component.
		/// </summary>
		public void Clear(){
			
			substitute = null;
			
			if(creatures != null){
				foreach(CreatureInfo info in creatures){
					if(info == null) continue;
					ClearCreatureInfo(info);
				}
			}
			
			StopAllCoroutines();
		}
		
		/// <summary>
		/// The pose is read before ClearCreatureInfo destroys the creature. The replacement is then
		/// summoned at exactly that pose with random range 0. A fresh CreatureInfo has no cooldown
		/// and is not dead, so Summon always spawns it here.
		/// </summary>
		public GameObject Replace(int _index, int _creatureID, int _creatureLV, int _grade){
			AData td = GameDataRepository.Inst.GetCharacterTableData(_creatureID);
			
			Vector3 position = creatures[_index]._GameObject.transform.position;
			Quaternion rotation = creatures[_index]._GameObject.transform.rotation;
			
			ClearCreatureInfo(creatures[_index]);
			
			CreateCreatureInfo( _index, _creatureID, td, _grade, _creatureLV );
			
			Init2D(_index, td);
			
			Summon(_index, position, rotation, 0);
			
			SkillTable.InitUltimateSkillSprites(td, info.skillGauges[_index], info.skillGaugeFulls[_index]);
			
			return creatures[_index]._GameObject;
		}
		
		/// <summary>
		/// Puts the table icon on both the portrait and its backing sprite and resets the tint and
		/// fill to full white. It also hides the lock overlay and sets the class icon.
		/// </summary>
		void Init2D(int _index, AData _td){
			UISprite back = info.portraitBacks[_index];
			string icon = _td.GetValue(CharacterTableKey.character_icon);
			info.portraits[_index].spriteName = icon;			
			back.spriteName = icon;			
			
			info.portraits[_index].color = Color.white;
			info.portraitFrames[_index].color = Color.white;
			info.portraits[_index].fillAmount = 1.0f;
			info.portLocks[_index].SetActive(false);
			
			References2D.Inst.refInGameUI.SetClassIcon(info.classIcons[_index], _td);
		}
		
		/// <summary>
		/// Calls Clear first, then builds root and the slot array if Awake has not. Every UI root
		/// is hidden, and only the roots for the given IDs are shown again. Slot i gets
		/// _creatureIDs[i]. The level defaults to 0 when the level array is shorter, and Create
		/// raises that to 1.
		/// </summary>
		public void Init(int[] _creatureIDs, int[] _creatureLVs, int _grade){
			
			Clear();
			
			if(root == null){
				root = new GameObject("Summoned Creatures");
				root.transform.parent = info.parent;
			}
			
			if(creatures == null){
				creatures = new CreatureInfo[Define.Value.SummonCreatureCount];
			}
			
			foreach(var rootObject in info.roots){
				rootObject.SetActive(false);
			}
			
			// Creates CreatureInfos.
			for(int i=0;i<_creatureIDs.Length;i++){
				// Stops any running tween on the root before it is snapped to the local origin, so
				// an earlier animation cannot move it afterwards.
				iTween.Stop(info.roots[i]);				
				info.roots[i].transform.localPosition = new Vector3(0,0,0);
				info.roots[i].SetActive(true);
				
				int lv = 0;
				if(_creatureLVs.Length > i) lv = _creatureLVs[i];
				
				int creatureID =  _creatureIDs[i];
				AData td = GameDataRepository.Inst.GetCharacterTableData(creatureID);
				
				CreateCreatureInfo(i, creatureID, td, _grade, lv);
				
				Init2D(i, td);
				
				// Spawns near the player, with up to 2 units of random offset on x and on z.
				Summon(
					i,
					info.pc.PlayerGameObject.transform.position,
					info.pc.PlayerGameObject.transform.rotation,
					2.0f
				);
				
				SkillTable.InitUltimateSkillSprites(td, info.skillGauges[i], info.skillGaugeFulls[i]);
			}
		}
		
		/// <summary>
		/// Expects a creature object whose parent is a slot holder.
		/// </summary>
		public int GetIndex(GameObject _go){
			return GetParentIndex( _go.transform.parent.gameObject );
		}
		
		/// <summary>
		/// Compares holders slot by slot and stops at the first null entry, since Init fills slots
		/// from 0 upward. With slots 0 and 1 filled and slot 2 null, the search ends after index 1.
		/// Throws when no slot matches.
		/// </summary>
		int GetParentIndex(GameObject _go){
			
			for(int i=0;i<creatures.Length;i++){
				
				if(creatures[i] == null) break;
				
				if(creatures[i].go == _go){
					return i;
				}
			}
			
			throw new System.Exception();
		}
		
		/// <summary>
		/// Restarts the white-to-red ping-pong only when no enabled tween with the same duration
		/// exists. Repeated HP events at one severity therefore keep the current pulse, while a
		/// change of duration restarts it.
		/// </summary>
		static void SetTweenColor(UISprite _sprite, AnimationCurve _curve, float _duration){
		    TweenColor tc = _sprite.gameObject.GetComponent<TweenColor>() as TweenColor;
	        if(tc == null || !tc.enabled || tc.duration != _duration){
	            tc = UITweener.Begin<TweenColor>(_sprite.gameObject, _duration);
	            tc.style = UITweener.Style.PingPong;
				tc.from = Color.white;
	            tc.to = Color.red;
				tc.animationCurve = _curve;
	        }
		}
		
		/// <summary>
		/// Removes the tint from the main character sprite and from every summoner portrait.
		/// </summary>
		public static void ReleaseTweeenColor(){
			ReleaseTweeenColor(References2D.Inst.refInGameUI.mainCharacter);
			
			foreach(UISprite sprite in References2D.Inst.refInGameUI.summonerinfo.portraits){
				ReleaseTweeenColor(sprite);
			}
		}
		
		/// <summary>
		/// Disables an enabled tween and resets the colour to white. A tween that is already
		/// disabled leaves the colour as it is.
		/// </summary>
		public static void ReleaseTweeenColor(UISprite _sprite){
		    TweenColor tc = _sprite.gameObject.GetComponent<TweenColor>() as TweenColor;
	        if(tc != null && tc.enabled){
	            tc.enabled = false;
				_sprite.color = Color.white;
	        }
		}
		
		/// <summary>
		/// Uses the same slow curve as the milder caution branch of OnChangeHP. The curve holds
		/// near 0.1 until the point 1 - CHP_FXDuration/CHP2_FXDuration, then ramps to 1. With
		/// durations of 0.5 and 2, that point is 0.75.
		/// </summary>
		public static void SetTweenColor1(UISprite _sprite){
			SetTweenColor(
				_sprite,
				new AnimationCurve(
					new Keyframe(0,0),
					new Keyframe(1-Define.Value.CHP_FXDuration/Define.Value.CHP2_FXDuration, 0.1f),
					new Keyframe(1,1)
				),
				Define.Value.CHP2_FXDuration
			);
		}
		

		/// <summary>
		/// Uses a linear curve over CHP_FXDuration, matching the low-HP branch of OnChangeHP.
		/// </summary>
		public static void SetTweenColor2(UISprite _sprite){
			SetTweenColor(
				_sprite,
				new AnimationCurve(
					new Keyframe(0,0),
					new Keyframe(1,1)
				),
				Define.Value.CHP_FXDuration
			);
		}
		
		/// <summary>
		/// Works like GetServantUltimateSkill but is keyed by agent. It does not check whether the
		/// agent is actable, and it throws when no slot matches.
		/// </summary>
		public ServantUltimateSkill GetUltimateSkill(ActionAgent _agent){
			
			for(int i=0;i<creatures.Length;i++){
				if(creatures[i] == null) continue;
				if(creatures[i].go == null) continue;
				if(creatures[i].go.transform.childCount == 0) continue;
				if(creatures[i]._GameObject != _agent.gameObject) continue;
				
				return creatures[i].servantUltimateSkill;
			}
			
			throw new System.Exception();
		}
		
		/// <summary>
		/// Receives the Stat from eventOnDie and finds the slot from the holder. It shows the death
		/// colour at full fill, empties the gauge and hides the active-time bar. Die marks the slot
		/// dead, which ends UpdateCoolTime and makes Activate refuse. portraitEffectParents uses
		/// index+1 because entry 0 belongs to the main character.
		/// </summary>
		void OnDie(object[] _params){
			
			Stat s = _params[0] as Stat;
			s.Agent.Motor.SetActive(false);
			
			int index = GetParentIndex(s._GameObject.transform.parent.gameObject);

			CheckCondition(index >= -1);
			
			ReleaseTweeenColor(info.portraits[index]);
			info.portraits[index].color = Define.Value.DeathPortColor;
			info.portraits[index].fillAmount = 1;
			info.skillGauges[index].fillAmount = 0;
			info.skillGaugeFulls[index].gameObject.SetActive(false);
			
			creatures[index].ClearUIs();
			creatures[index].Die();
			
			Util.SafeDestroyAllTransform( References2D.Inst.refInGameUI.portraitEffectParents[(index+1)] );

			// The game-over check is skipped while pc.ManumalContent is set.
			if (!References.Inst.pc.ManumalContent) { ActionAgentHelper.CheckGameOver(); }

		}
		
		/// <summary>
		/// _params holds the effect, the agent and the HP change. It handles the first slot whose
		/// creature is this agent and is actable. A negative change plays the damage effect. The
		/// tint is picked in order: above CautionHPRate2 it is removed, otherwise above
		/// CautionHPRate it pulses slowly, otherwise it pulses fast.
		/// </summary>
		void OnChangeHP(object[] _params){
			
			EffectData d = _params[0] as EffectData;
			ActionAgent agent = _params[1] as ActionAgent;
			float value = (float)_params[2];
			
			for(int i=0;i<creatures.Length;i++){
				if(creatures[i] == null) continue;
				if(creatures[i].go == null) continue;
				if(creatures[i].go.transform.childCount == 0) continue;
				if(creatures[i]._GameObject != agent.gameObject) continue;
				if(!agent.IsActable()) continue;
				
				if(value < 0){
					SetDamageEffect(i);
				}
				
				if(agent._Stat.HPRate > Define.Value.CautionHPRate2){
					ReleaseTweeenColor(creatures[i].portrait);
				}
				else if(agent._Stat.HPRate > Define.Value.CautionHPRate){
					SetTweenColor(
						creatures[i].portrait,
						new AnimationCurve(
							new Keyframe(0,0),
							new Keyframe(1-Define.Value.CHP_FXDuration/Define.Value.CHP2_FXDuration, 0.1f),
							new Keyframe(1,1)
						),
						Define.Value.CHP2_FXDuration
					);
				}
				else{
					SetTweenColor(
						creatures[i].portrait,
						new AnimationCurve(
							new Keyframe(0,0),
							new Keyframe(1,1)
						),
						Define.Value.CHP_FXDuration
					);
				}
				
				return;
			}
		}
		
		void Summon(int _index, Vector3 _pos, Quaternion _rot, float _randomRange){
			
			// Activate refuses a dead slot, or one with cooldown or active time still left. In
			// that case nothing below runs and no handlers are attached.
			if(!creatures[_index].Activate(this, _pos, _rot, _randomRange)) return;	// To make it happen to get a delay time after battle started.
			
			AActionAgent agent = ActionAgent.Get(creatures[_index]._GameObject);
			
			// Removing before adding keeps exactly one subscription per handler when the same
			// agent is summoned again.
			agent._Stat.eventOnDie -= OnDie;
			agent._Stat.eventOnDie += OnDie;
			
			agent._Stat.eventOnChangeHP -= OnChangeHP;
			agent._Stat.eventOnChangeHP += OnChangeHP;
			
			// The skill starts disabled, and SetAuto turns it on. The Init payload gives it this
			// slot's gauge, full marker, post-effect position and root transforms.
			creatures[_index].servantUltimateSkill = new AutoServantUltimateSkill();
			creatures[_index].servantUltimateSkill.disable = true;
			creatures[_index].servantUltimateSkill.Init(
				agent,
				new object[]{
					info.skillGauges[_index],
					info.skillGaugeFulls[_index],
					References2D.Inst.refInGameUI.summonerinfo.postEffectPos[_index].transform,
					References2D.Inst.refInGameUI.summonerinfo.roots[_index].transform
				}
			);
			
			ReleaseTweeenColor(creatures[_index].portrait);
		}
		
		/// <summary>
		/// Returns before touching any creature skill when the player has no DevilTrigger. When
		/// auto is turned on and a gauge is already full, AutoSet fires at once.
		/// </summary>
		public void SetAuto(bool _auto){
			
			if(References.Inst.pc._DevilTrigger == null) return;
			
			References.Inst.pc._DevilTrigger.disable = !_auto;
			
			if(_auto && References.Inst.pc._DevilTrigger.FullGauge){
				References.Inst.pc._DevilTrigger.AutoSet();
			}
			
			foreach(CreatureInfo info in creatures){
				if(info == null) continue;
				if(info.go == null) continue;
				info.servantUltimateSkill.disable = !_auto;
				
				if(_auto && info.servantUltimateSkill.FullGauge){
					info.servantUltimateSkill.AutoSet();
				}
			}
		}
		
		/// <summary>
		/// _index counts UI positions with 0 as the main character, so the slot is _index-1. Guards
		/// run in order: selection must succeed, double speed and the ultimate block must be
		/// hidden, the gauge must be full and the portrait fill must be 1 (cooldown done). The ally
		/// must also be valid and not already queued in the facade.
		/// </summary>
		public void OnSummon(int _index){
			
			int ci = (_index-1); //trans[0] == mainCharacter, trans[1] == porReaper, ...
			
			GameObject creature = creatures[ci]._GameObject;
			ActionAgent agent = ActionAgent.Get(creature);
			
			if (!NewBattleInputSystem.SelectCharacter( agent , new Transform[]{ References2D.Inst.refInGameUI.portraitParents[_index] , References2D.Inst.refInGameUI.portraitEffectParents[_index] } ))
				return;
			
			if(References2D.Inst.doubleSpeed.activeSelf) return;
			if(References2D.Inst.ultimateSkillBlock.activeSelf) return;
			
			if(!creatures[ci].servantUltimateSkill.FullGauge){
				return;
			}
			
			
			if(info.portraits[ci].fillAmount < 1.0f){
				return;
			}
			
			if(!PlayerController.CheckValidAllyUltimateSkill(agent)){
				return;
			}
			
			if(UltimateSkillProcessFacade.Contains(agent)){
				return;
			}
			
			
			UltimateSkillCamFX.SetUltimateSkillCamFX(agent);
			
			UltimateSkillType type = CharacterTable.GetUltimateSkillType(agent.TableData);
			
			// An instant skill is forced, consumed, starts the group cooldown and shows its name
			// right away. Any other type goes through the facade, which calls action on use and
			// effect on play.
			if(type == UltimateSkillType.Instant){
				Util.InstantiateResource(Define.EffectPath.CommonUltimateGlyph00, agent.transform);
				agent.GetComponent<SummonController>().ForceUltimateSkill();
				
				UsedUltimateSkill(ci);
				
				References2D.Inst.groupCoolTimeProc.SetGroupCoolTime();
				
				int usid = CharacterTable.GetUltimateSkill(agent.TableData).GetValueInt(SkillTableKey.act_id);
				TextFX.Inst.SetUltimateSkill(agent.transform, StringTable.GetSkillText(usid, SkillTableKey.name, CharacterTable.GetUltimateSkill(agent.TableData)));
			}
			else{
				BaseDelegateParams action = (args) => {OnUsedAction(args);};
				BaseDelegateParams effect = (args) =>{ OnPlayUltimateSkill(args); };
				
				UltimateSkillProcessFacade.Start(
					new object[]{
						agent,
						info.skillGaugeFulls[ci].gameObject,
						action,
						effect
					}
				);
			}
		}
		
		/// <summary>
		/// Called by the facade when the skill plays. It repeats the name text and group cooldown
		/// of the instant branch, while OnUsedAction marks the skill as used.
		/// </summary>
		void OnPlayUltimateSkill(object[] _params){
			ActionAgent agent = _params[0] as ActionAgent;
			
			// Perform Camera FX
			UltimateSkillCamFX.CheckTargetFX(agent);
			
			int usid = CharacterTable.GetUltimateSkill(agent.TableData).GetValueInt(SkillTableKey.act_id);
			TextFX.Inst.SetUltimateSkill(agent.transform, StringTable.GetSkillText(usid, SkillTableKey.name, CharacterTable.GetUltimateSkill(agent.TableData)));
			

			References2D.Inst.groupCoolTimeProc.SetGroupCoolTime();				// For Skill Group Cooltime
	    }
		
		/// <summary>
		/// Turns the AIController on or off for each slot that has a holder.
		/// </summary>
		public void ActivateAI(bool _active){
			
			foreach(CreatureInfo info in creatures){
				if(info == null) continue;
				if(info.go == null) continue;
				
				info._GameObject.GetComponent<AIController>().SetEnabled(_active);
			}
		}
		
		/// <summary>
		/// Stops the cooldown coroutines and clears the ultimate skills. Creatures, holders and
		/// event subscriptions are left in place.
		/// </summary>
		public void Inactive(){
			StopAllCoroutines();
			
			foreach(CreatureInfo info in creatures){
				if(info == null) continue;
				if(info.go == null) continue;
				info.servantUltimateSkill.Clear();
			}
		}
			
		/// <summary>
		/// Scans every slot without null checks and throws when no creature matches the agent.
		/// </summary>
		void OnUsedAction(object[] _params){
			
			ActionAgent agent = _params[0] as ActionAgent;
			
			for(int i=0;i<creatures.Length;i++){
				if(creatures[i]._GameObject != agent.gameObject) continue;
				
				UsedUltimateSkill(i);
				return;
			}
			
			throw new System.Exception();
		}
		
		/// <summary>
		/// Resets the gauge through UsedSkill and turns off the highlight on the current target's
		/// HP bar.
		/// </summary>
		void UsedUltimateSkill(int _index){
			
			creatures[_index].servantUltimateSkill.UsedSkill();
			
			ActionAgent agent = ActionAgent.Get( creatures[_index]._GameObject );
			if(agent.Target != null){
				HPBar targetHP = HPBar.Get(agent.Target);
				if(targetHP != null){
					targetHP.ShowHighlight( false );
				}
			}
		}
		
		
		#region Statics
		/// <summary>
		/// Returns an empty list when no player exists. Otherwise the player comes first, then
		/// creatures in slot order, dead ones included.
		/// </summary>
		public static ArrayList GetPartyIncludeDead(){
			ArrayList list = new ArrayList();
			
			if(References.Inst.pc.PlayerGameObject == null){
				return list;
			}
			
			ActionAgent agent = null;
			
			agent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
			if(agent != null)
				list.Add(agent);
			
			foreach(GameObject creature in References.Inst.summoner.Creatures){
				agent = ActionAgent.Get(creature);
				if(agent != null)
					list.Add(agent);
			}
			
			return list;
		}
		
		/// <summary>
		/// Same order as GetPartyIncludeDead, but only actable members are kept.
		/// </summary>
		public static ArrayList GetParty(){
			ArrayList list = new ArrayList();
			
			ActionAgent agent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
			if(agent.IsActable()) list.Add(agent);
			
			foreach(GameObject creature in References.Inst.summoner.Creatures){
				agent = ActionAgent.Get(creature);
				if(agent.IsActable()) list.Add(agent);
			}
			
			return list;
		}
		
		/// <summary>
		/// Returns only the actable creatures, without the player.
		/// </summary>
		public static ArrayList GetGuardians(){
			
			ArrayList list = new ArrayList();
			
			foreach(GameObject creature in References.Inst.summoner.Creatures){
				ActionAgent agent = ActionAgent.Get(creature);
				if(agent.IsActable()) list.Add(agent);
			}
			
			return list;
		}
		
		/// <summary>
		/// Returns -1 for the player. GetOrder also returns -1 for unknown objects, so -1 alone
		/// does not tell the two apart.
		/// </summary>
		public static int GetGuardianIndex(GameObject _go){
			if(References.Inst.pc.PlayerGameObject == _go){
				return -1;
			}
			else{
				return References.Inst.summoner.GetOrder(_go);
			}
		}
		#endregion
		
		/// <summary>
		/// Holds per-slot state: table data, the holder whose first child is the creature, UI
		/// references, cooldown timers and the dead flag.
		/// </summary>
		class CreatureInfo{
			public readonly int index;
			public readonly int id;
			public readonly int lv;
			public readonly int grade;
			public readonly AData td;
			
			public GameObject go;
			public AutoServantUltimateSkill servantUltimateSkill;
			
			public readonly UISprite portrait;
			public readonly UISprite frame;
			public readonly UILabel coolTimeText;
			public readonly PlayerController pc;
	
			/// <summary>
			/// Activate refuses while either of these is positive.
			/// </summary>
			float activeTime	= 0;
			float coolTime 		= 0;
			public readonly Color colorInfinite = new Color();
			
			
			/// <summary>
			/// Set by Die. It ends UpdateCoolTime and blocks both Activate and InactiveGameObject.
			/// </summary>
			bool dead = false;
			
			HPBar bar;
			ActiveTimeBar atBar;
			bool newAILogic = false;
			
			public event BaseDelegateParams eventOnDisappear;
			
			public CreatureInfo(int _index, 
				int _id, 
				AData _td, 
				int _grade, 
								int _lv, 
								UILabel _coolTimeText, 
								UISprite _portrait,
								UISprite _frame,
								Color _colorInfinite,
								PlayerController _pc,
					bool _new
				){
					
					index = _index;
					id = _id;
					td = _td;
					grade = _grade;
										lv = _lv;			
					coolTimeText = _coolTimeText;
					portrait = _portrait;
					frame = _frame;
					colorInfinite = _colorInfinite;
					pc = _pc;
					newAILogic = _new;
			}
			
			/// <summary>
			/// The creature is the holder's first child, and the holder name is passed with the
			/// check.
			/// </summary>
			public GameObject _GameObject{
				get{
					Util.CheckCondition(go.transform.childCount > 0, go.name);
					
					return go.transform.GetChild(0).gameObject;
				}
			}

			public bool Activate(MonoBehaviour _mb, Vector3 _pos, Quaternion _rot, float _randomRange){
				
				if(dead) return false;
				if(coolTime > 0) return false;
				if(activeTime > 0) return false;
				
				StartActivation(_mb, _pos, _rot, _randomRange);
				
				return true;
			}
		
			/// <summary>
			/// Moves the holder, not the creature. With a range of 2, x and z each shift by a value
			/// in [-2, 2], and y is kept.
			/// </summary>
			void InitMove(Vector3 _pos, Quaternion _rot, float _randomRange){
				
				Transform t = go.transform;
				Vector3 pos = _pos;
				
				if(_randomRange > 0){
					pos.x += Random.Range(-_randomRange,_randomRange);
					pos.z += Random.Range(-_randomRange,_randomRange);
				}
				
				t.position = pos;
				t.rotation = _rot;
			}
			
			/// <summary>
			/// Spawns the agent under the holder with a level of at least 1, so 0 becomes 1. The
			/// servant comes from gamer data when it exists, otherwise it is built from level and
			/// grade. Sight comes from pc data unless that is 0, in which case the table value is
			/// used. UpdateParam runs before InitHP so HP starts from the final stats.
			/// </summary>
			void Create(){
				ActionAgent agent = ActionAgentHelper.Create(id, go.transform);
				
				int lv = Mathf.Max(1, this.lv);
				
				Servant servant = null;
				if(References._GamerData != null){
					servant = (Servant)References._GamerData.GetServantInGameByTableID(id);
				}
				else{
					servant = ActionAgentHelper.CreateServantByLevel(agent, lv, grade);
				}
				
				ActionAgentHelper.SetServant(agent, servant);
				References2D.Inst.refInGameUI.UpdateCharacterInfoUI(index + 1, servant);
				
				ActionAgentHelper.SetBaseStat(agent);
				ActionAgentHelper.SetBaseGradeStat(agent);
				
				NavMeshAgent moving = agent.GetComponent<NavMeshAgent>();
				if(moving != null){
					moving.enabled = true;
				}
				
				float sight = pc.data.creatureSight;
				if(sight == 0) sight = CharacterTable.GetSight(td);
				
				ActionAgentHelper.SetLevelParam(agent, lv);
				
				AData aitable = GameDataRepository.Inst.GetMonsterAITableData(td.GetValueInt(CharacterTableKey.ai));
				SummonController c = agent.gameObject.AddComponent<SummonController>();
				c.Init(
					agent, 
					aitable, 
					(LayerMask)Identifier.Instance.GetOppositionLayerMask(agent.gameObject.layer),
					sight,
					null,
					0
				);
				c.RegisterPlayerController(pc);
				agent.SetPassiveSkills();
				
				Stat s = (Stat)agent._Stat;
				s.UpdateParam();
				s.InitHP();
				
				// A second Create without ClearGameObject in between would leave bar set and fail
				// this check.
				CheckCondition(bar == null);
			
				bar = agent.gameObject.AttachHPGauge(References2D.Inst.refInGameUI.parentAttachedUI, false);
			}
			
			/// <summary>
			/// The existing child is captured before Create adds the new one and is then removed.
			/// Destroy is deferred until the end of the frame, so SetActive(false) hides the old
			/// creature immediately.
			/// </summary>
			void ActiveGameObject(Vector3 _pos, Quaternion _rot, float _randomRange){
				InitMove(_pos, _rot, _randomRange);
				
			
				GameObject temp = null;
				
				if(go.transform.childCount > 0){
					temp = go.transform.GetChild(0).gameObject;					
				}
				
				Create();
				
				if(temp != null){
					temp.SetActive(false);
					GameObject.Destroy(temp);	
				}
				
				Transform creature = go.transform.GetChild(0);
			}
			
			/// <summary>
			/// Waits one frame before deactivating the creature and hiding its bars.
			/// </summary>
			IEnumerator CoroutineInactive(GameObject _go){
			
				yield return null;
				
				_go.SetActive(false);
				
				if(bar != null) bar.gameObject.SetActive(false);
				if(atBar != null) atBar.gameObject.SetActive(false);
			}
			
			/// <summary>
			/// Does nothing when the slot is dead, has no creature, or the creature is already
			/// inactive. The event is raised before the effect spawns, and the deactivation runs on
			/// the agent's own coroutines.
			/// </summary>
			public void InactiveGameObject(){
				
				if(dead) return;
				if(go.transform.childCount == 0) return;
				
				Transform creature = go.transform.GetChild(0);
					
				if(!creature.gameObject.activeSelf) return;
				
				if(eventOnDisappear != null){
					eventOnDisappear.Invoke( new object[]{ this } );
				}
				
				
				Util.InstantiateResource(Define.EffectPath.DisappearEffect, creature.position, new Quaternion());
				
				ActionAgent agent = ActionAgent.Get(creature.gameObject);
				agent.StartCoroutine( CoroutineInactive(creature.gameObject) );
			}
			
			/// <summary>
			/// Destroys the creature and both bars before the holder, and sets go to null so that
			/// callers' null checks skip the slot.
			/// </summary>
			public void ClearGameObject(){
				
				if(go == null) return;
				
				if(go.transform.childCount > 0){
					Transform creature = go.transform.GetChild(0);
					
					creature.gameObject.SetActive(false);
					GameObject.Destroy(creature.gameObject);
					if(bar != null){
						bar.gameObject.SetActive(false);
						GameObject.Destroy(bar.gameObject);
						bar = null;
					}
					
					if(atBar != null){
						atBar.gameObject.SetActive(false);
						GameObject.Destroy(atBar.gameObject);
						atBar = null;
					}
				}
				
				GameObject.Destroy(go);
				go = null;
			}
			
			/// <summary>
			/// When active_time is positive, cool_time is loaded and counted down by a coroutine
			/// hosted on _mb, the Summoner. Otherwise coolTime becomes 1 with no coroutine to lower
			/// it, so Activate refuses every later call.
			/// </summary>
			void StartActivation(MonoBehaviour _mb, Vector3 _pos, Quaternion _rot, float _randomRange){
				
				activeTime = td.GetValueSingle(CharacterTableKey.active_time);
				
				if(activeTime > 0){
					coolTime = td.GetValueSingle(CharacterTableKey.cool_time);
					
					_mb.StartCoroutine( UpdateCoolTime() );
				}
				else{
					coolTime = 1.0f;
				}
				
				ActiveGameObject(_pos, _rot, _randomRange);
			}

			/// <summary>
			/// Fill is elapsed time divided by the full cooldown. With a 10 second cooldown, fill
			/// is 0.4 after 4 seconds. The loop ends once coolTime drops to 0 or below.
			/// </summary>
			IEnumerator UpdateCoolTime(){
				portrait.fillAmount = 0;
				float max = coolTime;
				
				while(coolTime > 0){	
					yield return null;
					if(dead) yield break;
					coolTime -= Time.deltaTime;
					portrait.fillAmount = (max-coolTime)/max;
				}
			}
			
			public void ClearUIs(){
				if(atBar != null){
					atBar.gameObject.SetActive(false);
				}
			}
			
			public void Die(){
				
				dead = true;
			}
		}
	}
}
