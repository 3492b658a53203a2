using UnityEngine;

/// <summary>
/// Holds a reference to a physics prop. It exists as it's own class so inspector submeshes work.
/// </summary>
[ExecuteInEditMode]
public class PropEntity : MonoBehaviour {

  /// <summary>
  /// Excluded from serialization, so it must be assigned at runtime.
  /// </summary>
  [System.NonSerialized]
  public Prop Prop;


  private void Awake() {
    // Collection the object and all its children
    var transforms = GetComponentsInChildren<Transform>();
    // Set the layer to the prop layer so that the hex interaction doesn't hit it
    foreach (var transform in transforms) {
      // NameToLayer returns -1 when no layer named "Prop" is defined.
      transform.gameObject.layer = LayerMask.NameToLayer("Prop");
      transform.gameObject.tag = "Prop";
    }
  }

}
