/*
 * Spawns a copy of the prefab under the UI camera that renders the prefab's layer, or under that
 * camera's anchor, points its UnitHUD at this object, then removes this component.
 */
using UnityEngine;

[AddComponentMenu( "NGUI/Examples/Add Unit HUD" )]
public class AddUnitHUD : MonoBehaviour
{
   public GameObject prefab;

   void Start()
   {
      if (prefab != null)
      {
         UICamera cam = UICamera.FindCameraForLayer( prefab.layer );
         if (cam != null)
         {
            GameObject parent = cam.gameObject;
            UIAnchor anchor = parent.GetComponent<UIAnchor>();
            // If the camera object also holds a UIAnchor, that same object stays the parent.
            if (anchor != null) parent = anchor.gameObject;

            GameObject inst = Instantiate( prefab ) as GameObject;
            Transform t = inst.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;

            UnitHUD hud = inst.GetComponent<UnitHUD>();
            // The HUD tracks the transform of the object this component sits on.
            if (hud != null) hud.target = transform;
         }
         else
         {
            Debug.LogWarning( "No camera found for layer " + LayerMask.LayerToName( prefab.layer ), gameObject );
         }
      }
      // Runs whether or not anything was spawned, so the setup happens once per object.
      Destroy( this );
   }
}
