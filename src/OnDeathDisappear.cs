/*
 * On death, waits a random time within delay ± fuzz, then sinks the object 3 units over 10 seconds
 * with iTween and destroys it as the sink ends.
 */
using System.Collections;
using UnityEngine;

public sealed class OnDeathDisappear : MonoBehaviour {
  public float delay = 0f;
  public float fuzz = 0f;

  public void OnDeath() {
    float wait = Random.Range(delay - fuzz, delay + fuzz);
    StartCoroutine(Disappear(wait));
  }

  private IEnumerator Disappear(float wait) {
    yield return new WaitForSeconds(wait);
    iTween.MoveAdd(gameObject, iTween.Hash("amount", new Vector3(0, -3, 0), "time", 10f, "easetype", iTween.EaseType.linear));
    Destroy(gameObject, 10);
  }
}
