// Scene 2: SpinMenuItem and the in-game buttons, through the example's game scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
	static SpinMenuItem Smi { get { return Support.Get<SpinMenuItem>("SpinMenu"); } }

	// Builds the game scene for that level and runs the intro until the cubes are shown.
	static SpinMenuItem Level(int index, params (string, object)[] prefs) {
		Support.Scene(2, prefs.Append(("levelToLoad", index)).ToArray());
		for (int i = 0; i < 900 && !(Smi.cubes?.Length > 0 && Smi.cubes[0].renderer.material.color.a == 1); i++) Host.Frames(1);
		return Smi;
	}

	static Vector3 Screen(GameObject o) { return Smi.pCamera.WorldToScreenPoint(o.transform.position); }

	static void Select(GameObject cube) {
		Vector3 s = Screen(cube);
		Host.Click(s.x, s.y);
	}

	// Puts every cube home but the last, which sits one unit above its slot, then moves it down.
	static void WinByOneMove(SpinMenuItem smi) {
		int last = smi.cubes.Length - 1;
		for (int i = 0; i < last; i++) smi.cubes[i].transform.position = smi.origins[i].transform.position;
		smi.cubes[last].transform.position = smi.origins[last].transform.position + new Vector3(0, 1, 0);
		Select(smi.cubes[last]);
		Host.Key(KeyCode.DownArrow);
		Host.Frames(40);
	}

	[Fact]
	public void TimedChallengeCountsDownStepsMedalsAndStoresTheMedal() {
		SpinMenuItem smi = Level(0, ("challengeMode", 1));
		ChallengeTimer timer = smi.challengeTimer;
		Host.Frames(2);
		string first = timer.guiText.text;
		Host.Frames(40);
		Assert.Equal("5.4s", first);
		Assert.Equal("4.8s", timer.guiText.text);
		Assert.Equal(1, timer.medal);
		WinByOneMove(smi);
		Assert.Equal("", timer.guiText.text);
		Assert.Equal(1f, PlayerPrefs.GetFloat("pebble_challenge", 1000));
	}
}
