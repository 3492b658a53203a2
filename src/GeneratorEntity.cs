/*
 * Holds a Generator reference on a game object through a property.
 */
using UnityEngine;

public class GeneratorEntity : MonoBehaviour
{
   private Generator generator;

   public Generator Generator
   {
      get { return this.generator; }
      set { this.generator = value; }
   }
}
