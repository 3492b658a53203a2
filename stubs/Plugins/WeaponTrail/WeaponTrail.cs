// Stand-in for the "Weapon Trail" script of the PocketRPG package (its TronTrailSection is already in
// src). No mesh is built: it keeps its settings, samples trail sections from its transform, drops
// those older than the trail time, and eases the trail time towards the desired one.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
	/// <summary>Width of the trail (world units).</summary>
	public float height = 2f;
	/// <summary>How long (seconds) a section stays in the trail; 0 = no trail.</summary>
	public float time = 2f;
	public float desiredTime = 2f;
	public float timeTransitionSpeed = 1f;
	public float minDistance = 0.1f;
	List<TronTrailSection> sections = new List<TronTrailSection>();

	/// <summary>Grows the trail time to timeToTweenTo over fadeInTime seconds.</summary>
	public void StartTrail(float timeToTweenTo, float fadeInTime)
	{
		desiredTime = timeToTweenTo;
		if (time != desiredTime) timeTransitionSpeed = Mathf.Abs(desiredTime - time) / fadeInTime;
		if (time <= 0f) time = 0.01f;
	}

	/// <summary>Shrinks the trail time to 0 over fadeTime seconds.</summary>
	public void FadeOut(float fadeTime)
	{
		desiredTime = 0f;
		if (time > 0f) timeTransitionSpeed = time / fadeTime;
	}

	public void ClearTrail()
	{
		desiredTime = 0f;
		time = 0f;
		sections.Clear();
	}

	/// <summary>Adds a section at the current position, stamped itterateTime, if it has moved far enough.</summary>
	public void Itterate(float itterateTime)
	{
		Vector3 position = transform.position;
		if (sections.Count > 0 && Vector3.Distance(sections[0].point, position) <= minDistance) return;
		TronTrailSection s = new TronTrailSection(position, itterateTime);
		s.upDir = transform.rotation * Vector3.up;
		sections.Insert(0, s);
	}

	/// <summary>Drops sections older than time and moves time towards desiredTime; call once a frame.</summary>
	public void UpdateTrail(float currentTime, float deltaTime)
	{
		while (sections.Count > 0 && currentTime > sections[sections.Count - 1].time + time)
			sections.RemoveAt(sections.Count - 1);
		if (time > desiredTime) time = System.Math.Max(desiredTime, time - deltaTime * timeTransitionSpeed);
		else if (time < desiredTime) time = System.Math.Min(desiredTime, time + deltaTime * timeTransitionSpeed);
	}
}
