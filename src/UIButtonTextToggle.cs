/*
 * Swaps the target label's text between two strings on each click, with the first click showing
 * alternateState. Without an assigned target it uses the first UILabel on this object or its
 * children.
 */
using UnityEngine;

public class UIButtonTextToggle : MonoBehaviour
{
	public UILabel target;
	public string initialState = "Show";
	public string alternateState = "Hide";

	private bool mToggled = false;

	void Awake()
	{
		if (target == null)
        {
            target = GetComponentInChildren<UILabel>();
        }
	}

	void Start()
	{
		mToggled = false;
	}

	void OnClick()
	{
		target.text = mToggled ? initialState : alternateState;
		mToggled = !mToggled;
	}
}
