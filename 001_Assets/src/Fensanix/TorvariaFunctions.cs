/*
 * Runs named scripted game-event functions and describes them for the inspector. Call and
 * CreateArguments first look for the name among this class's methods through MethodCollection, and
 * otherwise fall back to MethodCollection's own functions. Most functions take Object[] targets,
 * walk the ActionAgentContainer components under each GameObject, and act on each container's
 * Agent: its stats, AI, skills, gauges, position or UI. Static state links some calls: CamDir and
 * CamDirTargets connect PC_SetCamDir to OnFinishedCamDir, and tempMB picks which host runs
 * SetActiveDelayed's coroutine. GetHelp maps each function name to the help text shown for its
 * argument slots.
 */
using UnityEngine;
using System.Collections;
using Fensanix;
using Fensanix.Action;

namespace Torvaria
{
    /// <summary>
    /// Nearly all members are private static and none take an instance, so they can be found and
    /// invoked by name through MethodCollection. Functions that take an Object[] loop over it with
    /// a GameObject loop variable, so every entry must be a GameObject or the implicit cast in
    /// foreach throws.
    /// </summary>
    public static class TorvariaFunctions
    {
        /// <summary>
        /// Names defined in this class shadow same-named functions in MethodCollection.
        /// MethodCollection.Call(_func, _args) is used only when HasMethod reports no match here.
        /// _args is forwarded unchanged, so its count and order must match the target method's
        /// parameter list.
        /// </summary>
        public static void Call (string _func, params object[] _args)
        {
            if (MethodCollection.HasMethod(typeof(TorvariaFunctions), _func))
            {
                MethodCollection.Call(typeof(TorvariaFunctions), _func, _args);
            }
            else
            {
                MethodCollection.Call(_func, _args);
            }
        }
        /// <summary>
        /// Returns a new argument component attached to _owner's game object, with Owner pointing
        /// back at _owner. The parameter class is chosen for the same owner class that Call would
        /// dispatch to, so the argument layout matches the method that will actually run. Each call
        /// adds another component, and nothing here removes earlier ones.
        /// </summary>
        public static ABaseArguments CreateArguments(string _func, MonoBehaviour _owner)
        {
			System.Type ownerClassType = null;
            // The assignment inside the condition sets ownerClassType to TorvariaFunctions before
            // the test. If the method exists here, that value stays; otherwise the next line
            // replaces it with MethodCollection.
            if (MethodCollection.HasMethod(ownerClassType = typeof(TorvariaFunctions), _func) == false)
            {
                ownerClassType = typeof(MethodCollection);
            }

            // GetParamClassName receives the chosen owner class, the function name and the
            // "Torvaria.Arg" and "[]" strings, and returns a type name. Type.GetType then resolves
            // that name against the loaded types.
            System.Type argsType = System.Type.GetType(MethodCollection.GetParamClassName(ownerClassType, _func, "Torvaria.Arg", "[]"));
            // The component is added by runtime type, so the resolved type must derive from
            // ABaseArguments for the as-cast to give a usable reference for the Owner assignment
            // below.
            ABaseArguments argsInst = _owner.gameObject.AddComponent(argsType) as ABaseArguments;
            argsInst.Owner = _owner;
            
            return argsInst;
        }

        /// <summary>
        /// Holds the camera-path object that PC_SetCamDir instantiates until OnFinishedCamDir
        /// destroys it and sets it back to null.
        /// </summary>
        private static GameObject CamDir = null;
        /// <summary>
        /// Holds the objects that OnFinishedCamDir reactivates. PC_SetCamDir requires this to be
        /// null, so only one camera path can be pending at a time, and OnFinishedCamDir clears it
        /// again.
        /// </summary>
        private static Object[] CamDirTargets = null;

        /// <summary>
        /// Public hook for choosing the coroutine host. When it is non-null, SetActiveDelayed runs
        /// the WaitForSeconds variant on it; when it is null, MonoBehaviourFunctions.Inst runs the
        /// variant that counts InfoAgent._Time.
        /// </summary>
        public static MonoBehaviour tempMB = null;

        /// <summary>
        /// Measures the delay on InfoAgent._Time rather than Unity's clock. The deadline is fixed
        /// once: with _Time at 10 and _delay 2, time is 12, and the loop yields one frame at a time
        /// until _Time reaches 12. A delay of zero or less skips the wait and applies the change on
        /// the first pass.
        /// </summary>
        static IEnumerator CoroutineSetActiveDelayed(Object[] _targets, bool _active, float _delay)
        {
            float time = InfoAgent._Time + _delay;
            
            while (true)
            {
                // Both conditions must hold to keep waiting. A non-positive delay falls straight
                // through to the SetActive call even if the clock is behind time.
                if (_delay > 0.0f && InfoAgent._Time < time)
                {
                    yield return null;
                }
                else
                {
                    // The whole target array is passed as one argument and the flag as the second,
                    // matching MethodCollection's own SetActive. The break ends the coroutine
                    // after the single call.
                    MethodCollection.Call("SetActive", new object[] { _targets, _active });
                    break;
                }
            }
        }
        /// <summary>
        /// WaitForSeconds counts scaled game time, so Time.timeScale changes from SetTimeScale or
        /// SetLastDir stretch or shrink this delay. When the delay is zero or less there is no
        /// yield, and the SetActive call runs inside the StartCoroutine call itself.
        /// </summary>
        static IEnumerator CoroutineSetActiveDelayedInd(Object[] _targets, bool _active, float _delay)
        {
            if (_delay > 0.0f)
            {
                yield return new WaitForSeconds(_delay);
            }

            MethodCollection.Call("SetActive", new object[] { _targets, _active });
        }
        /// <summary>
        /// Picks the coroutine host and the clock: tempMB with Unity's scaled time, or
        /// MonoBehaviourFunctions.Inst with InfoAgent._Time. If the host object is destroyed or
        /// disabled before the delay ends, Unity stops the coroutine and the SetActive call never
        /// happens.
        /// </summary>
        static void SetActiveDelayed(Object[] _targets, bool _active, float _delay)
        {
            if (tempMB != null)
            {
                tempMB.StartCoroutine(CoroutineSetActiveDelayedInd(_targets, _active, _delay));
            }
            else
            {
                MonoBehaviourFunctions.Inst.StartCoroutine(CoroutineSetActiveDelayed(_targets, _active, _delay));
            }
        }
        /// <summary>
        /// Same as KillThemAll2 with an empty exclusion list, so every SpawnInfo under the targets
        /// is told to kill its spawns.
        /// </summary>
        static void KillThemAll(Object[] _targets)
        {
            KillThemAll2(_targets, new Object[]{});
        }
        /// <summary>
        /// Works in two passes. First it collects every SpawnInfo found under the exclusion
        /// objects. Then it calls KillThemAll on each SpawnInfo under the targets that is not in
        /// that list. A SpawnInfo under both a target and an exclusion object is spared. For
        /// example, a target whose children hold spawns A and B, with an exclusion object holding
        /// B, kills only A's spawns.
        /// </summary>
        static void KillThemAll2(Object[] _targets, Object[] _exclusion)
        {
            System.Collections.ArrayList eSummoned = new System.Collections.ArrayList();
            foreach (GameObject target in _exclusion)
            {
                SpawnInfo[] spawnInfos = target.GetComponentsInChildren<SpawnInfo>();
                foreach (SpawnInfo si in spawnInfos)
                {
                    eSummoned.Add(si);
                }
            }

            foreach (GameObject target in _targets)
            {
                SpawnInfo[] spawnInfos = target.GetComponentsInChildren<SpawnInfo>();
                foreach (SpawnInfo si in spawnInfos)
                {
                    // ArrayList.Contains compares entries one by one, so each check is linear in
                    // the number of excluded SpawnInfo components.
                    if(eSummoned.Contains(si))
                    {
                        continue;
                    }
                    si.KillThemAll();
                }
            }
        }
        /// <summary>
        /// Removes the floating HP bar of every agent under every target. When _attachBossHP is
        /// true, the boss HP bar is switched on and bound to the stats of the single agent found
        /// under the last target processed. containers is reassigned for each target, so only that
        /// last target's containers count for the boss check.
        /// </summary>
        static void DetachHPBar(Object[] _targets, bool _attachBossHP)
        {
            ActionAgentContainer[] containers = null;
            foreach (GameObject target in _targets)
            {
                containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    var hp = HPBar.Get(c.Agent.gameObject);
                    // The bar is deactivated before Destroy, because Unity carries out Destroy
                    // only at the end of the frame. This hides it at once.
                    hp.gameObject.SetActive(false);
                    GameObject.Destroy(hp.gameObject);
                }
            }

            if (!_attachBossHP)
            {
                return;
            }

            // CheckCondition is given the requirement that the last target holds exactly one agent
            // container, so containers[0] below refers to one unambiguous boss.
            Fensanix.Util.CheckCondition(containers.Length == 1);
            
            References2D.Inst.refInGameUI.bossHPBar.gameObject.SetActive(true);
            // The bar is initialised from the agent's _Stat cast to Stat, so the boss agent's
            // stats must be of that concrete type.
            References2D.Inst.refInGameUI.bossHPBar.Init(containers[0].Agent._Stat as Stat);
        }
        /// <summary>
        /// _name is treated as a string-table key when StringTable contains it; otherwise it is
        /// shown literally. So either "some_key" or plain text works. The resolved text is attached
        /// above every agent under each target, in _fontColor, under the shared attached-UI parent.
        /// </summary>
        static void AttachName(Object[] _targets, string _name, Color _fontColor)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                string displayName = string.Empty;
                if (StringTable.Contains(_name))
                {
                    displayName = StringTable.Get(_name);
                }
                else
                {
                    displayName = _name;
                }
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgentHelper.AttachName(c.Agent.gameObject, References2D.Inst.refInGameUI.parentAttachedUI, displayName, _fontColor, true);
                }
            }
        }
        /// <summary>
        /// Attaches a countdown of _time with the given font color to every agent under each
        /// target. All timers go under the same attached-UI parent that ShowAttachedUI toggles. The
        /// final 0.0f argument is passed through to ActionAgentHelper.AttachTimer unchanged.
        /// </summary>
        static void AttachTimer(Object[] _targets, float _time, Color _fontColor)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgentHelper.AttachTimer(c.Agent.gameObject, References2D.Inst.refInGameUI.parentAttachedUI, _time, _fontColor, 0.0f);
                }
            }
        }
        /// <summary>
        /// Like AttachTimer, but hands _targets2 to each created timer through its setActive field.
        /// Every timer made by this call shares the same array reference.
        /// </summary>
        static void AttachTimer2(Object[] _targets, float _time, Color _fontColor, Object[] _targets2)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    AttachedTimer timer = ActionAgentHelper.AttachTimer(c.Agent.gameObject, References2D.Inst.refInGameUI.parentAttachedUI, _time, _fontColor, 0.0f);
                    timer.setActive = _targets2;
                }
            }
        }
        /// <summary>
        /// Sets a static flag on TextFX, so it affects every TextFX reader from now on, not just
        /// particular targets.
        /// </summary>
        static void ShowRealAmount(bool _show)
        {
            TextFX.ShowRealAmount = _show;
        }
        /// <summary>
        /// The battle menu and the skip menu are always set to opposite states: showing the menu
        /// hides the skip button, and the reverse.
        /// </summary>
        static void ShowBattleMenu(bool _show)
        {
            References2D.Inst.menu.SetActive(_show);
            References2D.Inst.skipMenu.SetActive(!_show);
        }
        static void SetAutoUltimateSkill(bool _auto)
        {
            References.Inst.summoner.SetAuto(_auto);
        }
        /// <summary>
        /// Toggles the common parent of all names and timers attached by AttachName and
        /// AttachTimer, so they are hidden or shown together without being destroyed.
        /// </summary>
        static void ShowAttachedUI(bool _show)
        {
            References2D.Inst.refInGameUI.parentAttachedUI.gameObject.SetActive(_show);
        }
        /// <summary>
        /// Enables or disables the AI of the PlayerGameObject's agent, and of up to four servant
        /// slots. The agent under PlayerGameObject is changed only while it is actable and has an
        /// AIController. Servant slots that are empty, lack an agent or are not actable are
        /// skipped. Servants are expected to carry an AIController, since that lookup is used
        /// without a null check.
        /// </summary>
        static void Party_SetActiveAI(bool _active)
        {
            ActionAgent pcAgent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            if (pcAgent.IsActable())
            {
                AIController ai = pcAgent.GetComponent<AIController>();
                if (ai != null)
                {
                    ai.SetEnabled(_active);
                }
            }

            // Slots 0 to 3 are scanned by index. Any servant beyond the fourth slot is not reached
            // by this loop.
            for (int i = 0; i < 4; i++)
            {
                ServantUltimateSkill servant = References.Inst.summoner.GetServantUltimateSkill(i);
                if (servant == null)
                {
                    continue;
                }
                if (servant.Agent == null || !servant.Agent.IsActable())
                {
                    continue;
                }
                servant.Agent.GetComponent<AIController>().SetEnabled(_active);
            }
        }
        /// <summary>
        /// Sets up the boss camera sequence in a fixed order. It pauses the InfoAgent timer, hides
        /// battle input and stops party AI. It then checks for exactly one target with one agent,
        /// freezes the boss's movement animation and AI, marks the boss type and moves the camera.
        /// Finally it sets the boss UI and name, hides the joystick, turns off auto mode and
        /// freezes the listed mobs. The name shown comes from the character table, not from _name.
        /// </summary>
        static void SetBossCamDirection(Object[] _targets, string _name, Transform _pivot, Object[] _mobs)
        {
            InfoAgent.Inst.PauseTimer();
            NewBattleInputSystem.Show(false);
            Party_SetActiveAI(false);

            // Both checks pass conditions to CheckCondition that require exactly one target and
            // exactly one agent under it, so containers[0] is the boss.
            Fensanix.Util.CheckCondition(_targets.Length == 1);
            ActionAgentContainer[] containers = (_targets[0] as GameObject).GetComponentsInChildren<ActionAgentContainer>();
            Fensanix.Util.CheckCondition(containers.Length == 1);

            ActionAgent boss = containers[0].Agent as ActionAgent;
            FollowTargetCamera ftc = References.Inst.ftc;

            // A caller-supplied pivot wins. When none is given, BossCameraActionUI.SetPivot builds
            // one for the boss with the value 11.0, which is the same distance later passed to
            // SetCameraMove.
            Transform pivot = _pivot;
            if (pivot == null)
            {
                pivot = BossCameraActionUI.SetPivot(boss.gameObject, 11.0f);
            }

            (boss.GetAC() as ActionController)._MovingAnimation.SetActive(false);
            AIController ai = boss.GetComponent<AIController>();
            if (ai != null)
            {
                ai.SetEnabled(false);
            }

            // customCharacterType is set before the camera move and the UI setup, so code reading
            // it during those calls already sees the Boss type.
            boss.customCharacterType = ActionAgent.CharacterType.Boss;
            ftc.SetCameraMove(boss.gameObject.transform, pivot, 11.0f, 1.0f);

            // The name is looked up by the character's table id and the character_name key, so the
            // shown name always follows the table data.
            string bossName = StringTable.GetCharacterText(boss.TableData.GetValueInt(CharacterTableKey.id), CharacterTableKey.character_name, boss.TableData);
            References2D.Inst.refInGameUI.bossCameraActionUI.SetBossName(boss.gameObject, bossName);
            References2D.Inst.refInGameUI.joystickFloat.gameObject.SetActive(false);

            // SwitchAuto is called only while App2DButtonFunction.Auto is set. Calling it when
            // auto mode is already off would act on the off state too.
            if (App2DButtonFunction.Auto)
            {
                ReferencesUIRoot.Inst.buttonFunction.SwitchAuto();
            }

            PauseBossGuardian(_mobs);

            // Layer decides the color: blue when Identifier reports the boss's layer as allied,
            // red otherwise. The name is then attached through the same path as AttachName.
            Color nameColor = Fensanix.Identifier.Instance.IsAlly(boss.gameObject.layer) ? Color.blue : Color.red;
            AttachName(new Object[] { boss.gameObject }, bossName, nameColor);
        }
        /// <summary>
        /// Freezes every AI-controlled object under the targets. It turns off the movement
        /// animation, disables the AI and registers the object with the boss camera UI as a
        /// guardian. Every AIController object must also resolve to an ActionAgent through
        /// ActionAgent.Get, since the result is used directly.
        /// </summary>
        static void PauseBossGuardian(Object[] _targets)
        {
            foreach (GameObject target in _targets)
            {
                AIController[] controllers = target.GetComponentsInChildren<AIController>();
                foreach (AIController ai in controllers)
                {
                    ActionAgent agent = ActionAgent.Get(ai.gameObject);
                    (agent.GetAC() as AActionController)._MovingAnimation.SetActive(false);
                    ai.SetEnabled(false);
                    References2D.Inst.refInGameUI.bossCameraActionUI.SetBossGuardian(ai.gameObject);
                }
            }
        }
        /// <summary>
        /// Each call adds a new ImpEventOnChangeHP component to every agent under the targets.
        /// Calling it twice on the same agent leaves two components with their own event lists.
        /// </summary>
        static void AddEventOnChangeHP(Object[] _targets, EventOnChangeHP[] _eochps)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    c.Agent.gameObject.AddComponent<ImpEventOnChangeHP>().Init(c.Agent as ActionAgent, _eochps);
                }
            }
        }
        /// <summary>
        /// Builds the list from the summoner's Creatures plus the PlayerGameObject. It then copies
        /// the list to an Object[] of element type Object, so it fits SetInvincibleHP's parameter
        /// type.
        /// </summary>
        static void Party_SetInvincibleHP(float _hpRate)
        {
            System.Collections.ArrayList party = new System.Collections.ArrayList();
            foreach (GameObject creature in References.Inst.summoner.Creatures)
            {
                party.Add(creature);
            }
            party.Add(References.Inst.pc.PlayerGameObject);

            // ToArray(typeof(Object)) creates a typed array; an untyped ToArray would give
            // object[], which the cast to Object[] would reject.
            SetInvincibleHP((Object[])party.ToArray(typeof(Object)), _hpRate);
        }
        /// <summary>
        /// Applies SetInvincibleHP to the PlayerGameObject alone.
        /// </summary>
        static void PC_SetInvincibleHP(float _hpRate)
        {
            SetInvincibleHP(new Object[] { References.Inst.pc.PlayerGameObject }, _hpRate);
        }
        /// <summary>
        /// An index of 0 or more picks one agent from Summoner.GetParty(), and an index beyond the
        /// party size does nothing. For example, with three members, 1 releases party[1] and 5
        /// returns at once. A negative index releases the Creatures plus the PlayerGameObject, a
        /// list built separately from GetParty.
        /// </summary>
        static void Party_ReleaseInvincible(int _index)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                ReleaseInvincible(new Object[] { (party[_index] as ActionAgent).gameObject });
                return;
            }

            System.Collections.ArrayList targets = new System.Collections.ArrayList();
            foreach (GameObject creature in References.Inst.summoner.Creatures)
            {
                targets.Add(creature);
            }
            targets.Add(References.Inst.pc.PlayerGameObject);

            ReleaseInvincible((Object[])targets.ToArray(typeof(Object)));
        }
        /// <summary>
        /// Calls ReleaseInvincibleRate on the Stat of every agent under each target. This undoes
        /// SetInvincibleHP for those agents only.
        /// </summary>
        static void ReleaseInvincible(Object[] _targets)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    (c.Agent._Stat as Stat).ReleaseInvincibleRate();
                }
            }
        }
        /// <summary>
        /// Passes _hpRate unchanged to SetInvincibleRate on the Stat of every agent under each
        /// target. Any interpretation of the rate, including negative values, is left to Stat.
        /// </summary>
        static void SetInvincibleHP(Object[] _targets, float _hpRate)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    (c.Agent._Stat as Stat).SetInvincibleRate(_hpRate);
                }
            }
        }
        /// <summary>
        /// Uses PlayerController.GetPartyGameObjects() as the target list, copied to an Object[] of
        /// element type Object, then applies SetEffect.
        /// </summary>
        static void Party_SetEffect(int _effectID)
        {
            System.Collections.ArrayList party = PlayerController.GetPartyGameObjects();
            SetEffect((Object[])party.ToArray(typeof(Object)), _effectID);
        }
        static void PC_SetEffect(int _effectID)
        {
            SetEffect(new Object[] { References.Inst.pc.PlayerGameObject }, _effectID);
        }
        /// <summary>
        /// Adds _amout to the devil-trigger gauge reached through References.Inst.pc. Unlike
        /// PC_FillGauge, there is no actable check and no visual effect.
        /// </summary>
        static void FillDevilGauge(float _amout)
        {
            References.Inst.pc._DevilTrigger.FillGauge(_amout);
        }
        /// <summary>
        /// Sets StopCountDown on the devil trigger. Nothing in this class clears it again.
        /// </summary>
        static void FixDevilGauge()
        {
            References.Inst.pc._DevilTrigger.StopCountDown = true;
        }
        /// <summary>
        /// Calls ForceEndDevil on the same devil trigger that FillDevilGauge and FixDevilGauge use.
        /// </summary>
        static void ResetDevilGauge()
        {
            References.Inst.pc._DevilTrigger.ForceEndDevil();
        }
        /// <summary>
        /// Applies every effect of a skill to every agent under the targets. Effect ids are read
        /// from the skill row under keys made of effect_id, ArraySep and a slot number from 1 to
        /// count_effect. Reading stops at the first id of 0. For example, slots holding 101, 102
        /// and 0 create two effects per agent. Each effect needs a hit-effect entry found through
        /// its effect_key, which is checked with CheckCondition.
        /// </summary>
        static void SetSkill(Object[] _targets, int _skillID)
        {
            Fensanix.ANewGDR.AData skillData = GameDataRepository.Inst.GetSkillTableData(_skillID);
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                // The slot loop runs inside the target loop, so the effect rows and hit-effect
                // infos are looked up again for every target.
                for (int i = 1; i <= SkillTableKey.count_effect; i++)
                {
                    int effectID = skillData.GetValueInt(SkillTableKey.effect_id + Define.String.ArraySep + i);
                    if (effectID == 0)
                    {
                        break;
                    }

                    Fensanix.ANewGDR.AData effectData = GameDataRepository.Inst.GetSkillEffectTableData(effectID);
                    EffectData.HitEffectInfo hitEffectInfo = GlobalHitEffectInfos.Inst.Get(effectData.GetValue(SkillEffectKey.effect_key));
                    Fensanix.Util.CheckCondition(hitEffectInfo != null);

                    foreach (ActionAgentContainer c in containers)
                    {
                        ActionEffectManager.Instance.CreateEffect(new EffectData(c.Agent, skillData, effectData, hitEffectInfo));
                    }
                }
            }
        }
        /// <summary>
        /// Applies a single skill-effect row to every agent under each target through SetAbilities.
        /// The EffectData carries no skill data and no hit-effect info, unlike the entries SetSkill
        /// creates.
        /// </summary>
        static void SetEffect(Object[] _targets, int _effectID)
        {
            Fensanix.ANewGDR.AData effectData = GameDataRepository.Inst.GetSkillEffectTableData(_effectID);
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    c.Agent.SetAbilities(new EffectData(c.Agent, null, effectData, null));
                }
            }
        }
        /// <summary>
        /// Releases an effect id from one party member or from all of them, using the same index
        /// rules as Party_ReleaseInvincible. Here the negative-index path walks the GetParty list
        /// itself. _targets is never read in this method.
        /// </summary>
        static void Party_ReleaseEffect(Object[] _targets, int _index, int _effectID)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                ReleaseEffect(new Object[] { (party[_index] as ActionAgent).gameObject }, _effectID);
                return;
            }

            foreach (ActionAgent agent in party)
            {
                ReleaseEffect(new Object[] { agent.gameObject }, _effectID);
            }
        }
        /// <summary>
        /// Calls ReleaseAbilities with the effect id on every agent under each target.
        /// </summary>
        static void ReleaseEffect(Object[] _targets, int _effectID)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    c.Agent.ReleaseAbilities(_effectID);
                }
            }
        }
        /// <summary>
        /// Sends every actable agent whose collider lies within _radius of the PlayerGameObject's
        /// agent, on the Player layer, to the single destination. Auto mode is switched off first.
        /// Each such agent has its AI disabled, its current action stopped, and is then ordered to
        /// go to the destination.
        /// </summary>
        static void Ally_Move(Object[] _dest, float _radius)
        {
            Fensanix.Util.CheckCondition(_dest.Length == 1);

            if (App2DButtonFunction.Auto)
            {
                ReferencesUIRoot.Inst.buttonFunction.SwitchAuto();
            }

            ActionAgent agent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            Vector3 destPos = (_dest[0] as GameObject).transform.position;
            // The sphere is centred on the PlayerGameObject's agent position before agent is
            // reused as the loop variable. Every collider found must belong to an object that
            // ActionAgent.Get can resolve.
            Collider[] colliders = Physics.OverlapSphere(agent.transform.position, _radius, Fensanix.Util.ToLayerMask(Define.LayerName.Player));
            foreach (Collider col in colliders)
            {
                agent = ActionAgent.Get(col.gameObject);
                if (!agent.IsActable())
                {
                    continue;
                }

                AIController ai = agent.GetComponent<AIController>();
                if (ai != null)
                {
                    // The second false argument is passed through to SetEnabled; the AI stays off
                    // after the move, since nothing here turns it back on.
                    ai.SetEnabled(false, false);
                }

                agent.GetAC().Stop();
                agent.Go(destPos);
            }
        }
        /// <summary>
        /// Sets StageFactor on every agent's Stat and calls UpdateParam right after. Values derived
        /// from it are then recalculated at once instead of staying stale.
        /// </summary>
        static void Party_SetStageFactor(float _stageFactor)
        {
            System.Collections.ArrayList party = PlayerController.GetPartyAgents();
            foreach (ActionAgent agent in party)
            {
                Stat stat = agent._Stat as Stat;
                stat.StageFactor = _stageFactor;
                stat.UpdateParam();
            }
        }
        /// <summary>
        /// Applies the stage factor only to agents whose class_type is in a group chosen by day.
        /// The day of week from the gamer data's resetTime, modulo 3, picks the group. 0 gives
        /// classes 0 and 1, 1 gives 2, 3 and 4, and 2 gives 5. For example, a day value of 4 gives
        /// 4 % 3 = 1, so classes 2, 3 and 4. With no gamer data the group stays -1 and classes 1 to
        /// 5 are used.
        /// </summary>
        static void Party_SetStageFactorCheckClass(float _stageFactor)
        {
            int dayGroup = -1;
            if (References._GamerData != null)
            {
                dayGroup = Fensanix.Util.GetCurrentDayOfWeek(References._GamerData.resetTime) % 3;
            }

            int[] classTypes = null;
            if (dayGroup == 0)
            {
                classTypes = new int[] { 0, 1 };
            }
            else if (dayGroup == 1)
            {
                classTypes = new int[] { 2, 3, 4 };
            }
            else if (dayGroup == 2)
            {
                classTypes = new int[] { 5 };
            }
            else if (dayGroup == -1)
            {
                classTypes = new int[] { 1, 2, 3, 4, 5 };
            }

            // The int array is copied into an ArrayList of boxed values. Contains then compares
            // them with Equals, so class values match by value.
            System.Collections.ArrayList classList = new System.Collections.ArrayList(classTypes);
            System.Collections.ArrayList party = PlayerController.GetPartyAgents();
            foreach (ActionAgent agent in party)
            {
                if (!classList.Contains(agent.TableData.GetValueInt(CharacterTableKey.class_type)))
                {
                    continue;
                }

                Stat stat = agent._Stat as Stat;
                stat.StageFactor = _stageFactor;
                stat.UpdateParam();
            }
        }
        /// <summary>
        /// Turns every actable agent under the targets into a corpse. It disables the agent's
        /// collider and NavMeshAgent when they are present, then hands the object to the mortuary.
        /// Agents that are not actable are skipped and keep their collider and NavMeshAgent.
        /// </summary>
        static void AddToMortuary(Object[] _dest)
        {
            foreach (GameObject target in _dest)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgent agent = c.Agent as ActionAgent;
                    if (!agent.IsActable())
                    {
                        continue;
                    }

                    if (agent.collider != null)
                    {
                        agent.collider.enabled = false;
                    }

                    NavMeshAgent navAgent = agent.GetComponent<NavMeshAgent>();
                    if (navAgent != null)
                    {
                        navAgent.enabled = false;
                    }

                    References.Inst.mortuary.AddCorpse(agent.gameObject);
                }
            }
        }
        /// <summary>
        /// Fills the ultimate gauge of up to four servant slots by _amount and spawns each
        /// servant's fill effect at its PostEffectPos. Empty slots, slots without an agent and
        /// non-actable agents are skipped, with the same rules as Party_SetActiveAI.
        /// </summary>
        static void Guardians_FillGauge(float _amount)
        {
            for (int i = 0; i < 4; i++)
            {
                ServantUltimateSkill servant = References.Inst.summoner.GetServantUltimateSkill(i);
                if (servant == null)
                {
                    continue;
                }
                if (servant.Agent == null || !servant.Agent.IsActable())
                {
                    continue;
                }

                servant.FillGauge(_amount);
                Fensanix.Util.InstantiateResource(servant.GetFillGaugeFX(), servant.PostEffectPos);
            }
        }
        /// <summary>
        /// Calls SetInstantlyFatal on the Stat of the PlayerGameObject's agent, with no actable
        /// check.
        /// </summary>
        static void PC_SetDeath()
        {
            ActionAgent.Get(References.Inst.pc.PlayerGameObject)._Stat.SetInstantlyFatal();
        }
        /// <summary>
        /// Applies InstantlyFatal to each summoner creature that is still targetable. The empty
        /// string is passed through as the second argument.
        /// </summary>
        static void Guardians_InstantlyFatal()
        {
            foreach (GameObject creature in References.Inst.summoner.Creatures)
            {
                ActionAgent agent = ActionAgent.Get(creature);
                if (!agent.IsTargetable())
                {
                    continue;
                }
                InstantlyFatal.Do(agent, string.Empty);
            }
        }
        /// <summary>
        /// Fills by Define.Value.GaugeEventMax, which SetMaxMana and RestoreMaxMana change, so
        /// "full" follows the current maximum rather than a fixed number.
        /// </summary>
        static void PC_FullGauge()
        {
            PC_FillGauge(Define.Value.GaugeEventMax);
        }
        /// <summary>
        /// Fills the devil-trigger gauge and spawns the hero gauge effect, but only while the
        /// PlayerGameObject's agent is actable. Otherwise nothing happens, including no effect.
        /// </summary>
        static void PC_FillGauge(float _amout)
        {
            ActionAgent agent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            if (agent.IsActable())
            {
                References.Inst.pc._DevilTrigger.FillGauge(_amout);
                Fensanix.Util.InstantiateResource(Define.EffectPath.UI_UltimateHeroGauge, References.Inst.pc._DevilTrigger.PostEffectPos);
            }
        }
        /// <summary>
        /// Fills every eligible servant by the current GaugeEventMax, the same value PC_FullGauge
        /// uses.
        /// </summary>
        static void Guardians_FullGauge()
        {
            Guardians_FillGauge(Define.Value.GaugeEventMax);
        }
        /// <summary>
        /// Runs PC_FillGauge and then Guardians_FillGauge with the same amount, so each keeps its
        /// own actable checks.
        /// </summary>
        static void Party_FillGauge(float _amount)
        {
            PC_FillGauge(_amount);
            Guardians_FillGauge(_amount);
        }
        /// <summary>
        /// Freezes or unfreezes every agent that Utility.SearchTargets finds within 50 units of
        /// NewBattleInputSystem.Selected, across all layers. Pausing disables the motor and
        /// deactivates the animation; unpausing does the reverse. Selected must be set when this is
        /// called.
        /// </summary>
        static void PauseAnimation(bool _pause)
        {
            System.Collections.ArrayList agents = Utility.SearchTargets(NewBattleInputSystem.Selected.transform.position, 50.0f, Fensanix.Identifier.Instance.GetAllLayerMask());
            foreach (ActionAgent agent in agents)
            {
                agent.Motor.SetDisabled(_pause);
                agent.animation.SetActive(!_pause);
            }
        }
        /// <summary>
        /// Passes the flag to ActiveSkillsSetAcive on the object reached through
        /// References.Inst.pc.
        /// </summary>
        static void PC_SetActiveSkillBtn(bool _active)
        {
            References.Inst.pc.ActiveSkillsSetAcive(_active);
        }
        /// <summary>
        /// Calls SetCurAnimForever on the action-animation processor of every agent under the
        /// targets. Each agent's controller must be an ActionController for that cast to work.
        /// </summary>
        static void SetCurAnimForever(Object[] _targets)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    (c.Agent.GetAC() as ActionController)._ActionAnimProcessor.SetCurAnimForever();
                }
            }
        }
        /// <summary>
        /// Makes every agent under the targets play the given skill. An agent whose PlayingData
        /// already equals the looked-up row is skipped, so its running play is not restarted.
        /// Others are stopped, then played. When an AIController is present, it is put into its
        /// action state so it follows the forced play.
        /// </summary>
        static void ForcePlay(Object[] _targets, int _skillID)
        {
            Fensanix.ANewGDR.AData skillData = GameDataRepository.Inst.GetSkillTableData(_skillID);
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    if (c.Agent.PlayingData == skillData)
                    {
                        continue;
                    }

                    c.Agent.GetAC().Stop();
                    c.Agent.GetAC().Play(skillData);

                    AIController ai = c.Agent.gameObject.GetComponent<AIController>();
                    if (ai != null)
                    {
                        ai.ForceActionState();
                    }
                }
            }
        }
        /// <summary>
        /// The flag is stored inverted: true clears SkipFillGauge and false sets it. It is applied
        /// to the PlayerGameObject's agent and every summoner creature.
        /// </summary>
        static void Party_SetActiveGaugeUp(bool _active)
        {
            ActionAgent.Get(References.Inst.pc.PlayerGameObject).SkipFillGauge = !_active;
            foreach (GameObject creature in References.Inst.summoner.Creatures)
            {
                ActionAgent.Get(creature).SkipFillGauge = !_active;
            }
        }
        /// <summary>
        /// Turns off the active-skill buttons and sets SkipSkill on the PlayerGameObject's agent
        /// and every creature. Nothing here reverses it; ActiveSkill_SetActive can clear SkipSkill
        /// again for GetParty members.
        /// </summary>
        static void Party_DisableSkill()
        {
            References.Inst.pc.ActiveSkillsSetAcive(false);
            ActionAgent.Get(References.Inst.pc.PlayerGameObject).SkipSkill = true;
            foreach (GameObject creature in References.Inst.summoner.Creatures)
            {
                ActionAgent.Get(creature).SkipSkill = true;
            }
        }
        /// <summary>
        /// Same as GameClear2 with nothing excluded from the kill.
        /// </summary>
        static void GameClear(Object[] _killThemAll)
        {
            GameClear2(_killThemAll, new Object[]{});
        }

        /// <summary>
        /// Changes time scale for the ending. It sets Time.timeScale to GameClearTimeScale, then
        /// schedules a reset to BaseAppLauncher.DefaultTimeScale after GameClearResetTimeScale
        /// seconds, counted by CallFuncAfterSeconds.
        /// </summary>
        public static void SetLastDir()
        {
            Time.timeScale = Define.Value.GameClearTimeScale;
            MonoBehaviourFunctions.Inst.CallFuncAfterSeconds(Define.Value.GameClearResetTimeScale, delegate(object[] _params)
            {
                Time.timeScale = BaseAppLauncher.DefaultTimeScale;
            }, null);
        }

        /// <summary>
        /// Killing runs first, before the game-end check, so spawns are cleared even when the game
        /// has already ended. The end steps run once: a later call sees GameEnd, logs a warning and
        /// returns without calling SetGameEnd, SetGameClear or SetLastDir again.
        /// </summary>
        static void GameClear2(Object[] _killThemAll, Object[] _exclusion)
        {
            KillThemAll2(_killThemAll, _exclusion);

            if (References.Inst.pc.GameEnd)
            {
                Debug.LogWarning("GameEnd == true");
                return;
            }

            References.Inst.pc.SetGameEnd();
            References.Inst.scenarioSceneSystem.SetGameClear();
            SetLastDir();
        }
        /// <summary>
        /// Hands game-over handling to GameOverProcessor.Do.
        /// </summary>
        static void GameOver()
        {
            GameOverProcessor.Do();
        }
        /// <summary>
        /// Sets DisableAreaHit on BaseAppLauncher.LastInst. Nothing in this class sets it back.
        /// </summary>
        static void DisableAreaHit()
        {
            BaseAppLauncher.LastInst.DisableAreaHit = true;
        }
        /// <summary>
        /// Returns quietly when no scenario scene system is referenced, so scenes without one can
        /// still run this event.
        /// </summary>
        static void ShowScenario(int _id)
        {
            if (References.Inst.scenarioSceneSystem == null)
            {
                return;
            }
            References.Inst.scenarioSceneSystem.Show(_id);
        }
        /// <summary>
        /// Restores BaseAppLauncher.DefaultTimeScale. SetTimeScale schedules this method as its
        /// reset callback.
        /// </summary>
        static void ResetTimeScale()
        {
            Time.timeScale = BaseAppLauncher.DefaultTimeScale;
        }
        /// <summary>
        /// With a positive _second, the scale is set and a reset is scheduled. For example, 0.5 and
        /// 2 runs at half speed until the callback restores the default after 2 seconds, as
        /// BaseFuncAfterSeconds counts them. With zero or less, the scale stays until something
        /// else changes it.
        /// </summary>
        static void SetTimeScale(float _timeScale, float _second)
        {
            Time.timeScale = _timeScale;
            if (_second > 0.0f)
            {
                MonoBehaviourFunctions.Inst.BaseFuncAfterSeconds(_second, ResetTimeScale);
            }
        }
        /// <summary>
        /// Toggles the whole in-game UI root, which is the same object that holds the menus, the
        /// boss bar and the attached UI.
        /// </summary>
        static void BattleUI_SetActive(bool _active)
        {
            References2D.Inst.refInGameUI.gameObject.SetActive(_active);
        }
        /// <summary>
        /// Gives every attacker agent aggro of _point toward every victim. The victim key passed is
        /// the game object of the victim's container, not its agent. With 2 victim containers and 3
        /// attacker agents, SetAggro runs 6 times. The attacker containers are looked up again for
        /// each victim container.
        /// </summary>
        static void AddAggroPoint(Object[] _targets, Object[] _targets2, float _point)
        {
            foreach (GameObject victim in _targets2)
            {
                ActionAgentContainer[] victimContainers = victim.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer vc in victimContainers)
                {
                    foreach (GameObject attacker in _targets)
                    {
                        ActionAgentContainer[] attackerContainers = attacker.GetComponentsInChildren<ActionAgentContainer>();
                        foreach (ActionAgentContainer ac in attackerContainers)
                        {
                            (ac.Agent as ActionAgent)._AggroSystem.SetAggro(vc.gameObject, _point);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the step on the first ParticleColorChanger found under each target. Every target
        /// must have one, since the result is used without a null check.
        /// </summary>
        static void ChangeParticleColor(Object[] _targets, int _step)
        {
            foreach (GameObject target in _targets)
            {
                ParticleColorChanger changer = target.GetComponentInChildren<ParticleColorChanger>();
                changer.SetStep(_step);
            }
        }
        /// <summary>
        /// Shakes each target GameObject itself, not its agent children, through iTween. The
        /// ShakePosition option's amount, delay, local flag, time and ease type are copied into the
        /// iTween hash keys.
        /// </summary>
        static void ShakePosition(Object[] _targets, ShakePosition _option)
        {
            foreach (GameObject target in _targets)
            {
                iTween.ShakePosition(target, iTween.Hash("amount", _option.amount, "delay", _option.delay, "islocal", _option.local, "time", _option.time, "easetype", _option.easeType));
            }
        }
        /// <summary>
        /// Stops each agent's motor before writing its position, so a running motion does not
        /// continue from the old spot. Only position is copied; rotation is left as it was.
        /// </summary>
        static void SetPos(Object[] _targets, Transform _pos)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    c.Agent.Motor.Stop();
                    c.Agent.transform.position = _pos.position;
                }
            }
        }
        /// <summary>
        /// Places party members on the targets in GetParty order, so member i goes to _targets[i].
        /// While each one moves, its AI is paused unless its AIController is already disabled, and
        /// its motor is off. When there are more members than targets, the first unmatched member
        /// gets its motor and AI restored and the loop stops. For example, 3 members and 2 targets
        /// moves members 0 and 1. SkipStartingPoint is set in every case.
        /// </summary>
        static void Party_SetPos(Object[] _targets)
        {
            int index = 0;
            foreach (ActionAgent agent in Summoner.GetParty())
            {
                bool aiDisabled = false;
                // Every party member must carry an AIController. Its enabled state is noted so
                // that AI disabled beforehand is not paused or resumed here.
                if (!agent.GetComponent<AIController>().enabled)
                {
                    aiDisabled = true;
                }

                if (!aiDisabled)
                {
                    agent.PauseAI(true);
                }

                agent.Motor.Stop();
                // The motor is deactivated before the transform is written and reactivated after,
                // so the new position and rotation are set with the motor off.
                agent.Motor.SetActive(false);

                Transform dest = null;
                if (_targets.Length > index)
                {
                    dest = (_targets[index] as GameObject).transform;
                }
                else
                {
                    agent.Motor.SetActive(true);
                    if (!aiDisabled)
                    {
                        agent.PauseAI(false);
                    }
                    break;
                }

                agent.transform.position = dest.position;
                agent.transform.rotation = dest.rotation;
                agent.Motor.SetActive(true);

                if (!aiDisabled)
                {
                    agent.PauseAI(false);
                }

                index++;
            }

            SceneEnvInfo.SkipStartingPoint = true;
        }
        /// <summary>
        /// Stops the PlayerGameObject agent's motor and copies only the position of _pos; rotation
        /// is kept.
        /// </summary>
        static void PCSetPos(Transform _pos)
        {
            ActionAgent agent = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            agent.Motor.Stop();
            agent.transform.position = _pos.position;
        }
        /// <summary>
        /// Places party members other than the PlayerGameObject on the targets. index counts only
        /// those members. Members beyond the target count all go to the last target: with 3 such
        /// members and 2 targets, they land on targets 0, 1 and 1. At least one target is required,
        /// since the fallback reads _targets[Length - 1].
        /// </summary>
        static void GuardiansSetPos(Object[] _targets)
        {
            int index = 0;
            foreach (ActionAgent agent in Summoner.GetParty())
            {
                if (agent.gameObject == References.Inst.pc.PlayerGameObject)
                {
                    continue;
                }

                // InitActionState is called before stopping the motor, so each member's action
                // state is reset as well as its movement.
                agent.InitActionState();
                agent.Motor.Stop();
                agent.Motor.SetActive(false);

                Transform dest = null;
                if (_targets.Length > index)
                {
                    dest = (_targets[index] as GameObject).transform;
                }
                else
                {
                    dest = (_targets[_targets.Length - 1] as GameObject).transform;
                }

                agent.transform.position = dest.position;
                agent.transform.rotation = dest.rotation;
                agent.Motor.SetActive(true);

                index++;
            }
        }
        /// <summary>
        /// Hands the position to NewBattleInputSystem.Go, which decides which unit moves.
        /// </summary>
        static void SelectedGuardianMove(Transform _pos)
        {
            NewBattleInputSystem.Go(_pos.position);
        }
        /// <summary>
        /// Adds or removes the AutoController on the object ftc is targeting. Each direction checks
        /// first, so repeating the same call adds no second component and destroys nothing extra. A
        /// target must be set, which CheckCondition is given to verify.
        /// </summary>
        static void SetActiveAutoController(bool _active)
        {
            Fensanix.Util.CheckCondition(References.Inst.ftc.target != null);

            if (_active)
            {
                AutoController auto = References.Inst.ftc.target.GetComponent<AutoController>();
                if (auto == null)
                {
                    References.Inst.ftc.target.gameObject.AddComponent<AutoController>();
                }
            }
            else
            {
                AutoController auto = References.Inst.ftc.target.GetComponent<AutoController>();
                if (auto != null)
                {
                    Object.Destroy(auto);
                }
            }
        }
        /// <summary>
        /// Passes straight to NewBattleInputSystem.ResetCooltime.
        /// </summary>
        static void ResetClassSkillCooltime()
        {
            NewBattleInputSystem.ResetCooltime();
        }
        /// <summary>
        /// Writes the selected stage id into the gamer data, which TutorialSystemActive reads.
        /// Gamer data must exist here, since there is no null check.
        /// </summary>
        static void SetStageID(int _stageID)
        {
            References._GamerData.selectStageID = _stageID;
        }
        /// <summary>
        /// Starts the in-game tutorial for the selected stage only when gamer data exists and that
        /// stage is not yet cleared. Otherwise it does nothing.
        /// </summary>
        static void TutorialSystemActive()
        {
            if (References._GamerData == null)
            {
                return;
            }
            if (References._GamerData.StageData.IsClearStage(References._GamerData.selectStageID))
            {
                return;
            }
            References.Inst.uiRoot.GetComponent<ReferencesUIRoot>().SetTutorialInGame(References._GamerData.selectStageID);
        }
        /// <summary>
        /// Public entry that runs the game-clear sequence without killing any spawns.
        /// </summary>
        public static void SetGameClear()
        {
            GameClear(new Object[]{});
        }
        /// <summary>
        /// Sets PriorObject to the PlayerGameObject's agent on every AIController under the
        /// attackers. Unlike Mob_AttackHero, current actions are not cancelled.
        /// </summary>
        static void SetForceTarget_Hero(Object[] _attackers)
        {
            ActionAgent hero = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            foreach (GameObject attacker in _attackers)
            {
                AIController[] controllers = attacker.GetComponentsInChildren<AIController>();
                foreach (AIController ai in controllers)
                {
                    ai.PriorObject = hero;
                }
            }
        }
        /// <summary>
        /// Uses the first agent container under the first target, and returns if there is none. It
        /// pauses the auto camera modifier when present, sets the camera distance to the far-view
        /// value and adds a TargetRotationCamera to that agent. Each call adds another such
        /// component.
        /// </summary>
        static void SetTargetRotationCamera(Object[] _target)
        {
            ActionAgentContainer container = (_target[0] as GameObject).GetComponentInChildren<ActionAgentContainer>();
            if (container == null)
            {
                return;
            }

            AutoFTCameraModifier modifier = References.Inst.ftc.GetComponent<AutoFTCameraModifier>();
            if (modifier != null)
            {
                modifier.pause = true;
            }

            References.Inst.ftc.distance = Define.Value.CameraDistFarView;
            TargetRotationCamera rotationCamera = container.Agent.gameObject.AddComponent<TargetRotationCamera>();
            rotationCamera.target = container.Agent.transform;
        }
        /// <summary>
        /// True pauses the InfoAgent timer and false resumes it. That timer also drives
        /// CoroutineSetActiveDelayed's clock.
        /// </summary>
        static void PauseTimer(bool _pause)
        {
            if (_pause)
            {
                InfoAgent.Inst.PauseTimer();
            }
            else
            {
                InfoAgent.Inst.ResumeTimer();
            }
        }
        /// <summary>
        /// Calls PauseAI with the flag on every agent under each target.
        /// </summary>
        static void PauseAI(Object[] _targets, bool _pause)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    (c.Agent as ActionAgent).PauseAI(_pause);
                }
            }
        }
        /// <summary>
        /// Passes the flag to PauseAI on every SpawnInfo under each target. What a SpawnInfo pauses
        /// is left to that class.
        /// </summary>
        static void Spawn_PauseAI(Object[] _targets, bool _pause)
        {
            foreach (GameObject target in _targets)
            {
                SpawnInfo[] spawnInfos = target.GetComponentsInChildren<SpawnInfo>();
                foreach (SpawnInfo si in spawnInfos)
                {
                    si.PauseAI(_pause);
                }
            }
        }
        /// <summary>
        /// Calls Motor.SetActive on one party member or on all of them. It uses the index rules
        /// shared by the Party_ helpers: 0 or more picks one GetParty entry, an out-of-range index
        /// does nothing, and a negative index covers everyone.
        /// </summary>
        static void Party_EnableNavMeshAgent(int _index, bool _enable)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                (party[_index] as ActionAgent).Motor.SetActive(_enable);
                return;
            }

            foreach (ActionAgent agent in party)
            {
                agent.Motor.SetActive(_enable);
            }
        }
        /// <summary>
        /// Sets collider.enabled on one member or all of them, with the same index rules. Every
        /// member touched must have a collider.
        /// </summary>
        static void Party_EnableCollider(int _index, bool _enabled)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                (party[_index] as ActionAgent).collider.enabled = _enabled;
                return;
            }

            foreach (ActionAgent agent in party)
            {
                agent.collider.enabled = _enabled;
            }
        }
        /// <summary>
        /// Plays the named animation through each member's animation component, with the same index
        /// rules.
        /// </summary>
        static void Party_PlayAnimation(string _anim, int _index)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                (party[_index] as ActionAgent).animation.Play(_anim);
                return;
            }

            foreach (ActionAgent agent in party)
            {
                agent.animation.Play(_anim);
            }
        }
        static void HideSubBattleUI()
        {
            References2D.HideSubBattleUI();
        }
        /// <summary>
        /// Sets OverPowered on one member or all of them, with the same index rules. It is only
        /// ever set to true here.
        /// </summary>
        static void Party_SetOverPowered(int _index)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                (party[_index] as ActionAgent).OverPowered = true;
                return;
            }

            foreach (ActionAgent agent in party)
            {
                agent.OverPowered = true;
            }
        }
        /// <summary>
        /// Pauses or resumes AI on one member or all of them, with the same index rules.
        /// </summary>
        static void Party_PauseAI(int _index, bool _pause)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                (party[_index] as ActionAgent).PauseAI(_pause);
                return;
            }

            foreach (ActionAgent agent in party)
            {
                agent.PauseAI(_pause);
            }
        }
        /// <summary>
        /// Writes forceDistance on the AutoFTCameraModifier attached to ftc. That modifier must
        /// exist, since the result is used without a null check.
        /// </summary>
        static void FTC_AutoSetDistance(float _dist)
        {
            AutoFTCameraModifier modifier = References.Inst.ftc.GetComponent<AutoFTCameraModifier>();
            modifier.forceDistance = _dist;
        }
        /// <summary>
        /// Copies the first target's position and rotation onto ftc's transform.
        /// </summary>
        static void FTC_SetTransform(Object[] _pivot)
        {
            Transform pivot = (_pivot[0] as GameObject).transform;
            References.Inst.ftc.transform.position = pivot.position;
            References.Inst.ftc.transform.rotation = pivot.rotation;
        }
        /// <summary>
        /// Updates level text in the in-game character info slots rather than on the party agents.
        /// A non-negative index addresses one slot directly, with no range check. A negative index
        /// writes slots 0 to 4.
        /// </summary>
        static void Party_SetLevel(int _index, int _level)
        {
            if (_index >= 0)
            {
                CharacterInfo.SetLevel(_level, References2D.Inst.refInGameUI.characterInfos[_index].level);
                return;
            }

            for (int i = 0; i < 5; i++)
            {
                CharacterInfo.SetLevel(_level, References2D.Inst.refInGameUI.characterInfos[i].level);
            }
        }
        /// <summary>
        /// With one target, it requires at least one agent under it and shows the scenario focused
        /// on the first agent's object, passing all containers. With no targets, it shows the
        /// scenario with no focus object and no containers.
        /// </summary>
        static void ShowInGameDesc(Object[] _targets, int _id)
        {
            if (_targets.Length > 0)
            {
                Fensanix.Util.CheckCondition(_targets.Length == 1);
                ActionAgentContainer[] containers = (_targets[0] as GameObject).GetComponentsInChildren<ActionAgentContainer>();
                Fensanix.Util.CheckCondition(containers.Length > 0);
                ActionAgent agent = containers[0].Agent as ActionAgent;
                References.Inst.scenarioSceneSystem.Show(_id, agent.gameObject, containers);
            }
            else
            {
                References.Inst.scenarioSceneSystem.Show(_id, null, null);
            }
        }
        /// <summary>
        /// Same as SetDoppelganger2 with an HP rate of 0.
        /// </summary>
        static void SetDoppelganger(Object[] _targets, int _num)
        {
            SetDoppelganger2(_targets, _num, 0.0f);
        }
        /// <summary>
        /// Calls ActionAgentHelper.SetDoppelganger for every agent under each target with the clone
        /// count and HP rate.
        /// </summary>
        static void SetDoppelganger2(Object[] _targets, int _num, float _hpRate)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgentHelper.SetDoppelganger(c.Agent as ActionAgent, _num, _hpRate);
                }
            }
        }
        /// <summary>
        /// Passes the first effect object, or null when the array is empty, together with the
        /// effect id to the global doppelganger setting.
        /// </summary>
        static void SetGlobalDoppelgangerEffect(Object[] _effects, int _effectID)
        {
            ActionAgentHelper.SetGlobalDoppelgangerEffect(_effectID, _effects.Length > 0 ? _effects[0] as GameObject : null);
        }
        /// <summary>
        /// Calls ActionAgentHelper.SetStrand with the interval, repeat count and table id for every
        /// agent under each target.
        /// </summary>
        static void SetStrand(Object[] _targets, float _interval, int _num, int _tableID)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgentHelper.SetStrand(c.Agent as ActionAgent, _interval, _num, _tableID);
                }
            }
        }
        /// <summary>
        /// Sets SkipSkill to the inverse of the flag on every GetParty member. True re-enables
        /// skills that Party_DisableSkill turned off for those members.
        /// </summary>
        static void ActiveSkill_SetActive(bool _active)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            foreach (ActionAgent agent in party)
            {
                agent.SkipSkill = !_active;
            }
        }
        /// <summary>
        /// Makes the party guard the first agent under the first target, and returns if there is
        /// none. party[0] must carry a HeroAIController and every later member a SummonController.
        /// Each gets the guard target and a sight range of 5. Any AutoController on ftc's target is
        /// then destroyed so it stops driving that unit.
        /// </summary>
        static void Party_SetGuard(Object[] _params)
        {
            ActionAgentContainer container = (_params[0] as GameObject).GetComponentInChildren<ActionAgentContainer>();
            if (container == null)
            {
                return;
            }

            System.Collections.ArrayList party = Summoner.GetParty();
            HeroAIController heroAI = (party[0] as ActionAgent).gameObject.GetComponent<HeroAIController>();
            heroAI.guardTarget = container.Agent.gameObject;
            heroAI.SightRange = 5.0f;

            for (int i = 1; i < party.Count; i++)
            {
                SummonController summonAI = (party[i] as ActionAgent).gameObject.GetComponent<SummonController>();
                summonAI.guardTarget = container.Agent.gameObject;
                summonAI.SightRange = 5.0f;
            }

            AutoController auto = References.Inst.ftc.target.GetComponent<AutoController>();
            if (auto != null)
            {
                Object.Destroy(auto);
            }
        }
        /// <summary>
        /// Cancels each mob's current action before setting its PriorObject to the
        /// PlayerGameObject's agent, so the new target takes over at once. Every mob must carry an
        /// AIController.
        /// </summary>
        static void Mob_AttackHero(Object[] _targets)
        {
            ActionAgent hero = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgent mob = c.Agent as ActionAgent;
                    mob.CancelAction();
                    mob.GetComponent<AIController>().PriorObject = hero;
                }
            }
        }
        /// <summary>
        /// _select counts from 1 into Summoner.GetGuardians(). With two guardians, 2 picks
        /// guardians[1], while 0 or 3 falls back to the agent reached through References.Inst.pc.
        /// Each mob then cancels its action and targets the victim. A random guardian is used only
        /// if that fallback agent is null.
        /// </summary>
        static void Mob_AttackGuardian(Object[] _targets, int _select)
        {
            ActionAgent victim = null;
            System.Collections.ArrayList guardians = Summoner.GetGuardians();
            if (_select > 0 && _select <= guardians.Count)
            {
                victim = guardians[_select - 1] as ActionAgent;
            }
            else
            {
                victim = References.Inst.pc.Agent;
            }

            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgent mob = c.Agent as ActionAgent;
                    mob.CancelAction();
                    mob.GetComponent<AIController>().PriorObject = victim ?? guardians[Random.Range(0, guardians.Count)] as ActionAgent;
                }
            }
        }
        /// <summary>
        /// Removes the entry at _ignore from the list GetParty returns, then gives every mob a
        /// random member of what remains. For example, three members with _ignore 0 leaves two
        /// choices, picked separately for each mob. An index past the end removes nothing, a
        /// negative one would fail in party[_ignore], and an empty list ends the call.
        /// </summary>
        static void Mob_AttackParty(Object[] _targets, int _ignore)
        {
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_ignore < party.Count)
            {
                party.Remove(party[_ignore]);
            }

            if (party.Count == 0)
            {
                return;
            }

            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgent mob = c.Agent as ActionAgent;
                    mob.CancelAction();
                    mob.GetComponent<AIController>().PriorObject = party[Random.Range(0, party.Count)] as ActionAgent;
                }
            }
        }
        /// <summary>
        /// Makes party members target the first agent under the first target. It returns when there
        /// is no agent or the agent is not targetable. Index rules match the other Party_ helpers.
        /// Every member addressed must carry an AIController.
        /// </summary>
        static void Party_AttackMob(Object[] _targets, int _index)
        {
            ActionAgentContainer container = (_targets[0] as GameObject).GetComponentInChildren<ActionAgentContainer>();
            if (container == null || !(container.Agent as ActionAgent).IsTargetable())
            {
                return;
            }

            ActionAgent mob = container.Agent as ActionAgent;
            System.Collections.ArrayList party = Summoner.GetParty();
            if (_index >= 0)
            {
                if (_index >= party.Count)
                {
                    return;
                }
                (party[_index] as ActionAgent).GetComponent<AIController>().PriorObject = mob;
                return;
            }

            foreach (ActionAgent agent in party)
            {
                agent.GetComponent<AIController>().PriorObject = mob;
            }
        }
        /// <summary>
        /// Registers each target object with GameLevelDataCollector.AddCustomData.
        /// </summary>
        static void GLDC_AddCustomLevelNodes(Object[] _targets)
        {
            foreach (GameObject target in _targets)
            {
                GameLevelDataCollector.AddCustomData(target);
            }
        }
        /// <summary>
        /// The caster is the first agent under the first _caster object, and it must have an
        /// AIController. Without a target it faces NewBattleInputSystem.Selected and fires
        /// ForceUltimateSkill. With one it faces the first target's agent and uses
        /// SetTargetBasedUltimateSkill. Facing is the normalised offset, including height: from
        /// (0,0,0) to (3,0,4) gives forward (0.6,0,0.8).
        /// </summary>
        static void SetUltimateSkill(Object[] _caster, Object[] _target)
        {
            ActionAgentContainer container = (_caster[0] as GameObject).GetComponentInChildren<ActionAgentContainer>();
            AIController ai = container.Agent.GetComponent<AIController>();

            if (_target == null || _target.Length == 0)
            {
                ai.PriorObject = NewBattleInputSystem.Selected;
                ai.transform.forward = (ai.PriorObject.transform.position - ai.transform.position).normalized;
                ai.ForceUltimateSkill();
                return;
            }

            ai.PriorObject = ActionAgent.Get((_target[0] as GameObject).GetComponentInChildren<ActionAgentContainer>().gameObject);
            ai.transform.forward = (ai.PriorObject.transform.position - ai.transform.position).normalized;
            ai.SetTargetBasedUltimateSkill();
        }
        /// <summary>
        /// Starting or ending the cinematic UI always flips battle input the opposite way. Start
        /// hides the input and end shows it again.
        /// </summary>
        static void SetCinematics(bool _end)
        {
            if (_end)
            {
                References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
                NewBattleInputSystem.Show(true);
            }
            else
            {
                References2D.Inst.refInGameUI.cinematicUI.StartCinematic();
                NewBattleInputSystem.Show(false);
            }
        }
        /// <summary>
        /// Puts an exclamation mark on every GetParty member. The marks are set between
        /// StartTimeBombGenerator, which receives the destroy time, and EndTimeBombGenerator, so
        /// all of them are created within that pair of calls.
        /// </summary>
        static void Party_SetExclamation(float _destroyTime)
        {
            AbilityFX.StartTimeBombGenerator(_destroyTime);
            foreach (ActionAgent agent in Summoner.GetParty())
            {
                AbilityFX.Inst.exclamation.Set(agent.gameObject);
            }
            AbilityFX.EndTimeBombGenerator();
        }
        /// <summary>
        /// Same bracketing as Party_SetExclamation, but for every agent under each target.
        /// </summary>
        static void SetExclamation(Object[] _targets, float _destroyTime)
        {
            AbilityFX.StartTimeBombGenerator(_destroyTime);
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    AbilityFX.Inst.exclamation.Set(c.Agent.gameObject);
                }
            }
            AbilityFX.EndTimeBombGenerator();
        }
        /// <summary>
        /// Handler for the camera path's finish event. It hides and destroys the camera-path
        /// object, then reactivates each stored target and clears the list so PC_SetCamDir can run
        /// again. Targets are turned on only after the path has ended.
        /// </summary>
        static void OnFinishedCamDir()
        {
            CamDir.SetActive(false);
            Object.Destroy(CamDir);
            CamDir = null;

            if (CamDirTargets == null)
            {
                return;
            }

            // Every stored target is cast to GameObject by the loop, so PC_SetCamDir's targets
            // must all be GameObjects.
            foreach (GameObject target in CamDirTargets)
            {
                target.SetActive(true);
            }
            CamDirTargets = null;
        }
        /// <summary>
        /// Starts a camera-path sequence at the PlayerGameObject's position. The resource at _path
        /// must contain a CameraPathAnimator. CheckCondition is given the requirement that no other
        /// sequence is pending, since CamDir and CamDirTargets hold a single sequence. The targets
        /// are kept for OnFinishedCamDir to activate.
        /// </summary>
        static void PC_SetCamDir(Object[] _targets, string _path)
        {
            Fensanix.Util.CheckCondition(CamDirTargets == null);
            CamDirTargets = _targets;

            CamDir = Fensanix.Util.InstantiateResource(_path);
            CamDir.transform.position = References.Inst.pc.PlayerGameObject.transform.position;

            CameraPathAnimator animator = CamDir.GetComponentInChildren<CameraPathAnimator>();
            animator.AnimationFinishedEvent += OnFinishedCamDir;
        }
        /// <summary>
        /// Forwards the scene name to the scene manager's LoadLevel.
        /// </summary>
        static void LoadLevel(string _sceneName)
        {
            References.Inst.sceneMgr.LoadLevel(_sceneName);
        }
        /// <summary>
        /// Sets the start message text and then activates its object, so the text is already in
        /// place when it appears.
        /// </summary>
        static void SetStartMsg(string _msg)
        {
            References2D.Inst.startMsg.text = _msg;
            References2D.Inst.startMsg.gameObject.SetActive(true);
        }
        /// <summary>
        /// Resets each agent's HP to a share of its maximum and refreshes its HP bar: with HPMax
        /// 1000 and _rate 0.3, InitHP receives 300. Every agent must have an HP bar, since the
        /// result of HPBar.Get is used directly.
        /// </summary>
        static void InitHP(Object[] _targets, float _rate)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgent agent = c.Agent as ActionAgent;
                    Stat stat = agent._Stat as Stat;
                    stat.InitHP(stat.HPMax * _rate);
                    HPBar.Get(agent.gameObject).UpdateHP();
                }
            }
        }
        /// <summary>
        /// Hands the rate to Stat.SetHPRate for each agent. Unlike InitHP, it does not refresh the
        /// HP bar here.
        /// </summary>
        static void SetHPRate(Object[] _targets, float _rate)
        {
            foreach (GameObject target in _targets)
            {
                ActionAgentContainer[] containers = target.GetComponentsInChildren<ActionAgentContainer>();
                foreach (ActionAgentContainer c in containers)
                {
                    ActionAgent agent = c.Agent as ActionAgent;
                    Stat stat = agent._Stat as Stat;
                    stat.SetHPRate(_rate);
                }
            }
        }
        /// <summary>
        /// Forwards the stage value to NewBattleInputSystem.StartBattleTutorial.
        /// </summary>
        static void StartBattleTutorial(int _stage)
        {
            NewBattleInputSystem.StartBattleTutorial(_stage);
        }
        /// <summary>
        /// Reads the skill id under the key built from skill_id, ArraySep and _index in the table
        /// data of the agent reached through References.Inst.pc. If no skill row is found it
        /// returns; otherwise it adds a cooling instance for that skill.
        /// </summary>
        static void PC_StartSkillCooling(int _index)
        {
            Fensanix.ANewGDR.AData skillData = GameDataRepository.Inst.GetSkillTableData(References.Inst.pc.Agent.TableData.GetValueInt(CharacterTableKey.skill_id + Define.String.ArraySep + _index));
            if (skillData == null)
            {
                return;
            }
            (References.Inst.pc.Agent.GetAC() as ActionController).AddCoolingInstance(skillData);
        }
        /// <summary>
        /// Overwrites the global GaugeEventMax, which PC_FullGauge and Guardians_FullGauge then
        /// use, until RestoreMaxMana or another SetMaxMana.
        /// </summary>
        static void SetMaxMana(float _max)
        {
            Define.Value.GaugeEventMax = _max;
        }
        /// <summary>
        /// Puts GaugeEventMax back to DefaultGaugeEventMax.
        /// </summary>
        static void RestoreMaxMana()
        {
            Define.Value.GaugeEventMax = Define.Value.DefaultGaugeEventMax;
        }
        /// <summary>
        /// Returns the inspector help for a function name. The texts describe which slot (Targets,
        /// Value, Check, Text, Pivot) each function reads. The index notes, where -1 means everyone
        /// and 0 the first member, match the Party_ helpers' branches.
        /// </summary>
        public static AdvancedInspector.HelpAttribute GetHelp(string _funcname)
        {
            switch (_funcname)
            {
                case "Party_EnableNavMeshAgent":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value1: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nCheck: 활성화 여부");
                case "Party_EnableCollider":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value1: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nCheck: 활성화 여부");
                case "SetActiveDelayed":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상(상위 지정 불가)\nCheck: 활성화 여부\nValue: 지연시간");
                case "KillThemAll":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상(SpawnInfo)");
                case "KillThemAll2":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상(SpawnInfo)\nTargets 2: 제외대상(SpawnInfo)");
                case "DetachHPBar":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nCheck: 보스 화면 UI 설정 여부");
                case "AttachName":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nText: 설정할 이름\nColor: 폰트색상");
                case "AttachTimer":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 시간\nColor: 폰트색상");
                case "AttachTimer2":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 시간\nColor: 폰트색상\nTargets2: 활성화할 대상들");
                case "ShowRealAmount":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 보여주기 여부");
                case "ShowBattleMenu":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 보여주기 여부");
                case "SetAutoUltimateSkill":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 자동 궁극기 여부");
                case "ShowAttachedUI":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: UI 보여주기 여부");
                case "Party_SetActiveAI":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: AI 활성화 여부");
                case "ActiveSkill_SetActive":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 아군의 액티브 스킬 사용여부.");
                case "SetBossCamDirection":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nText: 보스 이름(연출, 캐릭터 머리위 모두 사용)\nPivot: 사용자정의 카메라 피봇(부가)\nSecond Targets:AI를 일시정지 할 잡몹들");
                case "AddEventOnChangeHP":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nFunc Data: HP 변화량에 따른 이벤트 설정값");
                case "Party_SetInvincibleHP":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: Party의 hp 비율(0~1.0, 1.0=100%)\n음수로 주는 경우 hp 줄지 않음.");
                case "PC_SetInvincibleHP":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: PC의 hp 비율(0~1.0, 1.0=100%)\n음수로 주는 경우 hp 줄지 않음.");
                case "SetInvincibleHP":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: hp 비율(0~1.0, 1.0=100%)\n음수로 주는 경우 hp 줄지 않음.");
                case "InitHP":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: MAX HP 대비 비율(0~1.0, 1.0=100%)\n음수로 주지 말 것.");
                case "SetHPRate":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: MAX HP 대비 비율(0~1.0, 1.0=100%)\n음수로 주지 말 것.");
                case "Party_ReleaseInvincible":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nCheck: Pause 여부)");
                case "Party_SetEffect":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: Effect ID");
                case "PC_SetEffect":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: Effect ID");
                case "SetMaxMana":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 변경할 최대 궁극기 게이지 값.");
                case "PC_FillGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 채울 궁극기 게이지 값.");
                case "FillDevilGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: PC의 데빌트리거 게이지 추가량");
                case "FixDevilGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC의 데빌트리거 게이지량 고정하는 기능");
                case "ResetDevilGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC의 데빌트리거를 종료하는 기능");
                case "SetSkill":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 스킬 테이블 ID");
                case "SetEffect":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 이펙트 테이블 ID");
                case "ReleaseEffect":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 이펙트 테이블 ID");
                case "Party_ReleaseEffect":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue1: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nValue2: 이펙트 테이블 ID");
                case "Ally_Move":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 이동할 위치(1개만 지정)\nValue: PC기준 아군 반경체크");
                case "Party_SetStageFactor":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 파티에 적용할 Stage Factor");
                case "Party_SetStageFactorCheckClass":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 파티에 적용할 Stage Factor(요일별 class 체크)");
                case "ReleaseInvincible":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상");
                case "AddToMortuary":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상");
                case "SetForceTarget_Hero":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 공격자들");
                case "Guardians_FillGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: PC를 제외한 가디언에게 부여할 궁극기 게이지");
                case "PC_SetDeath":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC를 강제로 죽인다.");
                case "Guardians_InstantlyFatal":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC를 제외한 가디언을 모두 떨어트려 죽인다.");
                case "Guardians_FullGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC를 제외한 가디언의 궁극기 게이지를 Full로 채운다.");
                case "PC_FullGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC의 궁극기 게이지를 Full로 채운다.");
                case "Party_FillGauge":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: PC를 파함한 파티에게 부여할 궁극기 게이지");
                case "PC_SetActiveSkillBtn":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: PC를 포함한 파티에게 부여할 궁극기 게이지");
                case "PauseAnimation":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: Pause 여부.");
                case "SetCurAnimForever":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상");
                case "ForcePlay":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 실행할 스킬 테이블 아이디");
                case "Party_SetActiveGaugeUp":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 궁극기 게이지 활성화 여부");
                case "Party_DisableSkill":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "PC를 포함한 파티의 스킬을 못쓰게 한다.");
                case "GameClear":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: Kill them all 대상");
                case "GameClear2":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: Kill them all 대상\nTargets 2: 제외");
                case "GameOver":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "게임오버!!! OTL");
                case "DisableAreaHit":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "광역공격이 안되게 함!");
                case "ShowScenario":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 시나리오 테이블 아이디");
                case "ResetTimeScale":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "TimeScale을 기본으로 돌린다.");
                case "SetTimeScale":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value1: 스케일값\nValue2: 원상복귀시간");
                case "BattleUI_SetActive":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: UI를 켜거나 끕니다.");
                case "AddAggroPoint":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 공격자\nTargets 2: 피격자\nValue: 어그로 포인트");
                case "ChangeParticleColor":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 파티클\nvalue: color step");
                case "ShakePosition":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상(상위 지정 불가)\nOption: 세부 설정");
                case "SetPos":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nPivot: 이동할 위치");
                case "Party_SetPos":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Pivot: 이동할 위치");
                case "PCSetPos":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Pivot: 이동할 위치");
                case "GuardiansSetPos":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 가디언 인덱스에 맞춰서 이동할 곳을 다수로 설정가능.");
                case "SelectedGuardianMove":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Pivot: 이동할 위치.");
                case "TutorialSystemActive":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "튜토리얼 시스템 활성화");
                case "ShowInGameDesc":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "처음 나오는 게임 장치 설명 \nTargets: 카메라 이동\nValue: 시나리오 ID");
                case "SetDoppelganger":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "분신술 설정\nTargets: 분신대상들\nValue: 몇마리나 복제할지?");
                case "SetDoppelganger2":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "분신술 설정\nTargets: 분신대상들\nValue: 몇마리나 복제할지?\nValue2:HP Rate(0.2=20%)");
                case "SetGlobalDoppelgangerEffect":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "도플갱어 죽이면 나오는 효과 설정. (아군만 적용가능)\nTargets: 이펙트 프리팹(하나만 설정가능)\nValue: 이펙트 아이디");
                case "SetStrand":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "발묶기 설정\nTargets: 이모스의 문들..\nValue1: 생성 간격(1.0f = 1초)\nValue2: 반복 횟수.\nValue3: 트랩 테이블 아이디.");
                case "SetActiveAutoController":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 활성화여부");
                case "ResetClassSkillCooltime":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "클래스 스킬 쿨타임을 리셋한다.");
                case "SetTargetRotationCamera":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상 하나만 지정해야 함.");
                case "PauseTimer":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: Pause 여부");
                case "FTC_AutoSetDistance":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 거리");
                case "Party_SetGuard":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상 하나만 지정해야 함.");
                case "Mob_AttackHero":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 영웅을 공격할 몹들.");
                case "Mob_AttackGuardian":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 가디언을 공격할 몹들.\nValue: 공격 대상 인덱스.(0: 지정안함)");
                case "Mob_AttackParty":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 파티를 공격할 몹들.\nValue: 공격 대상에서 제외되는 인덱스(0:영웅, 1~:가디언)");
                case "PauseAI":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상들\nCheck: Pause 설정 여부");
                case "Spawn_PauseAI":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상들\nCheck: Pause 설정 여부");
                case "Party_PlayAnimation":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Text: 애니메이션 이름\nValue: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언))");
                case "Party_SetOverPowered":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언))");
                case "Party_PauseAI":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nCheck: Pause 여부)");
                case "Party_AttackMob":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상 몹(하나만 지정)\nValue: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nCheck: Pause 여부)");
                case "GLDC_AddCustomLevelNodes":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상들");
                case "FTC_SetTransform":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 변환할 Transform(하나만 지정가능)");
                case "PC_SetCamDir":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 카메라연출 종료 후 SetActive 할 대상들\nText: 카메라연출 프리팹");
                case "SetUltimateSkill":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 궁극기 쓰는 한놈\nTargets 2: 맞을 한놈(null이면 제자리에서 궁극기 바로 사용)");
                case "RestoreMaxMana":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "궁극기 게이지 최대값을 원래 상태로 되돌린다.");
                case "HideSubBattleUI":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "부가 전투 UI를 감춘다.");
                case "SetCinematics":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Check: 종료 여부");
                case "SetExclamation":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Targets: 대상\nValue: 느낌표가 사라지는 시간");
                case "Party_SetExclamation":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "nValue: 느낌표가 사라지는 시간");
                case "LoadLevel":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Text: Scene 이름");
                case "SetStartMsg":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Text: Message");
                case "SetStageID":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: Stage ID");
                case "StartBattleTutorial":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: Stage ID");
                case "PC_StartSkillCooling":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value: Skill Index");
                case "Party_SetLevel":
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, "Value1: 인덱스(-1: 전원, 0: 영웅, 1~: 가디언)\nValue2: 레벨");
                default:
                    // Names not listed here fall back to MethodCollection's argument info, so
                    // functions served by MethodCollection still get help. An empty string means
                    // there is nothing to show, and null is returned.
                    string argsInfo = MethodCollection.GetArgsInfo(_funcname);
                    if (argsInfo == string.Empty)
                    {
                        return null;
                    }
                    return new AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.Info, argsInfo);
            }
        }
    }
}
