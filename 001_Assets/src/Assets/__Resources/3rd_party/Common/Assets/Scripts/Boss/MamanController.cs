using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Fensanix;

namespace Torvaria
{

[RequireComponent(typeof(SequentialActionDataRepository))]
public class MamanController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so Inst returns whichever instance woke most recently.
    /// </summary>
    private static MamanController instMamanController;
    public static MamanController Inst { get { return instMamanController; } }



    [Serializable]
    public class PoisonInfo
    {
        public string prefabPath;
        public Transform parent;
    }

    public GameObject[] backgrounds;
    public GameObject[] spawnInfos;
    public GameObject[] particles;

    public GameObject[] Backgrounds { get { return backgrounds; } }
    public GameObject[] SpawnInfos { get { return spawnInfos; } }
    public GameObject[] Particles { get { return particles; } }

	/// <summary>
	/// Base level passed to SetLevelParam in Init; in hard mode Define.Value.LevelAdjust_HardMode
	/// is added to it first.
	/// </summary>
	public int	level		= 40;

    public int tableID;

    [HideInInspector] public bool worldBoss;

    /// <summary>
    /// Animations listed here play in three parts: the name with ArraySep and "Start", then the
    /// plain name as a timed idle, then the name with ArraySep and "End".
    /// </summary>
    public string[] threeStepAnims;

    public PoisonInfo	poisonInfo;

	public float		angleSpeed	= 1.0f;

    [Serializable]
    public class Madness
    {
        /// <summary>
        /// Threshold on a 0–100 scale: for a normal boss it fires once current HP percent is at or
        /// below it; for a world boss it is compared against the fraction of stage time computed in
        /// CheckMadnessPercentage.
        /// </summary>
        public float hpPercentage = 0.0f;
        public int skillTableID = 0;
        public FCHelperEX functions = null;

        public GameObject funcTarget = null;

        public void Set()
        {
            // Marking the entry lets CheckMadness skip it from now on, so each entry fires at most
            // once; funcTarget must be assigned or this line throws.
            this.@set = true;
            this.funcTarget.SetActive(true);
        }
        [HideInInspector] public bool @set = false;
    }
    public Madness[] madness;

	public event Util.BaseDelegate		eventOnDie;
	public event Util.BaseDelegate		eventOnInit;

	public FCHelperEX	signalOnDie;

    public FallingThings fallingThings;

	public enum ActionStep
	{
        SearchTarget,   // 공격 대상 찾기.
        ActionStart,    // 동작 시작.
        ActionIdle,     //    3단 동작의 일부분.
        ActionEnd,      //    3단 동작의 일부분.
        Madness,        // 광기 패턴.
	};
    // PlayAction 의 번호 : 시나리오 행동 목록(act_N)의 자리.
    public static class ActionType
    {
        public const int Attack = 0;
        public const int Skill = 1;
        public const int Death = 2;
    }
    public ActionStep CurActionStep { get { return this.curActionStep; } }
	/// <summary>
	/// Starts at SearchTarget, the first enum value, so Update begins looking for a target as soon
	/// as Start has run.
	/// </summary>
	ActionStep		curActionStep;

    Fensanix.ANewGDR.AData           playingData     = null;

    /// <summary>
    /// Sequence row chosen by SelectActions; its slots are read with Key.act or Key.delay joined to
    /// a 1-based index.
    /// </summary>
    Fensanix.ANewGDR.AData           selectedActions = null;
    int                             currentIndex    = 0; // selectedActions중 어느 액션을 할것인지 인덱스.
	ActionAgent						agent;
	ActionController				ac;

	/// <summary>
	/// Order matters here: base stats and level params are set before UpdateParam and InitHP, so HP
	/// starts from the adjusted maximum.
	/// </summary>
	private void Init()
	{
		// Stage ids in the inclusive world-boss range switch madness checks from HP to stage time.
		if (References._GamerData != null && References._GamerData.selectStageID >= Define.Value.WorldBossStartID && References._GamerData.selectStageID <= Define.Value.WorldBossEndID)
		{
			this.worldBoss = true;
		}
		// Reset to false in OnDestroy.
		SummonController.DisableMotorSpeedChanging = true;

        Fensanix.ANewGDR.AData characterTableData = GameDataRepository.Inst.GetCharacterTableData( this.tableID );
        this.agent = ActionAgent.Attach(new ActionAgent.AttachParam(this.gameObject, characterTableData, false),
                                        GetComponent<Fensanix.Action.ActionAgentContainer>());
		Stat stat = this.agent._Stat as Stat;
        ActionAgentHelper.SetBaseStat( this.tableID, stat );
		this.agent.GetAC().SetMovingAnimation(new NullMA(agent));
		
		int LevelAdjust_HardMode = 0;
		if( Define.Value.IsHardMode() )
		{
			LevelAdjust_HardMode = Define.Value.LevelAdjust_HardMode;
		}
		ActionAgentHelper.SetLevelParam(this.agent, this.level + LevelAdjust_HardMode);

		stat.UpdateParam();
		stat.InitHP();

		GetComponent<SequentialActionDataRepository>().Load();

		this.ac = this.agent.GetAC() as ActionController;
		this.ac.eventOnEndAction += OnEndActionAnim;

		this.agent._Stat.eventOnDie += OnDie;

		if( eventOnInit != null )
		{
			eventOnInit();
		}
	}

	void Awake()
	{
		MamanController.instMamanController = this;
	}

	void OnDestroy()
	{
		if (References.Inst == null) { return; }

		SummonController.DisableMotorSpeedChanging = false;
        NewBattleInputSystem.RestoreTargetCheckRadius();
	}

	void Start()
	{
		Init();
        // The widened radius is undone by RestoreTargetCheckRadius in OnDestroy.
        NewBattleInputSystem.SetTargetCheckRadius(100.0f);
        References.Inst.pc.PlayerGameObject.GetComponent<HeroAIController>().alone = true;
    }

	void OnDie( object[] _params )
	{
        this.signalOnDie.Call();
        if (eventOnDie != null)
		{
			eventOnDie();
		}
	}
    
    /// <summary>
    /// Started and stopped by name, so SetActionEnd can cancel it. The delay slot shares its index
    /// with the act slot being played, and a zero delay still waits one frame before the End part
    /// plays.
    /// </summary>
    IEnumerator CoroutineActionEnd()
    {
        float wait = this.selectedActions.GetValueSingle(SequentialActionDataRepository.Key.delay + Define.String.ArraySep + (this.currentIndex + 1));
        if (wait > 0.0f)
        {
            yield return new WaitForSeconds(wait);
        }
        else
        {
            yield return null;
        }
        this.curActionStep = ActionStep.ActionEnd;
        PlayAnimation(false);
    }

    bool IsThreeStep()
    {
        return IsThreeStep(this.playingData.GetValue(SkillTableKey.animation_name));
    }
    bool IsThreeStep(string _anim)
    {
        foreach (string anim in this.threeStepAnims)
        {
            if (anim == _anim)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// If the idle animation finishes before the delay runs out, this stops the pending timer so
    /// the End part does not play a second time.
    /// </summary>
    string SetActionEnd()
    {
        StopCoroutine("CoroutineActionEnd");
        return Define.String.ArraySep + "End";
    }

    void PlayAnimation(bool _blending)
    {
        string anim = this.playingData.GetValue(SkillTableKey.animation_name);
        if (IsThreeStep(anim))
        {
            switch (this.curActionStep)
            {
                case ActionStep.ActionStart:
                    anim += Define.String.ArraySep + "Start";
                    break;
                case ActionStep.ActionIdle:
                    StartCoroutine("CoroutineActionEnd");
                    break;
                case ActionStep.ActionEnd:
                    anim += SetActionEnd();
                    break;
                // Reached when a three-step animation is requested while the step is SearchTarget
                // or Madness.
                default: throw new Exception();
            }
        }
        Util.CheckCondition(this.playingData != null);
		this.ac.ForceAnim(this.playingData, anim, _blending ? 0.3f : 0.0f);
    }

    /// <summary>
    /// The chain works like this: Start ends and the step becomes ActionIdle, which plays the idle
    /// and starts the timer. Idle ends and the step becomes ActionEnd. End ends and the step
    /// returns to SearchTarget. The increment relies on the enum order Start, Idle, End.
    /// </summary>
    void OnEndActionAnim(object[] _params)
    {
        if (this.curActionStep == ActionStep.Madness)
        {
            this.curActionStep = ActionStep.SearchTarget;
            return;
        }
        if (IsThreeStep() == false || this.curActionStep == ActionStep.ActionEnd) // 공격이 끝나면
        {
            this.curActionStep = ActionStep.SearchTarget;
            return;
        }
        this.curActionStep++;
        PlayAnimation(false);
    }

    /// <summary>
    /// Fraction of stage time remaining at the last world-boss madness trigger; starts at 1.
    /// </summary>
    float prevTimeRate = 1.0f;
    bool CheckMadnessPercentage(Madness _m, float _hpPercentage)
    {
        if (worldBoss == false)
        {
            return _m.hpPercentage >= _hpPercentage;
        }

        // 아래는 월드보스일때 퍼센테이지를 시간으로 계산할때 필요함.

        float allTime = StageTimeLimitEventController.GetCurrentStageTimeLimit();
        Util.CheckCondition(allTime > 0); // 이 함수가 호출되는 시점에 값이 정해져있어야함.

        // Example: a limit of 300 and _Time 120 give 0.6; an entry of 70 (0.7) is at least 0.6 and
        // below prevTimeRate 1, so it fires and prevTimeRate becomes 0.6; an entry of 50 (0.5)
        // stays false until _Time passes 150.
        float allTime2 = 1.0f - InfoAgent._Time / allTime;
        float data = _m.hpPercentage / 100.0f;

        if (data < allTime2)
        {
            return false;
        }
        if (data >= prevTimeRate)
        {
            return false;
        }
        prevTimeRate = allTime2;

        return true;
    }
    /// <summary>
    /// Entries are checked in array order, and the first unused one that passes plays its skill
    /// animation directly.
    /// </summary>
    protected virtual bool CheckMadness(float _hpPercentage)
    {
        foreach (Madness m in this.madness)
        {
            if (m.@set) { continue; }

            if (CheckMadnessPercentage(m, _hpPercentage))
            {
                Fensanix.ANewGDR.AData skill = GameDataRepository.Inst.GetSkillTableData(m.skillTableID);
                this.ac.ForceAnim(skill);
                m.Set();

                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Madness takes priority and returns false, so Action plays nothing else and the step stays
    /// Madness until that animation ends.
    /// </summary>
    bool SelectActions()
    {
        Stat stat = this.agent._Stat as Stat;
        float percentage = stat.HP / stat.HPMax * 100.0f;

        if (CheckMadness(percentage))
        {
            this.curActionStep = ActionStep.Madness;
            return false;
        }

        var dic = GetComponent<SequentialActionDataRepository>().Actions;
        // Groups are visited in the order Actions enumerates them, and the first whose key is at
        // least the HP percent wins; for example, at 40% a key of 30 is skipped and a key of 50 is
        // taken. If no key qualifies, the exception below is thrown.
        foreach (KeyValuePair<int, ArrayList> pair in dic)
        {
            if ( pair.Key < percentage )
            {
                continue;
            }
            // The integer overload of Random.Range excludes its maximum, so the index stays within
            // the group.
            int index = UnityEngine.Random.Range(0, pair.Value.Count);
            this.selectedActions = (pair.Value[index] as Fensanix.ANewGDR.AData);
            this.currentIndex = 0;
            return true;
        }

        throw new Exception();
    }

    Fensanix.ANewGDR.AData GetSkillTableData()
    {
        // Moving past count_act slots returns null, which makes Action choose a new sequence.
        if (this.currentIndex >= SequentialActionDataRepository.Key.count_act)
        {
            return null;
        }
        return GetSkillTableData(this.currentIndex);
    }
    Fensanix.ANewGDR.AData GetSkillTableData(int _index)
    {
        int id = this.selectedActions.GetValueInt(SequentialActionDataRepository.Key.act + Define.String.ArraySep + (_index + 1));
        // An id of 0 marks an empty slot and ends the sequence early.
        if (id == 0)
        {
            return null;
        }
        return GameDataRepository.Inst.GetSkillTableData(id);
    }

    /// <summary>
    /// The first call selects a sequence and plays slot 1. Later calls advance one slot each, and
    /// when a slot is empty or out of range a new row is chosen and play restarts at slot 1.
    /// selectedActions is never cleared, so only the first call takes the selection branch.
    /// </summary>
    void Action()
    {
        // 처음에는 액션 선정, 그 다음부터는 인덱스 증가.
        if (this.selectedActions == null)
        {
            if (SelectActions() == false)
            {
                return;
            }
        }
        else
        {
            ++this.currentIndex;
        }
        this.playingData = GetSkillTableData();
        if (this.playingData == null)
        {
            if ( SelectActions() == false )
            {
                return;
            }
            this.playingData = GetSkillTableData();
            Util.CheckCondition(this.playingData != null);
        }

        this.curActionStep = ActionStep.ActionStart;

        PlayAnimation(true);
    }
    
    // 정해진 시나리오에 따라서 동작.
    public void PlayAction(int _subIndex)
    {
        KeyValuePair< int, ArrayList > dicData = GetComponent<SequentialActionDataRepository>().Actions.First();
        this.selectedActions = dicData.Value[ 0 ] as Fensanix.ANewGDR.AData;
        this.playingData = GetSkillTableData(_subIndex);
        this.curActionStep = ActionStep.ActionStart;

        PlayAnimation(true);
    }

    GameObject SearchTarget()
    {
        // Uses the first ally-layer collider within 100 units; OverlapSphere does not sort its
        // results by distance.
        Collider[] colliders = Physics.OverlapSphere(this.transform.position, 100.0f, (int)Fensanix.Identifier.Instance.GetAllyLayerMask());

        if (colliders.Length == 0) { return null; }

        return colliders[ 0 ].gameObject;
    }

	/// <summary>
	/// In degrees; the boss acts only once it faces the target within this angle.
	/// </summary>
	private static readonly float tolerance = 1.0f;
	void Update()
    {
        // While any animation step is active the boss neither turns nor picks new actions.
        if (this.curActionStep != ActionStep.SearchTarget)
        {
            return;
        }

		GameObject target = SearchTarget();
		if (ActionAgent.IsTargetable(target) == false)
		{
			return;
		}
		Vector3 targetDir 	= (target.transform.position - this.transform.position).normalized;
		float   angle		= Vector3.Angle(this.transform.forward, targetDir);
		if (angle < tolerance)
		{
			Action();
		}
		else
		{
			// The Slerp fraction covers about angleSpeed*deltaTime degrees per frame: at a
			// 30-degree gap, speed 90 and a delta of 0.02, df is 0.06, a turn of 1.8 degrees.
			float df = Time.deltaTime * this.angleSpeed / angle;
			if (df > 1.0f) df = 1.0f;
			this.transform.forward	= Vector3.Slerp(this.transform.forward, targetDir, df).normalized;
		}
	}

	void OnSkill_1()
	{
		// Spawns the poison prefab at the parent's pose and gives it a TimeBomb timed to the tick
		// duration plus half a second.
		GameObject poi = Util.InstantiateResource(poisonInfo.prefabPath, poisonInfo.parent.position, poisonInfo.parent.rotation);
		TickDamageOnEnable td     = poi.GetComponent<TickDamageOnEnable>();
        td.effectInfo.owner = gameObject; // 좀 임시적인 방법
		TimeBomb         tb     = poi.AddComponent<TimeBomb>();
		tb.time   = td.duration + 0.5f;
    }

    void OnRock()
    {
        // Delegates to fallingThings, which must be assigned.
        this.fallingThings.Rock();
    }
}

} // namespace Torvaria
