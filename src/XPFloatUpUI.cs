/*
 * Floats the object up 100 local units while fading its label to zero alpha, both over
 * transitionTime seconds.
 */
using UnityEngine;

public class XPFloatUpUI : MonoBehaviour
{
	public UILabel grubAmount;
	public float transitionTime = 1f;

	private void Start()
	{
		iTween.MoveTo(gameObject,
			iTween.Hash("position", transform.localPosition + new Vector3(0, 100),
				"islocal", true,
				"time", transitionTime,
				"easetype", iTween.EaseType.easeOutSine));
		TweenAlpha.Begin(grubAmount.gameObject, transitionTime, 0f);
	}
}
