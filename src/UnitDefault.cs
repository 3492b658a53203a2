/*
 * Holds a Unit and an index, editable in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class UnitDefault : MonoBehaviour {
    public Unit unit;
    public int  templateIndex;
}
