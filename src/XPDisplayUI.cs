/*
 * Shows a running XP total: Start loads the saved value from StatHelper, each ShowExperienceEvent
 * adds its xp, and the label is rewritten after every change.
 */
using UnityEngine;

public class XPDisplayUI : MonoBehaviour
{
	public UILabel grubs;

	int xp;

	private void Start()
	{
		EventManager.Instance.AddListener<ShowExperienceEvent>(OnShowExperienceEvent);
		xp = StatHelper.LoadXP();
		UpdateDisplay();
	}

	private void OnDestroy()
	{
		EventManager.Instance.RemoveListener<ShowExperienceEvent>(OnShowExperienceEvent);
	}

	private void OnShowExperienceEvent(ShowExperienceEvent evt)
	{
		xp += evt.xp;
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		grubs.text = xp.ToString();
	}
}
