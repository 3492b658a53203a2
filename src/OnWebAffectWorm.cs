/*
 * Toggles a worm's head web: hidden in Awake and shown on web. On unweb it is hidden again with a
 * break effect and a melee animation, and the coroutine finishes once idle resumes.
 */
using System.Collections;
using UnityEngine;

public sealed class OnWebAffectWorm : MonoBehaviour {
  public GameObject headWeb = null;
  public GameObject webBreakPrefab = null;
  public Transform webBreakAnchor = null;

  void Awake() {
    headWeb.SetActive(false);
  }

  IEnumerator OnWeb() {
    headWeb.SetActive(true);
    // OnWeb contains no yield, so it is not an iterator: it shows the web at once and returns
    // null.
    return null;
  }

  IEnumerator OnUnweb() {
    headWeb.SetActive(false);

    GameObject effect = (GameObject)Object.Instantiate(webBreakPrefab, webBreakAnchor.transform.position, webBreakAnchor.transform.rotation);
    effect.transform.parent = webBreakAnchor;

    animation.Play("AttackMelee1");
    animation.PlayQueued("IdleNormal");

    while (!animation.IsPlaying("IdleNormal")) {
      yield return null;
    }
  }

  void OnDeath() {
    // A webbed worm breaks its web as it dies, as OnWebAffectUnit does with its snare.
    if (headWeb.activeSelf) {
      StartCoroutine(OnUnweb());
    }
  }
}
