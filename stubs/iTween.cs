// A small working replacement of iTween, written from its callers in src/: MoveTo, RotateTo and FadeTo with their
// easing, named tweens and Stop. Each tween is a script on the object that it tweens, running on scaled time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {

	static readonly List<iTween> running = new List<iTween>();

	string kind;
	Hashtable args;
	bool begun, ended;
	float elapsed;
	Vector3 from, to;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	// "position", or any of "x", "y", "z", in world space.
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }

	// "x", "y", "z" as Euler degrees; "islocal" for the local rotation.
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", args); }

	// "alpha" of the object's GUITexture colour.
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, "fade", args); }

	public static void StopByName(GameObject target, string name) {
		foreach (iTween tween in running.ToArray())
			if (tween.gameObject == target && name.Equals(tween.args["name"]))
				tween.End();
	}

	public static void Stop() {
		foreach (iTween tween in running.ToArray())
			tween.End();
	}

	// A tween of a kind that already runs on the object: with the same arguments it is ignored, with others it replaces the old one.
	static void Launch(GameObject target, string kind, Hashtable args) {
		running.RemoveAll(tween => !tween);
		foreach (iTween tween in running.ToArray())
			if (tween.gameObject == target && tween.kind == kind) {
				if (Same(tween.args, args))
					return;
				tween.End();
			}
		iTween added = target.AddComponent<iTween>();
		added.kind = kind;
		added.args = args;
		running.Add(added);
	}

	static bool Same(Hashtable a, Hashtable b) {
		if (a.Count != b.Count)
			return false;
		foreach (DictionaryEntry entry in a)
			if (!b.ContainsKey(entry.Key) || !Equals(entry.Value, b[entry.Key]))
				return false;
		return true;
	}

	void End() {
		ended = true;
		running.Remove(this);
		Destroy(this);
	}

	void Update() {
		if (ended)
			return;
		if (!begun) {
			begun = true;
			from = Current();
			to = from;
			if (args.ContainsKey("position"))
				to = (Vector3)args["position"];
			if (args.ContainsKey("x"))
				to.x = Convert.ToSingle(args["x"]);
			if (args.ContainsKey("y"))
				to.y = Convert.ToSingle(args["y"]);
			if (args.ContainsKey("z"))
				to.z = Convert.ToSingle(args["z"]);
			if (kind == "fade")
				to = new Vector3(Convert.ToSingle(args["alpha"]), 0, 0);
			// Angles turn the short way round.
			if (kind == "rotate")
				to = from + new Vector3(Turn(to.x - from.x), Turn(to.y - from.y), Turn(to.z - from.z));
		}
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp(elapsed / (args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1), 0, 1);
		Apply(from + (to - from) * Ease(t));
		if (t >= 1)
			End();
	}

	static float Turn(float degrees) { return ((degrees % 360) + 540) % 360 - 180; }

	bool local { get { return args.ContainsKey("islocal") && (bool)args["islocal"]; } }

	Vector3 Current() {
		if (kind == "move")
			return transform.position;
		if (kind == "rotate")
			return (local ? transform.localRotation : transform.rotation).eulerAngles;
		return new Vector3(GetComponent<GUITexture>().color.a, 0, 0);
	}

	void Apply(Vector3 value) {
		if (kind == "move")
			transform.position = value;
		else if (kind == "rotate" && local)
			transform.localRotation = Quaternion.Euler(value);
		else if (kind == "rotate")
			transform.rotation = Quaternion.Euler(value);
		else
			GetComponent<GUITexture>().color.a = value.x;
	}

	float Ease(float t) {
		switch ((string)args["easetype"]) {
		case "easeOutSine":
			return MathF.Sin(t * MathF.PI / 2);
		case "easeOutQuint":
			return 1 - MathF.Pow(1 - t, 5);
		case "easeInOutQuad":
			return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
		default:
			return t;
		}
	}
}
