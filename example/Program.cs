// The example: plays the engine's part for the game's scripts. It starts at scene 0 and reads one
// command a line, printing what changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
	const string Help = "commands: frames N | key NAME [N] | click X Y | drag X1 Y1 X2 Y2 [N] | tap OBJECT | "
		+ "call OBJECT METHOD [ARG] | set OBJECT FIELD VALUE | show [OBJECT] | quit";

	public static void Main(string[] args) {
		// Relative to the working directory; --prefs replaces it.
		string prefs = "prefs.txt";
		// Without --seed each run gets a different seed.
		int seed = Environment.TickCount, width = 1024, height = 768;
		bool iphone = false;
		for (int i = 0; i < args.Length; i++) {
			// Each flag that takes a value consumes the next argument, and --screen expects a form
			// like 800x600; unknown arguments are ignored.
			if (args[i] == "--prefs") prefs = args[++i];
			else if (args[i] == "--seed") seed = int.Parse(args[++i]);
			else if (args[i] == "--iphone") iphone = true;
			else if (args[i] == "--screen") {
				string[] wh = args[++i].Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
			}
		}
		Host.Start(prefs, seed, width, height, iphone);
		Console.WriteLine(Help);
		Console.Write(Host.Show());
		// The state that the first command's changes are measured against.
		SortedDictionary<string, string> before = Host.Snapshot();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			if (w[0] == "quit") break;
			try {
				Run(w);
			} catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) {
				Console.WriteLine(e.Message + "\n" + Help);
			}
			// Prefs are saved after every command, including one that failed.
			Host.SavePrefs();
			SortedDictionary<string, string> after = Host.Snapshot();
			// A key in either snapshot is printed when it is new or changed, with its new value,
			// or as gone when it vanished.
			foreach (string k in before.Keys.Union(after.Keys))
				if (!before.TryGetValue(k, out string a) || !after.TryGetValue(k, out string b) || a != b)
					Console.WriteLine("  " + k + ": " + (after.TryGetValue(k, out b) ? b : "gone"));
			before = after;
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Run(string[] w) {
		switch (w[0]) {
			case "frames": Console.WriteLine("ran " + Host.Frames(int.Parse(w[1])) + " frames"); break;
			// KeyCode names are parsed case-sensitively; an unknown one throws ArgumentException.
			case "key": Host.Key(Enum.Parse<KeyCode>(w[1]), w.Length > 2 ? int.Parse(w[2]) : 1); break;
			case "click": Host.Click(F(w[1]), F(w[2])); break;
			case "drag": Host.Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4]), w.Length > 5 ? int.Parse(w[5]) : 10); break;
			case "tap": Host.Tap(w[1]); break;
			case "call": Host.Call(w[1], w[2], w.Length > 3 ? w[3] : null); break;
			case "set": Host.Set(w[1], w[2], w[3]); break;
			// The remaining words are joined, so an object name with spaces still works.
			case "show": Console.Write(w.Length > 1 ? Host.Show(string.Join(" ", w.Skip(1))) : Host.Show()); break;
			default: throw new ArgumentException("unknown command " + w[0]);
		}
	}
}
