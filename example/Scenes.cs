// The host's scenes: each builder makes the objects a scene holds and sets what its scripts read,
// with blank placeholders for art and sound.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Scenes {
	/// <summary>
	/// Scene numbers: 0 the loader, 1 the main menu, 2 the game, 3 to 6 the level menus of groups 1
	/// to 4; level 4, say, builds LevelMenu(2).
	/// </summary>
	public static void Build(int level) {
		if (level == 0) Loader();
		else if (level == 1) MainMenu();
		else if (level == 2) Game();
		else if (level <= 6) LevelMenu(level - 2);
		else Debug.Log("no scene " + level);
	}

	static TextAsset Levels() {
		// Read afresh from levels.txt beside the executable for each scene that needs it.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels.txt")));
	}

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) {
		GameObject go = new GameObject(name);
		// The parent is set before the position, and the position given is the world one.
		if (parent) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	// An object that is drawn: it has a renderer.
	static GameObject Shown(string name, GameObject parent = null, float x = 0, float y = 0, Material shared = null) {
		GameObject go = Obj(name, parent, x, y);
		// A null material is allowed; Host.Show then prints the renderer without a colour.
		go.AddComponent<Renderer>().sharedMaterial = shared;
		return go;
	}

	static T Add<T>(string name, GameObject parent = null) where T : Component, new() {
		// Each component added this way gets an object of its own.
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// Text and Sprite get a renderer, so they can be hidden, and Snapshot reports their text only
	/// while it is enabled; Label's GUIText has none.
	/// </summary>
	static SpriteText Text(string name, GameObject parent) { return Shown(name, parent).AddComponent<SpriteText>(); }
	static PackedSprite Sprite(string name, GameObject parent) { return Shown(name, parent).AddComponent<PackedSprite>(); }
	static GUIText Label(string name, GameObject parent) { return Obj(name, parent).AddComponent<GUIText>(); }

	static T Wire<T>(T button, MonoBehaviour script, string method) where T : UIButton {
		// UIButton.Tap later calls this method by name on this script.
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	// An EZ GUI button whose tap calls the method of its own script.
	static T Button<T>(string name, GameObject parent, string method = "OnMouseUp") where T : MonoBehaviour, new() {
		GameObject go = Shown(name, parent);
		T script = go.AddComponent<T>();
		Wire(go.AddComponent<UIButton>(), script, method);
		return script;
	}

	static UIButton Button(string name, GameObject parent, MonoBehaviour script, string method) {
		// The button sits on a new object but calls a method of another script, such as the reset
		// script on the options panel.
		return Wire(Shown(name, parent).AddComponent<UIButton>(), script, method);
	}

	// A GUITexture button reached by a mouse click through GUITouchControllerScript.
	static T TextureButton<T>(string name, int slot) where T : MonoBehaviour, new() {
		GameObject go = Obj(name, null, 0, 0, 1);
		// Slots lie 100 pixels apart and are 80 wide, so slot 0 covers x 10 to 90 and slot 4 x 410
		// to 490, with no overlap.
		go.AddComponent<GUITexture>().pixelInset = new Rect(10 + slot * 100, 10, 80, 40);
		return go.AddComponent<T>();
	}

	// A panel starts hidden until brought in; a deactivating one starts its scripts anew each time.
	static UIPanel Panel(string name, UIPanelManager manager, bool shown = false, bool deactivates = false) {
		// The panel must be a direct child of its manager, since BringIn looks for panels among
		// the manager's children.
		UIPanel p = Add<UIPanel>(name, manager.gameObject);
		// Inactive and not marked shown, the panel and everything under it stay off screen until
		// BringIn.
		p.gameObject.active = false;
		p.deactivateAllOnDismiss = deactivates;
		// BringIn activates the panel, marks it shown and dismisses any other shown panel of the
		// same manager.
		if (shown) manager.BringIn(p);
		return p;
	}

	// Brings that panel of the manager in; with no panel it dismisses the one shown.
	static btnPanelControl Chain(string name, UIPanelManager manager, string panel, GameObject parent = null) {
		btnPanelControl c = Add<btnPanelControl>(name, parent);
		// With no panel the chain dismisses through the manager instead.
		if (panel == null) c.dismiss = new[] { manager };
		else {
			// The arrays pair by index: bringin[i] brings in panels[i].
			c.bringin = new[] { manager };
			c.panels = new[] { panel };
		}
		return c;
	}

	static btnPanelControl ChainButton(string name, UIPanelManager manager, string panel, GameObject parent) {
		btnPanelControl c = Chain(name, manager, panel, parent);
		// Tapping the button calls the chain's own OnMouseUp.
		Wire(c.gameObject.AddComponent<UIButton>(), c, "OnMouseUp");
		return c;
	}

	/// <summary>
	/// Names let Snapshot and Show report assets, such as the clip in the music line or a texture
	/// in Look.
	/// </summary>
	static T Place<T>(T o, string name) where T : UnityEngine.Object { o.name = name; return o; }
	static Texture2D Tex(string name) { return Place(new Texture2D(), name); }
	static AudioClip Clip(string name) { return Place(new AudioClip(), name); }
	static AudioSource Sound(string name) {
		AudioSource s = Add<AudioSource>(name);
		// The clip takes the object's name.
		s.clip = Clip(name);
		return s;
	}

	static void Loader() {
		GameObject loader = Obj("Loader");
		loader.AddComponent<LevelLoader>();
		loader.AddComponent<loadMainMenu>();

		// Snapshot reads the music line from an active object of exactly this name.
		GameObject music = Obj("AudioSequencer");
		music.AddComponent<AudioSource>();
		LevelMusicManager lmm = music.AddComponent<LevelMusicManager>();
		// Tracks 0 and 1; PlayAmbientSound returns null for any other index.
		lmm.tracks = new[] { Clip("menu theme"), Clip("ambient theme") };
		// The sequencer is handed the manager on the same object.
		music.AddComponent<AudioSequencer>().mm = lmm;
	}

	static void MainMenu() {
		TextAsset levels = Levels();
		GameObject cam = Obj("Main Camera", null, 0, 0, -10);
		// Only this camera in the menu carries the tag.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<GUILayer>();
		cam.AddComponent<GUITouchControllerScript>();
		cameraEffectSelector effects = cam.AddComponent<cameraEffectSelector>();
		// Both effect components sit on the camera itself.
		effects.imageEffect = cam.AddComponent<ImageEffectBase>();
		effects.postEffect = cam.AddComponent<PostEffectsBase>();

		Add<LevelLoader>("Loader");
		UIPanelManager menu = Add<UIPanelManager>("MenuManager");
		// mainPanel starts hidden; StartUp is given the manager and that panel to bring in.
		GameObject main = Panel("mainPanel", menu).gameObject;
		// Only optionsPanel deactivates when dismissed, so its scripts start anew each time it
		// comes back.
		GameObject options = Panel("optionsPanel", menu, false, true).gameObject;
		GameObject confirm = Panel("confirmPanel", menu).gameObject;
		startUpAnimate startUp = Add<startUpAnimate>("StartUp");
		startUp.bringin = new[] { menu };
		startUp.panels = new[] { main.GetComponent<UIPanel>() };

		btnGeneralAction play = Button<btnGeneralAction>("Play", main);
		// Level 2 is the game scene.
		play.levelToLoad = 2;
		play.mdelay = 0.5f;
		// The loading chain dismisses the shown panel; its Spinner child is marked to show a
		// spinner.
		btnPanelControl loading = Chain("Loading", menu, null, main);
		loading.children = new[] { Add<btnPanelControl>("Spinner", main) };
		loading.children[0].showSpinner = true;
		play.children = new[] { loading };
		Button<btnResume>("Resume", main).mdelay = 0.5f;
		setupGroupLevelBtns groups = Shown("GroupButtons", main).AddComponent<setupGroupLevelBtns>();
		groups.levels = levels;
		// Index 0 holds the play button, 1 to 4 the group buttons.
		groups.levelBtns = new UIButton[5];
		groups.levelBtns[0] = play.GetComponent<UIButton>();
		for (int g = 1; g <= 4; g++) {
			btnGeneralAction b = Button<btnGeneralAction>("Group" + g, main);
			// Group g loads scene 2 + g, which Build turns back into LevelMenu(g); g = 3 loads
			// scene 5.
			b.levelToLoad = 2 + g;
			b.mdelay = 0.5f;
			groups.levelBtns[g] = b.GetComponent<UIButton>();
		}
		ChainButton("Options", menu, "optionsPanel", main);
		GameObject centre = Shown("GameCenter", main);
		// The button and gameCentreSetup share one object, and a tap calls its ShowLeaderboard.
		Wire(centre.AddComponent<UIButton>(), centre.AddComponent<gameCentreSetup>(), "ShowLeaderboard");
		Button<btnTorveRex>("Studio", main, "DoUrl");
		Button<btnBuyHD>("Buy", main, "DoUrl");
		GameObject logo = Shown("Logo", main);
		GameObject credits = Text("Credits", main).gameObject;
		credits.GetComponent<SpriteText>().text = "credits";
		// Credits start inactive, which also takes HideCredits, their child, off screen until
		// ShowCredits shows them.
		credits.active = false;
		btnGeneralShow showCredits = Button<btnGeneralShow>("ShowCredits", main);
		showCredits.hide = new[] { logo };
		showCredits.show = new[] { credits };
		btnGeneralShow hideCredits = Button<btnGeneralShow>("HideCredits", credits);
		hideCredits.hide = new[] { credits };
		hideCredits.show = new[] { logo };

		// The reset script lives on the options panel object, so it deactivates and restarts with
		// that panel.
		btnResetScores reset = options.AddComponent<btnResetScores>();
		reset.levels = levels;
		reset.sgb = groups;
		// AskReset brings the confirm panel in and BackToOptions returns to options.
		reset.resetBtnsShow = new[] { Chain("AskReset", menu, "confirmPanel", options) };
		reset.resetBtnsDismiss = new[] { Chain("BackToOptions", menu, "optionsPanel", options) };
		// Both sliders call SetVolumes on the reset script when their value changes.
		reset.mSlider = Slider("MusicSlider", options, reset);
		reset.sfxSlider = Slider("SfxSlider", options, reset);
		// Prefs and names pair by index, as MusicToggle with bgmMute.
		string[] prefs = { "bgmMute", "sfxMute", "sfxCubeMute", "gfxEffectsOff_1" };
		string[] names = { "MusicToggle", "SfxToggle", "CubeSoundToggle", "EffectsToggle" };
		for (int i = 0; i < 4; i++) {
			GameObject t = Shown(names[i], options);
			toggleBtnGenState state = t.AddComponent<toggleBtnGenState>();
			state.audioPref = prefs[i];
			// A tap advances the toggle state, modulo stateCount, before calling MuteAudio.
			Wire(t.AddComponent<UIStateToggleBtn>(), state, "MuteAudio");
		}
		Button("Reset", options, reset, "AreYouSureReset");
		ChainButton("OptionsBack", menu, "mainPanel", options);
		Button("ResetYes", confirm, reset, "ResetScores");
		Button("ResetNo", confirm, reset, "DontResetScores");

		// One material shared by all six background cubes, so a change of its colour shows on
		// each.
		Material bgMaterial = Place(new Material(), "shape");
		GameObject shape = Obj("BgShape");
		// Tagged cube, like the game's cubes, so a lookup by tag finds whichever of them are
		// active.
		for (int i = 0; i < 6; i++) Shown("BgCube" + i, shape, 0, 0, bgMaterial).tag = "cube";
		LevelMenuController bg = Add<LevelMenuController>("LevelMenu");
		bg.levels = levels;
		bg.parentCube = shape;
		bg.cubeCamera = Add<Camera>("CubeCamera");

		// At (3, 2) and outside any panel, so it stays on screen while menus change; RotateToggle
		// in main calls togglePauseRotation.
		CubeRotator rotator = Shown("RotatingCube", null, 3, 2).AddComponent<CubeRotator>();
		Wire(Shown("RotateToggle", main).AddComponent<UIStateToggleBtn>(), rotator, "togglePauseRotation");
		textureRotator tex = Shown("TextureRotator").AddComponent<textureRotator>();
		// Three blank frames for the rotator, with duration 5.
		tex.rotatingTextures = new[] { Tex("frame0"), Tex("frame1"), Tex("frame2") };
		tex.duration = 5;
		scrAspectRatio aspect = Add<scrAspectRatio>("AspectRatio");
		// The offset objects start at x -4, 4 and 0.
		aspect.objectsToOffset = new[] { Shown("LeftColumn", null, -4), Shown("RightColumn", null, 4), Shown("Centre") };

		// Slots 0 to 4 place the five texture buttons side by side.
		TextureButton<btnTwitter>("btnTwitter", 0);
		TextureButton<btnYouTube>("btnYouTube", 1);
		TextureButton<btnYouTubeHelp>("btnHelp", 2);
		TextureButton<btnBlowfish>("btnStudio", 3);
		TextureButton<btnDalvaNo>("btnMusic", 4);
	}

	static UISlider Slider(string name, GameObject parent, btnResetScores reset) {
		// Not a UIButton, so tap cannot reach it; "set MusicSlider Value 0.5" drives it instead.
		UISlider slider = Add<UISlider>(name, parent);
		slider.scriptWithMethodToInvoke = reset;
		slider.methodToInvoke = "SetVolumes";
		return slider;
	}

	static void Game() {
		TextAsset levels = Levels();
		Add<scoreCalculator>("ScoreKeeper").levels = levels;
		SpinMenuItem smi = Add<SpinMenuItem>("SpinMenu");
		smi.levels = levels;
		smi.keyboardInput = true;
		smi.distanceShade = true;
		smi.item = Obj("Item");

		GameObject prefabs = Obj("Prefabs");
		// The inactive parent keeps the cube and slot templates off screen; Instantiate makes
		// unparented copies, which are active.
		prefabs.active = false;
		Material cubeMaterial = Place(new Material(), "cube");
		smi.qubes = new[] { "CubeA", "CubeB" }.Select(n => {
			GameObject c = Shown(n, prefabs, 0, 0, cubeMaterial);
			c.tag = "cube";
			c.layer = 10;
			c.AddComponent<BoxCollider>();
			return c;
		}).ToArray();
		smi.oQube = Shown("Slot", prefabs);

		Camera[] cams = new[] { "Main Camera", "HaloCamera", "HollowCamera", "ParticleCamera" }.Select(n => {
			// All four cameras share position and settings, field of view and orthographic size
			// alike.
			Camera c = Obj(n, null, 0, 0, -50).AddComponent<Camera>();
			c.fieldOfView = 20;
			c.orthographicSize = 6;
			return c;
		}).ToArray();
		// Only the main camera is tagged, and it is the pCamera that Show uses for screen points.
		cams[0].gameObject.tag = "MainCamera";
		smi.pCamera = cams[0];
		smi.haloCamera = cams[1];
		smi.hollowCamera = cams[2];
		smi.particleCamera = cams[3];

		GameObject hud = Obj("Hud");
		smi.labelScore = Text("LabelScore", hud);
		smi.labelLabel = Text("LabelLabel", hud);
		smi.selectRingHi = Add<GUITexture>("SelectRing", hud);
		smi.selectRingHi.pixelInset = new Rect(0, 0, 64, 64);
		// Both select rings are the same texture.
		smi.selectRingLo = smi.selectRingHi;
		// The outline field holds an object whose renderer carries the material named outline.
		smi.cubeOutlineMaterial = Shown("Outline", null, 0, 0, Place(new Material(), "outline"));
		smi.sfxBump = Sound("SfxBump");
		smi.sfxMove = Sound("SfxMove");
		smi.sfxWin = Sound("SfxWin");
		smi.sfxCube = Sound("SfxCube");
		smi.winTextAssets = new[] { Sprite("WinText0", hud), Sprite("WinText1", hud), Sprite("WinText2", hud) };
		smi.normalMode = Sprite("NormalMode", hud);
		smi.superMode = Sprite("SuperMode", hud);
		smi.countdownController = Obj("Countdown", hud);
		smi.challengeTimer = Add<ChallengeTimer>("ChallengeTimer", smi.countdownController);
		smi.challengeTimer.gameObject.AddComponent<GUIText>();
		smi.crappyParticleStarCW = Add<ParticleEmitter>("StarsCW");
		smi.crappyParticleStarCCW = Add<ParticleEmitter>("StarsCCW");
		smi.crappyParticleStarCubeCW = Add<ParticleEmitter>("CubeStarsCW");
		smi.crappyParticleStarCubeCCW = Add<ParticleEmitter>("CubeStarsCCW");

		GameObject pause = Shown("btnPause", hud);
		GameObject resume = Shown("btnPlay", hud);
		// btnPlay starts inactive and so hidden.
		resume.active = false;
		smi.btnPause = pause;
		smi.btnPlay = resume;
		// Each of the pair hides itself and shows the other, so pause and resume swap on every
		// tap.
		foreach (GameObject[] p in new[] { new[] { pause, resume }, new[] { resume, pause } }) {
			btnGeneralShow s = p[0].AddComponent<btnGeneralShow>();
			s.hide = new[] { p[0] };
			s.show = new[] { p[1] };
			Wire(p[0].AddComponent<UIButton>(), s, "OnMouseUp");
		}
		Button<BtnHome>("Home", hud).mdelay = 0.5f;
		Button<BtnResetLevel>("Reset", hud).mdelay = 0.5f;

		UIPanelManager cat = Add<UIPanelManager>("CatManager");
		// catPanel starts hidden; CatIn brings it in and CatOut dismisses it, both chains without
		// buttons held by SpinMenuItem.
		Panel("catPanel", cat);
		smi.catAnimIn = Chain("CatIn", cat, "catPanel");
		smi.catAnimOut = Chain("CatOut", cat, null);

		UIPanelManager manager = Add<UIPanelManager>("GameManager");
		// playPanel is shown at once; Hint swaps to hintPanel and HintReturn back to playPanel
		// through the same manager.
		GameObject playPanel = Panel("playPanel", manager, true).gameObject;
		GameObject hintPanel = Panel("hintPanel", manager).gameObject;
		GameObject win = Panel("winPanel", manager).gameObject;
		// Held by SpinMenuItem as the chain that brings in winPanel.
		smi.winTrigger = Chain("WinTrigger", manager, "winPanel");
		BtnHint hint = Button<BtnHint>("Hint", playPanel);
		hint.smi = smi;
		hint.bringin = new[] { manager };
		hint.panels = new[] { "hintPanel" };
		BtnHintReturn back = Button<BtnHintReturn>("HintReturn", hintPanel);
		back.smi = smi;
		back.bringin = new[] { manager };
		back.panels = new[] { "playPanel" };

		Button<BtnDone>("Done", win).mdelay = 0.5f;
		smi.thisTime = Text("ThisTime", win);
		smi.thisMoves = Text("ThisMoves", win);
		smi.thisSpins = Text("ThisSpins", win);
		smi.bestTime = Text("BestTime", win);
		smi.bestMoves = Text("BestMoves", win);
		smi.bestSpins = Text("BestSpins", win);
		smi.hsTime = Sprite("NewBestTime", win);
		smi.hsMoves = Sprite("NewBestMoves", win);
		smi.hsSpins = Sprite("NewBestSpins", win);
		// Five sprites, Gratz0 to Gratz4.
		smi.scoreGratz = Enumerable.Range(0, 5).Select(i => Sprite("Gratz" + i, win)).ToArray();

		GUITexture message = Add<GUITexture>("winMessage", hud);
		// Starts fully transparent.
		message.color = new Color(1, 1, 1, 0);
		GameObject tute = Add<GUITexture>("TuteOverlay", hud).gameObject;
		// TuteOk, a child of the overlay, hides the overlay and with it itself.
		tute.tag = "tute";
		btnGeneralShow tuteOk = Button<btnGeneralShow>("TuteOk", tute);
		tuteOk.hide = new[] { tute };
	}

	static void LevelMenu(int group) {
		TextAsset levels = Levels();
		Add<scoreCalculator>("ScoreKeeper").levels = levels;
		UIPanelManager menu = Add<UIPanelManager>("MenuManager");
		GameObject list = Panel("levelsPanel", menu, true).gameObject;
		GameObject detail = Panel("detailPanel", menu).gameObject;
		// Splits the level text at '>' and counts entries whose part before the first ':' ends in
		// an underscore and the group; for group 2 an entry a_2:... counts, a_12:... does not.
		int count = levels.text.Split('>').Count(l => l.Split(':')[0].EndsWith("_" + group));
		for (int j = 0; j < count; j++)
			foreach (string suffix in new[] { "", "_s" }) {
				// Two buttons per level, plain and _s, share levelIndex; j = 0 gives 01_lvl and
				// 01_lvl_s, j = 11 gives 12_lvl.
				btnPlayNewLevel b = Button<btnPlayNewLevel>((j + 1).ToString("D2") + "_lvl" + suffix, list, "PlayLevel");
				b.levelIndex = j;
				Shown("dot_01", b.gameObject);
				Shown("dot_02", b.gameObject);
			}

		btnPlayNewLevelGo go = Add<btnPlayNewLevelGo>("LevelGo");
		go.levelName = Text("DetailName", detail);
		go.time = Text("DetailTime", detail);
		go.moves = Text("DetailMoves", detail);
		go.spins = Text("DetailSpins", detail);
		go.medalGoldOn = Shown("MedalGold", detail);
		go.medalGoldOff = Shown("MedalGoldOff", detail);
		go.medalCrossOn = Shown("MedalCross", detail);
		go.medalCrossOff = Shown("MedalCrossOff", detail);
		go.triggerIn = new[] { Chain("ShowDetail", menu, "detailPanel") };
		go.triggerOut = new[] { Chain("HideDetail", menu, "levelsPanel") };
		// ExitMenu dismisses the shown panel and is marked to show the spinner.
		btnPanelControl exit = Chain("ExitMenu", menu, null);
		exit.showSpinner = true;
		go.triggerExit = new[] { exit };
		// The detail panel's three buttons call LevelGo's methods.
		Button("PlayTimed", detail, go, "PlayLevel");
		Button("PlayFlat", detail, go, "PlayLevelImpossible");
		Button("CloseDetail", detail, go, "HideMenu");

		genLevelManager glm = Add<genLevelManager>("LevelManager");
		glm.levels = levels;
		glm.currGroup = group;
		// The current and the loading group are both the scene's group.
		glm.loadGroup = group;
		// Matches the _lvl in the button names above.
		glm.buttonPrefix = "_lvl";
		GameObject totals = Obj("Totals");
		glm.scTime = Text("TotalTime", totals);
		glm.scMove = Text("TotalMoves", totals);
		glm.scSpin = Text("TotalSpins", totals);
		GameObject info = Obj("InfoPanel");
		glm.levelName = Label("InfoName", info);
		glm.bestTime = Label("InfoTime", info);
		glm.bestMoves = Label("InfoMoves", info);
		glm.bestSpins = Label("InfoSpins", info);
		glm.stampImpossible = Add<GUITexture>("StampFlat", info).gameObject;
		glm.stampTimed = Add<GUITexture>("StampTimed", info).gameObject;
		glm.goldStamp = Tex("gold");
		glm.silverStamp = Tex("silver");
		glm.bronzeStamp = Tex("bronze");
		glm.btnPlayLevel = Shown("InfoPlay", info);
		glm.btnPlayImpossible = Shown("InfoPlayFlat", info);
		glm.btnPlayTimed = Shown("InfoPlayTimed", info);
		// With no parent, Home is on no panel and so on screen whichever panel is shown.
		Button<BtnHome>("Home", null).mdelay = 0.5f;
	}
}
