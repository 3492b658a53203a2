/*
 * Holds a unit name with its normal, happy and angry portrait textures, all set through the
 * constructor; Portrait declares no members.
 */
using UnityEngine;

public class PortraitData
{
	public string unitName;
	public Texture emotionNormal;
	public Texture emotionHappy;
	public Texture emotionAngry;

	public PortraitData(string unitName,
	                    Texture emotionNormal,
	                    Texture emotionHappy,
	                    Texture emotionAngry)
	{		
		this.unitName = unitName;
		this.emotionNormal = emotionNormal;
		this.emotionHappy = emotionHappy;
		this.emotionAngry = emotionAngry;
	}
}

public class Portrait
{
}
