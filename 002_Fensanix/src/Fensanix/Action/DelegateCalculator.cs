namespace Fensanix.Action
{
    /// 스탯 계산식을 바꿔 끼우는 델리게이트 (공격자, 값들... -> 결과)
    public delegate object DelegateCalculator(params object[] _params);
}
