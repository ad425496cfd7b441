// Stand-in for Decal System (Edelweiss): a decals component holding its material; no decal meshes are built; not the plug-in's code.
using UnityEngine;

namespace DecalSystem
{
    /// <summary>Base of the decal components: the material the decals are drawn with.</summary>
    public abstract class Decals : MonoBehaviour
    {
        [SerializeField] Material m_CurrentMaterial;
        /// <summary>The decals' material (a blank one until set).</summary>
        public Material CurrentMaterial
        {
            get { return m_CurrentMaterial ?? (m_CurrentMaterial = new Material(Shader.Find("Decal/Diffuse")) { name = name + " (Decal)" }); }
            set { m_CurrentMaterial = value; }
        }
    }
}

/// <summary>The decals component scripts put on a decal object.</summary>
public class DS_Decals : DecalSystem.Decals { }
