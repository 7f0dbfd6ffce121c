// Stand-in for the Unity engine's plain parts: time, input, screen, prefs, application, renderers,
// cameras and picking, GUI elements and audio. No graphics or sound: each part keeps its state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		public static float time;
		/// <summary>
		/// deltaTime stays fixed at one sixtieth unless the host changes it, unlike Unity, where it
		/// is measured anew each frame.
		/// </summary>
		public static float deltaTime = 1 / 60f;
	}

	public enum KeyCode { A, D, E, Q, S, W, Comma, Period, UpArrow, DownArrow, RightArrow, LeftArrow }

	// The host sets what is held, and what went down or up in this frame.
	public static class Input {
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static bool mouseHeld, mouseDown, mouseUp;
		public static Vector3 mousePosition;
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		/// <summary>
		/// Only button 0 ever reports as held, down or up in this stub, while Unity also reports
		/// the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
	}

	public static class Screen {
		public static int width = 1024, height = 768;
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.OSXPlayer;
		public static int loadedLevel;
		// Takes effect at the end of the frame.
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// Prints the address instead of opening it, unlike Unity, which hands it to the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("open " + url); }
	}

	// Kept in memory; the host loads and saves them.
	public static class PlayerPrefs {
		public static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) {
			return values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0) {
			return values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue;
		}
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class TextAsset : Object {
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material shared;
		bool own;
		public Material sharedMaterial { get { return shared; } set { shared = value; own = false; } }
		// The first read makes this renderer's own copy of the shared material.
		public Material material {
			get {
				if (!own) { shared = shared ? new Material(shared) : new Material(); own = true; }
				return shared;
			}
		}
		internal override Component Clone() { Renderer r = (Renderer)base.Clone(); r.own = false; return r; }
	}

	public class Collider : Component { }
	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public static class Physics {
		// Hits the nearest active box on a layer in the mask, its size taken in its own axes.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
			// Only BoxColliders are tested here, with their center and the transform's scale
			// ignored, and the hit carries no point or normal; Unity tests every collider type and
			// fills those fields.
			hit = new RaycastHit { distance = distance };
			foreach (GameObject go in Engine.objects)
				if (go.active && (layerMask & 1 << go.layer) != 0 && go.GetComponent<BoxCollider>() is BoxCollider box && box) {
					Quaternion inv = Quaternion.Inverse(go.transform.rotation);
					Vector3 o = inv * (ray.origin - go.transform.position), d = inv * ray.direction, h = box.size / 2;
					float near = 0, far = hit.distance;
					float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
					for (int i = 0; i < 3 && near <= far; i++) {
						if (Math.Abs(ds[i]) < 1e-8f) { if (Math.Abs(os[i]) > hs[i]) near = far + 1; continue; }
						float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (near <= far) hit = new RaycastHit { collider = box, distance = near };
				}
			return hit.collider;
		}
	}

	public enum CameraClearFlags { Skybox, SolidColor }

	// Looks down its own +z; perspective by vertical fieldOfView or orthographic by orthographicSize.
	public class Camera : Behaviour {
		public bool orthographic;
		public float fieldOfView = 60, orthographicSize = 5;
		public CameraClearFlags clearFlags;

		public static Camera main {
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c); }
		}
		/// <summary>
		/// Always the full screen in this stub, while Unity derives it from the camera's viewport
		/// rect.
		/// </summary>
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
		float halfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); }

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = halfHeight(l.z), aspect = (float)Screen.width / Screen.height;
			return new Vector3((l.x / (h * aspect) + 1) / 2 * Screen.width, (l.y / h + 1) / 2 * Screen.height, l.z);
		}

		public Ray ScreenPointToRay(Vector3 s) {
			float h = halfHeight(1), aspect = (float)Screen.width / Screen.height;
			Vector3 n = new Vector3((s.x / Screen.width * 2 - 1) * h * aspect, (s.y / Screen.height * 2 - 1) * h);
			if (orthographic) return new Ray(transform.position + transform.rotation * n, transform.rotation * Vector3.forward);
			return new Ray(transform.position, transform.rotation * new Vector3(n.x, n.y, 1));
		}
	}

	public class GUIElement : Behaviour { }
	public class GUIText : GUIElement {
		public string text = "";
	}
	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
		// Its pixelInset moved by its position times the screen size.
		internal Rect ScreenRect() {
			Vector3 p = transform.position;
			return new Rect(pixelInset.x + p.x * Screen.width, pixelInset.y + p.y * Screen.height, pixelInset.width, pixelInset.height);
		}
	}

	public class GUILayer : Behaviour {
		// The top active GUITexture under the point.
		public GUIElement HitTest(Vector3 screenPosition) {
			return Engine.objects.Where(g => g.active).Select(g => g.guiTexture)
				.Where(t => t && t.enabled && t.ScreenRect().Contains(screenPosition))
				.OrderByDescending(t => t.transform.position.z).FirstOrDefault();
		}
	}

	public class AudioSource : Behaviour {
		public float volume = 1, pitch = 1;
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Ignores its clip and plays nothing, while Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	public class ParticleEmitter : Component {
		public int emitted;
		public void Emit(int count) { emitted += count; }
	}
}
