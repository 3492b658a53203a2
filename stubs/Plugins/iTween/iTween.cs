// Stand-in for iTween (Bob Berkebile's tweening library): the tweens the game starts, each a
// component on its target that waits "delay", runs "time" seconds of frames (Time.deltaTime) with
// the easing curve, lands exactly on its end state (shakes on their start state), then sends
// "oncomplete" (with "oncompleteparams") to "oncompletetarget" or the target, and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInCubic, easeInQuint, easeOutQuint, easeOutSine, easeInOutQuart, easeOutExpo, linear }

	enum Kind { MoveTo, MoveAdd, RotateBy, ScaleAdd, ShakePosition, ShakeRotation, FadeTo }

	Kind kind;
	Hashtable args;
	float time = 1f, delay, elapsed, appliedEase;
	bool local, begun;
	EaseType ease = EaseType.easeOutExpo;
	Vector3 start, end;
	Quaternion startRotation;
	float startAlpha, endAlpha;

	/// <summary>
	/// A Hashtable from name/value pairs; names are matched ignoring case.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		if (args.Length % 2 != 0) Debug.LogError("Tween Error: Hash requires an even number of arguments!");
		return h;
	}

	/// <summary>Moves to "position" (a Vector3 or Transform) or "x"/"y"/"z"; "islocal" for local space.</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }

	/// <summary>Moves by "amount" (or "x"/"y"/"z") in the target's own space.</summary>
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveAdd); }

	/// <summary>Turns by "amount" full turns about each axis, in the target's own space.</summary>
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }

	/// <summary>Adds "amount" to the local scale.</summary>
	public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleAdd); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.ShakePosition);
	}

	/// <summary>Shakes the position by up to "amount", dying away, and ends where it started.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }

	/// <summary>Shakes the rotation by up to "amount" degrees, dying away, and ends where it started.</summary>
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation); }

	/// <summary>Fades the colour alpha of the target's renderers' materials to "alpha" (or "amount").</summary>
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.FadeTo); }

	/// <summary>
	/// Puts the target at percent (0..1) along a Catmull-Rom curve through the path's points.
	/// </summary>
	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		int n = path.Length;
		Vector3[] pts = new Vector3[n + 2];
		Array.Copy(path, 0, pts, 1, n);
		pts[0] = path[0] + (path[0] - path[1]);
		pts[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		int sections = n - 1;
		int i = Math.Min((int)Math.Floor(percent * sections), sections - 1);
		float u = percent * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		target.transform.position = 0.5f * ((a * -1f + 3f * b - 3f * c + d) * (u * u * u)
			+ (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		// As iTween does, a new tween replaces a running one of the same kind on the target.
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind) { old.enabled = false; Destroy(old); }
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) t.ease = (EaseType)args["easetype"];
		t.local = args.Contains("islocal") && (bool)args["islocal"];
	}

	Vector3 Vec(string key, Vector3 value)
	{
		if (args[key] is Vector3) return (Vector3)args[key];
		if (args[key] is Transform) return ((Transform)args[key]).position;
		if (args.Contains("x")) value.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) value.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) value.z = Convert.ToSingle(args["z"]);
		return value;
	}

	Vector3 Position
	{
		get { return local ? transform.localPosition : transform.position; }
		set { if (local) transform.localPosition = value; else transform.position = value; }
	}

	void Begin()
	{
		begun = true;
		switch (kind)
		{
			case Kind.MoveTo: start = Position; end = Vec("position", start); break;
			case Kind.ShakePosition: start = Position; end = Vec("amount", Vector3.zero); break;
			case Kind.ShakeRotation: startRotation = transform.localRotation; end = Vec("amount", Vector3.zero); break;
			case Kind.RotateBy: end = Vec("amount", Vector3.zero) * 360f; break;
			case Kind.FadeTo:
				Renderer r = GetComponentInChildren<Renderer>();
				startAlpha = r != null ? r.material.color.a : 1f;
				endAlpha = Convert.ToSingle(args.Contains("alpha") ? args["alpha"] : args.Contains("amount") ? args["amount"] : 0f);
				break;
			default: end = Vec("amount", Vector3.zero); break;
		}
		if (args.Contains("speed") && (kind == Kind.MoveTo || kind == Kind.MoveAdd))
			time = ((kind == Kind.MoveTo ? end - start : end).magnitude) / Convert.ToSingle(args["speed"]);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun) Begin();
		float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(p);
		if (p < 1f) return;
		Destroy(this);
		enabled = false;
		if (args["oncomplete"] is string)
		{
			GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
			receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	void Apply(float p)
	{
		float e = Ease(p);
		switch (kind)
		{
			case Kind.MoveTo: Position = p >= 1f ? end : start + (end - start) * e; break;
			case Kind.MoveAdd: transform.position += transform.rotation * (end * (e - appliedEase)); break;
			case Kind.RotateBy: transform.localRotation = transform.localRotation * Quaternion.Euler(end * (e - appliedEase)); break;
			case Kind.ScaleAdd: transform.localScale += end * (e - appliedEase); break;
			case Kind.ShakePosition: Position = start + Jitter(1f - p); break;
			case Kind.ShakeRotation: transform.localRotation = startRotation * Quaternion.Euler(Jitter(1f - p)); break;
			case Kind.FadeTo:
				foreach (Renderer r in GetComponentsInChildren<Renderer>())
				{
					Color c = r.material.color;
					c.a = startAlpha + (endAlpha - startAlpha) * e;
					r.material.color = c;
				}
				break;
		}
		appliedEase = e;
	}

	/// <summary>A random offset within the shake amount, scaled by what is left of the shake.</summary>
	Vector3 Jitter(float left)
	{
		if (left <= 0f) return Vector3.zero;
		return new Vector3(UnityEngine.Random.Range(-end.x, end.x), UnityEngine.Random.Range(-end.y, end.y),
			UnityEngine.Random.Range(-end.z, end.z)) * left;
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			default: return t;
		}
	}
}
