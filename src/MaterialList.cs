using UnityEngine;

/// <summary>
/// This is a hack.  Unity doesn't directly support prefabs which
/// have multiple materials.
/// </summary>
public sealed class MaterialList : MonoBehaviour
{
    public Material[] materials;

    /// <summary>
    /// Indexes straight into materials, so an index out of range throws.
    /// </summary>
    public Material this[int i]
    {
        get { return materials[i]; }
    }
}
