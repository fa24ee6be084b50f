// Stand-in for Unity's engine (UnityEngine, UnityEngine.Events, UnityEngine.UI), which no registry serves: a plain
// scene of objects and components that lets the game's scripts run here, with the host's side for the start
// (scene builders, frames, messages). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		internal List<UnityAction> listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) { listeners.Add (call); }

		public void Invoke () { foreach (var call in listeners.ToArray ()) call (); }
	}
}

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }

		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

		public override string ToString () { return string.Format ("({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public struct Rect {
		public float width, height;
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Mathf {
		public static float Sin (float f) { return (float) Math.Sin (f); }
	}

	public static class Time {
		public static float deltaTime;
		internal static double time;
	}

	public static class Screen {
		public static int width = 320, height = 568;
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public static class Resources {
		/// <summary>
		/// The art is missing: a blank placeholder asset named after the path.
		/// </summary>
		public static Object Load (string path) { return new GameObject (path).MakeAsset (); }
	}

	public static class Application {
		public static string persistentDataPath = ".";
		/// <summary>
		/// The scene builders by name, registered by the host; each creates its scene's objects.
		/// </summary>
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static List<MonoBehaviour> created = new List<MonoBehaviour> ();

		/// <summary>
		/// Ends the scene's objects that DontDestroyOnLoad did not keep, builds the named scene, then sends Awake and
		/// Start to its new behaviours.
		/// </summary>
		public static void LoadLevel (string name) {
			foreach (var root in GameObject.roots.ToArray ()) {
				if (!root.keep) Object.Destroy (root);
			}
			created.Clear ();
			scenes [name] ();
			var behaviours = created.ToArray ();
			created.Clear ();
			foreach (var behaviour in behaviours) behaviour.Call ("Awake");
			foreach (var behaviour in behaviours) {
				if (!behaviour.gameObject.destroyed) behaviour.Call ("Start");
			}
		}

		/// <summary>
		/// One frame: Update to each active behaviour, then the tweens, then the delayed Destroys that are due.
		/// </summary>
		public static void Frame (float seconds) {
			Time.deltaTime = seconds;
			Time.time += seconds;
			var behaviours = GameObject.roots.ToArray ().SelectMany (root => root.tree (true))
				.SelectMany (go => go.components.OfType<MonoBehaviour> ()).Where (b => b.enabled).ToArray ();
			foreach (var behaviour in behaviours) behaviour.Call ("Update");
			DOTween.Update (seconds);
			foreach (var due in Object.due.Where (d => d.Value <= Time.time + 1e-4).ToArray ()) {
				Object.due.Remove (due);
				Object.Destroy (due.Key);
			}
		}
	}

	public class Object {
		public string name;
		internal static List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>> ();

		/// <summary>
		/// Clones a GameObject with its components and children into the scene.
		/// </summary>
		public static T Instantiate<T> (T original) where T : Object {
			var copy = (original as GameObject).copy ();
			copy.name += "(Clone)";
			GameObject.roots.Add (copy);
			return copy as T;
		}

		/// <summary>
		/// Takes a GameObject and its children out of its parent and the scene, at once or after t seconds of frames.
		/// </summary>
		public static void Destroy (Object obj, float t = 0) {
			var go = (GameObject) obj;
			if (t > 0) {
				due.Add (new KeyValuePair<Object, double> (go, Time.time + t));
				return;
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove (go.transform);
			GameObject.roots.Remove (go);
			foreach (var each in go.tree (false)) each.destroyed = true;
		}

		public static void DontDestroyOnLoad (Object target) { ((GameObject) target).keep = true; }
	}

	public class GameObject : Object {
		/// <summary>
		/// The scene's root objects in order. Prefabs and loaded resources are assets and stay out of it.
		/// </summary>
		public static List<GameObject> roots = new List<GameObject> ();
		internal List<Component> components = new List<Component> ();
		internal bool keep, destroyed;
		bool active = true;

		/// <summary>
		/// A new root object of the scene; a RectTransform among the types takes the Transform's place.
		/// </summary>
		public GameObject (string name = "GameObject", params Type[] types) {
			this.name = name;
			add (types.Contains (typeof (RectTransform)) ? new RectTransform () : new Transform ());
			roots.Add (this);
			foreach (var type in types.Where (type => type != typeof (RectTransform))) AddComponent (type);
		}

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public void SetActive (bool value) { active = value; }

		public Component AddComponent (Type type) {
			var component = (Component) Activator.CreateInstance (type);
			add (component);
			if (component is MonoBehaviour) Application.created.Add ((MonoBehaviour) component);
			return component;
		}

		/// <summary>
		/// Takes the object out of the scene as an asset, which stays out until it is instantiated.
		/// </summary>
		public GameObject MakeAsset () {
			roots.Remove (this);
			return this;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }

		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }

		public T[] GetComponentsInChildren<T> () { return tree (false).SelectMany (go => go.components.OfType<T> ()).ToArray (); }

		/// <summary>
		/// Calls the method, public or private, on each MonoBehaviour of this object.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			foreach (var behaviour in components.OfType<MonoBehaviour> ().ToArray ()) behaviour.Call (methodName, value);
		}

		public void BroadcastMessage (string methodName, object value = null) {
			foreach (var go in tree (false).ToArray ()) go.SendMessage (methodName, value);
		}

		/// <summary>
		/// This object, then its children in order, depth first; with activeOnly, inactive objects and theirs are left out.
		/// </summary>
		internal IEnumerable<GameObject> tree (bool activeOnly) {
			if (activeOnly && !active) yield break;
			yield return this;
			foreach (var child in transform.children.ToArray ()) {
				foreach (var go in child.gameObject.tree (activeOnly)) yield return go;
			}
		}

		void add (Component component) {
			component.gameObject = this;
			components.Add (component);
			if (component is Transform) transform = (Transform) component;
		}

		internal GameObject copy () {
			var copy = (GameObject) MemberwiseClone ();
			copy.keep = false;
			copy.components = new List<Component> ();
			foreach (var component in components) copy.add (component.clone ());
			foreach (var child in transform.children) child.gameObject.copy ().transform.SetParent (copy.transform);
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }

		internal virtual Component clone () { return (Component) MemberwiseClone (); }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		internal Transform parent;
		internal List<Transform> children = new List<Transform> ();

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) { return children [index]; }

		/// <summary>
		/// Moves this object under the new parent, at the end of its children, keeping the local values.
		/// </summary>
		public void SetParent (Transform p) {
			if (parent != null) parent.children.Remove (this);
			else GameObject.roots.Remove (gameObject);
			parent = p;
			if (p != null) p.children.Add (this);
			else GameObject.roots.Add (gameObject);
		}

		internal override Component clone () {
			var copy = (Transform) base.clone ();
			copy.parent = null;
			copy.children = new List<Transform> ();
			return copy;
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;

		public Rect rect { get { return new Rect { width = sizeDelta.x, height = sizeDelta.y }; } }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>
		/// Calls the method, public or private, declared here or in a base class, if there is one.
		/// </summary>
		internal void Call (string method, object value = null) {
			for (var type = GetType (); type != typeof (MonoBehaviour); type = type.BaseType) {
				var m = type.GetMethod (method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m != null) {
					m.Invoke (this, m.GetParameters ().Length == 0 ? null : new [] { value });
					return;
				}
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
		public Color color = new Color (1, 1, 1, 1);
	}

	public class Button : Behaviour {
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent ();

		public Image image { get { return GetComponent<Image> (); } }

		internal override Component clone () {
			var copy = (Button) base.clone ();
			copy.onClick = new UnityEvent ();
			copy.onClick.listeners.AddRange (onClick.listeners);
			return copy;
		}
	}
}
