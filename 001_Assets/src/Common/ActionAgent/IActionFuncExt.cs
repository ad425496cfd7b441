namespace Torvaria
{
    /// <summary>
    /// ActionAgent 가 이펙트 적용 때 쓰는 확장 기능.
    /// </summary>
    public interface IActionFuncExt
    {
        /// <summary>
        /// _abilityID (AbilityIndex) 능력에 면역(무력화)인지.
        /// </summary>
        bool IsIncapacitation(int _abilityID);
    }
}
