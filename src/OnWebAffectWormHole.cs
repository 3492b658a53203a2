/*
 * Each web message shows one more web object, up to the length of the list, and keeps earlier ones
 * shown. Unweb, which Awake also runs, hides them all.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class OnWebAffectWormHole : MonoBehaviour {
  public List<GameObject> webObjects = null;
  private int level = 0;

  void Awake() {
    OnUnweb();
  }

  void OnWeb() {
    // Once level reaches the count, further webs re-show the last object.
    level = System.Math.Min(level + 1, webObjects.Count);
    webObjects[level - 1].SetActive(true);
  }

  void OnUnweb() {
		foreach (GameObject obj in webObjects) {
			obj.SetActive(false);
		}
    level = 0;
  }
}
