// Scene 2: SpinMenuItem and the in-game buttons, through the example's game scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
	/// <summary>
	/// Looked up by name on every read instead of being cached, so after a scene reload or a fresh
	/// Host.Start it yields the new SpinMenuItem; the reset check with NotSame depends on this.
	/// </summary>
	static SpinMenuItem Smi { get { return Support.Get<SpinMenuItem>("SpinMenu"); } }

	// Builds the game scene for that level and runs the intro until the cubes are shown.
	static SpinMenuItem Level(int index, params (string, object)[] prefs) {
		Support.Scene(2, prefs.Append(("levelToLoad", index)).ToArray());
		// Steps one frame at a time, at most 900 frames, until cubes exist and the first one is
		// fully opaque; while cubes is null the null-conditional makes the test false. Reaching
		// the cap does not fail here, so a level that never fades in fails later at the
		// assertions.
		for (int i = 0; i < 900 && !(Smi.cubes?.Length > 0 && Smi.cubes[0].renderer.material.color.a == 1); i++) Host.Frames(1);
		Host.Frames(30);
		return Smi;
	}

	/// <summary>
	/// Projects the object's world position through the game camera, giving the pixel point that
	/// Select and the drag in the play test click on.
	/// </summary>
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
		// Clicking the cube and pressing Down sends the last move through the game's own input, so
		// the win, score and record handling run as in play; the 40 frames let that move finish.
		Select(smi.cubes[last]);
		Host.Key(KeyCode.DownArrow);
		Host.Frames(40);
	}

	/// <summary>
	/// Level 0 in challenge mode starts at 5.0s and reads 4.5s 30 frames later, so the test expects
	/// half a second per 30 frames, with medal 1 still held. Winning clears the text and stores
	/// that medal as pebble_challenge, read against a default of 1000.
	/// </summary>
	[Fact]
	public void TimedChallengeCountsDownStepsMedalsAndStoresTheMedal() {
		SpinMenuItem smi = Level(0, ("challengeMode", 1));
		ChallengeTimer timer = smi.challengeTimer;
		string first = timer.guiText.text;
		Host.Frames(30);
		Assert.Equal("5.0s", first);
		Assert.Equal("4.5s", timer.guiText.text);
		Assert.Equal(1, timer.medal);
		WinByOneMove(smi);
		Assert.Equal("", timer.guiText.text);
		Assert.Equal(1f, PlayerPrefs.GetFloat("pebble_challenge", 1000));
	}

	[Fact]
	public void PlayingALevelMovesCubesCountsThemHomeAndStoresTheWin() {
		SpinMenuItem smi = Level(0, ("sfxCubeMute", 0));
		Assert.Equal("0 of 2", smi.labelScore.Text);
		Assert.Equal("pebble", smi.labelLabel.Text);
		GameObject cube = smi.cubes[0];
		Vector3 from = cube.transform.position;
		Select(cube);
		Assert.Same(cube, smi.selected);
		Host.Key(KeyCode.RightArrow);
		Host.Frames(40);
		Assert.Equal(from + new Vector3(1, 0, 0), cube.transform.position);
		Vector3 s = Screen(cube);
		Host.Drag(s.x, s.y, s.x, s.y + 60);
		Host.Frames(40);
		Assert.Equal(from + new Vector3(1, 1, 0), cube.transform.position);

		WinByOneMove(smi);
		Assert.Equal("2 of 2", smi.labelScore.Text);
		Assert.True(Support.Get<UIPanel>("winPanel").shown);
		int moves = PlayerPrefs.GetInt("pebble_moves");
		Assert.InRange(moves, 3, 4);
		Assert.Equal(moves.ToString(), smi.thisMoves.Text);
		Assert.Equal("-", smi.bestMoves.Text);
		Assert.Equal(1, PlayerPrefs.GetInt("storyLevel"));
		Assert.Equal(4000 + moves, Support.Get<scoreCalculator>("ScoreKeeper").moveScores[0]);
		Assert.Equal(-1, PlayerPrefs.GetInt("resumeLevel"));
		Assert.True(smi.sfxWin.isPlaying);
		Assert.Equal(1.25f, smi.sfxCube.pitch);
	}

	/// <summary>
	/// In the first run the menu offers no resume, so tapping Resume leaves scene 1 loaded and
	/// disables the button. Level 5 (rod) then gets one turn and one move, and the prefs are saved.
	/// The second run starts from that file, and Resume must bring back the same cube and slot
	/// positions and the same move count.
	/// </summary>
	[Fact]
	public void ResumeIsOfferedForALevelInProgressAndRestoresItInTheNextRun() {
		Support.Scene(1);
		Host.Frames(102);
		Host.Tap("Resume");
		Host.Frames(40);
		Assert.False(Support.Get<UIButton>("Resume").controlIsEnabled);
		Assert.Equal(1, Application.loadedLevel);

		SpinMenuItem smi = Level(5);
		Host.Key(KeyCode.LeftArrow);
		Host.Frames(70);
		Select(smi.cubes[0]);
		Host.Key(KeyCode.UpArrow);
		Host.Frames(40);
		Vector3[] cubes = smi.cubes.Select(c => c.transform.position).ToArray();
		Vector3[] slots = smi.origins.Select(c => c.transform.position).ToArray();
		int moves = PlayerPrefs.GetInt("resumeQb_moves");
		Host.SavePrefs();

		Host.Start(Support.PrefsFile);
		Host.Frames(1);
		Host.Frames(102);
		Host.Tap("Resume");
		Host.Frames(40);
		Host.Frames(1);
		Assert.Equal(cubes, Smi.cubes.Select(c => c.transform.localPosition));
		Assert.Equal(slots, Smi.origins.Select(c => c.transform.localPosition));
		Assert.Equal("rod", Smi.labelLabel.Text);
		Assert.True(moves > 0);
		Assert.Equal(moves, PlayerPrefs.GetInt("resumeQb_moves"));
	}

	/// <summary>
	/// Setup is called directly with test values. Reporting count 1 a second time adds nothing,
	/// while the new highest count 2 moves the clock from 22.0s to 23.9s across one frame. With the
	/// short second setup, 200 frames run the clock out: medal 3, neither succeeded nor still
	/// playing.
	/// </summary>
	[Fact]
	public void EachNewHighestCountHomeGivesTimeBackAndRunningOutFails() {
		ChallengeTimer timer = Level(0, ("challengeMode", 1)).challengeTimer;
		timer.Setup(0, 5, 4, 2);
		timer.SetCubeCount(1);
		Host.Frames(1);
		Assert.Equal("22.0s", timer.guiText.text);
		timer.SetCubeCount(1);
		timer.SetCubeCount(2);
		Host.Frames(1);
		Assert.Equal("23.9s", timer.guiText.text);
		timer.Setup(0, 2.5f, 1, 0);
		Host.Frames(200);
		Assert.Equal(3, timer.medal);
		Assert.False(timer.success || timer.playing);
	}

	/// <summary>
	/// Stored records are 0 moves, 0.01s and 5 spins. The win has more moves and a longer time, so
	/// both records stay, but its 0 spins beat 5 and replace that record, which shows hsSpins and
	/// not hsMoves. sfxMute 1 keeps the win sound off and the cube pitch at 1. The 0.01s best shows
	/// as 0.0s at one decimal.
	/// </summary>
	[Fact]
	public void OnlyABetterRecordReplacesTheStoredOne() {
		SpinMenuItem smi = Level(0, ("pebble_moves", 0), ("pebble_time", 0.01f), ("pebble_spins", 5), ("sfxMute", 1));
		WinByOneMove(smi);
		Assert.False(smi.sfxWin.isPlaying);
		Assert.Equal(1f, smi.sfxCube.pitch);
		Assert.Equal(0, PlayerPrefs.GetInt("pebble_moves"));
		Assert.Equal(0.01f, PlayerPrefs.GetFloat("pebble_time"));
		Assert.Equal(0, PlayerPrefs.GetInt("pebble_spins"));
		Assert.Equal("0.0s", smi.bestTime.Text);
		Assert.False(smi.hsMoves.renderer.enabled);
		Assert.True(smi.hsSpins.renderer.enabled);
	}

	/// <summary>
	/// Cubes at x 0.5 and 1.5 are neighbours, so D toward b is refused and a stays put, while -x is
	/// free. At (5.5, 3.5, -0.5) a +x step past the boundary is refused and -y is allowed.
	/// </summary>
	[Fact]
	public void AMoveIntoAnotherCubeOrPastTheBoundaryIsRefused() {
		SpinMenuItem smi = Level(0);
		GameObject a = smi.cubes[0], b = smi.cubes[1];
		a.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
		b.transform.position = new Vector3(1.5f, 0.5f, 0.5f);
		Select(a);
		Host.Key(KeyCode.D);
		Host.Frames(40);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), a.transform.position);
		Assert.True(smi.TryMove(a, new Vector3(-1, 0, 0)));
		a.transform.position = new Vector3(5.5f, 3.5f, -0.5f);
		Assert.False(smi.TryMove(a, new Vector3(1, 0, 0)));
		Assert.True(smi.TryMove(a, new Vector3(0, -1, 0)));
	}

	/// <summary>
	/// With no selection, Left turns the cluster a quarter turn about y, which carries slot 0 to
	/// (-0.5, -0.5, 0.5). The vertical drag then applies a -90 turn about x after the first, giving
	/// Euler(-90,0,0) * Euler(0,90,0); angles are compared to two decimal places. E and Q move the
	/// game camera along z, and the halo camera keeps the same z.
	/// </summary>
	[Fact]
	public void WithNothingSelectedKeysAndDragsTurnTheClusterByExactQuarterTurns() {
		SpinMenuItem smi = Level(0);
		Host.Key(KeyCode.LeftArrow);
		Host.Frames(60);
		Assert.Equal(0f, Quaternion.Angle(smi.item.transform.rotation, Quaternion.Euler(0, 90, 0)), 2);
		Assert.Equal(new Vector3(-0.5f, -0.5f, 0.5f), smi.origins[0].transform.position);
		Host.Drag(100, 700, 100, 500);
		Host.Frames(60);
		Assert.Equal(0f, Quaternion.Angle(smi.item.transform.rotation, Quaternion.Euler(-90, 0, 0) * Quaternion.Euler(0, 90, 0)), 2);
		Assert.Null(smi.selected);
		Host.Key(KeyCode.E, 120);
		Assert.InRange(smi.pCamera.transform.position.z, -40f, -39f);
		Host.Key(KeyCode.Q, 150);
		Assert.InRange(smi.pCamera.transform.position.z, -71f, -70f);
		Assert.Equal(smi.pCamera.transform.position.z, smi.haloCamera.transform.position.z);
	}

	/// <summary>
	/// Flat view (impossibleMode 1) makes both cameras orthographic and sets the outline colour's
	/// blue to 0.03. Holding E stops at size 4 and Q at 6.5, with the camera kept at z -50. A win
	/// stores pebble_impossible, read against a default of 1000.
	/// </summary>
	[Fact]
	public void FlatViewUsesOrthographicCamerasWithItsZoomLimitsAndStoresCompletion() {
		SpinMenuItem smi = Level(0, ("impossibleMode", 1));
		Host.Frames(60);
		Assert.True(smi.pCamera.orthographic && smi.haloCamera.orthographic);
		Assert.Equal(0.03f, smi.cubeOutlineMaterial.renderer.sharedMaterial.color.b);
		Host.Key(KeyCode.E, 120);
		Assert.Equal(4f, smi.pCamera.orthographicSize);
		Host.Key(KeyCode.Q, 200);
		Assert.Equal(6.5f, smi.pCamera.orthographicSize);
		Assert.Equal(-50f, smi.pCamera.transform.position.z);
		WinByOneMove(smi);
		Assert.NotEqual(1000f, PlayerPrefs.GetFloat("pebble_impossible", 1000));
	}

	/// <summary>
	/// Hint fades the cubes below 0.01 alpha and turns the cluster more than 5 degrees, and
	/// HintReturn restores full alpha and the identity orientation within 120 frames. Calling the
	/// two hint animation methods directly switches cube 1's active flag off and back on.
	/// </summary>
	[Fact]
	public void HintFadesTheCubesOutAndReturnBringsThemAndTheOrientationBack() {
		SpinMenuItem smi = Level(0);
		Host.Tap("Hint");
		Host.Frames(40);
		Assert.True(smi.cubes[0].renderer.material.color.a < 0.01f);
		Assert.True(Quaternion.Angle(smi.item.transform.rotation, Quaternion.identity) > 5);
		Host.Tap("HintReturn");
		Host.Frames(120);
		Assert.Equal(1f, smi.cubes[0].renderer.material.color.a);
		Assert.Equal(0f, Quaternion.Angle(smi.item.transform.rotation, Quaternion.identity));
		Host.Call("SpinMenu", "GoToHintAnimation");
		Assert.False(smi.cubes[1].active);
		Host.Call("SpinMenu", "ReturnFromHintAnimation");
		Assert.True(smi.cubes[1].active);
	}

	/// <summary>
	/// tuteOne is set straight after the scene is built, without Level's wait, and 70 frames are
	/// enough for cube 0 to be placed and opaque. A click selects nothing until TuteOk is tapped.
	/// After the win, the winMessage texture's alpha is 0.5.
	/// </summary>
	[Fact]
	public void TheFirstTutorialPlacesTwoCubesSkipsTheSpinAndWaitsForItsOverlay() {
		Support.Scene(2, ("levelToLoad", 0));
		Host.Set("SpinMenu", "tuteOne", "true");
		Host.Frames(70);
		SpinMenuItem smi = Smi;
		Assert.Equal(new Vector3(-3.5f, -0.5f, -0.5f), smi.cubes[0].transform.position);
		Assert.Equal(1f, smi.cubes[0].renderer.material.color.a);
		Select(smi.cubes[0]);
		Assert.Null(smi.selected);
		Host.Tap("TuteOk");
		WinByOneMove(smi);
		Assert.Equal(0.5f, Support.Get<GUITexture>("winMessage").color.a);
	}

	/// <summary>
	/// While paused, Up does not move the selected cube and the timer reports paused; after btnPlay
	/// the same key moves it. Reset reloads the game scene with a new SpinMenuItem on the same
	/// level, rod. Done after the win trigger goes to scene 3, and Home goes to scene 1 with
	/// resumeLevel set to -1.
	/// </summary>
	[Fact]
	public void PauseStopsInputAndTheButtonsLeaveOrReplayTheLevel() {
		SpinMenuItem smi = Level(5);
		GameObject cube = smi.cubes[0];
		Vector3 from = cube.transform.position;
		Select(cube);
		Host.Tap("btnPause");
		Host.Key(KeyCode.UpArrow);
		Host.Frames(40);
		Assert.Equal(from, cube.transform.position);
		Assert.True(smi.challengeTimer.paused);
		Host.Tap("btnPlay");
		Host.Key(KeyCode.UpArrow);
		Host.Frames(40);
		Assert.NotEqual(from, cube.transform.position);

		Host.Tap("Reset");
		Host.Frames(40);
		Host.Frames(1);
		Assert.NotSame(smi, Smi);
		Assert.Equal("rod", Smi.labelLabel.Text);
		Support.Get<btnPanelControl>("WinTrigger").OnMouseUp();
		Host.Tap("Done");
		Host.Frames(40);
		Assert.Equal(3, Application.loadedLevel);

		Level(5);
		Host.Tap("Home");
		Host.Frames(40);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(-1, PlayerPrefs.GetInt("resumeLevel"));
	}
}
