// Stand-in for the Unity engine (3.x/4.x API): objects, components, the scene and its frame loop.
// Plain, but each member does its work; the example program plays the engine's host part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		public string name;
		internal bool destroyed;

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b) {
			bool x = Alive(a), y = Alive(b);
			return x && y ? ReferenceEquals(a, b) : x == y;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && !Alive(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object o) {
			if (!Alive(o)) return;
			if (o is GameObject go) {
				foreach (Transform c in go.transform.children.ToArray()) Destroy(c.gameObject);
				foreach (Component c in go.components) c.destroyed = true;
				if (go.transform.parent) go.transform.parent.children.Remove(go.transform);
				Engine.objects.Remove(go);
			} else if (o is Component c) c.gameObject.components.Remove(c);
			o.destroyed = true;
		}
		/// <summary>
		/// Both destroy at once in this stub; in Unity, Destroy is deferred until after the current
		/// update loop and only DestroyImmediate acts at once.
		/// </summary>
		public static void DestroyImmediate(Object o) { Destroy(o); }

		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			go.kept = true;
		}

		public static Object FindObjectOfType(Type t) {
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.active) {
					Component c = go.GetComponent(t);
					if (c) return c;
				}
			return null;
		}

		// Clones the object with its components and children, unparented.
		public static Object Instantiate(Object original) {
			// The clone gets no Awake until the next frame's activation pass in this stub, whereas
			// Unity calls Awake on an active clone inside Instantiate.
			if (original is Component c) return Clone(c.gameObject, null).components[c.gameObject.components.IndexOf(c)];
			return Clone((GameObject)original, null);
		}

		static GameObject Clone(GameObject src, Transform parent) {
			GameObject go = new GameObject(parent ? src.name : src.name + "(Clone)");
			go.tag = src.tag; go.layer = src.layer; go.self = src.self;
			if (parent) {
				go.transform.p = parent; parent.children.Add(go.transform);
				go.transform.localPosition = src.transform.localPosition;
				go.transform.localRotation = src.transform.localRotation;
			} else {
				go.transform.localPosition = src.transform.position;
				go.transform.localRotation = src.transform.rotation;
			}
			foreach (Component c in src.components.Skip(1)) {
				Component n = c.Clone();
				n.gameObject = go;
				go.components.Add(n);
			}
			foreach (Transform child in src.transform.children.ToArray()) Clone(child.gameObject, go.transform);
			return go;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, kept;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			Transform t = new Transform();
			t.gameObject = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		// Reads as active in the hierarchy; writing sets this object's own flag.
		public bool active {
			get { return !destroyed && self && (!transform.parent || transform.parent.gameObject.active); }
			set { self = value; }
		}

		public void SetActiveRecursively(bool state) {
			self = state;
			foreach (Transform c in transform.children) c.gameObject.SetActiveRecursively(state);
		}

		// Public arrays and strings start empty, as the engine's serialiser leaves them.
		public T AddComponent<T>() where T : Component, new() {
			// Awake waits for the next frame's pass in this stub, while Unity calls Awake on a
			// component added to an active object before AddComponent returns.
			T c = new T();
			c.gameObject = this;
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (f.GetValue(c) == null) {
					if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType == typeof(string)) f.SetValue(c, "");
				}
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { return components.FirstOrDefault(t.IsInstanceOfType); }
		public Component[] GetComponents(Type t) { return components.Where(t.IsInstanceOfType).ToArray(); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }

		// Calls the method by name on every script of the object, converting a text argument.
		public void SendMessage(string method, object value, SendMessageOptions options) {
			bool found = false;
			foreach (Component c in components.ToArray()) {
				MethodInfo m = Engine.Method(c.GetType(), method);
				if (m == null || c.destroyed) continue;
				found = true;
				ParameterInfo[] ps = m.GetParameters();
				// A text argument is converted to the parameter type in this stub; Unity passes
				// the value as it is.
				object arg = value is string s && ps.Length == 1 && ps[0].ParameterType != typeof(string)
					? Convert.ChangeType(s, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : value;
				Engine.Call(c, m, ps.Length == 0 ? null : new[] { arg });
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.Log("SendMessage " + method + " has no receiver on " + name);
		}

		/// <summary>
		/// The name is matched whole, so a path such as Parent/Child finds nothing here, unlike
		/// Unity's Find, which follows such paths.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.objects.FirstOrDefault(o => o.name == name && o.active);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.objects.Where(o => o.tag == tag && o.active).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public void SendMessage(string method, SendMessageOptions options) { gameObject.SendMessage(method, options); }

		internal virtual Component Clone() {
			Component c = (Component)MemberwiseClone();
			if (c is MonoBehaviour b) b.awoken = b.started = b.enabledSeen = b.visibleSeen = false;
			return c;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, enabledSeen, visibleSeen;
	}

	// The scene and the frame loop; the host builds scenes through its builder and runs frames.
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int pendingLevel = -1;
		public static int loads;
		public static Action<int> builder;

		internal static MethodInfo Method(Type t, string name) {
			if (!methods.TryGetValue((t, name), out MethodInfo m))
				methods[(t, name)] = m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return m;
		}

		internal static void Call(Component c, MethodInfo m, object[] args) {
			m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Calls the named method of that one script.
		internal static void Invoke(Component c, string message) {
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) Debug.Log("no method " + message + " on " + c.GetType().Name);
			else Call(c, m, m.GetParameters().Length == 0 ? null : new object[1]);
		}

		static void Each(Func<MonoBehaviour, bool> due, string message) {
			foreach (GameObject go in objects.ToArray())
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
					if (!b.destroyed && go.active && b.enabled && due(b)) {
						MethodInfo m = Method(b.GetType(), message);
						if (m != null && m.GetParameters().Length == 0) Call(b, m, null);
					}
		}

		// Awake and OnEnable of the objects that became active since the last pass.
		static void Activate() {
			foreach (GameObject go in objects.ToArray())
				if (!go.active)
					foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) b.enabledSeen = b.visibleSeen = false;
			Each(b => !b.awoken && (b.awoken = true), "Awake");
			Each(b => !b.enabledSeen && (b.enabledSeen = true), "OnEnable");
		}

		static void Start() { Each(b => !b.started && (b.started = true), "Start"); }

		// One frame: Awake, OnEnable and Start, Update and LateUpdate, the same calls for what became
		// active during them, OnBecameVisible as the frame is drawn, then a pending load, whose scene
		// gets Awake and OnEnable as it loads.
		public static void Frame() {
			Time.time += Time.deltaTime;
			Activate();
			Start();
			Each(b => true, "Update");
			Each(b => true, "LateUpdate");
			Activate();
			Start();
			// Drawn: an enabled renderer, not on an EZ GUI panel dismissed off screen.
			Each(b => {
				bool was = b.visibleSeen;
				b.visibleSeen = b.renderer && b.renderer.enabled && UIPanel.OnScreen(b.gameObject);
				return b.visibleSeen && !was;
			}, "OnBecameVisible");
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				Load(level);
				Activate();
			}
		}

		// Destroys every object not kept across loads and builds the scene.
		public static void Load(int level) {
			foreach (GameObject go in objects.ToArray())
				if (!go.transform.parent && !go.kept) Object.Destroy(go);
			Application.loadedLevel = level;
			loads++;
			builder(level);
		}

		// Empties the scene, the prefs and the clock.
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
			PlayerPrefs.values.Clear();
			GameCenterBinding.signedIn = false;
			Time.time = 0;
			pendingLevel = -1;
		}
	}
}
