/*
 * Shows an on/off switch by sliding a thumb and showing or hiding a foreground object. Initialize
 * sets the state without notifying anyone and is ignored once SetEnabled(false) has run.
 * ChangeState flips the state and sends functionName with the new bool to messageTarget.
 */
using UnityEngine;

public class UIToggleSwitch : MonoBehaviour
{
	private bool on = false;
	public GameObject thumb;
	public GameObject foreground;
	public float slideDistance;
	/// <summary>
	/// Setting On places the thumb at slideDistance on local x when on, or at the origin when off.
	/// </summary>
	private bool On {
		get { return on; }
		set {
			on = value;
			if (on) {
				thumb.transform.localPosition = new Vector3(slideDistance, 0, 0);
			}
			else {
				thumb.transform.localPosition = new Vector3(0, 0, 0);
			}
			foreground.SetActive(on);
		}
	}

	public GameObject messageTarget;
	public string functionName;

	private bool isEnabled = true;

	public void SetEnabled(bool enabled)
	{
		isEnabled = enabled;
		GetComponent<BoxCollider>().enabled = enabled;
		thumb.GetComponent<BoxCollider>().enabled = enabled;
	}

	
	// Use this for initialization
	void Awake ()
	{
		foreground.SetActive(false);
	}

	public void Initialize(bool stateOn)
	{
		if(isEnabled)
		{
			On = stateOn;
		}
	}

	public void ChangeState () {
		Set(!On);
	}

	private void Set(bool val) {
		On = val;
		if (messageTarget != null && !string.IsNullOrEmpty(functionName)) {
			messageTarget.SendMessage(functionName, On, SendMessageOptions.DontRequireReceiver);
		}
	}
}
