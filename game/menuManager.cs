using UnityEngine;

[System.Serializable]
public class cameraEffectSelector : MonoBehaviour {
	public ImageEffectBase imageEffect;
	public PostEffectsBase postEffect;
	
    #region MonoBehaviour Methods
    public void Start() 
	{
		// With a default of 1, effects are removed unless the preference was saved as 0. This
		// default must match the one used by toggleBtnGenState.
		if(PlayerPrefs.GetInt("gfxEffectsOff_1",1)==1)
		{
			Destroy(imageEffect);
			Destroy(postEffect);
		}
		// The selector removes itself after this single check, so changing the preference later
		// has no effect until the scene loads again.
		Destroy(this);
	}
    public void Update() {}
    #endregion
}
[System.Serializable]
public class gameCentreSetup : MonoBehaviour 
{
	
    #region MonoBehaviour Methods
    public void Start() 
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			if( GameCenterBinding.isGameCenterAvailable() ) 
			{
				if( !GameCenterBinding.isPlayerAuthenticated() )
					GameCenterBinding.authenticateLocalPlayer();
			}
		}
		else
			DestroyImmediate(this.gameObject);
	}

    #endregion
	
	public void ShowLeaderboard()
	{
		if(GameCenterBinding.isGameCenterAvailable())
			GameCenterBinding.showLeaderboardWithTimeScopeAndCategory( GameCenterLeaderboardTimeScope.AllTime, "3x3.total_time" );
	}
}

[System.Serializable]
public class genLevelManager : MonoBehaviour 
{
	public TextAsset levels;
	protected string[] names;
	protected UnityScript.Lang.Array[] groups;
	protected int fpg;							//indicates the freeplay group
	protected int fpl;
	protected int[] completed;					// for each puzzle 0=nothing 1=moves 2=impossible 3=challenge 4=both
	public int loadGroup;
	public int currLevel;
	public int currGroup;
	public GameObject btnPlayLevel;
	public GameObject btnPlayImpossible;
	public GameObject btnPlayTimed;
	protected string levelText;
	public GUIText bestTime;
	public GUIText bestMoves;
	public GUIText bestSpins;
	public GUIText levelName;
	public GUIText labelTime;
	public GUIText labelMoves;
	public GUIText labelSpins;
	public Texture2D goldStamp;
	public Texture2D silverStamp;
	public Texture2D bronzeStamp;
	public GameObject stampImpossible;
	public GameObject stampTimed;
	public string buttonPrefix;
	protected scoreCalculator calc;
	public SpriteText scTime;
	public SpriteText scMove;
	public SpriteText scSpin;
	
	#region MonoBehaviour Methods
    public void Awake() 
	{
		groups = new UnityScript.Lang.Array[6];
		groups [0] = new UnityScript.Lang.Array ();
		groups [1] = new UnityScript.Lang.Array();
		groups [2] = new UnityScript.Lang.Array();
		groups [3] = new UnityScript.Lang.Array();
		groups [4] = new UnityScript.Lang.Array();
		groups [5] = new UnityScript.Lang.Array();
		string[] lineArray;
		// Each record is "name_group" optionally followed by ":" and more text. Only the part
		// before the first ":" is read, and the group must parse to 0..5 because there are six
		// groups.
		lineArray = levels.text.Split (">"[0]);
		completed = new int[lineArray.Length];
		int i = 0;
		foreach (string line2 in lineArray) 
		{
			string[] line;
			line = line2.Split(":"[0]);
			string[] level;
			level = line[0].Split("_"[0]);
			int gr = int.Parse(level[1]);
			groups[gr].Push(level[0]);
			
			string levelName;
			//Record if completed
			levelName = level[0];
			// Challenge is checked first: 4 = challenge and impossible, 3 = challenge only, 2 =
			// impossible only, 1 = moves only, and 0 is left for nothing saved. 1000 means the
			// value was never saved.
			if(PlayerPrefs.GetInt(levelName+"_challenge",1000) != 1000)
			{
				if(PlayerPrefs.GetInt(levelName+"_impossible",1000) != 1000)
					completed[i] = 4;
				else
					completed[i] = 3;
			}
			else
			{
				if(PlayerPrefs.GetInt (levelName+"_impossible",1000) != 1000)
					completed[i] = 2;
				else if(PlayerPrefs.GetInt(levelName+"_moves",1000) != 1000)
					completed[i] = 1;
			}
			i++;
		}
		// The free-play marker is read and then reset to 0 below, so it applies only to the first
		// menu load after a free-play level.
		fpg = PlayerPrefs.GetInt("freePlayGroup");
		//load the group that freeplay level was in if a freeplay level was played
		if(fpg > 0)
			currLevel = PlayerPrefs.GetInt ("freePlayLevel");
		
		//Set free play group bool to 0
		PlayerPrefs.SetInt ("freePlayGroup",0);
		
		//If the player has completed a level, unactivate and hide the placeholder screen shot.
		for (int j=0; j<groups[currGroup].length; j++) 
		{
			GameObject btn;
			GameObject btn_s;
			// Buttons are found by two-digit position plus prefix, e.g. j=0 gives "01"+prefix. The
			// "_s" object is the screenshot version. Whichever of the pair does not apply is
			// destroyed.
			btn = GameObject.Find (((j+1).ToString("D2") + buttonPrefix));
			btn_s = GameObject.Find (((j+1).ToString("D2") + buttonPrefix + "_s"));
			if(PlayerPrefs.GetFloat((groups[currGroup][j] as string) + "_time",1000) != 1000)
			{
				btn.active = false;
				DestroyImmediate(btn);
			}
			else
			{
				btn_s.active = false;
				DestroyImmediate(btn_s);
			}
		}
		//calculator initial total values for each group.
		GameObject scoreCalc = GameObject.Find("ScoreKeeper");
		if(scoreCalc != null)
		{
			if(scTime != null)
			{
				calc = (scoreCalc.GetComponent("scoreCalculator") as scoreCalculator);
				// Scores are indexed by loadGroup, while the buttons above use currGroup.
				scTime.Text = "" + Mathf.RoundToInt(calc.timeScores[loadGroup]);
				scMove.Text = "" + calc.moveScores[loadGroup];
				scSpin.Text = "" + calc.spinScores[loadGroup];
			}
		}
	}
	
	//Sets the starting group level that appears on the buttons of the game(must be the same as the text indicating it)
	public int GetSelectedLevelBase()	
	{
		// This is the number of levels in all groups before currGroup, e.g. currGroup=2 with
		// groups of 10 and 12 gives 22.
		int lvl = 0;
		if(currGroup > 0)
			lvl += groups[0].length;
		if(currGroup > 1)
			lvl += groups[1].length;
		if(currGroup > 2)
			lvl += groups[2].length;
		if(currGroup > 3)
			lvl += groups[3].length;
		if(currGroup > 4)
			lvl += groups[4].length;
		return lvl;
	}
	
	//Gets the name of the selected level in the current level group.
	public string GetLevelName(int l)
	{
		return groups[currGroup][l] as string;
	}
	
	//Gets the best time from the tie preferences
	public string GetLevelTime(int l)
	{
		string levelName = groups[currGroup][l] as string;
		float lvltime = PlayerPrefs.GetFloat(levelName + "_time",1000);
		string time;
		if(lvltime != 1000)
		{
			// For example, 125.37 gives min 2, sec 5 and tenths 3, shown as "2m 5.3s". The "ms"
			// digit is tenths, and seconds are not zero-padded.
			int min = Mathf.FloorToInt(lvltime/60);
			if(min > 0)
			{
				int sec = Mathf.FloorToInt(lvltime - (min*60));
				int ms = Mathf.FloorToInt((lvltime-sec-(min*60))*10);
				time = (min.ToString("D") + "m " + sec.ToString("D") + "." + ms.ToString("D") + "s");
			}
			else
			{
				int sec = Mathf.FloorToInt(lvltime);
				int ms = Mathf.FloorToInt((lvltime-sec)*10);
				time = (sec.ToString("D") + "." + ms.ToString("D") + "s");
			}
		}
		else
			time = "-";
			
		return time;
	}
	
	//Gets the spins from the player preferences
	public string GetLevelSpins(int l)
	{
		string levelName = groups[currGroup][l] as string;
		int s = PlayerPrefs.GetInt(levelName + "_spins",1000);
		if(s == 1000)
			return "-";
		else
			return s.ToString();
	}
	
	#endregion
	
	//Gets the moves from the player preferences
	public string GetLevelMoves(int l)
	{
		string levelName = groups[currGroup][l] as string;
		int m = PlayerPrefs.GetInt(levelName + "_moves",1000);
		if(m == 1000)
			return "-";
		else
			return m.ToString();
	}
	
	//Returns if challenge has been completed
	public bool HasGoldMedal(int l)
	{
		string levelName = groups[currGroup][l] as string;
		float g = PlayerPrefs.GetFloat(levelName + "_challenge",1000);
		// Challenge values are 0 gold, 1 silver and 2 bronze. This returns true for 0 or 1, and
		// false for 2 or unsaved.
		return (g < 2);
	}
	
	//Returns if the impossible config has been completed
	public bool HasCrossMedal(int l)
	{
		string levelName = groups[currGroup][l] as string;
		float i = PlayerPrefs.GetFloat(levelName + "_impossible",1000);
		return (i != 1000);
	}
	
	//Displays the level information to the user when the preview button is pressed for a selected level
	public void ShowLevelInfo(int l)
	{
		levelName.text = groups[currGroup][l] as string;
		float lvltime = PlayerPrefs.GetFloat(levelName.text + "_time",1000);
		int moves = PlayerPrefs.GetInt(levelName.text + "_moves",1000);
		int spins = PlayerPrefs.GetInt(levelName.text + "_spins",1000);
		
		if(PlayerPrefs.GetFloat(levelName.text + "_impossible",1000) != 1000)
			stampImpossible.active = true;
		else
			stampImpossible.active = false;
		
		float chall = PlayerPrefs.GetFloat(levelName.text + "_challenge",1000);
		if(chall != 1000)
		{
			stampTimed.active = true;
			if(chall == 0)
				stampTimed.guiTexture.texture = goldStamp;
			if(chall == 1)
				stampTimed.guiTexture.texture = silverStamp;
			if(chall == 2)
				stampTimed.guiTexture.texture = bronzeStamp;
		}
		else
			stampTimed.active = false;
		
		if(lvltime != 1000)
		{
			int min = Mathf.FloorToInt(lvltime/60);
			if(min > 0)
			{
				int sec = Mathf.FloorToInt(lvltime - (min*60));
				int ms = Mathf.FloorToInt((lvltime-sec-(min*60))*10);
				bestTime.text = min.ToString("D") + "m " + sec.ToString("D") + "." + ms.ToString("D") + "s";
			}
			else
			{
				int sec = Mathf.FloorToInt(lvltime);
				int ms = Mathf.FloorToInt((lvltime-sec)*10);
				bestTime.text = sec.ToString("D") + "." + ms.ToString("D") + "s";
			}
			// Impossible and timed modes are offered only once the level has a saved time.
			btnPlayImpossible.active = true;
			btnPlayTimed.active = true;
		}
		else
		{
			btnPlayImpossible.active = false;
			btnPlayTimed.active = false;
			bestTime.text = "-";
		}
			
		if(moves != 1000)
			bestMoves.text = moves.ToString();
		else
			bestMoves.text = "-";
			
		if(spins != 1000)
			bestSpins.text = spins.ToString();
		else
			bestSpins.text = "-";
			
		btnPlayLevel.SetActiveRecursively(true);
	}
}

[System.Serializable]
public class setupGroupLevelBtns : MonoBehaviour 
{
	public TextAsset levels;
	protected string[] names;
	protected UnityScript.Lang.Array[] groups;
	protected int[] completed; // for each puzzle 0=nothing 1=moves 2=impossible 3=challenge 4=both
	private int levelUnlock;
	private int groupUnlock;
	public UIButton[] levelBtns;
	protected int[] groupCount;
	
	public setupGroupLevelBtns () {
		levelUnlock = 99;
		groupUnlock = 4;
	}
	
	#region MonoBehaviour Methods
    public void Awake () 
	{
		Calc();
		
		// The review prompt is shown only on iPhone.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			EtceteraBinding.askForReview( 2, 24, "Rate Qbism", "Giving a high rating increases your highscore! *just kidding, it will just make us feel good*", "itms://itunes.apple.com/app/qbism/id000000000?mt=8" );
	}
	#endregion
	
	//Deactivates level access buttons if level is locked.   This should not execute often
	public void Calc()
	{
		groups = new UnityScript.Lang.Array[6];
		groups [0] = new UnityScript.Lang.Array ();
		groups [1] = new UnityScript.Lang.Array();
		groups [2] = new UnityScript.Lang.Array();
		groups [3] = new UnityScript.Lang.Array();
		groups [4] = new UnityScript.Lang.Array();
		groups [5] = new UnityScript.Lang.Array();
		groupCount = new int[6];
		string[] lineArray;
		lineArray = levels.text.Split (">"[0]);
		completed = new int[lineArray.Length];
		int i = 0;
		foreach (string line2 in lineArray) 
		{
			string[] line;
			line = line2.Split(":"[0]);
			string[] level;
			level = line[0].Split("_"[0]);
			int gr = int.Parse(level[1]);
			groups[gr].Push(level[0]);
			
			string levelName;
			//Record if completed
			levelName = level[0];
			// groupCount counts levels in each group that have saved moves. It drives unlocking in
			// UpdatePreScreen.
			if(PlayerPrefs.GetInt(levelName+"_moves",1000) != 1000)
				groupCount[gr]++;
			if(PlayerPrefs.GetInt(levelName+"_challenge",1000) != 1000)
			{
				if(PlayerPrefs.GetInt(levelName+"_impossible",1000) != 1000)
					completed[i] = 4;
				else
					completed[i] = 3;
			}
			else
			{
				if(PlayerPrefs.GetInt(levelName+"_impossible",1000) != 1000)
					completed[i] = 2;
				else if(PlayerPrefs.GetInt(levelName+"_moves",1000) != 1000)
					completed[i] = 1;
			}
			i++;
		}
		UpdatePreScreen();
	}
	
	//Deactivates level access buttons if level is locked.
	public void UpdatePreScreen()
	{
		int g = 0;
		foreach (UIButton ub in levelBtns)
		{
			// Button 0 is never changed, and buttons past index 5 are ignored. Button g is enabled
			// once the group before it has at least 5 levels with saved moves.
			if(g>0 && g<6)
			{
				if(ub != null)
				{
					if(groupCount[g-1] < 5)
						ub.controlIsEnabled = false;
					else
						ub.controlIsEnabled = true;
				}
			}
			g++;
		}
	}
	
	#region MonoBehaviour Methods
    public void OnBecameVisible() 
	{
		UpdatePreScreen();
	}
	#endregion
}

[System.Serializable]
public class startUpAnimate : MonoBehaviour 
{
	public UIPanelManager[] bringin;
	public UIPanel[] panels;
	public btnPanelControl[] children;
	public int begun;
	
	public startUpAnimate () {
		// This is the number of frames to wait before the opening animation runs.
		begun = 100;
	}
	
	#region MonoBehaviour Methods
    public void Start() 
	{
	}
	
    public void Update() 
	{
		if(begun == 0)
		{
			int x = 0;
			foreach (UIPanelManager uu in bringin)
			{
				// panels must hold at least as many entries as bringin, since they are paired by
				// index.
				uu.BringIn(panels[x]);
				x++;
			}
			
			foreach (btnPanelControl cu in children)
			{
				cu.OnMouseUp();			//show level selection buttons
			}
			// This takes begun to -1, so neither branch runs again.
			begun--;	//stop this from being called in the future
		}
		else if (begun > 0)				//Continuing to count the frames until it reaches 0 when the animation will start
			begun--;
	}
	#endregion
}

[System.Serializable]
public class textureRotator : MonoBehaviour 
{
	public Texture2D[] rotatingTextures;
	public float offset;
	public float duration;
	private float timer;
	private int idx;
	private float frameTime;
	
    #region MonoBehaviour Methods
    public void Start () 
	{
		// This overwrites the inspector value with a random fraction of it, so each instance
		// starts at a different phase.
		offset = Random.value*offset;
		timer = offset;
		// The textures play forward and then back across 2n-1 slots. For example, n=3 and duration
		// 5 gives a slot time of 1 and the order 0,1,2,2,1.
		frameTime = duration/(2f*(rotatingTextures.Length)-1);
	}
    public void Update () 
	{
		timer += Time.deltaTime;
		if (timer > duration) 
		{
			timer -= duration;
		}
		int frame = (int)(timer / frameTime);
		if (frame > rotatingTextures.Length-1) 
		{
			// This mirrors slots past the last texture, e.g. with n=3, slot 3 becomes 2 and slot 4
			// becomes 1.
			frame = (2 * rotatingTextures.Length) - frame - 1;
		}
        // idx starts at 0, so texture 0 is assigned only after another frame has been shown. Until
        // then the material keeps its own texture.
        if (frame != idx) 
		{
			idx = frame;
			this.gameObject.renderer.material.mainTexture = rotatingTextures[idx];	
		}
    }
    #endregion
}

[System.Serializable]
public class toggleBtnGenState : MonoBehaviour 
{
	private UIStateToggleBtn tgl;					//button controlling toggle state
	private LevelMusicManager lmm;
	private GameObject asq;
	public string audioPref;
    #region MonoBehaviour Methods
    public void Start() 
	{
		tgl = GetComponent("UIStateToggleBtn") as UIStateToggleBtn;
		
		asq = GameObject.Find("AudioSequencer");
		if(asq != null)
			lmm = asq.GetComponent("LevelMusicManager") as LevelMusicManager;
	}
	
	#endregion
	
	//Sets mute button depending on the player preference
	public void OnBecameVisible()
	{
		// These two preferences default to 1 and all others to 0. The defaults must match the ones
		// read in cameraEffectSelector and AudioSequencer.
		if(audioPref != "sfxCubeMute" && audioPref != "gfxEffectsOff_1")
			tgl.SetToggleState(PlayerPrefs.GetInt(audioPref,0));
		else
			tgl.SetToggleState(PlayerPrefs.GetInt(audioPref,1));
	}
	
	//Update Audio depending on the this input objects Player Preference
	public void MuteAudio()
	{
		// The preference is saved before being re-read below, so the music follows the new toggle
		// state straight away.
		PlayerPrefs.SetInt(audioPref,tgl.StateNum);
        if (audioPref == "bgmMute" && asq != null) 
		{
			if (PlayerPrefs.GetInt("bgmMute", 0) == 0) 
			{
				lmm.PlayAmbientSound(1);
			} 
			else 
			{
                lmm.Stop();
			}
		}
	}
}


[System.Serializable]
public class btnGeneralShow : MonoBehaviour 
{
	public GameObject[] hide;
	public GameObject[] show;
    #region MonoBehaviour Methods
   
    public void Update () {}
    #endregion

    public void OnMouseUp() 
	{
		//Turn off the toggling given panel off
		foreach (GameObject hu in hide)
		{
			// Hiding runs before showing, so an object listed in both arrays ends up shown.
			hu.SetActiveRecursively(false);
		}
		
		//move next panel in that was queued for an update
		foreach (GameObject su in show)	//when pressed, specified GameObject appears, GameObjects of same general type at same 3D point will be overlapping (likely)
		{
			su.SetActiveRecursively(true);
		}
	}
}

[System.Serializable]
public class loadMainMenu : MonoBehaviour 
{
    #region MonoBehaviour Methods
    public void Update ()
	{
        // This runs on the first frame, so enabling this component loads the main menu at once.
        LevelLoader levelLoader = GetComponent("LevelLoader") as LevelLoader;   //Retrieves the level loader as a component object
		
		levelLoader.LoadMainMenu();   //calls the component function contained inside button
	}
    #endregion
}

[System.Serializable]
public class AudioSequencer : MonoBehaviour 
{
	protected float mVol;
	public LevelMusicManager mm;	//The music manager for all the music types the game will use.
	
	private bool playing;
	
	#region MonoBehaviour Methods
    public void Awake () 
	{
		// This keeps the sequencer and its music playing across scene loads.
		DontDestroyOnLoad(this);
		// Volume is stored as an integer from 0 to 10. The default 4 gives 0.4.
		mVol=PlayerPrefs.GetInt("musicVol",4)/10.0f;
		playing = false;
    }
	
	#endregion
	
	#region MonoBehaviour Methods
    public void Start()
	{
		mm.volume = mVol;
		if (PlayerPrefs.GetInt("bgmMute", 0) == 0) 
		{
			mm.PlayAmbientSound(1);
		}

	}
	#endregion
	
	#region MonoBehaviour Methods
    public void Update () 
	{
		// This retries every frame until PlayAmbientSound returns non-null. When muted, it gives
		// up at once, and a later unmute is handled by toggleBtnGenState.
		if(playing == false)
			if (PlayerPrefs.GetInt("bgmMute", 0) == 0) 
			{
				if(mm.PlayAmbientSound(1) != null )
					playing = true;
			}
			else
				playing = true;

	}
	#endregion
	
	//Allows user to adjust volume
	public void SetVolume(float v)
	{
		// v uses the same 0 to 10 scale as the preference, e.g. 7 gives 0.7.
		mVol= v/10;
		
		mm.volume=mVol;
    }
	
	//Sets the volume of the background music
	public void SetVolume()
	{
		mVol = PlayerPrefs.GetInt("musicVol",4)/10.0f;
		mm.volume=mVol;
	}
	
	#region MonoBehaviour Methods
    public void FixedUpdate () {}
    #endregion
}
