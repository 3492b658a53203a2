using UnityEngine;

public static class AudioDefaults
{
	/// <summary>
	/// The sound effect context so know which default setting to pull from.
	/// </summary>
	public enum SoundEffectDefault
	{
		UI,
		Game,
		GameExplosion,
		Unit
	};
	
	/// <summary>
	/// Sets the audio source to the given AudioSource Type defaults.
	/// </summary>
	/// <param name='a'>
	/// The AudioSource.
	/// </param>
	/// <param name='s'>
	/// The sound effect context.
	/// </param>
	public static void SetAudioSourceDefault(AudioSource a, SoundEffectDefault s)
	{
		// Doppler is off for every context. The cases below only change distance falloff.
		a.dopplerLevel = 0; // turn off distance effect
		
		switch (s)
		{
		// UI and Game change only minDistance and keep the default rolloff mode. The explosion and
		// unit contexts use linear falloff out to 40 units.
		case SoundEffectDefault.UI:
			a.minDistance = 10;
			break;
		case SoundEffectDefault.Game:
			a.minDistance = 6;
			break;
		case SoundEffectDefault.GameExplosion:
			a.rolloffMode = AudioRolloffMode.Linear;
			a.maxDistance = 40;
			break;
		case SoundEffectDefault.Unit:
			a.rolloffMode = AudioRolloffMode.Linear;
			a.maxDistance = 40;
			break;
		}
	}
}
