/*
 * Swaps the target sprite between two sprite names on each click, with the first click showing
 * alternateState. Without an assigned target it uses the first UISprite on this object or its
 * children.
 */
using UnityEngine;

public class UIButtonImageToggle : MonoBehaviour
{
	public UISprite target;
	public string initialState;
	public string alternateState;

	private bool mToggled = false;

	void Awake()
	{
		if (target == null)
        {
            target = GetComponentInChildren<UISprite>();
        }
	}

	void Start()
	{
		mToggled = false;
	}

	void OnClick()
	{
		target.spriteName = mToggled ? initialState : alternateState;
		mToggled = !mToggled;
	}
}
