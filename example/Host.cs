// The host's part: starts the scenes, runs frames, feeds typed input and keeps the prefs file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host {
	/// <summary>
	/// Path of the prefs file given to Start; while it is null, SavePrefs writes nothing.
	/// </summary>
	static string prefsFile;
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static void Start(string prefs = null, int seed = 1, int width = 1024, int height = 768, bool iphone = false) {
		// Reset destroys every object and empties PlayerPrefs first, so after Start the prefs hold
		// only what the file below supplies.
		Engine.Reset();
		Input.held.Clear();
		Input.mouseHeld = Input.mouseDown = Input.mouseUp = false;
		Screen.width = width;
		Screen.height = height;
		UnityEngine.Random.seed = seed;
		Application.platform = iphone ? RuntimePlatform.IPhonePlayer : RuntimePlatform.OSXPlayer;
		prefsFile = prefs;
		// Each line holds key, type and value split by tabs; a line without exactly three fields
		// is skipped, and any type other than "int" is parsed as a float, both in invariant
		// culture.
		if (prefs != null && File.Exists(prefs))
			foreach (string[] p in File.ReadAllLines(prefs).Select(l => l.Split('\t')).Where(p => p.Length == 3))
				PlayerPrefs.values[p[0]] = p[1] == "int" ? int.Parse(p[2], inv) : (object)float.Parse(p[2], inv);
		// The builder has to be set before Load, since Load calls it to build scene 0.
		Engine.builder = Scenes.Build;
		Engine.Load(0);
	}

	public static void SavePrefs() {
		// Writes the same three tab-separated fields that Start reads, in invariant culture so the
		// numbers parse back; any value that is not an int is tagged float.
		if (prefsFile != null)
			File.WriteAllLines(prefsFile, PlayerPrefs.values.Select(p =>
				p.Key + "\t" + (p.Value is int ? "int" : "float") + "\t" + Convert.ToString(p.Value, inv)));
	}

	static void Frame() {
		Engine.Frame();
		// Down and up are edges: clearing them after the frame means scripts see a press or
		// release only in the frame it was set, while held keys and mouseHeld carry on.
		Input.mouseDown = Input.mouseUp = false;
	}

	// Runs up to n frames and stops after a scene load, so the new scene can be set before it starts.
	public static int Frames(int n) {
		for (int i = 1; i <= n; i++) {
			// A changed load count means the frame ended with a scene load; for n = 5 and a load
			// in the third frame this returns 3 and the other two frames never run.
			int loads = Engine.loads;
			Frame();
			if (Engine.loads != loads) return i;
		}
		return n;
	}

	public static void Key(KeyCode key, int frames = 1) {
		Input.held.Add(key);
		// The key stays held through the frames Frames runs, which is fewer than asked if a scene
		// loads first, and is released afterwards.
		Frames(frames);
		Input.held.Remove(key);
	}

	/// <summary>
	/// With n = 1 this is two frames at the same point: the press in the first, the release in the
	/// second.
	/// </summary>
	public static void Click(float x, float y) { Drag(x, y, x, y, 1); }

	// Presses at the first point, moves to the second over n frames and lets go there.
	public static void Drag(float x1, float y1, float x2, float y2, int n = 10) {
		// Runs n + 1 frames; for n = 10 the mouse goes down at the first point at i = 0, is
		// halfway at i = 5 and comes up at the second point at i = 10.
		for (int i = 0; i <= n; i++) {
			Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / n, y1 + (y2 - y1) * i / n);
			Input.mouseHeld = i < n;
			Input.mouseDown = i == 0;
			Input.mouseUp = i == n;
			Frame();
		}
		// Leaves no press behind for later frames; Frame has already cleared the down and up
		// edges.
		Input.mouseHeld = false;
	}

	static GameObject Named(string name) {
		// Find sees only active objects, so the fallback also reaches inactive ones, taking the
		// first with that name; an unknown name throws ArgumentException, which Program reports.
		return GameObject.Find(name) ?? Engine.objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object " + name);
	}

	// The user taps the object: its EZ GUI control, or OnMouseUp, as the input of one frame.
	public static void Tap(string name) {
		// Only an object that UIPanel.OnScreen accepts can be tapped; among several with the same
		// name the earliest created wins.
		GameObject go = Engine.objects.FirstOrDefault(o => o.name == name && UIPanel.OnScreen(o)) ?? throw new ArgumentException("nothing shown named " + name);
		UIButton button = go.GetComponent<UIButton>();
		// A UIButton goes through Tap, so a disabled control does nothing; an object without one
		// gets OnMouseUp, which is ignored when no script has it.
		if (button) button.Tap();
		else go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
		Frame();
	}

	public static void Call(string name, string method, string arg = null) {
		// SendMessage converts a text argument to the parameter type of the method; a missing
		// receiver is only logged.
		Named(name).SendMessage(method, arg, SendMessageOptions.RequireReceiver);
		Frame();
	}

	// Sets a field or property of the object's scripts, as the scene's inspector does.
	public static void Set(string name, string field, string value) {
		// The first script with a public field, or a writable property, of that name takes the
		// converted value; "set MusicSlider Value 0.5" goes through UISlider's property, which
		// clamps it and calls the wired method. No frame runs.
		foreach (Component c in Named(name).GetComponents(typeof(Component))) {
			FieldInfo f = c.GetType().GetField(field);
			PropertyInfo p = c.GetType().GetProperty(field);
			Type t = f?.FieldType ?? (p != null && p.CanWrite ? p.PropertyType : null);
			if (t == null) continue;
			object v = Convert.ChangeType(value, t, inv);
			if (f != null) f.SetValue(c, v); else p.SetValue(c, v);
			return;
		}
		throw new ArgumentException("no field " + field + " on " + name);
	}

	/// <summary>
	/// The first active SpinMenuItem, or null when the scene has none.
	/// </summary>
	static SpinMenuItem Game() { return (SpinMenuItem)UnityEngine.Object.FindObjectOfType(typeof(SpinMenuItem)); }

	// What a user sees: the scene, visible labels, panels shown, the selected cube and the music.
	public static SortedDictionary<string, string> Snapshot() {
		// Sorted keys let Program compare two snapshots key by key.
		SortedDictionary<string, string> s = new SortedDictionary<string, string> { ["scene"] = Application.loadedLevel.ToString() };
		foreach (GameObject go in Engine.objects.Where(UIPanel.OnScreen)) {
			SpriteText sprite = go.GetComponent<SpriteText>();
			UIPanel panel = go.GetComponent<UIPanel>();
			string text = sprite ? sprite.text : go.guiText?.text;
			// A SpriteText counts only while its renderer is enabled, so a hidden sprite gives no
			// label; a GUIText counts whenever its object is on screen.
			if (!string.IsNullOrEmpty(text) && (!sprite || go.renderer.enabled)) s["label " + go.name] = text;
			if (panel && panel.shown) s["panel " + go.name] = "shown";
		}
		SpinMenuItem smi = Game();
		if (smi) s["selected"] = smi.selected ? smi.selected.name + " at " + smi.selected.transform.position : "none";
		GameObject music = GameObject.Find("AudioSequencer");
		if (music) {
			AudioSource a = music.GetComponent<AudioSource>();
			// The format "0.0#" shows 1 as 1.0 and 0.75 as 0.75.
			s["music"] = (a.isPlaying ? "playing " + a.clip.name : "stopped") + ", volume " + a.volume.ToString("0.0#", inv);
		}
		return s;
	}

	public static string Show() {
		StringBuilder b = new StringBuilder();
		foreach (KeyValuePair<string, string> p in Snapshot()) b.AppendLine(p.Key + ": " + p.Value);
		SpinMenuItem smi = Game();
		if (smi && smi.origins != null) {
			// Cubes come first, numbered from 0, then the slots, also from 0; screen points are
			// taken through the game's pCamera.
			foreach (var o in smi.cubes.Select((c, i) => ("cube " + i, c)).Concat(smi.origins.Select((c, i) => ("slot " + i, c)))) {
				Vector3 p = o.c.transform.position, q = smi.pCamera.WorldToScreenPoint(p);
				// Alpha is written only for a renderer that has a material.
				string alpha = o.c.renderer && o.c.renderer.sharedMaterial ? string.Format(inv, " alpha {0:0.##}", o.c.renderer.sharedMaterial.color.a) : "";
				b.AppendLine(string.Format(inv, "{0}: world {1} screen ({2:F0}, {3:F0}){4}", o.Item1, p, q.x, q.y, alpha));
			}
		}
		return b.ToString();
	}

	static string Look(Color c, Texture t) {
		return string.Format(inv, "colour ({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##}), texture {4}", c.r, c.g, c.b, c.a, t ? t.name : "none");
	}

	// Euler angles in the engine's order (z, then x, then y), from where the rotation takes the axes.
	static Vector3 Euler(Quaternion q) {
		Vector3 f = q * Vector3.forward, r = q * new Vector3(1, 0, 0), u = q * new Vector3(0, 1, 0);
		// Puts any angle in [0, 360): -90 degrees becomes ((-90 % 360) + 360) % 360 = 270.
		Func<double, float> deg = a => (float)((a * Mathf.Rad2Deg % 360 + 360) % 360);
		// x comes from how far forward tips down, y from forward's heading in the x-z plane and z
		// from how the right and up axes lean; the identity gives f = (0,0,1), r = (1,0,0), u =
		// (0,1,0) and so (0, 0, 0).
		return new Vector3(deg(Math.Asin(Math.Clamp(-f.y, -1, 1))), deg(Math.Atan2(f.x, f.z)), deg(Math.Atan2(r.y, u.y)));
	}

	// One object as a user would see it: where it is, how it is drawn and what it holds.
	public static string Show(string name) {
		// Named also finds inactive objects, so this can show one that is not on screen.
		GameObject go = Named(name);
		StringBuilder b = new StringBuilder();
		b.AppendLine(name + ": active " + go.active + ", on screen " + UIPanel.OnScreen(go));
		b.AppendLine("  position " + go.transform.position + ", rotation " + Euler(go.transform.rotation));
		b.AppendLine("  components " + string.Join(", ", go.GetComponents(typeof(Component)).Select(c => c.GetType().Name)));
		Material m = go.renderer ? go.renderer.sharedMaterial : null;
		if (go.renderer) b.AppendLine("  renderer " + (go.renderer.enabled ? "on" : "off") + (m ? ", " + Look(m.color, m.mainTexture) : ""));
		if (go.guiTexture) b.AppendLine("  GUITexture " + Look(go.guiTexture.color, go.guiTexture.texture));
		Camera cam = go.GetComponent<Camera>();
		if (cam) b.AppendLine(cam.orthographic ? string.Format(inv, "  camera orthographic, size {0:0.##}", cam.orthographicSize) : string.Format(inv, "  camera perspective, field of view {0:0.##}", cam.fieldOfView));
		UIButton button = go.GetComponent<UIButton>();
		if (button) b.AppendLine("  button " + (button.controlIsEnabled ? "enabled" : "disabled"));
		// Only direct children, in the order they were added.
		string[] children = go.transform.Cast<Transform>().Select(c => c.gameObject.name).ToArray();
		if (children.Length > 0) b.AppendLine("  children " + string.Join(", ", children));
		return b.ToString();
	}
}
