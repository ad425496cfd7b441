// Stand-in for the Unity engine (UnityEngine): the UniLinq namespace Unity ships (its own copy of LINQ); scripts that name it use System.Linq's operators; not Unity's code.
namespace UniLinq
{
    /// <summary>Anchors the namespace: UniLinq's operators are the same as System.Linq.Enumerable's.</summary>
    internal static class UniLinqNamespace { }
}
