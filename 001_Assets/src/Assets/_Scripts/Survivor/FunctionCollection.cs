/*
 * Scene-scripting commands live here as private handlers on a MonoBehaviour that runs its
 * inherited Init in Awake. Most handlers take a FunctionCollection.Param. Its param1 holds objects
 * that are read as GameObjects, and its param2 string is parsed into floats, ints or flags, where
 * a flag is true when the integer is above zero. Some handlers act directly through iTween, the
 * References and References2D singletons, or components found on the given objects. The others
 * forward to Extension.NCustomFunctions.Inst.Call or TorvariaFunctions.Call, passing the handler's
 * own name as the call name.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using Fensanix;
using Fensanix.Action;
using FunctionCollection = Fensanix.FunctionCollection;

namespace Torvaria
{
    public class CustomFunctions : Fensanix.FunctionCollection.MBaseCustomFuncs
    {
        void Awake()
        {
            Init();
        }

        /// <summary>
        /// Shared by the three Shake handlers. The spec string must split on the inherited sep into
        /// exactly six fields, read in order as the x, y and z shake amounts, then delay, time and
        /// the iTween ease type name. Only the ease type is trimmed at the front, because a
        /// separator followed by a space would leave a leading blank in the name; Convert.ToSingle
        /// already accepts surrounding whitespace on the numbers.
        /// </summary>
        void OnShake(GameObject _target, string _param)
        {
            var split = _param.Split(sep);
            Util.CheckCondition(split.Length == 6);
            iTween.ShakePosition(_target, iTween.Hash(
                "x", Convert.ToSingle(split[0]),
                "y", Convert.ToSingle(split[1]),
                "z", Convert.ToSingle(split[2]),
                "delay", Convert.ToSingle(split[3]),
                "time", Convert.ToSingle(split[4]),
                "easetype", split[5].TrimStart()));
        }

        /// <summary>
        /// Shakes the single GameObject in param1, passing param2 through unchanged as the
        /// six-field shake spec.
        /// </summary>
        void Shake(FunctionCollection.Param _p)
        {
            Util.CheckCondition(_p.param1.Length == 1);
            OnShake(_p.param1[0] as GameObject, _p.param2);
        }

        //! Shake the MainCamera.
        void ShakeMainCamera(FunctionCollection.Param _p)
        {
            // No objects are taken here. If no camera is tagged MainCamera, Camera.main is null
            // and reading its gameObject throws.
            Util.CheckCondition(_p.param1.Length == 0);
            OnShake(Camera.main.gameObject, _p.param2);
        }

        void ShakeFTC(FunctionCollection.Param _p)
        {
            // Uses the same spec as Shake but targets the object of References.Inst.ftc, so param1
            // must be empty.
            Util.CheckCondition(_p.param1.Length == 0);
            OnShake(References.Inst.ftc.gameObject, _p.param2);
        }

        void FTC_NewTarget(FunctionCollection.Param _p)
        {
            // param1 must hold exactly two objects in order: the new target first, then the pivot.
            // Their transforms replace the ftc's current ones.
            Util.CheckCondition(_p.param1.Length == 2);
            var objTarget = _p.param1[0] as GameObject;
            var objPivot = _p.param1[1] as GameObject;
            References.Inst.ftc.target = objTarget.transform;
            References.Inst.ftc.pivot = objPivot.transform;
        }

        /// <summary>
        /// Moves and rotates Camera.main onto the transform of the one object in param1. Both
        /// tweens run over param2 seconds, so they finish together; for example, "1.5" lands the
        /// camera on the marker's position and orientation after 1.5 s.
        /// </summary>
        void MainCamera_MoveRotateTo(FunctionCollection.Param _p)
        {
            Util.CheckCondition(_p.param1.Length == 1);
            var t = (_p.param1[0] as GameObject).transform;
            var time = Convert.ToSingle(_p.param2);
            iTween.MoveTo(Camera.main.gameObject, t.position, time);
            iTween.RotateTo(Camera.main.gameObject, t.rotation.eulerAngles, time);
        }

        /// <summary>
        /// Same as MainCamera_MoveRotateTo, but drives the ftc object.
        /// </summary>
        void FTC_MoveRotateTo(FunctionCollection.Param _p)
        {
            Util.CheckCondition(_p.param1.Length == 1);
            var t = (_p.param1[0] as GameObject).transform;
            var time = Convert.ToSingle(_p.param2);
            iTween.MoveTo(References.Inst.ftc.gameObject, t.position, time);
            iTween.RotateTo(References.Inst.ftc.gameObject, t.rotation.eulerAngles, time);
        }

        /// <summary>
        /// A general form of the two handlers above: param1[0] is the object to tween and param1[1]
        /// is the marker whose position and Euler rotation it takes on over param2 seconds, so
        /// param1 needs at least two objects.
        /// </summary>
        void iTween_MoveRotateTo(FunctionCollection.Param _p)
        {
            var obj = _p.param1[0] as GameObject;
            var t = (_p.param1[1] as GameObject).transform;
            var time = Convert.ToSingle(_p.param2);
            iTween.MoveTo(obj, t.position, time);
            iTween.RotateTo(obj, t.rotation.eulerAngles, time);
        }

        /// <summary>
        /// param2 packs the time first, then the destination: "2,0,5,10" moves param1[0] to world
        /// point (0, 5, 10) over 2 seconds. Because fields are split on commas, no number in it may
        /// contain a comma.
        /// </summary>
        void iTween_MoveTo(FunctionCollection.Param _p)
        {
            var obj = _p.param1[0] as GameObject;
            var split = _p.param2.Split(',');
            var time = Convert.ToSingle(split[0]);
            var vec = new Vector3(
                Convert.ToSingle(split[1]),
                Convert.ToSingle(split[2]),
                Convert.ToSingle(split[3]));
            iTween.MoveTo(obj, vec, time);
        }

        void iTween_RotateTo(FunctionCollection.Param _p)
        {
            // The form depends on the object count. With two objects, param1[0] turns to
            // param1[1]'s Euler angles over param2 seconds. With one object, param2 is
            // "time,x,y,z" in Euler angles; for example, "1,0,90,0" turns the object to 90 degrees
            // about Y in 1 second.
            if (_p.param1.Length > 1) {
                Util.CheckCondition(_p.param1.Length == 2);
                iTween.RotateTo(_p.param1[0] as GameObject,
                                (_p.param1[1] as GameObject).transform.eulerAngles,
                                Convert.ToSingle(_p.param2));
            }
            else {
                var obj = _p.param1[0] as GameObject;
                var split = _p.param2.Split(',');
                Util.CheckCondition(split.Length == 4);
                var time = Convert.ToSingle(split[0]);
                var vec = new Vector3(
                    Convert.ToSingle(split[1]),
                    Convert.ToSingle(split[2]),
                    Convert.ToSingle(split[3]));
                iTween.RotateTo(obj, vec, time);
            }
        }

        /// <summary>
        /// Stops the iTween tweens on each listed object only; tweens running on its children keep
        /// going.
        /// </summary>
        void iTween_Stop(FunctionCollection.Param _p)
        {
            foreach (GameObject g in _p.param1)
            {
                iTween.Stop(g);
            }
        }

        /// <summary>
        /// Passing true also stops the tweens on every descendant of each listed object.
        /// </summary>
        void iTween_StopInChildren(FunctionCollection.Param _p)
        {
            foreach (GameObject g in _p.param1)
            {
                iTween.Stop(g, true);
            }
        }

        void MamanController_Enable(FunctionCollection.Param _p)
        {
            Util.CheckCondition(false);
            (_p.param1[0] as GameObject).GetComponent<MamanController>().enabled = true;
        }

        void PlayerController_FillDevilGauge(FunctionCollection.Param _p)
        {
            // param2 is a float amount passed to FillGauge on References.Inst.pc._DevilTrigger.
            var val = Convert.ToSingle(_p.param2);
            References.Inst.pc._DevilTrigger.FillGauge(val);
        }

        void PlayerController_FixDevilGauge(FunctionCollection.Param _p)
        {
            // Sets StopCountDown on the same trigger, and nothing in this class clears it again;
            // the Param is ignored.
            References.Inst.pc._DevilTrigger.StopCountDown = true;
        }

        void PlayerController_ResetDevilGauge(FunctionCollection.Param _p)
        {
            // Calls ForceEndDevil on the same trigger; the Param is ignored.
            References.Inst.pc._DevilTrigger.ForceEndDevil();
        }

        void PlayerController_Move(FunctionCollection.Param _p)
        {
            Util.CheckCondition(_p.param1.Length == 1);
            // Asks the ActionAgent on PlayerGameObject to Go to the position of the one object in
            // param1, whereas PlayerController_SetTransform writes the transform directly.
            AActionAgent paa = ActionAgent.Get(References.Inst.pc.PlayerGameObject);
            paa.Go((_p.param1[0] as GameObject).transform.position);
        }

        void PlayerController_SetTransform(FunctionCollection.Param _p)
        {
            Util.CheckCondition(_p.param1.Length == 1);
            // Copies the marker's position and rotation straight onto PlayerGameObject's
            // transform, with no tween.
            var trans = (_p.param1[0] as GameObject).transform;
            References.Inst.pc.PlayerGameObject.transform.position = trans.position;
            References.Inst.pc.PlayerGameObject.transform.rotation = trans.rotation;
        }

        void PlayerController_EnableNavMeshAgent(FunctionCollection.Param _p)
        {
            // A param2 above zero enables the NavMeshAgent on PlayerGameObject; zero or below
            // disables it.
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            References.Inst.pc.PlayerGameObject.GetComponent<UnityEngine.NavMeshAgent>().enabled = param;
        }

        void PlayerController_iTweenStop(FunctionCollection.Param _p)
        {
            iTween.Stop(References.Inst.pc.PlayerGameObject);
        }

        void ScenarioScene_Show(FunctionCollection.Param _p)
        {
            // param2 is parsed as an integer and handed to scenarioSceneSystem.Show.
            References.Inst.scenarioSceneSystem.Show(Convert.ToInt32(_p.param2));
        }


        void ScenarioScene_SetGameClear(FunctionCollection.Param _p)
        {
            // Forwards with null arguments, so no data from the Param is passed on.
            Extension.NCustomFunctions.Inst.Call("ScenarioScene_SetGameClear", null);
        }

        void SetGameClear(FunctionCollection.Param _p)
        {
            // param1 is wrapped in a one-element object array, so the call carries the whole
            // object list as its single argument.
            Extension.NCustomFunctions.Inst.Call("SetGameClear", new object[] { _p.param1 });
        }

        void ActionAgent_Disappear(FunctionCollection.Param _p)
        {	// Just move out all ActionAgents from NavMesh for Lighting disappear.
            foreach (GameObject g in _p.param1)
            {
                var containers = g.GetComponentsInChildren<ActionAgentContainer>();
                foreach (var c in containers)
                {
                    var aa = c.Agent;
                    // The NavMeshAgent is switched off first; while it is enabled it keeps the
                    // agent bound to the navmesh, and the 100-unit drop below would not hold.
                    var nm = aa.GetComponent<UnityEngine.NavMeshAgent>();
                    if (nm != null) nm.enabled = false;
                    // The position is captured before the drop, so the disappear effect spawns
                    // where the agent stood, not 100 units below.
                    var vec = aa.transform.position;
                    aa.transform.position = vec + Vector3.down * 100.0f;
                    Util.InstantiateResource(Define.EffectPath.DisappearEffect, vec);
                    aa._Stat.SetInstantlyFatal();       // For any barrier regardless ultimate skill.
                }
            }
        }

        void ActionAgent_Instantiate(FunctionCollection.Param _p)
        {
            // param1[0] is searched, itself and then its children, for the first
            // ActionAgentContainer, and with none found nothing is spawned. param1[1] is the
            // prefab.
            var aa = (_p.param1[0] as GameObject).GetComponentInChildren<ActionAgentContainer>();
            if (aa == null)
            {
                return;
            }
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;

            // When param2 is above zero, the prefab spawns through Util.InstantiatePrefab with the
            // agent's transform. Otherwise a plain Object.Instantiate places it at the agent's
            // position.
            if (param)
            {
                Util.InstantiatePrefab(_p.param1[1] as GameObject, aa.Agent.transform);
            }
            else
            {
                UnityEngine.Object.Instantiate(_p.param1[1] as GameObject, aa.Agent.transform.position, default(Quaternion));
            }
        }

        void ActionAgent_SetSkill(FunctionCollection.Param _p)
        {
            // The integer from param2 follows the object list as a second argument.
            var param = Convert.ToInt32(_p.param2);
            Extension.NCustomFunctions.Inst.Call("ActionAgent_SetSkill", _p.param1, param);
        }

        void ActionAgent_SetEffect(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2);
            Extension.NCustomFunctions.Inst.Call("ActionAgent_SetEffect", _p.param1, param);
        }

        void ActionAgent_ReleaseEffect(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2);
            // Every ActionAgentContainer under each listed object passes the integer from param2
            // to its agent's ReleaseAbilities.
            foreach (GameObject g in _p.param1) {
                var containers = g.GetComponentsInChildren<ActionAgentContainer>();
	            foreach (var container in containers) {
	                var o = container.Agent;
	                o.ReleaseAbilities(param);
	            }
            }
        }

        void AI_Enabled(FunctionCollection.Param _p)
        {
            bool param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            Extension.NCustomFunctions.Inst.Call("AI_Enabled", _p.param1, param);
        }

        void GameClear(FunctionCollection.Param _p)
        {
            Extension.NCustomFunctions.Inst.Call("GameClear", null);
        }

        void GameOver(FunctionCollection.Param _p)
        {
            Extension.NCustomFunctions.Inst.Call("GameOver", null);
        }

        void BattleUI_SetActive(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            References2D.Inst.refInGameUI.gameObject.SetActive(param);
        }

        IEnumerator CoroutineSetActive(GameObject _target, bool _active, float _delay)
        {
            // WaitForSeconds counts scaled game time, so a zero time scale holds the activation
            // back.
            yield return new WaitForSeconds(_delay);
            _target.SetActive(_active);
        }

        void Joystick_Disabled(FunctionCollection.Param _p)
        {
            // Only logs a warning; no joystick state is changed.
            Debug.LogWarning("Joystick_Disabled");
        }

        void Cinematic_Start(FunctionCollection.Param _p)
        {
            References2D.Inst.refInGameUI.cinematicUI.StartCinematic();
        }

        void Cinematic_End(FunctionCollection.Param _p)
        {
            References2D.Inst.refInGameUI.cinematicUI.EndCinematic();
        }

        void NavigationSystem_Enabled(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            // The NavigationSystem is read from References.Inst.pc's own GameObject, not from
            // PlayerGameObject.
            References.Inst.pc.GetComponent<NavigationSystem>().enabled = param;
        }

        void InGameUI_BossHPGaugeEnabled(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            // The bar is shown or hidden first. Only when it is shown does param1[0] supply the
            // boss. Its ActionAgent is looked up on the object, then on its children, and its
            // _Stat, cast to Stat, initialises the bar.
            References2D.Inst.refInGameUI.bossHPBar.gameObject.SetActive(param);
            if (param) {
                var obj = _p.param1[0] as GameObject;
                var aa = ActionAgent.Get(obj);
                if (aa == null) {
                    aa = ActionAgent.GetInChildren(obj);
                    Util.CheckCondition(aa != null);
                }
                References2D.Inst.refInGameUI.bossHPBar.Init(aa._Stat as Stat);
            }
        }

        void Spawner_KillAll(FunctionCollection.Param _p)
        {
            foreach (GameObject g in _p.param1)
            {
                // Both spawner kinds, ASpawner and ANSpawner, are cleared under each object.
                // GetComponentsInChildren skips inactive children by default, so only active
                // spawners are hit.
                var arr = g.GetComponentsInChildren<ASpawner>();
                foreach (var v in arr) {
                    v.KillThemAll();
                }

                var arrN = g.GetComponentsInChildren<ANSpawner>();
                foreach (var v in arrN) {
                    v.KillThemAll();
                }
            }
        }

        void App_LaodLevel(FunctionCollection.Param _p)
        {
            // The NavMeshAgent on PlayerGameObject is turned off before loading, but only when
            // that object exists.
            if (References.Inst.pc.PlayerGameObject != null) {
                References.Inst.pc.PlayerGameObject.GetComponent<UnityEngine.NavMeshAgent>().enabled = false;
            }
            // param2 must match a SceneName member name exactly, case included, or Enum.Parse
            // throws ArgumentException. A numeric string such as "2" also parses, giving the enum
            // value 2.
            var level = (SceneManager.SceneName)Enum.Parse(typeof(SceneManager.SceneName), _p.param2);
            References.Inst.sceneMgr.LoadLevel(level);
        }

        void Gate_MoveDown(FunctionCollection.Param _p)
        {
            foreach (GameObject g in _p.param1) {
                // Each listed object must carry a GateFunction.
                g.GetComponent<GateFunction>().Down();
            }
        }

        void Gate_MoveUp(FunctionCollection.Param _p)
        {
            foreach (GameObject g in _p.param1) {
                g.GetComponent<GateFunction>().Up();
            }
        }

        void NSpawner_AddTimerDelay(FunctionCollection.Param _p)
        {
            // The same delay is added to the NSpawner's timer and to every time signal of the
            // SpawnEvent on that object, so both shift by the same amount. A SpawnEvent is
            // therefore required on each spawner object.
            var delay = Convert.ToSingle(_p.param2);
            foreach (GameObject g in _p.param1) {
                var ns = g.GetComponent<NSpawner>();
                Util.CheckCondition(ns != null);
                ns.AddTimerDelay(delay);
                var se = ns.GetComponent<SpawnEvent>();
                foreach (var ts in se.signalsOnTime) {
                    ts.AddDelay(delay);
                }
            }
        }

        void Particle_ChangeColor(FunctionCollection.Param _p)
        {
            // param2 is an integer step passed to the first ParticleColorChanger found under each
            // object.
            var step = Convert.ToInt32(_p.param2);
            foreach (GameObject g in _p.param1) {
                var color = g.GetComponentInChildren<ParticleColorChanger>();
                color.SetStep(step);
            }
        }

        void Shader_ChangeColorBlending(FunctionCollection.Param _p)
        {
            foreach (GameObject g in _p.param1) {
                // param2 is passed as a raw string to GlobalFunctions.Inst.ChangeColorBlending for
                // each object.
                GlobalFunctions.Inst.ChangeColorBlending(g, _p.param2);
            }
        }

        void ActionAgentHelper_Add(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            Extension.NCustomFunctions.Inst.Call("ActionAgentHelper_Add", _p.param1, param);
        }

        void ActionAgent_TweenColorBleding(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            Extension.NCustomFunctions.Inst.Call("ActionAgent_TweenColorBleding", _p.param1, param);
        }

        void ActionAgent_SetCurAnimForever(FunctionCollection.Param _p)
        {
            // As in SetGameClear, param1 travels wrapped as one argument.
            Extension.NCustomFunctions.Inst.Call("ActionAgent_SetCurAnimForever", new object[] { _p.param1 });
        }

        void ActionAgent_ForceAnim(FunctionCollection.Param _p)
        {
            var animID = Convert.ToInt32(_p.param2);
            Extension.NCustomFunctions.Inst.Call("ActionAgent_ForceAnim", _p.param1, animID);
        }

        void ActionAgent_ForcePlay(FunctionCollection.Param _p)
        {
            var animID = Convert.ToInt32(_p.param2);
            Extension.NCustomFunctions.Inst.Call("ActionAgent_ForcePlay", _p.param1, animID);
        }

        void ActiveSkill_SetActive(FunctionCollection.Param _p)
        {
            var active = Convert.ToInt32(_p.param2) > 0 ? true : false;
            // Only the flag is forwarded; param1 is ignored.
            Extension.NCustomFunctions.Inst.Call("ActiveSkill_SetActive", active);
        }

        void PC_InvincibleHPRate(FunctionCollection.Param _p)
        {
            var hpRate = Convert.ToSingle(_p.param2);
            // Forwards only a float HP rate, while ActionAgent_InvincibleHPRate also sends param1
            // ahead of it.
            Extension.NCustomFunctions.Inst.Call("PC_InvincibleHPRate", hpRate);
        }

        void ActionAgent_InvincibleHPRate(FunctionCollection.Param _p)
        {
            var hpRate = Convert.ToSingle(_p.param2);
            Extension.NCustomFunctions.Inst.Call("ActionAgent_InvincibleHPRate", _p.param1, hpRate);
        }

        void ActionAgent_InvincibleHPRateCond(FunctionCollection.Param _p)
        {
            // param2 is "hpRate,time,ult"; for example, "0.3,5,1" forwards 0.3, 5 and true after
            // param1.
            var split = _p.param2.Split(',');
            var hpRate = Convert.ToSingle(split[0]);
            var time = Convert.ToSingle(split[1]);
            var ult = Convert.ToInt32(split[2]) > 0 ? true : false;
            Extension.NCustomFunctions.Inst.Call("ActionAgent_InvincibleHPRateCond", _p.param1, hpRate, time, ult);
        }

        void Guardians_InstantlyFatal(FunctionCollection.Param _p)
        {
            Extension.NCustomFunctions.Inst.Call("Guardians_InstantlyFatal", null);
        }

        void SetTargetRotationCamera(FunctionCollection.Param _p)
        {
            // Goes through TorvariaFunctions.Call rather than NCustomFunctions, with param1
            // wrapped as a single argument.
            TorvariaFunctions.Call("SetTargetRotationCamera", new object[] { _p.param1 });
        }

        void FTC_AutoPause(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            Extension.NCustomFunctions.Inst.Call("FTC_AutoPause", param);
        }

        void FTC_AutoSetDistance(FunctionCollection.Param _p)
        {
            var dist = Convert.ToSingle(_p.param2);
            TorvariaFunctions.Call("FTC_AutoSetDistance", dist);
        }

        void USkillCamFX_Release(FunctionCollection.Param _p)
        {
            var obj = _p.param1[0] as GameObject;
            // Objects on an enemy layer are skipped, so only objects on other layers release the
            // ultimate-skill camera effect.
            if (Identifier.Instance.IsEnemy(obj.layer))
            {
                return;
            }
            UltimateSkillCamFX.ReleaseUltimateSkillCamFX(new object[] { obj });
        }

        void PauseTimer(FunctionCollection.Param _p)
        {
            bool param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            // A positive param2 pauses the InfoAgent timer; zero or below resumes it.
            if (param) InfoAgent.Inst.PauseTimer();
            else InfoAgent.Inst.ResumeTimer();
        }

        void SetActiveAutoController(FunctionCollection.Param _p)
        {
            var param = Convert.ToInt32(_p.param2) > 0 ? true : false;
            TorvariaFunctions.Call("SetActiveAutoController", param);
        }
    }

} // Torvaria
