/*
 * Serializable light probe group ordered by id; Clone copies the probe positions into a new list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class MMLightProbeGroup : IComparable<MMLightProbeGroup>
{
	public int id = -1;
	public Vector3 position;
	public Quaternion rotation;
	public List<Vector3> probes = new List<Vector3>();

	public MMLightProbeGroup Clone()
	{
		return new MMLightProbeGroup
		{
			id = this.id,
			position = this.position,
			rotation = this.rotation,
			probes = new List<Vector3>(this.probes)
		};
	}
	
	public int CompareTo(MMLightProbeGroup other)
	{
		return id.CompareTo(other.id);
	}
}
