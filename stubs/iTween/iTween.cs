// Stand-in for the iTween tweening plug-in (not its code): MoveTo, RotateTo, Stop and Hash, with the keys the game passes.
// A tween moves or turns its object over its time, frame by frame, then sends oncomplete with its parameter to the target.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	bool rotate, local;
	Vector3 from, to;
	float? onlyZ;
	float startAt, duration;
	bool begun;
	string oncomplete;
	object oncompleteparams;
	GameObject oncompletetarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, false);
	public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, true);

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, Hashtable args, bool rotate)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.rotate = rotate;
		tween.local = args["islocal"] is bool l && l;
		object goal = rotate ? args["rotation"] : args["position"];
		tween.to = goal is Transform t ? (rotate ? t.eulerAngles : t.position) : goal is Vector3 v ? v : Vector3.zero;
		if (rotate && args.ContainsKey("z"))
			tween.onlyZ = System.Convert.ToSingle(args["z"]);
		tween.duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1;
		tween.startAt = Time.time + (args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0);
		tween.oncomplete = args["oncomplete"] as string;
		tween.oncompleteparams = args["oncompleteparams"];
		tween.oncompletetarget = args["oncompletetarget"] as GameObject ?? target;
	}

	Vector3 Current
	{
		get => rotate ? (local ? transform.localEulerAngles : transform.eulerAngles) : (local ? transform.localPosition : transform.position);
		set
		{
			if (rotate && local) transform.localEulerAngles = value;
			else if (rotate) transform.eulerAngles = value;
			else if (local) transform.localPosition = value;
			else transform.position = value;
		}
	}

	void Update()
	{
		if (Time.time < startAt)
			return;
		if (!begun)
		{
			begun = true;
			from = Current;
			if (onlyZ.HasValue)
				to = new Vector3(from.x, from.y, onlyZ.Value);
		}
		float k = duration <= 0 ? 1 : System.Math.Min(1, (Time.time - startAt) / duration);
		// Motion is linear and any ease key is ignored, unlike iTween, whose default ease is
		// easeOutExpo.
		Current = rotate ? new Vector3(Angle(from.x, to.x, k), Angle(from.y, to.y, k), Angle(from.z, to.z, k)) : Vector3.Lerp(from, to, k);
		if (k < 1)
			return;
		Destroy(this);
		enabled = false;
		if (oncomplete != null)
			oncompletetarget.SendMessage(oncomplete, oncompleteparams);
	}

	// The shorter way round from a to b.
	static float Angle(float a, float b, float k)
	{
		float d = ((b - a) % 360 + 540) % 360 - 180;
		return a + d * k;
	}
}
