// Stand-in for Melee Weapon Trail (Unify community script): the trail's settings and switches with nothing drawn; not the script's code.
using UnityEngine;

/// <summary>A sword trail: while Emit is on (and the component enabled) it would leave a trail of LifeTime seconds in Colors using Mat.</summary>
public class MeleeWeaponTrail : MonoBehaviour
{
    [SerializeField] bool _emit = true;
    public bool Emit { get { return _emit; } set { _emit = value; } }
    public float LifeTime = 1f;
    public Color[] Colors;
    public Material Mat;
    /// <summary>True while a trail would be drawn.</summary>
    public bool IsEmitting { get { return _emit && enabled && gameObject.activeInHierarchy; } }
}
