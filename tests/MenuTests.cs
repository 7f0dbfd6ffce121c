// Scenes 0 and 1: the loader and the main menu, through the example's scenes.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
	/// <summary>
	/// Looked up on every read, so after a level load the test sees whichever AudioSequencer object
	/// exists then.
	/// </summary>
	static AudioSource Music { get { return GameObject.Find("AudioSequencer").GetComponent<AudioSource>(); } }

	// From the loader to the main menu, up to the frame that brings its panel in.
	static void Menu(bool iphone = false, params (string, object)[] prefs) {
		// The flag is cleared in the finally block, so a failing start does not leave later tests
		// on the iPhone path.
		Support.iphone = iphone;
		try {
			Support.Scene(0, prefs);
			// One frame lets the loader switch to level 1, and the next 101 frames end on the
			// frame that shows the main panel, as the first test below pins.
			Host.Frames(1);
			Host.Frames(101);
		} finally { Support.iphone = false; }
	}

	[Fact]
	public void TheLoaderOpensTheMenuTheMusicLivesOnAndThePanelComesInAfterAHundredFrames() {
		Support.Scene(0);
		Host.Frames(1);
		// With no prefs set, one frame is enough for the loader to open level 1, and the music
		// starts at volume 0.4.
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Music.isPlaying);
		Assert.Equal(0.4f, Music.volume);
		// After 100 frames the panel is still hidden, and it appears on the 101st.
		Host.Frames(100);
		Assert.False(Support.Get<UIPanel>("mainPanel").shown);
		Host.Frames(1);
		Assert.True(Support.Get<UIPanel>("mainPanel").shown);
		Host.Tap("Play");
		// Forty frames give the transition time to finish before level 2 is loaded, and the music
		// keeps playing across that load.
		Host.Frames(40);
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(Music.isPlaying);
	}

	[Fact]
	public void ButtonsChainPanelsShowAndHideObjectsAndLoadScenes() {
		Menu(true);
		Host.Tap("Options");
		Assert.True(Support.Get<UIPanel>("optionsPanel").shown);
		Assert.False(Support.Get<UIPanel>("mainPanel").shown);
		Host.Tap("OptionsBack");
		Assert.True(Support.Get<UIPanel>("mainPanel").shown);
		Host.Tap("ShowCredits");
		Assert.False(Support.Get("Logo").active);
		Assert.True(Support.Get("Credits").active);
		Host.Tap("HideCredits");
		Assert.True(Support.Get("Logo").active);
		// On iPhone, Play prints the activity view line and hides the main panel rather than
		// loading a level at once.
		Assert.Contains("activity view shown", Support.Printed(() => Host.Tap("Play")));
		Assert.False(Support.Get<UIPanel>("mainPanel").shown);
		// LoadLevelMenu with "2" gives level 4 after one frame, while with "1" in the next test it
		// gives level 3 with no frame run, so the argument plus two is the level reached.
		Host.Call("Loader", "LoadLevelMenu", "2");
		Host.Frames(1);
		Assert.Equal(4, Application.loadedLevel);
	}

	[Fact]
	public void TheLoaderOfAJustLoadedMenuOpensAGroupMenu() {
		Support.Scene(0);
		Host.Frames(1);
		Host.Call("Loader", "LoadLevelMenu", "1");
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void AClickOnAGuiTextureButtonReachesItThroughTheTouchController() {
		Menu();
		// The \r is removed so the comparison holds with either line ending.
		Assert.Equal("open http://twitter.com/examplestudio\n", Support.Printed(() => Host.Click(50, 30)).Replace("\r", ""));
		// Taken together, these drags show how a press and a release resolve. A release over empty
		// space still opens the link of the button that was pressed. A release over another button
		// opens that button's link. A press that starts on no button opens nothing, even if it
		// ends on one.
		Assert.Contains("twitter.com", Support.Printed(() => Host.Drag(50, 30, 50, 300, 3)));
		Assert.Equal("", Support.Printed(() => Host.Drag(150, 300, 150, 30, 3)));
		Assert.Equal("open http://www.youtube.com/user/examplestudio\n", Support.Printed(() => Host.Drag(50, 30, 150, 30, 3)).Replace("\r", ""));
	}

	[Fact]
	public void AGroupButtonIsEnabledOnceTheGroupBeforeItHasFiveLevelsWithMoves() {
		// On iPhone these six move records bring up the review prompt but still leave Group2
		// disabled. Tapping the disabled Group2 keeps level 1 loaded, and Group1 loads level 3.
		string review = Support.Printed(() => Menu(true, ("pebble_moves", 4), ("step_moves", 4), ("corner_moves", 4), ("bench_moves", 4), ("perch_moves", 4), ("rod_moves", 4)));
		Assert.Contains("review prompt", review);
		Assert.True(Support.Get<UIButton>("Group1").controlIsEnabled);
		Assert.False(Support.Get<UIButton>("Group2").controlIsEnabled);
		Host.Tap("Group2");
		Host.Frames(40);
		Assert.Equal(1, Application.loadedLevel);
		Host.Tap("Group1");
		Host.Frames(40);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void OptionsSetAndSaveVolumesResetClearsRecordsAndCancelRestoresThem() {
		// These records, a different six, are enough to enable Group2, and a resumeLevel of 0
		// enables Resume.
		Menu(false, ("musicVol", 5), ("sfxVol", 2), ("resumeLevel", 0), ("pebble_moves", 3), ("rod_moves", 4), ("hook_moves", 4), ("plus_moves", 4), ("stair_moves", 4), ("arch_moves", 4));
		Assert.True(Support.Get<UIButton>("Group2").controlIsEnabled);
		Assert.True(Support.Get<UIButton>("Resume").controlIsEnabled);
		Host.Tap("Options");
		Host.Frames(1);
		// The options panel reads musicVol into mVol on the frame after it opens.
		Assert.Equal(5f, Support.Get<btnResetScores>("optionsPanel").mVol);
		Host.Set("MusicSlider", "Value", "0.8");
		Host.Frames(1);
		// A slider value of 0.8 is saved as 8 and sets the music volume to 0.8, so the pref holds
		// tenths.
		Assert.Equal(8, PlayerPrefs.GetInt("musicVol"));
		Assert.Equal(0.8f, Music.volume, 3);
		Host.Tap("Reset");
		Assert.True(Support.Get<UIPanel>("confirmPanel").shown);
		Host.Tap("ResetNo");
		Host.Frames(1);
		// Cancelling restores the saved value of 5, and the volume returns to 0.5.
		Assert.Equal(5, PlayerPrefs.GetInt("musicVol"));
		Assert.Equal(0.5f, Music.volume);

		Host.Tap("Reset");
		Host.Tap("ResetYes");
		Host.Frames(1);
		// Confirming sets each move record to 1000, the volumes to 3 and 6 and resumeLevel to -1,
		// and disables Group2 again. With resumeLevel at -1, Resume leaves level 1 loaded.
		Assert.Equal(1000, PlayerPrefs.GetInt("pebble_moves"));
		Assert.Equal(3, PlayerPrefs.GetInt("musicVol"));
		Assert.Equal(6, PlayerPrefs.GetInt("sfxVol"));
		Assert.Equal(-1, PlayerPrefs.GetInt("resumeLevel"));
		Assert.False(Support.Get<UIButton>("Group2").controlIsEnabled);
		Assert.True(Support.Get<UIPanel>("optionsPanel").shown);
		Host.Tap("OptionsBack");
		Host.Tap("Resume");
		Host.Frames(40);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void TogglesMuteTheMusicSaveTheirStateAndTheEffectsFollowTheirPref() {
		Menu();
		// With no prefs set, the camera starts without an image effect.
		Assert.Null(Support.Get("Main Camera").GetComponent<ImageEffectBase>());
		Host.Tap("Options");
		Host.Frames(1);
		// Default toggle states: effects 1, cube sound 1, music 0.
		Assert.Equal(1, Support.Get<UIStateToggleBtn>("EffectsToggle").StateNum);
		Assert.Equal(1, Support.Get<UIStateToggleBtn>("CubeSoundToggle").StateNum);
		Assert.Equal(0, Support.Get<UIStateToggleBtn>("MusicToggle").StateNum);
		Host.Tap("MusicToggle");
		Assert.False(Music.isPlaying);
		Assert.Equal(1, PlayerPrefs.GetInt("bgmMute"));
		Host.Tap("MusicToggle");
		Assert.True(Music.isPlaying);
		Host.Tap("SfxToggle");
		Assert.Equal(1, PlayerPrefs.GetInt("sfxMute"));
		Host.Tap("EffectsToggle");
		// The effects pref is saved as 0 here, and after reloading the menu the camera carries an
		// ImageEffectBase and no cameraEffectSelector.
		Assert.Equal(0, PlayerPrefs.GetInt("gfxEffectsOff_1"));
		Engine.Load(1);
		Host.Frames(1);
		Assert.NotNull(Support.Get("Main Camera").GetComponent<ImageEffectBase>());
		Assert.Null(Support.Get("Main Camera").GetComponent<cameraEffectSelector>());
	}

	[Fact]
	public void TheBackgroundShowsALevelShapeAndTheRotatorsTurn() {
		Support.Scene(1);
		Host.Frames(1);
		LevelMenuController bg = Support.Get<LevelMenuController>("LevelMenu");
		int shown = Enumerable.Range(0, 6).Count(i => Support.Get("BgCube" + i).active);
		// Each entry in levels is separated by '>', and its name comes before ':'. The entry
		// picked is the currLevel-th one whose name ends in _group, and its comma-separated parts
		// match the number of active BgCubes.
		string level = bg.levels.text.Split('>').Where(l => l.Split(':')[0].EndsWith("_" + bg.currGroup)).ElementAt(bg.currLevel);
		Assert.InRange(bg.currGroup, 1, 4);
		Assert.Equal(level.Split(',').Length, shown);
		bg.currGroup = 4;
		bg.currLevel = 1;
		// GetSelectedLevel indexes the whole '>' list, so group 4 at level 1 is the entry named
		// bridge_4.
		Assert.Equal("bridge_4", bg.levels.text.Split('>')[bg.GetSelectedLevel()].Split(':')[0]);
		Material shape = Support.Get("BgCube0").renderer.sharedMaterial;
		// The shape starts fully transparent and reaches an alpha of about 0.5 after 239 more
		// frames.
		Assert.True(shape.color.a <= 0);
		Host.Frames(239);
		Assert.Equal(0.5f, shape.color.a, 1);

		Transform cube = Support.Get("RotatingCube").transform;
		// After the first frame the cube is 60 degrees from identity, and after the toggle it
		// stays frozen for 30 frames.
		Assert.Equal(60f, Quaternion.Angle(cube.rotation, Quaternion.identity), 1);
		Host.Tap("RotateToggle");
		Quaternion paused = cube.rotation;
		Host.Frames(30);
		Assert.Equal(paused, cube.rotation);
	}

	[Fact]
	public void TexturesPlayForwardThenBack() {
		Support.Scene(1);
		textureRotator rotator = Support.Get<textureRotator>("TextureRotator");
		// Over 540 frames, unset textures are dropped and repeated names are collapsed, leaving
		// only the changes of frame.
		string[] seen = Enumerable.Range(0, 540).Select(i => {
			Host.Frames(1);
			return rotator.renderer.material.mainTexture?.name;
		}).Where(n => n != null).Aggregate(new System.Collections.Generic.List<string>(), (l, n) => {
			if (l.Count == 0 || l[^1] != n) l.Add(n);
			return l;
		}).ToArray();
		Assert.Equal(new[] { "frame1", "frame2", "frame1", "frame0", "frame1", "frame2", "frame1" }, seen);
	}

	[Theory]
	[InlineData(1024, 768, -4f)]
	[InlineData(1440, 960, -5.75f)]
	[InlineData(1280, 800, -6.75f)]
	[InlineData(1920, 1080, -6.75f)]
	[InlineData(2000, 1000, -4f)]
	public void AspectBandsSpreadObjectsAwayFromTheMiddle(int width, int height, float left) {
		// A ratio of 4:3 (1.33) or 2:1 (2.0) gives -4, 1440x960 (1.5) gives -5.75, and both 1.6
		// and 1.78 give -6.75. The right column mirrors the left, and Centre stays at 0.
		Host.Start(null, 1, width, height);
		Engine.Load(1);
		Host.Frames(1);
		Assert.Equal(left, Support.Get("LeftColumn").transform.position.x);
		Assert.Equal(-left, Support.Get("RightColumn").transform.position.x);
		Assert.Equal(0f, Support.Get("Centre").transform.position.x);
	}

	[Fact]
	public void ScoresAreSummedAndImprovementsReportedToGameCenterOnIphone() {
		// On iPhone, opening the menu signs in to the leaderboard service, and the button shows
		// the all-time total-time board.
		Assert.Contains("Game Center: signed in", Support.Printed(() => Menu(true)));
		Assert.Contains("3x3.total_time AllTime", Support.Printed(() => Host.Tap("GameCenter")));
		Engine.Load(2);
		// Set before the first frame of level 2, so the rod record of 10 is part of moveScores[1].
		// That sum is 4010, and UpdateMove(1, 7) then reports 4010 - 10 + 7 = 4003.
		PlayerPrefs.SetInt("rod_moves", 10);
		Host.Frames(1);
		scoreCalculator calc = Support.Get<scoreCalculator>("ScoreKeeper");
		Assert.Equal(4010, calc.moveScores[1]);
		Assert.Equal(5000f, calc.timeScores[0]);
		string printed = Support.Printed(() => calc.UpdateMove(1, 7));
		Assert.Equal("Game Center: 3x3.total_moves 4003\n", printed.Replace("\r", ""));
	}

	[Fact]
	public void LeaderboardIdsComeFromTheTableThenStepByTen() {
		// Built on a bare GameObject, with no scene loaded.
		SpinMenuItem smi = new GameObject("x").AddComponent<SpinMenuItem>();
		Assert.Equal(409173, smi.GetLeaderboardID(3));
		// Levels 37, 38 and 39 give ids that rise by exactly 10 each.
		Assert.Equal(409964, smi.GetLeaderboardID(37));
		Assert.Equal(409974, smi.GetLeaderboardID(38));
		Assert.Equal(409984, smi.GetLeaderboardID(39));
	}

	[Fact]
	public void OffIphoneGameCenterRemovesItselfAndNothingIsReported() {
		Menu();
		// Off iPhone the GameCenter object is gone once the menu is up, and score updates print
		// nothing.
		Assert.Null(GameObject.Find("GameCenter"));
		Support.Scene(2, ("levelToLoad", 5));
		Host.Frames(1);
		Assert.Equal("", Support.Printed(() => Support.Get<scoreCalculator>("ScoreKeeper").UpdateTime(1, 5)));
	}

	[Fact]
	public void LinksOpenTheirAddressAndAnInAppPageOnIphone() {
		Menu();
		string printed = Support.Printed(() => {
			// Five clicks along the top row at x = 50, 150, 250, 350 and 450, plus Studio and Buy,
			// print seven external opens.
			for (int i = 0; i < 5; i++) Host.Click(50 + i * 100, 30);
			Host.Tap("Studio");
			Host.Tap("Buy");
		});
		Assert.Equal(7, printed.Split('\n').Count(l => l.StartsWith("open http") || l.StartsWith("open itms")));
		Menu(true);
		printed = Support.Printed(() => {
			for (int i = 0; i < 5; i++) Host.Click(50 + i * 100, 30);
			Host.Tap("Studio");
		});
		// On iPhone the five links print in-app page lines instead, while an external open of a
		// video page is still printed.
		Assert.Equal(5, printed.Split('\n').Count(l => l.StartsWith("web page http")));
		Assert.Contains("open http://www.youtube.com/watch", printed);
	}
}
