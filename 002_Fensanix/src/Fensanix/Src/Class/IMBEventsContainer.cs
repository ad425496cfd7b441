namespace Fensanix
{
    /// MonoBehaviourEvents 를 가진 객체
    public interface IMBEventsContainer
    {
        MonoBehaviourEvents MBEvents { get; }
    }
}
