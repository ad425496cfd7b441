/*
 * Declares a combat stat holder with current HP, maximum HP and their rate, per-element totals,
 * attack and move speed, and a call that makes it instantly fatal. HP-change and death listeners
 * can attach through the events or through the global Register and Unregister pairs. Damage,
 * pierce, critical and resist-rate logic is plugged in as DelegateCalculator callbacks.
 */
using System;
using Fensanix;
using static Fensanix.Util;

namespace Fensanix.Action
{
    public interface IStat
    {
        float HP { get; }
        
        float HPMax { get; }
        
        float HPRate { get; }

        void RegisterGlobalEventOnChangeHP(BaseDelegateParams _listener);
        
        void UnregisterGlobalEventOnChangeHP(BaseDelegateParams _listener);

        void RegisterGlobalEventOnDie(BaseDelegateParams _listener);
        
        void UnregisterGlobalEventOnDie(BaseDelegateParams _listener);

        void RegisterDmgCalculator(DelegateCalculator _calc);
        
        void RegisterPierceCalculator(DelegateCalculator _calc);
        
        void RegisterCriCalculator(DelegateCalculator _calc);
        
        void RegisterResistRateCalculator(DelegateCalculator _calc);

        event BaseDelegateParams eventOnChangeHP;

        event BaseDelegateParams eventOnDie;

        event BaseDelegateParams eventOnUpdateParam;
        
        float GetTotalValue(int _elemIndex);
        
        float GetCurrentAttackSpeed();
        
        float GetCurrentSpeed();

        void SetInstantlyFatal();
    }
}
