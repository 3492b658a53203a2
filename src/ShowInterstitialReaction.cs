using System;

[Serializable]
public sealed class ShowInterstitialReaction : GeneratorReaction
{
	/// <summary>
	/// The resource path to the interstitial to show.
	/// </summary>
	public string resourcePath;
	
	/// <summary>
	/// The fade time <b>in seconds</b> for fading in and out the interstitial.
	/// </summary>
	public float fadeTime;
	
	/// <summary>
	/// The duration <b>in seconds</b> for the interstitial to be active. Note the fade in and fade out times are included.
	/// </summary>
	public float duration;

	/// <summary>
	/// Forces Quest to fade out the interstitial and send Finish Dialogue Event before the reaction finishes. Default false.
	/// </summary>
	public bool finishBeforeFading;
	
	public static new ShowInterstitialReaction Create()
	{
		return CreateInstance<ShowInterstitialReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		// duration already includes the fades.
		EventManager.Instance.SendEvent(new ShowInterstitialResponse(0, evt.quest.id, resourcePath, fadeTime, duration, finishBeforeFading));
	}
}
