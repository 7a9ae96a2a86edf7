// Stand-in for iTween: MoveTo, ScaleFrom, ShakeRotation and PunchPosition animate a GameObject's transform over time as a component run by the player loop (iTween's default easeOutExpo for moves and scales); Stop stops every running one.
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind
	{
		MoveTo,
		ScaleTo,
		ShakeRotation,
		PunchPosition,
	}

	static readonly List<iTween> running = new List<iTween>();
	Kind kind;
	Vector3 value;
	Vector3 start;
	float time;
	float elapsed;
	bool begun;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Launch(target, Kind.MoveTo, position, time);
	}

	// Sets the scale given at once, then scales back to the object's present scale.
	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		if (target == null) return;
		Vector3 to = target.transform.localScale;
		target.transform.localScale = scale;
		Launch(target, Kind.ScaleTo, to, time);
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.ShakeRotation, amount, time);
	}

	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.PunchPosition, amount, time);
	}

	public static void Stop()
	{
		foreach (iTween t in running.ToArray())
			if (t != null) Destroy(t);
		running.Clear();
	}

	static void Launch(GameObject target, Kind kind, Vector3 value, float time)
	{
		if (target == null) return;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.value = value;
		t.time = time;
		running.Add(t);
	}

	protected void Update()
	{
		Transform tr = transform;
		if (!begun)
		{
			begun = true;
			start = kind == Kind.ScaleTo ? tr.localScale : kind == Kind.ShakeRotation ? tr.localEulerAngles : tr.position;
		}
		elapsed += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		float ease = p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
		switch (kind)
		{
			case Kind.MoveTo:
				tr.position = Vector3.Lerp(start, value, ease);
				break;
			case Kind.ScaleTo:
				tr.localScale = Vector3.Lerp(start, value, ease);
				break;
			case Kind.ShakeRotation:
				Vector3 r = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				tr.localEulerAngles = start + Vector3.Scale(r, value) * (1f - p);
				break;
			case Kind.PunchPosition:
				tr.position = start + value * (Mathf.Sin(p * Mathf.PI * 5f) * (1f - p) * (1f - p));
				break;
		}
		if (p >= 1f)
		{
			running.Remove(this);
			Destroy(this);
		}
	}

	protected void OnDestroy()
	{
		running.Remove(this);
	}
}
