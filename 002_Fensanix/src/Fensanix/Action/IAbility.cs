namespace Fensanix.Action
{
    /// 이펙트가 대상에게 거는 능력 하나
    public interface IAbility
    {
        void Release();
        void Reset();
    }
}
