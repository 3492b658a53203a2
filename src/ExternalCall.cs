/*
 * On an OnClick message, calls the named function in the hosting web page with the parameter
 * strings, but only while the component is enabled and its trigger is OnClick.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExternalCall : MonoBehaviour {
	
	public enum Trigger {
		OnClick
	}
	
	public string functionName;
	public Trigger trigger;
	public List<string> parameters = new List<string>();
	
	void OnClick() {
		if (enabled && trigger == Trigger.OnClick) {
			Application.ExternalCall(functionName, parameters.ToArray());
		}
	}
}
