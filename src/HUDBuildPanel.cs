/*
 * Removes its whole game object as soon as the component wakes.
 */
using UnityEngine;

public sealed class HUDBuildPanel : MonoBehaviour
{
   private const string LABEL_FORMAT = "{0} <{1}> Build# {2} at {3}";
   private const string DATE_FORMAT = "dd/MM/yy h:mm tt";

   public UILabel label;

   private void Awake()
   {
		Destroy( this.gameObject );
   }
}
