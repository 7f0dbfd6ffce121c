// Shared steps: each test builds scenes with the example's own builders and drives frames and input.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Support {
	public static bool iphone;
	public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "cube-puzzle-test-prefs.txt");

	// Starts the host afresh with these prefs and builds that scene.
	public static void Scene(int level, params (string key, object value)[] prefs) {
		File.Delete(PrefsFile);
		Host.Start(PrefsFile, 1, 1024, 768, iphone);
		foreach (var p in prefs) PlayerPrefs.values[p.key] = p.value;
		Engine.Load(level);
	}

	public static GameObject Get(string name) { return Engine.objects.Find(o => o.name == name); }
	public static T Get<T>(string name) where T : Component { return Get(name).GetComponent<T>(); }

	// What the scripts print while the action runs.
	public static string Printed(Action action) {
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try { action(); } finally { Console.SetOut(old); }
		return w.ToString();
	}
}
