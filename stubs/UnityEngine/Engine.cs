// A plain stand-in for the Unity engine: the frame loop that the host drives, and the engine's static services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {

	// What the editor and the player hand the engine: the scenes, the prefabs and the input; and what the last frame showed.
	public static class Engine {
		public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static readonly HashSet<string> Buttons = new HashSet<string>();
		public static Vector3 Mouse;
		// The text of the GUI button or toggle that is clicked on the next frame.
		public static string Click;
		// Each GUI item that the last frame drew, as "[Kind] text", and each active GUITexture's alpha by its object's name.
		public static readonly List<string> Drawn = new List<string>();
		public static readonly Dictionary<string, float> Textures = new Dictionary<string, float>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly HashSet<Object> kept = new HashSet<Object>();
		internal static int level = -1;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int frame;

		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public string invoke;
			public int frame;
			public float until;
		}

		// Starts the program afresh on a scene: every object goes, the input is let go.
		public static void Start(int scene) {
			kept.Clear();
			Axes.Clear();
			Buttons.Clear();
			Mouse = Vector3.zero;
			Click = null;
			level = -1;
			Time.timeScale = 1;
			Load(scene);
		}

		// Every object not marked DontDestroyOnLoad goes, then the scene's builder runs.
		static void Load(int scene) {
			foreach (GameObject o in objects)
				if (o.transform.parent == null && !kept.Contains(o))
					doomed.Add(o);
			Sweep();
			Scenes[scene]();
		}

		// Runs frames for that many seconds of the player's time.
		public static void Run(float seconds) {
			for (int i = 0; i < Math.Round(seconds * 60); i++)
				Step();
		}

		public static void Step() {
			Time.deltaTime = Time.timeScale / 60f;
			Time.time += Time.deltaTime;
			frame++;
			// Scripts that a Start adds start in the same pass.
			for (int i = 0; i < scripts.Count; i++) {
				MonoBehaviour s = scripts[i];
				if (!s.started && s && s.gameObject.active) {
					s.started = true;
					Call(s, "Start");
				}
			}
			Triggers();
			foreach (MonoBehaviour s in Running())
				Call(s, "Update");
			foreach (Routine r in routines.ToArray())
				if (frame > r.frame && Time.time >= r.until && !Advance(r))
					routines.Remove(r);
			Drawn.Clear();
			foreach (MonoBehaviour s in Running())
				Call(s, "OnGUI");
			Click = null;
			Sweep();
			if (level >= 0) {
				int scene = level;
				level = -1;
				Load(scene);
			}
			Textures.Clear();
			foreach (GameObject o in objects)
				if (o.active && o.GetComponent<GUITexture>())
					Textures[o.name] = o.GetComponent<GUITexture>().color.a;
		}

		static List<MonoBehaviour> Running() { return scripts.FindAll(s => s.started && s && s.gameObject.active); }

		// A destroyed object goes with its children, its scripts, their coroutines and Invokes.
		static void Sweep() {
			foreach (Object o in doomed)
				o.destroyed = true;
			doomed.Clear();
			foreach (GameObject o in objects) {
				for (Transform t = o.transform; t != null && !o.destroyed; t = t.parent)
					o.destroyed = t.gameObject.destroyed;
				if (o.destroyed)
					o.components.ForEach(c => c.destroyed = true);
				o.components.RemoveAll(c => c.destroyed);
			}
			objects.RemoveAll(o => o.destroyed);
			scripts.RemoveAll(s => s.destroyed);
			routines.RemoveAll(r => r.owner.destroyed);
		}

		internal static void Begin(MonoBehaviour owner, IEnumerator body, string invoke) {
			Routine r = new Routine { owner = owner, body = body, invoke = invoke };
			if (Advance(r))
				routines.Add(r);
		}

		// Runs a coroutine up to its next yield: null waits for the next frame, WaitForSeconds for that much scaled time.
		static bool Advance(Routine r) {
			if (!r.body.MoveNext())
				return false;
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.frame = frame;
			r.until = Time.time + (wait != null ? wait.seconds : 0);
			return true;
		}

		// Calls a script's method by name, public or private, if it has one taking that many arguments.
		internal static void Call(MonoBehaviour script, string name, params object[] args) {
			(Type, string, int) key = (script.GetType(), name, args.Length);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method)) {
				method = Array.Find(key.Item1.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
					m => m.Name == name && m.GetParameters().Length == args.Length);
				methods[key] = method;
			}
			if (method != null)
				method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static void Send(GameObject target, string name, params object[] args) {
			foreach (Component c in target.components.ToArray())
				if (c is MonoBehaviour && c)
					Call((MonoBehaviour)c, name, args);
		}

		// Each overlapping pair of which one is a trigger: OnTriggerEnter on its first frame, OnTriggerStay after, to the scripts of both.
		static void Triggers() {
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject o in objects)
				if (o.active)
					foreach (Component c in o.components)
						if (c is Collider)
							colliders.Add((Collider)c);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a, b))
						continue;
					now.Add((a, b));
					string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
					Send(a.gameObject, message, b);
					Send(b.gameObject, message, a);
				}
			touching = now;
		}

		// Spheres and boxes, sized by the object's scale in the world. Two boxes never meet in the game's scenes, and are not tested.
		static bool Overlap(Collider a, Collider b) {
			SphereCollider sphere = a as SphereCollider ?? b as SphereCollider;
			if (sphere == null)
				return false;
			Collider other = sphere == a ? b : a;
			Vector3 centre = sphere.transform.position;
			float radius = sphere.radius * Largest(sphere.transform.lossyScale);
			if (other is SphereCollider)
				return Vector3.Distance(centre, other.transform.position) <= radius + ((SphereCollider)other).radius * Largest(other.transform.lossyScale);
			BoxCollider box = (BoxCollider)other;
			N.Vector3 half = (N.Vector3)box.size / 2;
			Vector3 nearest = N.Vector3.Clamp(box.transform.InverseTransformPoint(centre), (N.Vector3)box.center - half, (N.Vector3)box.center + half);
			return Vector3.Distance(centre, box.transform.TransformPoint(nearest)) <= radius;
		}

		static float Largest(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
	}

	public static class Time {
		// Both scaled by timeScale; time runs on across scenes.
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Screen {
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Input {
		public static float GetAxisRaw(string axis) {
			float value;
			return Engine.Axes.TryGetValue(axis, out value) ? value : 0;
		}

		public static bool GetButton(string button) { return Engine.Buttons.Contains(button); }

		public static Vector3 mousePosition { get { return Engine.Mouse; } }
	}

	public static class GUI {
		public static void Box(Rect position, string text) { Engine.Drawn.Add("[Box] " + text); }

		public static bool Button(Rect position, string text) {
			Engine.Drawn.Add("[Button] " + text);
			return Engine.Click == text;
		}

		public static bool Toggle(Rect position, bool value, string text) {
			if (Engine.Click == text)
				value = !value;
			Engine.Drawn.Add((value ? "[Toggle on] " : "[Toggle off] ") + text);
			return value;
		}
	}

	// The GUI event that OnGUI handles: the stand-in calls OnGUI once a frame, as a Repaint that also takes the click.
	public class Event {
		public static readonly Event current = new Event();
		public EventType type { get { return EventType.Repaint; } }
	}

	public enum EventType { Repaint }

	public static class GUILayout {
		public static void Label(string text) { Engine.Drawn.Add("[Label] " + text); }
		public static bool Button(string text) { return GUI.Button(new Rect(), text); }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}

	public static class Application {
		public static void LoadLevel(int index) { Engine.level = index; }

		// No browser here.
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class Resources {
		// A handle that Instantiate makes a fresh copy of from the prefab table.
		public static Object Load(string path) { return new Object { name = path }; }
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
