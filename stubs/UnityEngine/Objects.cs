// A plain stand-in for the Unity engine: its objects, components and scripts, members called by src/ only.
using System;
using System.Collections;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		// False once destroyed, as Unity's objects compare to null.
		public static implicit operator bool(Object o) { return o != null && !o.destroyed; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object o) { Engine.doomed.Add(o); }

		// A fresh object tree from the prefab table; a name the table lacks gives a blank placeholder.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Func<GameObject> build;
			GameObject copy = Engine.Prefabs.TryGetValue(original.name, out build) ? build() : new GameObject();
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void DontDestroyOnLoad(Object o) { Engine.kept.Add(o); }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool active = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject() {
			Engine.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public GameObject gameObject { get { return this; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour)
				Engine.scripts.Add((MonoBehaviour)c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return (T)c;
			return null;
		}

		public void SendMessage(string method) { Engine.Send(this, method); }
		public void SendMessage(string method, object value) { Engine.Send(this, method, value); }

		// "/a/b/c" walks from a root object by names; a plain name matches any object. Active ones only.
		public static GameObject Find(string path) {
			string[] names = path.TrimStart('/').Split('/');
			foreach (GameObject o in Engine.objects) {
				Transform t = o.transform;
				int i = names.Length - 1;
				while (i > 0 && t.gameObject.name == names[i] && t.parent != null) {
					t = t.parent;
					i--;
				}
				if (o && o.active && i == 0 && t.gameObject.name == names[0] && (path[0] != '/' || t.parent == null))
					return o;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.FindAll(o => o && o.active && o.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Component GetComponent(string type) {
			return gameObject.components.Find(c => c.GetType().Name == type && !c.destroyed);
		}

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component {
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		internal Vector3 lossyScale { get { return parent != null ? (N.Vector3)parent.lossyScale * localScale : localScale; } }

		public Vector3 position {
			get { return parent != null ? parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parent != null ? parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation {
			get { return parent != null ? parent.rotation * localRotation : localRotation; }
			set { localRotation = parent != null ? parent.rotation.inverse * value : value; }
		}

		// Keeps the world position and rotation, as Unity does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform = value;
				position = p;
				rotation = r;
			}
		}

		internal Vector3 TransformPoint(Vector3 local) { return position + rotation * ((N.Vector3)lossyScale * local); }
		internal Vector3 InverseTransformPoint(Vector3 world) { return (N.Vector3)(rotation.inverse * (world - position)) / lossyScale; }

		// Along its own axes.
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

		// The old form: about its own position and a world axis, the angle in radians.
		public void RotateAround(Vector3 axis, float angle) {
			rotation = new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle)) * rotation;
		}

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Runs the coroutine at once up to its first yield.
		public void StartCoroutine(IEnumerator routine) { Engine.Begin(this, routine, null); }

		public void Invoke(string method, float time) { Engine.Begin(this, Later(method, time), method); }

		public bool IsInvoking(string method) { return Engine.routines.Exists(r => r.owner == this && r.invoke == method); }

		IEnumerator Later(string method, float time) {
			yield return new WaitForSeconds(time);
			Engine.Call(this, method);
		}
	}

	public class Camera : Component {
		// The camera on the object tagged "MainCamera".
		public static Camera main {
			get {
				GameObject[] tagged = GameObject.FindGameObjectsWithTag("MainCamera");
				return tagged.Length > 0 ? tagged[0].GetComponent<Camera>() : null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		// A perspective camera with a 60 degree vertical field of view.
		public Ray ScreenPointToRay(Vector3 point) {
			float tan = MathF.Tan(MathF.PI / 6);
			Vector3 local = new Vector3((2 * point.x / Screen.width - 1) * tan * Screen.width / Screen.height, (2 * point.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, N.Vector3.Normalize(transform.rotation * local));
		}
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class LineRenderer : Component {
		public float startWidth, endWidth;

		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class AudioSource : Component {
		public float volume = 1;
	}

	// No animation plays here: the art is blank.
	public class Animation : Component {
		public void Play(string animation) { }
	}

	public class GUITexture : Component {
		public Color color;
	}
}
