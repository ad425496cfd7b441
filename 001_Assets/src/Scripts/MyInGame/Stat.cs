/*
 * Holds a combat unit's numbers as six layers of 21-slot float arrays (base, item, two passive,
 * two affect), folds them into one total array with a per-stat formula, and runs HP changes,
 * damage, healing and death against those totals. Layer writers add into the arrays but leave the
 * totals stale: UpdateParam recomputes every total it lists, ChangeParameter recomputes one, and
 * both then raise the update events. Damage enters through SetPhysicalDamage or SetMagicalDamage,
 * which compute a raw value and lastCalcDmg. SetDamage then rolls pierce, hit and critical, and
 * DecreaseHP applies hooks, the floor and the events before calling Die at zero. The calculator
 * delegates, UseCalculator, the amount changer and the global events are static, so one
 * registration affects every Stat.
 */
namespace Torvaria
{

using System;
using UnityEngine;

using Fensanix;
using static Fensanix.ANewGDR;
using Fensanix.Action;
using BaseDelegateParams = Fensanix.Util.BaseDelegateParams;
using CheckerDelegateParams = Fensanix.Util.CheckerDelegateParams;
using FloatDelegateParams = Fensanix.Util.FloatDelegateParams;

/// <summary>
/// Per-unit stat container; the layers array, the cached totalParameter and hp are the state every
/// method below reads or writes.
/// </summary>
public class Stat : IStat
{
    /// <summary>
    /// One layer: a float array with one slot per ElementIndex, indexed by the int value of the
    /// enum.
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Layer order inside Stat.parameters; Num is the layer count (6) used to size that array.
        /// </summary>
        public enum TypeIndex
        {
            Base, Item, Passive1, Passive2, Affect1, Affect2, Num
        }

        /// <summary>
        /// Slot order of every elements array, with NUM (21) as the slot count. The later names are
        /// aliases that share a value with an earlier name. UpdateParam's event uses AllFlags (-1)
        /// as an all-slots marker, and it is never a valid array index.
        /// </summary>
        public enum ElementIndex
        {
            AllFlags = -1,
            DMG_PHYSICAL, DMG_MAGIC, RES_PHYSICAL, RES_MAGIC, HP_MAX, ATK_SPEED, MOVE_SPEED, CRI_RATE, CRI_DMG,
            RES_COLD, RES_FIRE, RES_ELEC, RES_SLOW, RES_STUN, GAUGE_UP, HP_RESTORE, PIERCE_RATE, GAUGE_RESTORE, EVASION, HIT, DODGE, NUM,
            ATKINTERVAL = ATK_SPEED, DEF_PHYSICAL = RES_PHYSICAL, DEF_MAGIC = RES_MAGIC,
            PwhAtk = DMG_PHYSICAL, MgcAtk = DMG_MAGIC, PwhDef = RES_PHYSICAL, MgcDef = RES_MAGIC
        }

        // 별칭(ATKINTERVAL, PwhAtk...) 때문에 ToString 은 어느 이름이 나올지 모른다: 테이블의 열 이름은 처음 선언된 이름
        static readonly System.Collections.Generic.Dictionary<ElementIndex, string> keys = new System.Collections.Generic.Dictionary<ElementIndex, string>();
        /// <summary>
        /// Scans the enum's public static fields in the order reflection returns them, takes the
        /// first name whose value equals _index, and caches it in keys so reflection runs once per
        /// slot. A value with no matching field, such as a cast out-of-range int, falls back to
        /// ToString and is cached too.
        /// </summary>
        public static string Key(ElementIndex _index)
        {
            string key;
            if (keys.TryGetValue(_index, out key)) return key;
            foreach (System.Reflection.FieldInfo f in typeof(ElementIndex).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                if ((ElementIndex)f.GetValue(null) == _index) { key = f.Name; break; }
            return keys[_index] = key ?? _index.ToString();
        }

        public Parameter()
        {
        }

        // 능력치 배열(float[])의 개수와 자주 쓰는 자리.
        public const int Count = (int)ElementIndex.NUM;
        /// <summary>
        /// Shorthand slot numbers for the most used stats; each equals its enum value, e.g.
        /// maxHealth is 4.
        /// </summary>
        public const int attackDamage = (int)ElementIndex.DMG_PHYSICAL;
        public const int maxHealth = (int)ElementIndex.HP_MAX;
        public const int physicalDefence = (int)ElementIndex.RES_PHYSICAL;
        public const int magicalDefence = (int)ElementIndex.RES_MAGIC;

        /// <summary>
        /// Fresh all-zero array sized to NUM, the layout every GetParameters variant fills.
        /// </summary>
        public static float[] CreateEmptyElements()
        {
            return new float[GetNum()];
        }

        /// <summary>
        /// Direct slot read; AllFlags (-1) or NUM lies outside the array and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public float GetValue(ElementIndex index)
        {
            return elements[(int)index];
        }

        public static int GetNum()
        {
            return (int)ElementIndex.NUM;
        }

        public void Clear ()
        {
            // The fixed bound 21 equals NUM, so every slot is zeroed; the array itself is kept, so
            // references held elsewhere see the zeros.
            for (int i = 0; i < 21; ++i) {
                elements [i] = 0f;
            }
        }

        public Parameter Copy ()
        {
            // Returns an independent layer: the new array is filled slot by slot, so later edits
            // to either one do not reach the other.
            var _newParam = new Parameter ();
            Array.Copy (elements, _newParam.elements, _newParam.elements.Length);
            return _newParam;
        }

        /// <summary>
        /// Allocated per instance at NUM length; SetBaseParameter can replace the base layer's
        /// array with a caller's array.
        /// </summary>
        public float[] elements = new float[GetNum()];
    }

    /// <summary>
    /// Creates the Num (6) empty layers; totals and HP start at zero until UpdateParam and InitHP
    /// run.
    /// </summary>
    public Stat()
    {
        int num = (int)Parameter.TypeIndex.Num;
        parameters = new Parameter[num];
        for (int i = 0; i < num; ++i) {
            parameters [i] = new Parameter ();
        }
    }

    /// <summary>
    /// Binds the owning agent, which _GameObject, Die and the HP events rely on.
    /// </summary>
    public Stat(ActionAgent _agent) : this()
    {
        agent = _agent;
    }

    /// <summary>
    /// Copies only the six layers from _src. The totals, hp, level and custom max are not copied,
    /// so call UpdateParam and InitHP before reading HPMax or any total.
    /// </summary>
    public Stat(GameObject _go, Stat _src) : this(ActionAgent.Get(_go))
    {
        for (int i = 0; i < parameters.Length; ++i) {
            Array.Copy (_src.Parameters [i].elements, parameters [i].elements, parameters [i].elements.Length);
        }
    }



    /// <summary>
    /// Reads one stat from a table row, under the column named by Parameter.Key.
    /// </summary>
    public static float GetParameter(AData _td, Parameter.ElementIndex _index)
    {
        return _td.GetValueSingle(Parameter.Key(_index));
    }

    /// <summary>
    /// Reads all NUM stats from one row into a new array in ElementIndex order.
    /// </summary>
    public static float[] GetParameters(AData _td)
    {
        var param = Parameter.CreateEmptyElements();
        for (int i = 0; i < (int)Parameter.ElementIndex.NUM; ++i) {
            param[i] = GetParameter(_td, (Parameter.ElementIndex)i);
        }
        return param;
    }

    /// <summary>
    /// Applies an upgrade row as a fractional bonus per slot, value plus value times upgrade: 100
    /// with an upgrade of 0.2 gives 120.
    /// </summary>
    public static float[] GetParameters(AData _td, AData _upgradeTd)
    {
        Util.CheckCondition(_upgradeTd != null);
        var param = Parameter.CreateEmptyElements();
        for (int i = 0; i < (int)Parameter.ElementIndex.NUM; ++i) {
            param[i] = GetParameter(_td, (Parameter.ElementIndex)i);
            param[i] += param[i] * GetParameter(_upgradeTd, (Parameter.ElementIndex)i);
        }
        return param;
    }

    /// <summary>
    /// Display form of one stat: percentage stats (see IsPercentage) are scaled by 100, so a
    /// CRI_RATE of 0.15 shows as 15.
    /// </summary>
    public static float GetUIParameter(AData _td, Parameter.ElementIndex _index)
    {
        var param = _td.GetValueSingle(Parameter.Key(_index));
        if (IsPercentage(_index)) {
            param *= 100f;
        }
        return param;
    }

    /// <summary>
    /// Same values as GetParameters, with GetUIParameter's display scaling applied slot by slot.
    /// </summary>
    public static float[] GetUIParameters(AData _td)
    {
        var param = Parameter.CreateEmptyElements();
        for (int i = 0; i < (int)Parameter.ElementIndex.NUM; ++i) {
            param[i] = GetParameter(_td, (Parameter.ElementIndex)i);
            if (IsPercentage(i)) {
                param[i] = param[i] *100f;
            }
        }
        return param;
    }

    /// <summary>
    /// Upgraded value computed as in GetParameters(_td, _upgradeTd), then scaled for display.
    /// </summary>
    public static float[] GetUIParameters(AData _td, AData _upgradeTd)
    {
        var param = Parameter.CreateEmptyElements();
        for (int i = 0; i < (int)Parameter.ElementIndex.NUM; ++i) {
            param[i] = GetParameter(_td, (Parameter.ElementIndex)i);
            param[i] += param[i] *GetParameter(_upgradeTd, (Parameter.ElementIndex)i);
            if (IsPercentage(i)) {
                param[i] = param[i] *100f;
            }
        }
        return param;
    }

    /// <summary>
    /// Only the upgrade's increment, value times upgrade, without the base: 100 with 0.2 gives 20,
    /// and percentage stats are then scaled by 100.
    /// </summary>
    public static float[] GetUIGradeParameters(AData _td, AData _upgradeTd)
    {
        var param = Parameter.CreateEmptyElements();
        for (int i = 0; i < (int)Parameter.ElementIndex.NUM; ++i) {
            param[i] = GetParameter(_td, (Parameter.ElementIndex)i);
            param[i] = param[i] *GetParameter(_upgradeTd, (Parameter.ElementIndex)i);
            if (IsPercentage(i)) {
                param[i] = param[i] *100f;
            }
        }
        return param;
    }


    public Servant _Servant { get; set; }

    public int ResurrectionCount { get; set; }

    public AData TableData { get; set; }

    /// <summary>
    /// Set by SetLevelParameter and reset to 0 by ReleaseLevelParamter; starts at 1.
    /// </summary>
    public int LV
    {
        get
        {
            return lv;
        }
    }

    /// <summary>
    /// Sets the floor that DecreaseHP applies. Above 0, HP cannot drop below HPMax times the rate;
    /// below 0, damage leaves HP unchanged; 0 turns the floor off.
    /// </summary>
    public void SetInvincibleRate(float _rate)
    {
        invincibleRate = _rate;
    }

    public void ReleaseInvincibleRate()
    {
        invincibleRate = 0f;
    }

    /// <summary>
    /// Instance method that edits a static event, so a listener added here hears HP changes of
    /// every Stat and tells them apart by the agent argument.
    /// </summary>
    public void RegisterGlobalEventOnChangeHP (BaseDelegateParams _listener)
    {
        globalEventOnChangeHP += _listener;
    }

    public void UnregisterGlobalEventOnChangeHP (BaseDelegateParams _listener)
    {
        globalEventOnChangeHP -= _listener;
    }

    /// <summary>
    /// Also static: the listener receives every Stat's death, with the dying Stat as the first
    /// argument.
    /// </summary>
    public void RegisterGlobalEventOnDie (BaseDelegateParams _listener)
    {
        globalEventOnDie += _listener;
    }

    public void UnregisterGlobalEventOnDie (BaseDelegateParams _listener)
    {
        globalEventOnDie -= _listener;
    }

    /// <summary>
    /// Shared by all instances; globalEventOnUpdateParam also receives the changed ElementIndex, or
    /// AllFlags when UpdateParam runs.
    /// </summary>
    public static event BaseDelegateParams globalEventOnChangeHP;
    public static event BaseDelegateParams globalEventOnDie;
    public static event BaseDelegateParams globalEventOnUpdateParam;
    public event BaseDelegateParams eventOnChangeHP; // (EffectData _eff, ActionAgent _agent, float _amount [, float _rawAmount])
    public event BaseDelegateParams eventOnDie; // (Stat _stat, EffectData _eff)
    /// <summary>
    /// Raised after totals are refreshed, with only the Stat as argument.
    /// </summary>
    public event BaseDelegateParams eventOnUpdateParam;

    /// <summary>
    /// Assigns rather than adds, so the last registration replaces the previous one; the field is
    /// static, so this switches damage calculation for every Stat.
    /// </summary>
    public void RegisterDmgCalculator(DelegateCalculator _calc)
    {
        globalDelegateCalcDmg = _calc;
    }

    public void RegisterPierceCalculator(DelegateCalculator _calc)
    {
        globalDelegateCalcPierce = _calc;
    }

    /// <summary>
    /// Replacing the critical calculator changes SetDamage's critical branch for all Stats; null
    /// brings back the built-in GetCriDamage path.
    /// </summary>
    public void RegisterCriCalculator(DelegateCalculator _calc)
    {
        globalDelegateCalcCri = _calc;
    }

    public void RegisterResistRateCalculator(DelegateCalculator _calc)
    {
        globalDelegateCalcResistRate = _calc;
    }

    public virtual float HP
    {
        get
        {
            return hp;
        }
    }

    /// <summary>
    /// A custom max from InitHP(float) wins whenever it is above 0. Otherwise the HP_MAX total is
    /// used, which stays 0 until UpdateParam has run.
    /// </summary>
    public float HPMax
    {
        get
        {
            if (CustomHPMax > 0f) {
                return CustomHPMax;
            }
            return totalParameter.elements[(int)Parameter.ElementIndex.HP_MAX];
        }
    }

    /// <summary>
    /// Fraction of max HP left; with HPMax at 0 the float division yields NaN or infinity instead
    /// of throwing.
    /// </summary>
    public float HPRate
    {
        get
        {
            return HP/HPMax;
        }
    }

    /// <summary>
    /// Reads the cached MOVE_SPEED total, which changes only when that total is recomputed.
    /// </summary>
    public float GetCurrentSpeed()
    {
        return totalParameter.elements[(int)Parameter.ElementIndex.MOVE_SPEED];
    }

    /// <summary>
    /// Set by DecreaseHP to the HP held just before a hit is subtracted.
    /// </summary>
    public float PrevHP { get; set; }

    /// <summary>
    /// Amount DecreaseHP actually took, after the hooks, the amount changer and the invincibility
    /// floor.
    /// </summary>
    public float LastDamage { get; set; }

    public Parameter TotalParameter { get { return totalParameter; } }

    public float StageFactor
    {
        get
        {
            return stageFactor;
        }
        set
        {
            stageFactor = value;
        }
    }

    public Parameter[] Parameters { get { return parameters; } }

    /// <summary>
    /// Needs an agent from a constructor or from ChangeGameObject; with none set this throws.
    /// </summary>
    public GameObject _GameObject
    {
        get
        {
            return agent.gameObject;
        }
    }

    public ActionAgent Agent
    {
        get
        {
            return agent;
        }
    }

    /// <summary>
    /// Rebinds to another object's agent; later events, death skills and iTween stops go to the new
    /// one.
    /// </summary>
    public void ChangeGameObject(GameObject _go)
    {
        agent = ActionAgent.Get(_go);
    }

    /// <summary>
    /// True only when the last SetDamage ended as Critical; a pierce or a miss leaves it false.
    /// </summary>
    public bool LastCriDmg
    {
        get
        {
            return lastSubDamageType == SubDamageType.Critical;
        }
    }

    /// <summary>
    /// Multiplier on every heal in IncreaseHP, default 1; a rate of 1.5 turns a 20 heal into 30.
    /// </summary>
    public float IncreaseHPRate
    {
        get
        {
            return increaseHPRate;
        }
        set
        {
            increaseHPRate = value;
        }
    }

    /// <summary>
    /// 0 means unset; once InitHP(float) sets it, HPMax and IncreaseHP cap HP at this value instead
    /// of the computed total.
    /// </summary>
    public Single CustomHPMax
    {
        get
        {
            return customHPMax;
        }
    }

    #region SET DECREASE HP
    public delegate void DelegateOnApplySpecificAffect(EffectData _eff, int _index, float[] _values, Stat _casterStat);
    #endregion

    /// <summary>
    /// Adds to the accumulated reduction and clamps it to 0..1. SetDamage removes that fraction of
    /// each hit, so 0.3 then 0.9 clamps to 1 and later hits deal 0 until a negative scale lowers
    /// it.
    /// </summary>
    public void SetDefenseScale(float _scale)
    {
        defenseScale += _scale;
        defenseScale = Mathf.Clamp01(defenseScale);
    }

    /// <summary>
    /// Kills without the death-skill check and without firing HP change events; Die still does
    /// nothing if the unit has already died.
    /// </summary>
    public void SetInstantlyFatal()
    {
        hp = 0f;
        Die(null, false);
    }

    /// <summary>
    /// Zeroes every layer but not the totals, which keep their old values until recomputed.
    /// </summary>
    public void Clear()
    {
        foreach (var v in parameters) {
            v.Clear();
        }
    }

    /// <summary>
    /// Fills HP to HPMax and re-arms Die; run UpdateParam first, or HPMax may be 0.
    /// </summary>
    public void InitHP()
    {
        _InitHP(HPMax);
    }

    /// <summary>
    /// Also stores _hp as customHPMax, so from now on HPMax returns it instead of the computed
    /// total.
    /// </summary>
    public void InitHP(float _hp)
    {
        _InitHP(customHPMax = _hp);
    }

    void _InitHP(float _hp)
    {
        hp = _hp;
        alreadyDied = false;
    }

    /// <summary>
    /// The rate is relative to HPMax: 0.5 of 1000 sets 500, and 0 kills through SetHP.
    /// </summary>
    public void SetHPRate(float _rate)
    {
        SetHP(HPMax*_rate);
    }

    /// <summary>
    /// Clamps above HPMax but reports the requested change: from 80 with a max of 100, SetHP(150)
    /// stores 100 while the events get +70. Events pass a null effect. Reaching 0 calls Die with
    /// the death-skill check, and any positive result clears alreadyDied so a revived unit can die
    /// again.
    /// </summary>
    public void SetHP(float _hp)
    {
        float diff = hp - _hp;
        float maxHP = HPMax;
        if (maxHP < _hp) {
            hp = maxHP;
        } else {
            hp = _hp;
        }
        if (globalEventOnChangeHP != null) {
            globalEventOnChangeHP(null, agent, -diff);
        }
        if (eventOnChangeHP != null)
        {
            eventOnChangeHP(null, agent, -diff);
        }
        if (hp <= 0f) {
            hp = 0f;
            Die(null);
        } else {
            alreadyDied = false;
        }
    }

    public float GetTotalValue(Parameter.ElementIndex _index)
    {
        return GetTotalValue((int)_index);
    }

    /// <summary>
    /// Reads the cached total only; layer edits are not visible here until UpdateParam or
    /// ChangeParameter recomputes the slot.
    /// </summary>
    public float GetTotalValue(int index)
    {
        return totalParameter.elements[index];
    }

    /// <summary>
    /// Scales a cached total by an active factor through CalcActiveValueEQ1.
    /// </summary>
    float GetCurrentValueEQ1(Parameter.ElementIndex _elementIndex, float _activeValue)
    {
        return CalcActiveValueEQ1(totalParameter.elements[(int)_elementIndex], _activeValue);
    }

    public float GetCurrentAttackSpeed()
    {
        return GetTotalValue(Parameter.ElementIndex.ATK_SPEED);
    }

    /// <summary>
    /// Built-in damage: the attacker's total for _dmgIndex times (1 + _value2) plus _value1, stored
    /// as lastCalcDmg before resistance, minus this Stat's resistance divided by 10 and truncated.
    /// Attack 200 with values 50 and 0.5 gives 350, and resistance 95 removes 9, leaving 341. The
    /// result can go negative, and DecreaseHP treats that as 0.
    /// </summary>
    float CalcResultDmg2(int _dmgIndex, int _resIndex, float _value1, float _value2, Stat _attackerStat)
    {
        var v = 1f + _value2;
        lastCalcDmg = _attackerStat.GetTotalValue(_dmgIndex) * v + _value1;
        return lastCalcDmg - (int)(GetTotalValue(_resIndex) / 10f);
    }

    /// <summary>
    /// Callers pass the attacker's Stat here. It crits when its CRI_RATE exceeds a roll in 0..1, so
    /// a rate of 0 never crits and a rate above 1 always does. Returns CRI_DMG as the extra ratio,
    /// or 0.
    /// </summary>
    float GetCriDamage(Stat _target)
    {
        var cri_rate = _target.GetTotalValue(Parameter.ElementIndex.CRI_RATE);
        var randVal = UnityEngine.Random.Range(0f, 1f);
        if (cri_rate > randVal) {
            return _target.GetTotalValue(Parameter.ElementIndex.CRI_DMG);
        }
        return 0f;
    }

    /// <summary>
    /// _values[0] is a flat bonus and _values[1] a fractional multiplier bonus, as CalcResultDmg2
    /// uses them.
    /// </summary>
    float CalcPhysicalDamage(float[] _values, Stat _attackerStat)
    {
        return CalcResultDmg2((int)Parameter.ElementIndex.DMG_PHYSICAL, (int)Parameter.ElementIndex.RES_PHYSICAL, _values[0], _values[1], _attackerStat);
    }

    float CalcMagicalDamage(float[] _values, Stat _attackerStat)
    {
        return CalcResultDmg2((int)Parameter.ElementIndex.DMG_MAGIC, (int)Parameter.ElementIndex.RES_MAGIC, _values[0], _values[1], _attackerStat);
    }

    /// <summary>
    /// Heals only a living unit. Negative amounts become 0 and the rest is scaled by
    /// increaseHPRate; the cap uses customHPMax when set, like HPMax. Events report the scaled
    /// amount before capping: at 90 of 100, a 20 heal at rate 1.5 reports +30 but stores 100.
    /// </summary>
    void IncreaseHP(EffectData _eff, float _amount)
    {
        if(hp <= 0f) {
            return;
        }
        var adjAmount = Mathf.Max(0, _amount) * increaseHPRate;
        hp += adjAmount;
        float maxHP = totalParameter.GetValue(Parameter.ElementIndex.HP_MAX);
        if (customHPMax > 0f) {
            maxHP = customHPMax;
        }
        if (hp > maxHP) {
            hp = maxHP;
        }
        if(eventOnChangeHP != null)
        {
            eventOnChangeHP(_eff, agent, adjAmount);
        }
        if(globalEventOnChangeHP != null)
        {
            globalEventOnChangeHP(_eff, agent, adjAmount);
        }
    }

    /// <summary>
    /// Counts Die calls for a unit whose row has a death skill; the skill plays only when the count
    /// first reaches 1, and nothing here resets it.
    /// </summary>
    public int DeathAction
    {
        get
        {
            return deathAction;
        }
    }

    void Die(EffectData _eff)
    {
        Die(_eff, true);
    }
    /// <summary>
    /// alreadyDied guards against repeated death events. A hookDie returning true stops before the
    /// events and before alreadyDied is set, so a later Die runs again; by then HP is already 0 and
    /// the tweens are stopped.
    /// </summary>
    void Die(EffectData _eff, bool _checkDeathSkill)
    {
        if(alreadyDied) {
            return;
        }
        if (_checkDeathSkill) {
            // Looked up on this Stat's own agent's row; a skill id above 0 is played through
            // agent.GetAC() only on the first counted death.
            var deathSkill = agent.TableData.GetValueInt(CharacterTableKey.death_skill);
            if (deathSkill > 0) {
                if (++deathAction == 1) {
                    AData skillTd = GameDataRepository.Inst.GetSkillTableData(deathSkill);
                    agent.GetAC().Play(skillTd);
                }
            }
        }
        hp = 0f;
        iTween.Stop(_GameObject);
        if(hookDie != null && hookDie(this, _eff)) {
            return;
        }
        if(eventOnDie != null)
        {
            eventOnDie(this, _eff);
        }
        if(globalEventOnDie != null)
        {
            globalEventOnDie(this, _eff);
        }
        alreadyDied = true;
    }

    /// <summary>
    /// Lowers HP to HPMax times _rate if it is above that, else applies 0 damage: HPMax 1000, HP
    /// 800 and rate 0.5 take 300. The 0 case still runs DecreaseHP, so its hooks and events fire.
    /// </summary>
    void DecreaseHPRate(EffectData _eff, float _rate)
    {
        if(HP <= 0f) {
            return;
        }
        var decAmount = 0f;
        var remHPToBe = HPMax*_rate;
        if(remHPToBe >= HP) {
            decAmount = 0f;
        } else {
            decAmount = HP-remHPToBe;
        }
        DecreaseHP(_eff, decAmount);
    }

    /// <summary>
    /// Order matters. Dead units are skipped and negative amounts clamped first. eventDecreaseHP
    /// then sees the clamped request, hookDecreaseHP can cancel the whole hit by returning true,
    /// and only after that may globalEventDecAmountChanger rewrite the amount.
    /// </summary>
    void DecreaseHP(EffectData _eff, float _amount)
    {
        if(HP <= 0f) {
            return;
        }
        var amount = Mathf.Max(0f, _amount);
        if(eventDecreaseHP != null)
        {
            eventDecreaseHP(this, amount, lastDamageType, lastSubDamageType, _eff);
        }
        if (hookDecreaseHP != null && hookDecreaseHP(this, amount, lastDamageType, lastSubDamageType, _eff)) {
            return;
        }
        if (globalEventDecAmountChanger != null) {
            amount = globalEventDecAmountChanger(this, amount);
        }
        PrevHP = HP;
        hp = PrevHP - amount;
        // With HPMax 1000, rate 0.1 and HP 150, a 200 hit leaves HP at -50, so HP is set to 100
        // and the amount cut to 50. A negative rate restores HP but keeps the amount, so
        // LastDamage and the events still report the full hit.
        if (invincibleRate > 0f) {
            float calc = HPMax * invincibleRate;
            if (hp < calc) {
                amount -= (calc - hp);
                hp = calc;
            }
        } else if (invincibleRate < 0f) {
            hp = PrevHP;
        }
        LastDamage = amount;
        if(eventOnChangeHP != null)
        {
            // Listeners get the applied loss and, as the fourth argument, the raw requested
            // amount, both negated.
            eventOnChangeHP(_eff, agent, -amount, -_amount);
        }
        if(globalEventOnChangeHP != null)
        {
            globalEventOnChangeHP(_eff, agent, -amount, -_amount);
        }
        // Death from damage goes through the death-skill check.
        if (HP <= 0f) {
            Die(_eff);
        }
    }
    #region SET PARAMETER

    public void ReleaseParameter(float[] _values)
    {
        // Undoes ChangeParameter by negating the value while keeping the slot and the layer.
        ChangeParameter(new float[]{ -_values[0], _values[1], _values[2] });
    }

    /// <summary>
    /// _values packs the value, slot index and layer index as floats, truncated to int: {0.2, 6, 4}
    /// adds 0.2 to Affect1's MOVE_SPEED. Only that slot's total is recomputed, then the update
    /// events fire.
    /// </summary>
    public void ChangeParameter(float[] _values)
    {
        var value = _values[0];
        var paramIndex = (int)_values[1];
        var typeIndex = (int)_values[2];
        parameters[typeIndex].elements[paramIndex] += value;
        UpdateTotalParameter((Parameter.ElementIndex)paramIndex);
    }

    #endregion

    /// <summary>
    /// Attack adjust passed to the custom damage calculator; without skill data it is 1. The local
    /// agent here is the caster, not this Stat's agent. For a party caster using an active skill,
    /// the factor comes from the level table at that skill's level; otherwise it is the caster's
    /// own AtkAdjust.
    /// </summary>
    float GetAtkAdjust(EffectData _eff)
    {
        float adjust = 1f;
        if (_eff.skillData != null) {
            ActionAgent agent = _eff.actionAgent;
            if (CharacterTable.IsParty(agent.gameObject, agent.TableData)) {
                if (CharacterTable.IsActiveSkill(agent.TableData, _eff.skillData)) {
                    var skill = agent._Servant.GetSkill(_eff.skillData.GetValueInt(SkillTableKey.act_id));
                    adjust = GameDataRepository.Inst.GetLevelTableData(skill.level).GetValueSingle(LevelTableKey.atk_adjust);
                    return adjust;
                }
            }
            adjust = agent.AtkAdjust;
        }
        return adjust;
    }

    float GetHitRate(EffectData _eff)
    {
        // Attacker HIT minus this Stat's DODGE, floored at 0.03: HIT 0.9 against DODGE 0.95 gives
        // 0.03, so a small chance to land always remains.
        float result = Mathf.Max(_eff.actionAgent._Stat.GetTotalValue((int)Parameter.ElementIndex.HIT) - GetTotalValue(Parameter.ElementIndex.DODGE), 0.03f);
        return result;
    }

    /// <summary>
    /// Pre-resistance damage from the most recent damage call; SetDamage uses it as the pierce
    /// damage, so SetPhysicalDamage or SetMagicalDamage must set it just before.
    /// </summary>
    float lastCalcDmg;
    DamageType lastDamageType;
    SubDamageType lastSubDamageType;

    /// <summary>
    /// A pierce roll against this Stat's PIERCE_RATE comes first and skips both the hit and
    /// critical rolls, dealing lastCalcDmg instead of _damage. Otherwise a miss returns false
    /// without touching HP. Returns true only for a critical.
    /// </summary>
    bool SetDamage(EffectData _eff, float _damage)
    {
        float randVal = 0f;
        float resultDmg = 0f;
        lastSubDamageType = SubDamageType.Normal;

        // Decide Pierce
        randVal = UnityEngine.Random.Range(0f, 1f);
        bool bPierce = randVal < GetTotalValue(Parameter.ElementIndex.PIERCE_RATE);
        if (bPierce) {
            resultDmg = lastCalcDmg;
            TextFX.Inst.Set(TextFX.Inst.pierce, this.agent.transform);
            if (_eff.actionAgent.IsAlly()) {
                References2D.Inst.refInGameUI.hitInfoView.Show(BattleUI_HitInfo.Style.A, StringTable.Get("Ingame_MSG_Penetration_01"), StringTable.Get("Ingame_MSG_Penetration_02"));
            }
            lastSubDamageType = SubDamageType.Pierce;
        } else {
            randVal = UnityEngine.Random.Range(0f, 1f);
            if (randVal > GetHitRate(_eff)) {
                TextFX.Inst.Set(TextFX.Inst.dodge, this.agent.transform);
                return false;
            }

            float ratio = 0f;

            // Calc Critical Hit
            if (globalDelegateCalcCri == null) {
                // Built-in path: ratio is 1 plus the attacker's critical damage when the roll
                // succeeds, so a crit with CRI_DMG 0.5 multiplies by 1.5.
                ratio = 1f + GetCriDamage(_eff.actionAgent._Stat as Stat);
                resultDmg = _damage * ratio;
            } else {
                // With a custom calculator the crit roll is made here and the calculator returns
                // the crit damage; 1.1 only marks the hit, so the check below tags it Critical.
                var statInterface = _eff.actionAgent._Stat;
                var cri_rate = statInterface.GetTotalValue((int)Parameter.ElementIndex.CRI_RATE);
                randVal = UnityEngine.Random.Range(0f, 1f);
                if (cri_rate > randVal) {
                    resultDmg = (float)globalDelegateCalcCri(_damage, statInterface.GetTotalValue((int)Parameter.ElementIndex.CRI_DMG));
                    ratio = 1.1f;
                } else {
                    resultDmg = _damage;
                    ratio = 1f;
                    if (_eff.actionAgent == NewBattleInputSystem.Selected) {
                        References2D.Inst.refInGameUI.hitInfoView.Show(BattleUI_HitInfo.Style.C, StringTable.Get("Ingame_MSG_Normal_Damage_01"), ((int)resultDmg).ToString());
                    }
                }
            }


            // In the built-in path a crit whose CRI_DMG is 0 or less leaves ratio at or below 1,
            // so it is not tagged Critical.
            if (ratio > 1f) {
                lastSubDamageType = SubDamageType.Critical;
            }
        }

        // Post-roll adjustments in order: a listener rewrite, then the defenseScale fraction
        // removed, then a split by animation_hit when it is above 1, e.g. 300 with animation_hit 3
        // becomes 100.
        if (eventCalcFinalDamage != null) {
            resultDmg = eventCalcFinalDamage(this, resultDmg);
        }
        if (defenseScale > 0f) {
            resultDmg -= resultDmg * defenseScale;
        }
        if (_eff.skillData != null) {
            var hitCont = _eff.skillData.GetValueSingle(SkillTableKey.animation_hit);
            if (hitCont > 1f) {
                resultDmg /= hitCont;
            }
        }
        DecreaseHP(_eff, resultDmg);

        return lastSubDamageType == SubDamageType.Critical;
    }

    /// <summary>
    /// Without a custom calculator this uses CalcPhysicalDamage, which also sets lastCalcDmg. A
    /// custom calculator gets the caster, the attacker's DMG_PHYSICAL, this Stat's RES_PHYSICAL,
    /// the attack adjust and _values. It must return an object array with the damage at 0 and the
    /// pierce damage at 1, both boxed floats.
    /// </summary>
    public bool SetPhysicalDamage(EffectData _eff, float[] _values)
    {
        float resultDmg = 0f;
        if (globalDelegateCalcDmg == null) {
            resultDmg = CalcPhysicalDamage(_values, _eff.actionAgent._Stat as Stat);
        } else {
            object[] res = (object[])globalDelegateCalcDmg(_eff.actionAgent, _eff.actionAgent._Stat.GetTotalValue((int)Parameter.ElementIndex.DMG_PHYSICAL), totalParameter.elements[(int)Parameter.ElementIndex.RES_PHYSICAL], GetAtkAdjust(_eff), _values);
            resultDmg = (float)res[0];
            lastCalcDmg = (float)res[1];
        }
        // Set before SetDamage so that DecreaseHP's listeners see the type.
        lastDamageType = DamageType.Physical;
        return SetDamage(_eff, resultDmg);
    }

    /// <summary>
    /// Magical twin of SetPhysicalDamage, using DMG_MAGIC and RES_MAGIC.
    /// </summary>
    public bool SetMagicalDamage(EffectData _eff, float[] _values)
    {
        float resultDmg = 0f;
        if (globalDelegateCalcDmg == null) {
            resultDmg = CalcMagicalDamage(_values, _eff.actionAgent._Stat as Stat);
        } else {
            object[] res = (object[])globalDelegateCalcDmg(_eff.actionAgent, _eff.actionAgent._Stat.GetTotalValue((int)Parameter.ElementIndex.DMG_MAGIC), totalParameter.elements[(int)Parameter.ElementIndex.RES_MAGIC], GetAtkAdjust(_eff), _values);
            resultDmg = (float)res[0];
            lastCalcDmg = (float)res[1];
        }
        lastDamageType = DamageType.Magical;
        return SetDamage(_eff, resultDmg);
    }

    /// <summary>
    /// Bypasses pierce, hit, critical and defenseScale. A _values[1] of 0 means _values[0] is a
    /// flat amount; any other value makes it the HP fraction to bring HP down to, via
    /// DecreaseHPRate. Only lastDamageType is set, so the sub type seen by listeners is whatever
    /// the last SetDamage left.
    /// </summary>
    public void SetFixedDamage(EffectData _eff, float[] _values)
    {
        lastDamageType = DamageType.Fixed;
        var isPercentage = (int)_values[1];
        if (isPercentage == 0) {
            DecreaseHP(_eff, _values[0]);
        } else {
            DecreaseHPRate(_eff, _values[0]);
        }
    }

    public void SetHealing(EffectData _eff, float _heal)
    {
        this.IncreaseHP(_eff, _heal);
    }

    /// <summary>
    /// A _values[2] of 1 heals a fraction of this Stat's HPMax (0.25 of 1000 is 250). With no
    /// caster the heal is the flat _values[0]. Otherwise it is the caster's DMG_MAGIC times (1 +
    /// _values[1]) plus _values[0], so 100 with {30, 0.5, 0} gives 180.
    /// </summary>
    public float GetHealingAmount(EffectData _eff, float[] _values)
    {
        var isPercentage = (int)_values[2];
        if (isPercentage == 1) {
            return HPMax * _values[0];
        }
        if (_eff.actionAgent == null) {
            return _values[0];
        }
        return _eff.actionAgent._Stat.GetTotalValue((int)Parameter.ElementIndex.DMG_MAGIC) * (1f + _values[1]) + _values[0];
    }

    public void SetHealing(EffectData _eff, float[] _values)
    {
        var heal = GetHealingAmount(_eff, _values);
        this.IncreaseHP(_eff, heal);
    }




    /// <summary>
    /// Stores the caller's array itself as the base layer, so later edits to that array change this
    /// Stat; no total is recomputed.
    /// </summary>
    public void SetBaseParameter(float[] _elements)
    {
        parameters[baseIndex].elements = _elements;
    }

    /// <summary>
    /// Adds slot by slot over the base layer's length, so _add must be at least that long.
    /// </summary>
    public void AddBaseParameter(float[] _add)
    {
        for (int i = 0; i < parameters[baseIndex].elements.Length; ++i) {
            parameters [baseIndex].elements [i] += _add [i];
        }
    }

    /// <summary>
    /// Subtracts what SetLevelParameter added; passing the same array returns the base layer to its
    /// prior values. The level goes to 0.
    /// </summary>
    public void ReleaseLevelParamter(float[] _elements)
    {
        var currElems = parameters[baseIndex].elements;
        for(int i = 0; i < _elements.Length; ++i) {
            currElems[i] -= _elements[i];
        }
        lv = 0;
    }

    /// <summary>
    /// Adds level growth onto the base layer rather than replacing it, so two calls without a
    /// release count the growth twice.
    /// </summary>
    public void SetLevelParameter(int _lv, float[] _elements)
    {
        var currElems = parameters[baseIndex].elements;
        for(int i = 0; i < _elements.Length; ++i) {
            currElems[i] += _elements[i];
        }
        lv = _lv;
    }

    /// <summary>
    /// Adds into Affect1; like the other layer writers it leaves the totals stale until UpdateParam
    /// runs.
    /// </summary>
    public void SetAffectParameter(float[] _elements)
    {
        var currElems = parameters[affectIndex1].elements;
        for(int i = 0; i < _elements.Length; ++i) {
            currElems[i] += _elements[i];
        }
    }

    public void SetAffect2Parameter(float[] _elements)
    {
        var currElems = parameters[affectIndex2].elements;
        for(int i = 0; i < _elements.Length; ++i) {
            currElems[i] += _elements[i];
        }
    }

    /// <summary>
    /// Item layer bonus; ReleaseItemParameter with the same array reverses it.
    /// </summary>
    public void SetItemParameter(float[] _elements)
    {
        var currElems = parameters[itemIndex].elements;
        for(int i = 0; i < _elements.Length; ++i) {
            currElems[i] += _elements[i];
        }
    }

    public void ReleaseItemParameter(float[] _elements)
    {
        var currElems = parameters[itemIndex].elements;
        for(int i = 0; i < _elements.Length; ++i) {
            currElems[i] -= _elements[i];
        }
    }

    /// <summary>
    /// Raw layer value, not the total.
    /// </summary>
    float GetCurrentValue(int _typeIndex, int _elementIndex)
    {
        return parameters[_typeIndex].elements[_elementIndex];
    }

    #region CALCURATES

    /**
    * EQ1
    * mid = sum(Item + Passvie1)
    * 
    * EQ2
    * mid = Base * (1 + sum(Item + Passive1));
    * 
    * EQ3
    * mid = ( Base + Item ) * (1 + Passive1);
    * 
    * EQ4
    * mid = Base + Item + Passive1;
    * 
    * EQ5
    * mid = Passive1;
    * 
    * EQ6
    * mid = ( Base + Item + Passive1 ) * (1 + Passvie2);
    **/

    // EQu1 : mid = sum(Item + Passvie1)

    float CalcMidValueEQ1(int _index)
    {
        return GetCurrentValue((int)Parameter.TypeIndex.Item, _index) + GetCurrentValue((int)Parameter.TypeIndex.Passive1, _index);
    }

    // EQ2 : mid = Base * (1 + sum(Item + Passive1));

    float CalcMidValueEQ2(int _index)
    {
        float baseValue = GetCurrentValue((int)Parameter.TypeIndex.Base, _index);
        float itemValue = GetCurrentValue((int)Parameter.TypeIndex.Item, _index);
        float passive1Value = GetCurrentValue((int)Parameter.TypeIndex.Passive1, _index);
        return baseValue*(1f + (itemValue + passive1Value));
    }

    // EQ3 : mid = ( Base + Item ) * (1 + Passive1);

    float CalcMidValueEQ3(int _index)
    {
        float baseValue = GetCurrentValue((int)Parameter.TypeIndex.Base, _index);
        float itemValue = GetCurrentValue((int)Parameter.TypeIndex.Item, _index);
        float passive1Value = GetCurrentValue((int)Parameter.TypeIndex.Passive1, _index);
        return (baseValue + itemValue)*(1f + passive1Value);
    }

    // EQ4 : mid = Base + Item + Passive1;

    float CalcMidValueEQ4(int _index)
    {
        return GetCurrentValue((int)Parameter.TypeIndex.Base, _index)
    + GetCurrentValue((int)Parameter.TypeIndex.Item, _index)
    + GetCurrentValue((int)Parameter.TypeIndex.Passive1, _index);
    }

    // EQ5 : mid = Passive1;

    float CalcMidValueEQ5(int _index)
    {
        return GetCurrentValue((int)Parameter.TypeIndex.Passive1, _index);
    }

    // EQ6 : mid = ( Base + Item + Passive1 ) * (1 + Passvie2);

    float CalcMidValueEQ6(int _index)
    {
        float baseValue = GetCurrentValue((int)Parameter.TypeIndex.Base, _index);
        float itemValue = GetCurrentValue((int)Parameter.TypeIndex.Item, _index);
        float passive1Value = GetCurrentValue((int)Parameter.TypeIndex.Passive1, _index);
        float passive2Value = GetCurrentValue((int)Parameter.TypeIndex.Passive2, _index);
        return (baseValue + itemValue + passive1Value) * (1f + passive2Value);
    }

    #endregion

    /**
    * EQ1
    * total = 1 + mid
    * 
    * EQ2
    * total = mid * (1 + Affect1);
    * 
    * EQ4
    * total = mid + Affect1;
    * 
    * EQ5
    * total = (mid + Affect1) * (1 + Affect2);
    **/

    // EQ1 : total = 1 + mid;

    float CalcTotalValueEQ1(int _index, float _midValue)
    {
        return 1f + _midValue;
    }

    // EQ2 : total = mid * (1 + Affect1);

    float CalcTotalValueEQ2(int _index, float _midValue)
    {
        float affect1Value = GetCurrentValue((int)Parameter.TypeIndex.Affect1, _index);
        return _midValue * (1f + affect1Value);
    }

    // EQ4 : total = mid + Affect1;

    float CalcTotalValueEQ4(int _index, float _midValue)
    {
        return _midValue + GetCurrentValue((int)Parameter.TypeIndex.Affect1, _index);
    }

    // EQ5 : total = (mid + Affect1) * (1 + Affect2);

    float CalcTotalValueEQ5(int _index, float _midValue)
    {
        float affect1Value = GetCurrentValue((int)Parameter.TypeIndex.Affect1, _index);
        float affect2Value = GetCurrentValue((int)Parameter.TypeIndex.Affect2, _index);
        return (_midValue + affect1Value) * (1f + affect2Value);
    }

    /**
     * CalcActiveValue : currentValue = totalValue * activeValue or currentValue = totalValue + activeValue
     * */

    public static float CalcActiveValueEQ1(float _totalValue, float _activeValue)
    {
        return _totalValue * _activeValue;
    }

    public static float CalcActiveValueEQ2(float _totalValue, float _activeValue)
    {
        return _totalValue + _activeValue;
    }

    #region UPDATE TOTAL PARAMETER

    /// <summary>
    /// ATK_SPEED ignores the Base layer and is 1 + Item + Passive1 + Affect1: item 0.1, passive
    /// 0.05 and affect -0.2 give 0.95.
    /// </summary>
    void UpdateTotalAtkSpeed()
    {
        var midValue = CalcMidValueEQ1((int)Parameter.ElementIndex.ATK_SPEED);
        totalParameter.elements[(int)Parameter.ElementIndex.ATK_SPEED] = 1f + CalcTotalValueEQ4((int)Parameter.ElementIndex.ATK_SPEED, midValue);
    }

    /// <summary>
    /// Base times (1 + Item + Passive1) times (1 + Affect1): base 5, item 0.2 and affect -0.5 give
    /// 3.
    /// </summary>
    void UpdateTotalMoveSpeed()
    {
        var midValue = CalcMidValueEQ2((int)Parameter.ElementIndex.MOVE_SPEED);
        totalParameter.elements[(int)Parameter.ElementIndex.MOVE_SPEED] = CalcTotalValueEQ2((int)Parameter.ElementIndex.MOVE_SPEED, midValue);
    }

    /// <summary>
    /// Only EQ3 applies, so Passive2 and both affect layers have no effect on damage: (100 + 20)
    /// times 1.1 gives 132.
    /// </summary>
    void UpdateTotalDmgPhysical()
    {
        int index = (int)Parameter.ElementIndex.DMG_PHYSICAL;
        var midValue = CalcMidValueEQ3(index);
        totalParameter.elements[index] = midValue;
    }

    void UpdateTotalDmgMagic()
    {
        int index = (int)Parameter.ElementIndex.DMG_MAGIC;
        var midValue = CalcMidValueEQ3(index);
        totalParameter.elements[index] = midValue;
    }

    /// <summary>
    /// Passive2 and Affect2 act as multipliers, and Affect1 is a flat add after the passives.
    /// </summary>
    void UpdateTotalResPhysical()
    {
        int index = (int)Parameter.ElementIndex.RES_PHYSICAL;
        var midValue = CalcMidValueEQ6(index);
        totalParameter.elements[index] = CalcTotalValueEQ5(index, midValue);
    }

    void UpdateTotalResMagic()
    {
        int index = (int)Parameter.ElementIndex.RES_MAGIC;
        var midValue = CalcMidValueEQ6(index);
        totalParameter.elements[index] = CalcTotalValueEQ5(index, midValue);
    }

    /// <summary>
    /// Base 1000, item 200 and Passive1 0.1 give 1320, and an Affect2 of -0.5 halves that to 660.
    /// HP above the new max is cut down to it, and customHPMax is not consulted here.
    /// </summary>
    void UpdateTotalHPMax()
    {
        int index = (int)Parameter.ElementIndex.HP_MAX;
        var midValue = CalcMidValueEQ3(index);
        totalParameter.elements[index] = CalcTotalValueEQ5(index, midValue);
        if(hp > totalParameter.elements[index]) {
            hp = totalParameter.elements[index];
        }
    }

    /// <summary>
    /// Plain sum of Base, Item, Passive1 and Affect1.
    /// </summary>
    void UpdateTotalCri()
    {
        int index = (int)Parameter.ElementIndex.CRI_RATE;
        var midValue = CalcMidValueEQ4(index);
        totalParameter.elements[index] = CalcTotalValueEQ4(index, midValue);
    }

    void UpdateTotalCriDmg()
    {
        int index = (int)Parameter.ElementIndex.CRI_DMG;
        var midValue = CalcMidValueEQ4(index);
        totalParameter.elements[index] = CalcTotalValueEQ4(index, midValue);
    }

    /// <summary>
    /// The same plain sum, shared by the resistances and rate stats routed here.
    /// </summary>
    void UpdateResistState(int _index)
    {
        var midValue = CalcMidValueEQ4(_index);
        totalParameter.elements[_index] = CalcTotalValueEQ4(_index, midValue);
    }

    /// <summary>
    /// Starts from 1, so with all layers empty the result is 1, and 0.2 in Item gives 1.2.
    /// </summary>
    void UpdateGaugeUp()
    {
        int index = (int)Parameter.ElementIndex.GAUGE_UP;
        var midValue = 1f + CalcMidValueEQ4(index);
        totalParameter.elements[index] = CalcTotalValueEQ4(index, midValue);
    }

    #endregion

    #region UPDATE PARAMETERS

    /// <summary>
    /// Recomputes one total unless UseCalculator is set; in that case the totals are left to
    /// outside code, but the events still fire. AllFlags or NUM reach the default branch and throw.
    /// The global event gets the index, the instance event only the Stat.
    /// </summary>
    void UpdateTotalParameter(Parameter.ElementIndex _index)
    {
        if (!UseCalculator) {
            switch(_index) {
            case Parameter.ElementIndex.DMG_PHYSICAL:
                UpdateTotalDmgPhysical();
                break;
            case Parameter.ElementIndex.DMG_MAGIC:
                UpdateTotalDmgMagic();
                break;
            case Parameter.ElementIndex.RES_PHYSICAL:
                UpdateTotalResPhysical();
                break;
            case Parameter.ElementIndex.RES_MAGIC:
                UpdateTotalResMagic();
                break;
            case Parameter.ElementIndex.HP_MAX:
                UpdateTotalHPMax();
                break;
            case Parameter.ElementIndex.ATK_SPEED:
                UpdateTotalAtkSpeed();
                break;
            case Parameter.ElementIndex.MOVE_SPEED:
                UpdateTotalMoveSpeed();
                break;
            case Parameter.ElementIndex.CRI_RATE:
                UpdateTotalCri();
                break;
            case Parameter.ElementIndex.CRI_DMG:
                UpdateTotalCriDmg();
                break;
            case Parameter.ElementIndex.RES_COLD:
            case Parameter.ElementIndex.RES_FIRE:
            case Parameter.ElementIndex.RES_ELEC:
            case Parameter.ElementIndex.RES_SLOW:
            case Parameter.ElementIndex.RES_STUN:
            case Parameter.ElementIndex.HP_RESTORE:
            case Parameter.ElementIndex.PIERCE_RATE:
            case Parameter.ElementIndex.GAUGE_RESTORE:
            case Parameter.ElementIndex.EVASION:
            case Parameter.ElementIndex.HIT:
            case Parameter.ElementIndex.DODGE:
                UpdateResistState((int)_index);
                break;
            case Parameter.ElementIndex.GAUGE_UP:
                UpdateGaugeUp();
                break;
            default:
                throw new Exception();
            }
        }
        if (globalEventOnUpdateParam != null) {
            globalEventOnUpdateParam(this, _index);
        }
        if (eventOnUpdateParam != null) {
            eventOnUpdateParam(this);
        }
    }

    /// <summary>
    /// Recomputes each total listed below. RES_STUN, HP_RESTORE, GAUGE_RESTORE and EVASION are not
    /// listed, so their totals change only through ChangeParameter. Listeners receive AllFlags.
    /// </summary>
    public void UpdateParam()
    {
        if (!UseCalculator) {
            UpdateTotalDmgPhysical();
            UpdateTotalDmgMagic();
            UpdateTotalResPhysical();
            UpdateTotalResMagic();
            UpdateTotalHPMax();
            UpdateTotalAtkSpeed();
            UpdateTotalMoveSpeed();
            UpdateTotalCri();
            UpdateTotalCriDmg();
            UpdateResistState((int)Parameter.ElementIndex.RES_COLD);
            UpdateResistState((int)Parameter.ElementIndex.RES_FIRE);
            UpdateResistState((int)Parameter.ElementIndex.RES_ELEC);
            UpdateResistState((int)Parameter.ElementIndex.RES_SLOW);
            UpdateResistState((int)Parameter.ElementIndex.PIERCE_RATE);
            UpdateResistState((int)Parameter.ElementIndex.HIT);
            UpdateResistState((int)Parameter.ElementIndex.DODGE);
            UpdateGaugeUp();
        }
        if (globalEventOnUpdateParam != null) {
            globalEventOnUpdateParam(this, Parameter.ElementIndex.AllFlags);
        }
        if (eventOnUpdateParam != null) {
            eventOnUpdateParam(this);
        }
    }

    #endregion

    /// <summary>
    /// Public entry to Die with the death-skill check; Die zeroes HP itself.
    /// </summary>
    public void ForceDie (EffectData _eff)
    {
        Die (_eff);
    }

    /// <summary>
    /// Indexed by TypeIndex.
    /// </summary>
    Stat.Parameter[] parameters;
    float hp;

    int lv = 1;
    /// <summary>
    /// Cached results of the Update formulas, read by all the combat code.
    /// </summary>
    Stat.Parameter totalParameter = new Stat.Parameter();

    /// <summary>
    /// Defaults to 1; here it is only stored and returned by StageFactor.
    /// </summary>
    float stageFactor = 1f;

    float increaseHPRate = 1f;
    float customHPMax;
    /// <summary>
    /// Accumulated 0..1 damage reduction from SetDefenseScale.
    /// </summary>
    float defenseScale;

    ActionAgent agent;

    /// <summary>
    /// Layer indices used by the layer writers.
    /// </summary>
    static readonly int baseIndex = (int)Stat.Parameter.TypeIndex.Base;
    static readonly int itemIndex = (int)Stat.Parameter.TypeIndex.Item;
    static readonly int passiveIndex1 = (int)Stat.Parameter.TypeIndex.Passive1;
    static readonly int passiveIndex2 = (int)Stat.Parameter.TypeIndex.Passive2;
    static readonly int affectIndex1 = (int)Stat.Parameter.TypeIndex.Affect1;
    static readonly int affectIndex2 = (int)Stat.Parameter.TypeIndex.Affect2;

    public enum DamageType
    {
        Physical, Magical, Fixed
    }

    /// <summary>
    /// Int overload, so loops over slots can test without a cast.
    /// </summary>
    public static bool IsPercentage(int _index)
    {
        return IsPercentage((Parameter.ElementIndex)_index);
    }

    /// <summary>
    /// Rate-style stats stored as fractions and shown times 100; resistances, damage and HP_MAX are
    /// not.
    /// </summary>
    public static bool IsPercentage(Parameter.ElementIndex _index)
    {
        switch(_index) {
        case Parameter.ElementIndex.ATK_SPEED:
        case Parameter.ElementIndex.MOVE_SPEED:
        case Parameter.ElementIndex.CRI_RATE:
        case Parameter.ElementIndex.CRI_DMG:
        case Parameter.ElementIndex.GAUGE_UP:
        case Parameter.ElementIndex.HP_RESTORE:
        case Parameter.ElementIndex.PIERCE_RATE:
        case Parameter.ElementIndex.GAUGE_RESTORE:
        case Parameter.ElementIndex.EVASION:
        case Parameter.ElementIndex.HIT:
        case Parameter.ElementIndex.DODGE:
            return true;
        default:
            return false;
        }
    }

    #region STATIC PARAMETERS


    /// <summary>
    /// Per instance, despite the region name; see SetInvincibleRate for the meaning of its sign.
    /// </summary>
    float invincibleRate = 0f;
    /// <summary>
    /// Static: true makes every Stat skip its own total formulas.
    /// </summary>
    public static bool UseCalculator = false;
    public static DelegateCalculator globalDelegateCalcDmg;
    public static DelegateCalculator globalDelegateCalcPierce;
    public static DelegateCalculator globalDelegateCalcCri;
    public static DelegateCalculator globalDelegateCalcResistRate;
    /// <summary>
    /// Can rewrite a hit's amount in DecreaseHP after the hooks and before the floor, for every
    /// Stat.
    /// </summary>
    public static FloatDelegateParams globalEventDecAmountChanger;

    #endregion

    /// <summary>
    /// Fired before the cancel hook, with the clamped request.
    /// </summary>
    public BaseDelegateParams eventDecreaseHP;
    /// <summary>
    /// Returning true cancels the hit: no HP change, no events after eventDecreaseHP, no death.
    /// </summary>
    public CheckerDelegateParams hookDecreaseHP;
    /// <summary>
    /// Receives the post-roll damage in SetDamage and returns the value to use.
    /// </summary>
    public FloatDelegateParams eventCalcFinalDamage;
    /// <summary>
    /// Returning true suppresses the death events and leaves alreadyDied false.
    /// </summary>
    public CheckerDelegateParams hookDie;

    /// <summary>
    /// Set after the death events; cleared by InitHP and by SetHP to a positive value.
    /// </summary>
    bool alreadyDied;
    int deathAction;

    /// <summary>
    /// Outcome of the last SetDamage, reset to Normal at its start.
    /// </summary>
    public enum SubDamageType
    {
        Normal, Critical, Pierce
    }
}
}
