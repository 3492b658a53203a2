/*
 * Serializable light settings, ordered by id, with a Clone that gives the copy its own platform
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class MMLight : IComparable<MMLight>
{
	[HideInInspector]
	public int id = -1;
	[HideInInspector]
	public LightType type;
	[HideInInspector]
	public Color color = new Color(1f, 1f, 1f, 1f);
	[HideInInspector]
	public float intensity = 1f;
	[HideInInspector]
	public float range = 5f;
	[HideInInspector]
	public LightShadows shadows;
	[HideInInspector]
	public float shadowBias;
	[HideInInspector]
	public float shadowSoftness;
	[HideInInspector]
	public float shadowSoftnessFade;
	[HideInInspector]
	public LightRenderMode renderMode;
	[HideInInspector]
	public int cullingMask;
	[HideInInspector]
	public Vector3 position;
	[HideInInspector]
	public Quaternion rotation;
	/// <summary>
	/// The only field here not hidden by HideInInspector. It may be null, and Clone keeps it null.
	/// </summary>
	public List<RuntimePlatform> disableOnPlatforms;
	
	public MMLight Clone()
	{
		// MemberwiseClone copies every field, including id. The list is then replaced so that
		// changing one copy's platforms does not affect the other.
		MMLight clone = (MMLight)this.MemberwiseClone();
		clone.disableOnPlatforms = this.disableOnPlatforms == null ? null : new List<RuntimePlatform>(this.disableOnPlatforms);
		return clone;
	}
	
	public int CompareTo(MMLight other)
	{
		return id.CompareTo(other.id);
	}
}
