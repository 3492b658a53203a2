/*
 * Opens the page field in a browser when an OnClick message reaches this object while the
 * component is enabled and its trigger is OnClick.
 */
using UnityEngine;

public class LinkToWebpage : MonoBehaviour {

	public enum Trigger
	{
		OnClick
	}

	public string page;

	public Trigger trigger;

	void OnClick ()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            OpenURL(page);
        }
	}

    void OpenURL()
    {
        OpenURL(page);
    }

    void OpenURL(string url)
    {
        // Doesn't work in chrome, see https://bugs.chromium.org/p/chromium/issues/detail?id=363189        
        Application.OpenURL(page);
    }
}
