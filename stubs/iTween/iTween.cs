// Stand-in for iTween: a component that moves, scales or counts its target to the value over
// "time" seconds of frames (local space, one ease-out curve for every easetype), calling
// "onupdate" each frame and "oncomplete" at the end on the target. A new tween of the same kind
// on an object replaces the running one, as iTween's conflict check does.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
	string kind;
	Hashtable args;
	Vector3 from;
	Vector3 to;
	float duration;
	float elapsed;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args, target.transform.localPosition);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, "scale", args, target.transform.localScale);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		float start = Number(args["from"]);
		Launch(target, "value", args, new Vector3(start, 0f, 0f));
	}

	static void Launch(GameObject target, string kind, Hashtable args, Vector3 start)
	{
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.kind == kind)
			{
				running.enabled = false;
				Destroy(running);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.from = start;
		tween.to = start;
		object full = args[kind == "move" ? "position" : "scale"];
		if (kind == "value") tween.to.x = Number(args["to"]);
		else if (full is Vector3 v) tween.to = v;
		if (kind != "value")
		{
			if (args.ContainsKey("x")) tween.to.x = Number(args["x"]);
			if (args.ContainsKey("y")) tween.to.y = Number(args["y"]);
			if (args.ContainsKey("z")) tween.to.z = Number(args["z"]);
		}
		tween.duration = args.ContainsKey("time") ? Number(args["time"]) : 1f;
	}

	static float Number(object value) => Convert.ToSingle(value, CultureInfo.InvariantCulture);

	void Update()
	{
		if (!enabled) return;
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
		float eased = 1f - (1f - t) * (1f - t);
		Vector3 now = new Vector3(from.x + (to.x - from.x) * eased, from.y + (to.y - from.y) * eased, from.z + (to.z - from.z) * eased);
		if (kind == "move") transform.localPosition = now;
		else if (kind == "scale") transform.localScale = now;
		else if (args["onupdate"] is string onupdate) gameObject.SendMessage(onupdate, now.x);
		if (t < 1f) return;
		enabled = false;
		if (args["oncomplete"] is string oncomplete) gameObject.SendMessage(oncomplete);
		Destroy(this);
	}
}
