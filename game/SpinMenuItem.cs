/*
 * Runs one puzzle level from start to finish. Start splits the `levels` TextAsset into target
 * slots, spawns one `oQube` marker per slot under `item` and one random `qubes` prefab per slot,
 * then scatters every "cube"-tagged object on the grid. LateUpdate then drives, in turn, an intro
 * spin and fade, player spins of the whole `item` in 90-degree steps, one-unit moves of the
 * selected cube, and the hint and win animations. Rotate* and Move* only set targets, speeds,
 * `debounce` and `dirtyUpdate`, and LateUpdate eases toward those targets and snaps at the end.
 * After each finished step, progress goes to PlayerPrefs so a later Start can resume.
 * HowManyQbs2Go counts cubes sitting on markers and calls GoToWinAnimation once all are home,
 * which then records best scores through DisplayScores.
 */
using UnityEngine;

using UnityScript.Lang;

[System.Serializable]
public class SpinMenuItem : MonoBehaviour
{
 public	GameObject item;
 public	GameObject panel;
 public	   GameObject[] qubes;
 public	GameObject oQube;
 public	GameObject selected;
 public Camera pCamera;
 public Camera haloCamera;
 public Camera hollowCamera;
 public SpriteText labelScore;
 public SpriteText labelLabel;

 public TextAsset levels;
	
 public GameObject rotateGizmo;
 public   GUITexture backgroundGizmo;
 public   GUITexture selectRing;
 public   GUITexture selectRingLo;
 public   GUITexture selectRingHi;
	
 public	   Material qbMaterial;
 public	   Material[] qbMaterialShaded;
	
 public AudioSource sfxBump;
 public AudioSource sfxMove;
 public AudioSource sfxWin;
 public AudioSource sfxCube;

 public GameObject btnNextLevel;
 public GameObject btnPause;
 public GameObject btnPlay;
 public GameObject labelGroup;
 public Texture2D[] groupOptions;

 protected string levelText;
 protected int levelIndex;
 protected string levelName;
	
 /// <summary>
 /// cubeTarget is the world position the selected cube is sliding toward. cubeDiff is the unit
 /// direction last set by a Move* call, scaled by mDiff to get the slide speed.
 /// </summary>
 protected Vector3 cubeTarget = Vector3.zero, cubeDiff = Vector3.zero;
 /// <summary>
 /// Accumulated Euler degrees applied to `item` in world space. rotCurr is what has been applied so
 /// far, rotTarget is where the current spin ends, and rotDiff is the spin rate in degrees per
 /// second.
 /// </summary>
 protected Vector3 rotTarget = Vector3.zero, rotCurr = Vector3.zero, rotDiff = Vector3.zero;

 protected Vector3 panelDiff = Vector3.zero;
	
 /// <summary>
 /// Screen-pixel anchor of the current mouse drag. It is reset whenever a drag step is consumed, so
 /// each next step is measured from there.
 /// </summary>
 protected Vector2 oneFingerSwipe, twoFingerSwipe;
 protected bool oneFingerSwiping;
 public bool oneFingerConstrainX;
 public bool oneFingerConstrainY;
 protected bool zoomCamBegin;

 public   float zoomAmount;
 public   float zoomAmountLast;
	
 protected Vector3 ipos;

 protected int debounce;
	
 /// <summary>
 /// aDiff is the spin speed in degrees per second: 90 during the intro and 180 once play begins.
 /// mDiff multiplies cubeDiff to give the cube slide speed.
 /// </summary>
 protected float aDiff = 180, dDiff = 1.0f, mDiff = 8;
 /// <summary>
 /// Squared distance to the target on the previous frame, used to detect overshoot. It is reset to
 /// this large value after every snap so the first frame of the next animation cannot look like an
 /// overshoot.
 /// </summary>
 protected float prevDiff = 1000999.0f;

 public GameObject[] cubes;
 public	GameObject[] origins;
 public Vector3[] vOrigins;
	
 public bool finished;

 // List of created cubes (for validation)
 protected Array created = new Array();
 /// <summary>
 /// Scans `created` linearly with Vector3 ==, which compares approximately. If the position is
 /// already listed it returns true. Otherwise it records the position and returns false, so the
 /// first query for any cell, including on an empty list, also claims that cell.
 /// </summary>
 public	virtual bool HaveCreated(Vector3 vec)
 {
  bool have = false;
  foreach(Vector3 o in created)
  {
   if(o==vec) have=true;
  }

  if(have==false)
   created.Push(vec);

  return have;
 }

 /// <summary>
 /// True while a spin or a cube move is pending. The playing branch of LateUpdate animates only
 /// while it is set, and clears it on the snap.
 /// </summary>
 private bool dirtyUpdate = true;
 private bool moving;
 private bool rotating;
 private bool wasMoving;
 private bool wasRotating;
 private bool gizmoHeld;
	
 /// <summary>
 /// LateUpdate branches on 1 (playing), 3 (solved) and 5 (hint). Start sets 1 and GoToWinAnimation
 /// sets 3.
 /// </summary>
 public int gameState = 0;
	
 // Game state (inside grey menu)
 public	SpriteText thisTime;
 public	SpriteText thisMoves;
 public	SpriteText thisSpins;
 public	SpriteText bestTime;
 public	SpriteText bestMoves;
 public	SpriteText bestSpins;
	
 protected int numMoves = 0;
 protected int numSpins = 0;
 /// <summary>
 /// timeTaken banks elapsed play seconds. timeSplit is the start of the running span, and 0 means
 /// the clock is stopped (paused), in which case LateUpdate restarts it when unpaused.
 /// </summary>
 protected float timeTaken = 0;
 protected float timeSplit = 0;
 /// <summary>
 /// 0 means no hint is in progress. Otherwise it holds the time the hint began, and while it is
 /// non-zero in state 1 LateUpdate runs the return-from-hint animation.
 /// </summary>
 protected float hintTimer = 0;
	
 /// <summary>
 /// True for groups 0, 2 and 4, whose slots and scattered cubes sit on a grid shifted by -0.5 on
 /// every axis.
 /// </summary>
 protected bool camOffset;
 protected bool lowRes;
	
 public	GameObject stampImpossible;
 public	GameObject miniIconImpossible;

 public btnPanelControl catAnimIn;
 public	btnPanelControl catAnimOut;
 private bool catAnimPlaying;

 public	bool distanceShade;
 public	bool keyboardInput;
	
 public GameObject cubeOutlineMaterial;
	
 protected int introAnim;

 public	ChallengeTimer challengeTimer;

 protected scoreCalculator calc;
	
 /// <summary>
 /// Scatter radius for RandomiseQb, and the move limit in TryMove, where positions farther than
 /// 6.99 from the world origin are refused.
 /// </summary>
 private   int cubeBoundary = 5;
	
 public	PackedSprite[] winTextAssets;
 public	PackedSprite normalMode;
 public	PackedSprite superMode;

 public	bool tuteOne;
 public	bool tuteTwo;
 public	bool tuteThree;

 public	int levelOverride;

 protected bool noGizmoControlNew = false;

 protected int maxLevels;
	
 public GameObject countdownController;

 public int groupCompleted = 0;
 public PackedSprite[] scoreGratz;
	
 /// <summary>
 /// Distance shade gives each cube a grey level of (z - dsOffset) * -dsFactor. For example z = -2
 /// gives 0.96 and z = 4 gives 0.24, so cubes farther along +z get darker.
 /// </summary>
 public float dsFactor = 0.120f, dsOffset = 6;

 private Quaternion curr90angle;
 /// <summary>
 /// startFade is -1 when no fade-in is running, otherwise the time the intro or tutorial fade
 /// began. alphaLerp and lerpInit drive the hint fade-out and fade-in, with lerpInit 0 meaning
 /// "start a new fade-in".
 /// </summary>
 private float alphaLerp=0, lerpInit=0, startFade=0;

 // Moved counter (particle effects etc)
 protected int cubeCounter=999;

 /// <summary>
 /// Time the score label began fading from colorLerp back to white, or 0 when no fade is running.
 /// </summary>
 protected float colorLerpInit=0;
 protected Color colorLerp;

 public ParticleEmitter crappyParticleStarCW;
 public ParticleEmitter crappyParticleStarCCW;
 public ParticleEmitter crappyParticleStarCubeCW;
 public ParticleEmitter crappyParticleStarCubeCCW;

 /// <summary>
 /// Free-spin axis and speed taken from a mouse drag during the hint and win states. The axis is
 /// the drag crossed with +z, so it lies in the screen plane, and the spin rate is axisAmount * 5
 /// degrees per second. An axisAmount of 0 falls back to rotDiff.
 /// </summary>
 protected Vector3 rotAxis;
 protected float axisAmount=0;

 protected bool hintRotBegin=false;
 protected bool winRotBegin=false;

 public	GameObject goText;
 public	GameObject wasSelected;
	
 /// <summary>
 /// Request a fade of the shared outline material toward 0.03 (dark) or 0.2 (light) grey at one
 /// unit per second. Only the impossible-mode paths set them.
 /// </summary>
 private bool outlineToWhite;
 private bool outlineToBlack;

 public	PackedSprite hsTime;
 public	PackedSprite hsMoves;
 public	PackedSprite hsSpins;

 // Invariant for each qube group
 int[] leaderboards = {0,
		       0,
		       0,
		       409173,
		       409183,
		       409604,
		       409634,
		       409654,
		       409664,
		       409674,
		       409684,
		       409694,
		       409704,
		       409714,
		       409724,
		       409734,
		       409744,
		       409754,
		       409764,
		       409774,
		       409784,
		       409794,
		       409814,
		       409824,
		       409834,
		       409844,
		       409854,
		       409864,
		       409874,
		       409884,
		       409894,
		       409904,
		       409914,
		       409924,
		       409934,
		       409944,
		       409954,
		       409964};

 public btnPanelControl winTrigger;

 public Camera particleCamera;

 /// <summary>
 /// Writes every cube and then every origin position under keys built from its array index, the
 /// same index RandomiseQb and Start's origin loop read back. The stored time adds the running span
 /// since timeSplit to the banked time.
 /// </summary>
 public virtual void SaveQbPositions()
 {
  // Save our progress
  int i = 0;
  foreach(GameObject o in cubes)
  {
   PlayerPrefs.SetFloat("resumeQb_" + i + "_x",o.transform.position.x);
   PlayerPrefs.SetFloat("resumeQb_" + i + "_y",o.transform.position.y);
   PlayerPrefs.SetFloat("resumeQb_" + i + "_z",o.transform.position.z);

   i++;
  }

  i=0;
  foreach(GameObject o in origins)
  {
   PlayerPrefs.SetFloat("resumeQbO_" + i + "_x",o.transform.position.x);
   PlayerPrefs.SetFloat("resumeQbO_" + i + "_y",o.transform.position.y);
   PlayerPrefs.SetFloat("resumeQbO_" + i + "_z",o.transform.position.z);

   i++;
  }

  // A resume sets timeTaken from this value, so it must already include the span that is still
  // running.
  PlayerPrefs.SetFloat("resumeQb_time",timeTaken + (Time.time - timeSplit));
  PlayerPrefs.SetInt("resumeQb_moves", numMoves);
  PlayerPrefs.SetInt("resumeQb_spins", numSpins);
 }

 /// <summary>
 /// Same keys as SaveQbPositions but only for the cube matching sObj, so a finished move does not
 /// rewrite every position. The counters and time are still saved in full.
 /// </summary>
 public virtual void SaveQbPosition(GameObject sObj)
 {
  int i = 0;
  foreach(GameObject o in cubes)
  {
   if(sObj==o)
   {
    PlayerPrefs.SetFloat("resumeQb_" + i + "_x",o.transform.position.x);
    PlayerPrefs.SetFloat("resumeQb_" + i + "_y",o.transform.position.y);
    PlayerPrefs.SetFloat("resumeQb_" + i + "_z",o.transform.position.z);
   }

   i++;
  }

  PlayerPrefs.SetFloat("resumeQb_time",timeTaken + (Time.time - timeSplit));
  PlayerPrefs.SetInt("resumeQb_moves", numMoves);
  PlayerPrefs.SetInt("resumeQb_spins", numSpins);
 }

 public virtual void RandomiseQb(GameObject obj, int idx, bool resume)
 {
  // insideUnitSphere * 5 rounds to -5..5 per axis. That value is used both as a number of quarter
  // turns and as a grid offset.
  Vector3 randRot = Random.insideUnitSphere * cubeBoundary;

  obj.transform.Rotate(Mathf.Round(randRot.x) * 90,
		       Mathf.Round(randRot.y) * 90,
		       Mathf.Round(randRot.z) * 90,
		       Space.World);

  // On resume the saved position replaces the scatter entirely. It is read with default 0 on each
  // axis when a key is missing.
  if(resume)
  {
   Vector3 restore;
   restore.x = PlayerPrefs.GetFloat("resumeQb_" + idx + "_x", 0);
   restore.y = PlayerPrefs.GetFloat("resumeQb_" + idx + "_y", 0);
   restore.z = PlayerPrefs.GetFloat("resumeQb_" + idx + "_z", 0);

   obj.transform.position = restore;
  }
  else
  {
   // Translate is relative to the cube's current position. The extra -0.5 keeps cubes on the same
   // half-unit grid as the markers of camOffset groups.
   if(camOffset == false)
    obj.transform.Translate(Mathf.Round(randRot.x),
			    Mathf.Round(randRot.y),
			    Mathf.Round(randRot.z),
			    Space.World);
   else
    obj.transform.Translate(Mathf.Round(randRot.x) - 0.5f,
			    Mathf.Round(randRot.y) - 0.5f,
			    Mathf.Round(randRot.z) - 0.5f,
			    Space.World);

   PlayerPrefs.SetFloat("resumeQb_" + idx + "_x",obj.transform.position.x);
   PlayerPrefs.SetFloat("resumeQb_" + idx + "_y",obj.transform.position.y);
   PlayerPrefs.SetFloat("resumeQb_" + idx + "_z",obj.transform.position.z);

   // re roll if there is already a cube there
   if(HaveCreated(obj.transform.position))
   {
    obj.transform.position = Vector3.zero;
    RandomiseQb(obj,idx,resume);
   }
  }
 }
	
 /// <summary>
 /// Shows exactly one random win-text sprite and applies mode settings before any Start runs. Both
 /// mode blocks change sharedMaterial, so the grey outline applies to every renderer using that
 /// material.
 /// </summary>
 public virtual void Awake()
 {
  // Round(rand * (n - 0.1) - 0.5) maps into 0..n-1. For example with n = 3 the raw range -0.5..2.4
  // rounds to 0, 1 or 2.
  int randSprite = (int)Mathf.Round(Random.value * (winTextAssets.Length - 0.1f) - 0.5f);
  int i = 0;
  foreach(PackedSprite sprite in winTextAssets)
  {
   if(randSprite != i) sprite.Hide(true);
   else sprite.Hide(false);
   i++;
  }

  lowRes = false;
  selectRing = selectRingHi;

  // Impossible mode switches all three cameras to orthographic and disables depth shading.
  // LateUpdate then zooms through orthographicSize instead of camera z.
  if (PlayerPrefs.GetInt("impossibleMode", 0) == 1)
  {
   normalMode.Hide(true); superMode.Hide(false);
   distanceShade = false;
   pCamera.orthographic = true;
   haloCamera.orthographic = true;
   hollowCamera.orthographic = true;
   Color outline = cubeOutlineMaterial.renderer.sharedMaterial.color;
   outline.r = 0.2f;
   outline.g = 0.2f;
   outline.b = 0.2f;
   cubeOutlineMaterial.renderer.sharedMaterial.color = outline;
  }
  challengeTimer.gameObject.active = false;
  if(PlayerPrefs.GetInt("challengeMode", 0) == 1)
  {
   normalMode.Hide(false); superMode.Hide(true);
   challengeTimer.gameObject.active = true;
   Color outline = cubeOutlineMaterial.renderer.sharedMaterial.color;
   outline.r = 0.2f;
   outline.g = 0.2f;
   outline.b = 0.2f;
   cubeOutlineMaterial.renderer.sharedMaterial.color = outline;
  }
 }
	
 /// <summary>
 /// Order matters: the level must be parsed and origins created before cubes are gathered and
 /// scattered, and counters must be set before SaveQbPositions writes them. The RotateLeft at the
 /// end starts the intro that LateUpdate carries on.
 /// </summary>
 public virtual void Start()
 {
  labelLabel.text = "start";

  // The stored volume is divided by 12, so the default 10 gives about 0.83.
  float sfxVol = PlayerPrefs.GetInt("sfxVol",10)/12.0f;

  sfxBump.volume = sfxVol;
  sfxMove.volume = sfxVol;
  sfxWin.volume = sfxVol;
  if(sfxCube != null) sfxCube.volume = sfxVol;
	
  // Records are separated by '>'. Each starts "name_group:" followed by comma-separated slots of
  // three space-separated integers, and only the first two ':' parts are read.
  Array tempLevels = levels.text.Split('>');
	
  levelIndex = PlayerPrefs.GetInt("levelToLoad",0);

  if(levelOverride > 0)
   levelIndex = levelOverride;

  // An out-of-range index, whether from PlayerPrefs or levelOverride, falls back to level 0 and is
  // persisted.
  if(levelIndex >= tempLevels.length)
  {
   levelIndex = 0;
   PlayerPrefs.SetInt("levelToLoad",levelIndex);
  }

  maxLevels = tempLevels.length;
  
  // Outside free play, the furthest level reached is raised to this one.
  if(PlayerPrefs.GetInt("freePlay", 0) == 0 &&
     PlayerPrefs.GetInt("storyLevel", 0) < levelIndex)
   PlayerPrefs.SetInt("storyLevel",levelIndex);
	
  levelText = (string)tempLevels[levelIndex];
  string[] tempTextArray = levelText.Split(':');

  levelName = tempTextArray[0].Split('_')[0];

  PlayerPrefs.SetInt("replayLevel",0);

  int currGroup = int.Parse(tempTextArray[0].Split('_')[1]);
  PlayerPrefs.SetInt("currPlayGroup", currGroup); 
  
  camOffset = 
   currGroup == 0 ||
   currGroup == 2 ||
   currGroup == 4;

  // Counts the levels of this group that have a stored moves record. The default 1000 is the
  // "never solved" sentinel used throughout.
  string groupToMeasure = tempTextArray[0].Split('_')[1];
  foreach(string obj in tempLevels)
  {
   string[] tempTextArray2 = obj.Split(':');

   string[] tempName = tempTextArray2[0].Split('_');

   if(tempName[1] == groupToMeasure)
    if(PlayerPrefs.GetInt(tempName[0] + "_moves",1000) != 1000)
     groupCompleted++;
  }

  // The scoreGratz sprite shown defaults to index 0, or 4 in impossible mode. It becomes the group
  // index when this level has no spins record yet and the group's completion count has reached 4
  // (groups below 4) or 2 (group 0). Every other sprite is hidden.
  int showThis = 0;
  int i = 0;
	
  if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
   showThis = 4;

  if(PlayerPrefs.GetInt(levelName + "_spins",1000) == 1000)
   if((currGroup < 4 && groupCompleted == 4) ||
      (currGroup == 0 && groupCompleted == 2))
    showThis = currGroup;
	
  foreach(PackedSprite sprite in scoreGratz)
  {
   if(showThis != i) sprite.Hide(true);
   else sprite.Hide(false);
   i++;
  }
	
  Array vOriginTmp = new Array();

  foreach(string slot in tempTextArray[1].Split(','))
  {
   string[] coords = slot.Split(' ');
   if(camOffset == false)
    vOriginTmp.Push(new Vector3(
			       int.Parse(coords[0]),
			       int.Parse(coords[1]),
			       int.Parse(coords[2])));
   else
    vOriginTmp.Push(new Vector3(
			       int.Parse(coords[0]) - 0.5f,
			       int.Parse(coords[1]) - 0.5f,
			       int.Parse(coords[2]) - 0.5f));
  }

  vOrigins = (Vector3[])vOriginTmp.ToBuiltin(typeof(Vector3));

  // GoToWinAnimation writes -1 here, so any index of 0 or more means an unfinished level was
  // saved.
  bool resume = PlayerPrefs.GetInt("resumeLevel",-1)>=0;

  // Tutorials hide the countdown, never resume, and always use gizmo-free drag rotation.
  if(tuteOne || tuteTwo || tuteThree)
  {
   countdownController.SetActiveRecursively(false);
   resume = false;
   noGizmoControlNew = true;
  }
  else
   noGizmoControlNew = PlayerPrefs.GetInt("noGizmoControlNew", 1)==1;

  // With the gizmos cleared, the gizmo branch in GoToWinAnimation is skipped.
  rotateGizmo = null; backgroundGizmo = null;

  i = 0;

  Array originsTmp = new Array();
  int randCube = (int)Mathf.Round(Random.value * (qubes.Length - 0.1f) - 0.5f);

  foreach(Vector3 vec in vOrigins)
  {
   // Each marker is translated relative to the prefab's own position, by either the parsed slot or
   // the saved marker position.
   GameObject newObj = (GameObject)Instantiate(oQube);

   if(resume)
   {
    Vector3 restore;
    restore.x = PlayerPrefs.GetFloat("resumeQbO_" + i + "_x", 0);
    restore.y = PlayerPrefs.GetFloat("resumeQbO_" + i + "_y", 0);
    restore.z = PlayerPrefs.GetFloat("resumeQbO_" + i + "_z", 0);

    newObj.transform.Translate(restore, Space.World);
   }
   else
    newObj.transform.Translate(vec, Space.World);
   
   newObj.transform.parent = item.transform;
   newObj.active = true;
   originsTmp.Push(newObj);
   i++;
	
   // One random cube prefab is spawned per slot, so the number of cubes matches the number of
   // markers. The index is re-rolled after each spawn.
   Instantiate(qubes[randCube]);
   randCube = (int)Mathf.Round(Random.value * (qubes.Length - 0.1f) - 0.5f);
  }

  i = 0;

  origins = (GameObject[])originsTmp.ToBuiltin(typeof(GameObject));
  // Cubes are collected by tag, not from the Instantiate results, so the order of this array sets
  // the indexes used in the resume keys.
  cubes = GameObject.FindGameObjectsWithTag("cube");

  // The first tutorial places exactly two cubes at fixed half-unit positions instead of scattering
  // them.
  if (tuteOne)
  {
   cubes[0].transform.position = new Vector3(-3.50f, -0.50f, -0.50f);
   cubes[0].transform.parent = item.transform;
   cubes[0].active = true;
   cubes[1].transform.position = new Vector3(3.50f, -1.50f, -0.50f);
   cubes[1].transform.parent = item.transform;
   cubes[1].active = true;
  }
  else
  {
   foreach(GameObject obj in cubes)
   {
    RandomiseQb(obj,i,resume);
    
    i++;
  
    // Parenting to `item` makes every spin of `item` carry the cubes and markers together.
    obj.transform.parent = item.transform;
    obj.active = true;
   }
  }
	
  // HowManyQbs2Go can already trigger the win here if every cube happens to start on a marker.
  labelScore.Text = 
   (cubes.Length - HowManyQbs2Go()) + " of " + (cubes.Length);

  labelLabel.Text = levelName;
  gameState = 1;	// playing
	
  numMoves = 0;
  numSpins = 0;
  timeTaken = 0;
  timeSplit = Time.time;

  // A resume replaces the fresh counters with the saved ones. Missing keys read as 1000.
  if(resume)
  {
   timeTaken = PlayerPrefs.GetFloat("resumeQb_time",1000);
   numMoves = PlayerPrefs.GetInt("resumeQb_moves", 1000);
   numSpins = PlayerPrefs.GetInt("resumeQb_spins", 1000);
  }
  
  PlayerPrefs.SetInt("resumeLevel",levelIndex);
	
  float distShad;

  // All cubes start fully transparent so the intro can fade them in. With distance shade they also
  // get their starting grey level.
  if(distanceShade)
  {
   foreach(GameObject col in cubes)
   {
    distShad = (col.transform.position.z-dsOffset)*
     -dsFactor;

    Color c = col.renderer.material.color;
    c.a = 0;
    c.r = distShad;
    c.g = distShad;
    c.b = distShad;
    col.renderer.material.color = c;
   }
  }
  else
  {
   foreach(GameObject col in cubes)
   {
    Color c = col.renderer.material.color;
    c.a = 0;
    col.renderer.material.color = c;
   }
  }

  // Intro trace: Start's RotateLeft is the first step. Each snap then decrements introAnim: 8, 7
  // and 6 turn left, 5 down to 2 turn down, and 1 starts the fade. That gives four 90-degree turns
  // each way, ending back at the starting orientation.
  introAnim = 9;
  aDiff = 90;

  cubeCounter = HowManyQbs2Go();
  axisAmount = 0;

  SaveQbPositions();

  // Challenge mode passes the placed count, a value growing by 1.25 per group from 4.0 (5.0 in low
  // resolution), the cube total and 0. On resume the timer is overridden with the saved elapsed
  // time.
  if(PlayerPrefs.GetInt("challengeMode", 0) == 1)
  {
   if(!lowRes) challengeTimer.Setup(cubes.Length-cubeCounter,
				    4.0f + (currGroup-1)*1.25f,
				    cubes.Length, 0);
   else challengeTimer.Setup(cubes.Length-cubeCounter,
			     5.0f + (currGroup-1)*1.25f,
			     cubes.Length, 0);

   if(resume)
    challengeTimer.OverrideTimer(PlayerPrefs.GetFloat("resumeQb_time", 0));
  }
	
  // Tutorials skip the spin and fade in at once. Other levels start the first intro step.
  if(tuteOne || tuteTwo || tuteThree)
  {
   startFade = Time.time;
   
   foreach(GameObject obj in cubes)
    obj.active = true;   
  }
  else
  {
   RotateLeft();
   startFade = -1;
  }

  // The score calculator is optional, and every use of `calc` checks for null.
  GameObject skObj = GameObject.Find("ScoreKeeper");
  
  if(skObj != null)
   calc = skObj.GetComponent("scoreCalculator") as scoreCalculator;
 }

 /// <summary>
 /// Deactivates every cube and its children, and ReturnFromHintAnimation reactivates them.
 /// </summary>
 public virtual void GoToHintAnimation()
 {
  foreach(GameObject obj in cubes)
   obj.SetActiveRecursively(false);
 }

 public virtual void ReturnFromHintAnimation()
 {
  foreach(GameObject obj in cubes)
   obj.SetActiveRecursively(true);
 }
	
 public virtual void LateUpdate()
 {
  // When the pause button is inactive, the running span is banked into timeTaken and the clock is
  // stopped with timeSplit = 0. The later branch restarts it when the button is active again.
  if(btnPause.active == false && timeSplit != 0 && gameState == 1 && introAnim == 0)
  {
   timeTaken += Time.time - timeSplit;
   timeSplit = 0;
  }

  challengeTimer.paused = !btnPause.active;

  float distShad;

  // Spin to rotTarget at start
  if(introAnim > 0)
  {
   // Intro spin: each step is snapped when within 2 degrees (squared distance under 4) or when the
   // distance grows (overshoot). The exact remainder is then applied so rotCurr lands on
   // rotTarget.
   if(startFade < 0)
   {
    float rotDis;
    if(rotCurr!=rotTarget)
    {
     rotDis = (rotTarget-rotCurr).sqrMagnitude;

     if(rotDis < 4 || rotDis > prevDiff)
     {
      item.transform.Rotate(rotTarget-rotCurr, Space.World);
      rotCurr = rotTarget;
      prevDiff = 1000999.0f;
      introAnim--;

      if(introAnim > 5)
       RotateLeft();
      else if(introAnim > 1)
       RotateDown();
      else if(introAnim == 1)
      {
       if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
       {
        outlineToBlack = true;
        outlineToWhite = false;
       }
       
       startFade = Time.time;
       
       foreach(GameObject obj in cubes)
     	obj.active = true;
      }
     }
     else
     {
      rotCurr += rotDiff*Time.deltaTime;
      item.transform.Rotate(rotDiff*Time.deltaTime, Space.World);
      prevDiff = rotDis;
     }
    }
   }
   else
   {
    // The fade-in takes about one second. Above 0.95 it snaps to opaque, starts the play clock,
    // raises the spin speed to 180 and starts the challenge countdown.
    float cubesAlpha = Mathf.Lerp(0, 1, Time.time - startFade);
    if(cubesAlpha > 0.95f)
    {
     cubesAlpha = 1;
     startFade = -1;
     introAnim = 0;
     timeSplit = Time.time;
     aDiff = 180;
     challengeTimer.BeginCountdown();
    }
    
    foreach(GameObject obj in cubes)
    {
     Color c = obj.renderer.material.color;
     c.a = cubesAlpha;
     obj.renderer.material.color = c;
    }
   }
  }
  else
  {
  
  // From here on the intro is over, so debounce counts down and pausing can stop everything.
  if(debounce!=0)
   debounce--;

  // While paused in play, everything else this frame is skipped except during the first two
  // tutorials.
  if(btnPause.active == false && gameState == 1 && !tuteOne && !tuteTwo)
   return;

  if(btnPause.active == true && timeSplit == 0)
   timeSplit = Time.time;

	
  // Solved: the puzzle spins freely, either on the drag axis or on the random rotDiff set by
  // GoToWinAnimation, and a mouse drag can redirect it.
  if(finished == true && gameState == 3)
  {
   // Rotate off-center
   
  if(axisAmount > 0)
   item.transform.RotateAround(Vector3.zero, rotAxis,
			       axisAmount * Time.deltaTime * 5.0f);
   else
   item.transform.Rotate(rotDiff*Time.deltaTime, Space.World);

   if (keyboardInput)
    if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
    {
     Vector2 inTouch;
     inTouch.x = Input.mousePosition.x;
     inTouch.y = Input.mousePosition.y;

     if (Input.GetMouseButtonDown(0))
     {
      oneFingerSwipe = inTouch;
      oneFingerSwiping = true;
      winRotBegin = true;
     }
     else if (oneFingerSwiping && winRotBegin &&
              Input.GetMouseButtonUp(0))
     {
      oneFingerSwipe = inTouch - oneFingerSwipe;
      oneFingerSwiping = false;
      // Cross((x,y,0),(0,0,1)) = (y,-x,0). A drag of (10,0) gives axis (0,-10,0) and axisAmount
      // 10, so 50 degrees per second.
      rotAxis = Vector3.Cross(new Vector3(oneFingerSwipe.x, 
					  oneFingerSwipe.y, 
					  0), 
			      new Vector3(0,0,1));
      axisAmount = oneFingerSwipe.magnitude;
     }
     else if (oneFingerSwiping && winRotBegin)
     {
      // During a drag, the axis is updated only after more than 3 pixels of motion, and the anchor
      // moves to the cursor so the axis follows the latest direction.
      Vector3 tempvec = inTouch - oneFingerSwipe;
      if (tempvec.magnitude > 3)
      {
       rotAxis = Vector3.Cross(new Vector3(tempvec.x, 
					   tempvec.y, 
					   0), 
			       new Vector3(0,0,1));
       axisAmount = tempvec.magnitude;
       oneFingerSwipe = inTouch;
      }
     }
    }
   
   if(distanceShade == true)
    foreach(GameObject col in cubes)
    {
     distShad = (col.transform.position.z-dsOffset)*
      -dsFactor;
     
     Color c = col.renderer.material.color;
     c.r = distShad;
     c.g = distShad;
     c.b = distShad;
     col.renderer.material.color = c;
    }
  }
  else
  {
  // MoveTowards returns the target exactly once within one step, so the equality test on b
  // reliably ends the fade. Going from 0.2 to 0.03 takes about 0.17 s.
  if(outlineToBlack)
  {
   Color outline = cubeOutlineMaterial.renderer.sharedMaterial.color;
   outline.r = 
    Mathf.MoveTowards(outline.r,
		      0.03f, Time.deltaTime);
   outline.g = 
    Mathf.MoveTowards(outline.g,
		      0.03f, Time.deltaTime);
   outline.b = 
    Mathf.MoveTowards(outline.b,
		      0.03f, Time.deltaTime);
   cubeOutlineMaterial.renderer.sharedMaterial.color = outline;

   if(cubeOutlineMaterial.renderer.sharedMaterial.color.b == 0.03f)
    outlineToBlack = false;
  }
  if(outlineToWhite)
  {
   Color outline = cubeOutlineMaterial.renderer.sharedMaterial.color;
   outline.r = 
    Mathf.MoveTowards(outline.r,
		      0.2f, Time.deltaTime);
   outline.g = 
    Mathf.MoveTowards(outline.g,
		      0.2f, Time.deltaTime);
   outline.b = 
    Mathf.MoveTowards(outline.b,
		      0.2f, Time.deltaTime);
   cubeOutlineMaterial.renderer.sharedMaterial.color = outline;

   if(cubeOutlineMaterial.renderer.sharedMaterial.color.b == 0.2f)
    outlineToWhite = false;
  }

  // Hint, first frame: deselect, start the fade-out, pick a random 30 degrees-per-second spin, and
  // store the orientation given by rotTarget to return to later.
  if(gameState == 5) // hint
  {
   if(hintTimer == 0)
   {
    selected = null;
    selectRing.gameObject.active = selected != null;
    alphaLerp = 1.0f;
    lerpInit = Time.time;
    hintTimer = Time.time;
    rotDiff = Random.onUnitSphere * 30;
    curr90angle = Quaternion.Euler(rotTarget);
    hintRotBegin = false;

    if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
    {
     outlineToBlack = false;
     outlineToWhite = true;     
    }
   }
   else
   {
    // Fades out over 0.4 s. Once faded, lerpInit = 0 tells the return branch to start a fresh
    // fade-in.
    if(alphaLerp > 0.01f)
    {
     alphaLerp = Mathf.Lerp(1,0, (Time.time-lerpInit)*2.5f);
     foreach(GameObject obj in cubes)
     {
      Color c = obj.renderer.material.color;
      c.a = alphaLerp;
      obj.renderer.material.color = c;
     }
    }
    else
     lerpInit = 0;

    if(axisAmount > 0)
     item.transform.RotateAround(Vector3.zero, rotAxis,
				 axisAmount * Time.deltaTime * 5.0f);
    else
     item.transform.Rotate(rotDiff*Time.deltaTime, Space.World);
   }

   if(keyboardInput)
   if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
   {
    Vector2 inTouch;
    inTouch.x = Input.mousePosition.x;
    inTouch.y = Input.mousePosition.y;

    if(Input.GetMouseButtonDown(0))
    {
     oneFingerSwipe = inTouch;
     oneFingerSwiping = true;
     hintRotBegin = true;
    }
    else if(oneFingerSwiping && hintRotBegin &&
	    Input.GetMouseButtonUp(0))
    {
     oneFingerSwipe = inTouch - oneFingerSwipe;
     oneFingerSwiping = false;
     rotAxis = Vector3.Cross(new Vector3(oneFingerSwipe.x, 
					 oneFingerSwipe.y, 
					 0), 
			     new Vector3(0,0,1));
     axisAmount = oneFingerSwipe.magnitude;
    }
    else if(oneFingerSwiping  && hintRotBegin)
    {
     Vector3 tempvec = inTouch - oneFingerSwipe;
     if(tempvec.magnitude > 3)
     {
      rotAxis = Vector3.Cross(new Vector3(tempvec.x, 
					  tempvec.y, 
					  0), 
			      new Vector3(0,0,1));
      axisAmount = tempvec.magnitude;
      oneFingerSwipe = inTouch;
     }
    }
   }
  }
  else if(gameState == 1 && hintTimer > 0)
   {
    if(lerpInit == 0)
    {
     lerpInit = Time.time;
     axisAmount = 0;
    }
    
    alphaLerp = Mathf.Lerp(0, 1, (Time.time-lerpInit)*2.0f);
    foreach(GameObject obj in cubes)
    {
     Color c = obj.renderer.material.color;
     c.a = alphaLerp;
     obj.renderer.material.color = c;
    }
    
    if(Quaternion.Angle(item.transform.rotation, curr90angle) > 1)
    {
     selectRing.gameObject.active = false;
     item.transform.rotation = 
      Quaternion.Slerp(item.transform.rotation,
		       curr90angle,
		       Time.deltaTime * 5.0f);
    }
    else
    {
     item.transform.rotation = curr90angle;
     hintTimer = 0;
     rotCurr = rotTarget;

     if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
     {
      outlineToBlack = true;
      outlineToWhite = false;     
     }
    }   

    if(distanceShade == true)
    foreach(GameObject col in cubes)
    {
     distShad = (col.transform.position.z-dsOffset)*
      -dsFactor;
     
     Color c = col.renderer.material.color;
     c.r = distShad;
     c.g = distShad;
     c.b = distShad;
     col.renderer.material.color = c;
    }
   }
   else
   {
    // Normal play: moving and rotating are recomputed every frame from the pending animation.
    moving = false;
    rotating = false;
    
    if(dirtyUpdate == true)
    {
     float rotDis;
     if(rotCurr!=rotTarget)
     {
      // A spin slows near its end: full rotDiff speed beyond 20 degrees, 0.6 of it between 10 and
      // 20, and 0.3 under 10. It snaps at 2 degrees or on overshoot, and only a snap counts a spin
      // and saves.
      rotDis = (rotTarget-rotCurr).sqrMagnitude;

      if(finished == false &&
	 (rotDis < 4 || rotDis > prevDiff))
      {
       item.transform.Rotate(rotTarget-rotCurr, Space.World);
       rotCurr = rotTarget;
       dirtyUpdate = false;
       prevDiff = 1000999.0f;
       numSpins++;
       SaveQbPositions();

       if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
       {
        outlineToBlack = true;
        outlineToWhite = false;     
       }
       
      }
      else if(rotDis < 100)
      {
       rotCurr += rotDiff*Time.deltaTime*0.3f;
       item.transform.Rotate(rotDiff*Time.deltaTime*0.3f, Space.World);
       prevDiff = rotDis;
      }
      else if(rotDis < 400)
      {
       rotCurr += rotDiff*Time.deltaTime*0.6f;
       item.transform.Rotate(rotDiff*Time.deltaTime*0.6f, Space.World);
       prevDiff = rotDis;
      }
      else
      {
       rotCurr += rotDiff*Time.deltaTime;
       item.transform.Rotate(rotDiff*Time.deltaTime, Space.World);
       prevDiff = rotDis;
      }

      rotating = true;

      if(distanceShade == true)
       foreach(GameObject col in cubes)
       {
        distShad = (col.transform.position.z-dsOffset)*
     	 -dsFactor;
	
        Color c = col.renderer.material.color;
        c.r = distShad;
        c.g = distShad;
        c.b = distShad;
        col.renderer.material.color = c;
       }
     }

     // A cube slides only when no spin ran this frame. During a spin, cubeTarget is kept at the
     // cube's position so no stale target survives.
     if(selected!=null)
     if(rotating)
      cubeTarget = selected.transform.position;
     else
     {
      // only do this is we didn't rotate
      rotDis = (selected.transform.position - cubeTarget).sqrMagnitude;
      // The cube snaps within 0.1 units or on overshoot, and the move is counted and that cube
      // saved. Otherwise it slides at 8 * 1.2 = 9.6 units per second, slowing to 4.8 within 0.3
      // units.
      if(rotDis < 0.01f || rotDis > prevDiff)
      {
       selected.transform.position = cubeTarget;
       dirtyUpdate = false;
       prevDiff = 1000999.0f;
       numMoves++;

       SaveQbPosition(selected);
      }
      else if(rotDis < 0.09f)
      {
       selected.transform.Translate(cubeDiff*mDiff*Time.deltaTime*0.6f, 
				    Space.World);
       moving = true;
       prevDiff = rotDis;
      }
      else
      {
       selected.transform.Translate(cubeDiff*mDiff*Time.deltaTime*1.2f,
				    Space.World);
       moving = true;
       prevDiff = rotDis;
      }

      if(distanceShade == true)
      {
       distShad = (selected.transform.position.z-dsOffset)*
	-dsFactor;
       
       Color c = selected.renderer.material.color;
       c.r = distShad;
       c.g = distShad;
       c.b = distShad;
       selected.renderer.material.color = c;
      }
     }
    }
    
    selectRing.gameObject.active = selected!=null;
    
    // Centres the selection ring's pixel rectangle on the selected cube's screen position.
    if(selected!=null)
    {
     Vector2 gPos;

     gPos = pCamera.WorldToScreenPoint(selected.transform.position);
     Rect inset = selectRing.pixelInset;
     inset.x = gPos.x - 
      inset.width * 0.5f;
     inset.y = gPos.y -
      inset.height * 0.5f;
     selectRing.pixelInset = inset;
    }

    // The score label fades back to white over one second.
    if(colorLerpInit > 0)
    {
     labelScore.renderer.material.color = 
      Color.Lerp(colorLerp, Color.white, Time.time-colorLerpInit);
     if(labelScore.renderer.material.color == Color.white)
      colorLerpInit = 0;
    }

    // The arrival animation started on an earlier frame is closed on the next frame that reaches
    // this point.
    if(catAnimPlaying == true)
    {
     catAnimPlaying = false;
     catAnimOut.OnMouseUp();     
    }
    
    if(moving == false && rotating == false)
    {
     // On the first idle frame after a cube move, the cubes are recounted. A drop triggers arrival
     // effects, a rise turns the label red.
     if(wasMoving == true)
     {
      int thisCount = HowManyQbs2Go();

      if (challengeTimer.gameObject.active)
       challengeTimer.SetCubeCount(cubes.Length-thisCount);

      labelScore.Text = 
       (cubes.Length - thisCount) + " of " + (cubes.Length);

      colorLerp = labelScore.renderer.material.color;
      
      if(thisCount < cubeCounter && selected!=null)
      {
       // The arrival sound plays only when sfxCubeMute is explicitly 0, since the default 1 keeps
       // it off.
       if(PlayerPrefs.GetInt("sfxCubeMute", 1) == 0 &&
	  sfxCube != null)
       {
	catAnimIn.OnMouseUp();
	catAnimPlaying = true;	
	
	// Pitch rises as cubes go home: 1.25 - 0.65 * remaining / total. For example 4 of 10 remaining
	// gives 0.99, and the last cube home gives 1.25.
	sfxCube.pitch = 1.25f - 0.65f*(thisCount)/cubes.Length;
	sfxCube.PlayOneShot(sfxCube.clip);
       }
       
       colorLerp = new Color(0.2f, 0.68f, 1.0f);
       crappyParticleStarCW.Emit(4);
       crappyParticleStarCCW.Emit(4);

       crappyParticleStarCubeCW.transform.position = selected.transform.position;
       crappyParticleStarCubeCW.Emit(100);

       crappyParticleStarCubeCCW.transform.position = selected.transform.position;
       crappyParticleStarCubeCCW.Emit(100);

       // When no cubes remain, HowManyQbs2Go has already started the win, so the selection is
       // dropped.
       if(thisCount == 0)
       {
	selected = null;
	selectRing.gameObject.active = selected!=null;
       }
      }
      if(thisCount > cubeCounter)
       colorLerp = new Color(1.0f, 0.07f, 0);

      if(labelScore.renderer.material.color != colorLerp)
       colorLerpInit = Time.time;

      labelScore.renderer.material.color = colorLerp;

      cubeCounter = thisCount;
     }
     
     // Keys are read only when idle. Arrows and WASD spin the puzzle when nothing is selected and
     // move the selected cube otherwise, and a held key repeats every 30 frames through debounce.
     if(keyboardInput)   
     {
      if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
       if(debounce == 0)
	if(selected == null)
	 RotateLeft();
	else
	 MoveLeft();
      if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
       if(debounce==0)
	if(selected == null)
	 RotateRight();
	else
	 MoveRight();
      if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
       if(debounce==0)
	if(selected == null)
	 RotateUp();
	else
	 MoveUp();
      if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
       if(debounce==0)
	if(selected == null)
	 RotateDown();
	else
	 MoveDown();

      if(Input.GetKey(KeyCode.Comma) || Input.GetKey(KeyCode.Q))
       if(debounce==0)
       {
	zoomAmountLast = zoomAmount;
	zoomAmount -= 50;
       }
      if(Input.GetKey(KeyCode.Period) || Input.GetKey(KeyCode.E))
       if(debounce==0)
       {
        zoomAmountLast = zoomAmount;
	zoomAmount += 50;
       }
     }
    }

    // While the first tutorial overlay is still visible, zoom and mouse input are blocked.
    if(tuteOne || tuteTwo || tuteThree)
    {
     GameObject[] tempGO = GameObject.FindGameObjectsWithTag("tute");

     if(tempGO != null && tempGO.Length > 0)
      if(tempGO[0].guiTexture.color.a > 0)
       return;
    }
      
          // With no new zoom input this frame, the decaying zoomAmountLast keeps the camera
          // gliding.
          if (zoomAmount == 0)
            zoomAmount = zoomAmountLast;
    
          if (PlayerPrefs.GetInt("impossibleMode", 0) == 0)
          {
              // normal mode

              if (zoomAmount < 0)
              {
                  // Perspective zoom moves the main camera along z at zoomAmount * 0.4 units per
                  // second (-50 gives 20), and keeps it between -70 and -40. The halo and hollow
                  // cameras copy its z.
                  if (pCamera.transform.position.z > -70)
                  {
                      pCamera.transform.Translate(new Vector3(0, 0, 1) * Time.deltaTime * zoomAmount * 0.4f);
                      Vector3 camPos = haloCamera.transform.position;
                      camPos.z = pCamera.transform.position.z;
                      haloCamera.transform.position = camPos;
                      camPos = hollowCamera.transform.position;
                      camPos.z = pCamera.transform.position.z;
                      hollowCamera.transform.position = camPos;
                  }
              }
              else if (zoomAmount > 0)
              {
                  if (pCamera.transform.position.z < -40)
                  {
                      pCamera.transform.Translate(new Vector3(0, 0, 1) * Time.deltaTime * zoomAmount * 0.4f);
                      Vector3 camPos = haloCamera.transform.position;
                      camPos.z = pCamera.transform.position.z;
                      haloCamera.transform.position = camPos;
                      camPos = hollowCamera.transform.position;
                      camPos.z = pCamera.transform.position.z;
                      hollowCamera.transform.position = camPos;
                  }
              }
          }
          else
          {
              // impossible mode
              if (zoomAmount > 0)
              {
                  // Orthographic zoom moves the size toward 4 or 6.5 at zoomAmount * 0.2 per
                  // second, and the other two cameras copy the size.
                  if (pCamera.orthographicSize > 4)
                  {
                      pCamera.orthographicSize = Mathf.MoveTowards(pCamera.orthographicSize, 4.0f, Time.deltaTime * zoomAmount * 0.2f);
                      haloCamera.orthographicSize = pCamera.orthographicSize;
                      hollowCamera.orthographicSize = pCamera.orthographicSize;
                  }
              }
              else if (zoomAmount < 0 && pCamera.orthographicSize < 6.5f)
              {
                  pCamera.orthographicSize = Mathf.MoveTowards(pCamera.orthographicSize, 6.5f, Time.deltaTime * -zoomAmount * 0.2f);
                  haloCamera.orthographicSize = pCamera.orthographicSize;
                  hollowCamera.orthographicSize = pCamera.orthographicSize;
              }

    }

    // The glide value eases toward 0 by 3 * deltaTime per frame and is clamped to 0 below 0.01.
    if(zoomAmountLast != 0)
     if(Mathf.Abs(zoomAmountLast) < 0.01f)
      zoomAmountLast = 0;
     else
      zoomAmountLast = Mathf.Lerp(zoomAmountLast, 0, Time.deltaTime*3.0f);
    // zoomAmount lasts a single frame, so it must be set again every frame to keep zooming.
    zoomAmount = 0;

    if(finished == false)
     if(keyboardInput)
     if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
     {
      Vector2 inTouch;
      inTouch.x = Input.mousePosition.x;
      inTouch.y = Input.mousePosition.y;
			
      BoxCollider tempBox = null;
      
      // A press selects the cube hit under the cursor or clears the selection. The new cube's box
      // collider grows to 1.4 and the previous one's returns to 1, so a drag that starts on the
      // cube keeps hitting it.
      if (Input.GetMouseButtonDown(0))
      {
       oneFingerSwipe = inTouch;
       oneFingerSwiping = true;
       gizmoHeld = false;

       if(moving == false && rotating == false)
       {
        if(gizmoHeld == false)
        {
         wasSelected = SelectCube(inTouch);
 
         if(wasSelected != null)
         {
          if (selected != null)
          {
           tempBox = selected.collider as BoxCollider;
           tempBox.size = new Vector3(1, 1, 1);
          }
          
          selected = wasSelected;

          tempBox = selected.collider as BoxCollider;
          tempBox.size = new Vector3(1.4f, 1.4f, 1.4f);
         }
         else
         {
          selected = null;
         }
        }
	else
         wasSelected = null;
					  	
        if (selected != null)
         cubeTarget = selected.transform.position;	
       }
      }
      else if (oneFingerSwiping && Input.GetMouseButtonUp(0))
      {
       oneFingerSwipe = inTouch - oneFingerSwipe;
       oneFingerSwiping = false;
       gizmoHeld = false;
      }
      else if (oneFingerSwiping)
      {
       Vector2 tempMove = inTouch - oneFingerSwipe;
       // The ratio |dx/dy| decides the drag direction: above 1.3 counts as horizontal, below 0.7
       // as vertical, and anything between is ignored. A zero dy gives infinity, which counts as
       // horizontal.
       float tempThresh = Mathf.Abs(tempMove.x/tempMove.y);

       if(wasSelected != null && gizmoHeld == false)
       {
        if(moving == false && rotating == false)
        {
         // A drag on the selected cube moves it once the cursor is more than 0.9 of one world
         // unit's on-screen length away from the cube's centre. Right and left are tested before
         // up and down, and after a successful move the anchor follows the cursor.
         Vector3 mpos = pCamera.WorldToScreenPoint(wasSelected.transform.position);
         Vector3 mpos2 = pCamera.WorldToScreenPoint(wasSelected.transform.position + new Vector3(0,1,0));
         
         float thresh = (mpos2-mpos).magnitude*0.9f;
	
         if (inTouch.x - mpos.x > thresh) // right
         {
          if(MoveRight() == true)
           oneFingerSwipe = inTouch;
         }
         else if (inTouch.x - mpos.x < -thresh) // left
         {
          if(MoveLeft() == true)
           oneFingerSwipe = inTouch;
         }
         else if (inTouch.y - mpos.y > thresh) // up
         {
          if(MoveUp() == true)
           oneFingerSwipe = inTouch;
         }
         else if (inTouch.y - mpos.y < -thresh) // down
         {
          if(MoveDown() == true)
           oneFingerSwipe = inTouch;
         }
        }
       }
       else if((gizmoHeld == true && tempMove.sqrMagnitude > 20*20) ||
	       ((noGizmoControlNew == true && wasSelected==null &&
		 tempMove.sqrMagnitude > 1200)))
       {
        oneFingerSwipe = inTouch;

        if(moving == false && rotating == false)
        {
         if(oneFingerConstrainX == false &&
	    tempThresh > 1.3f)
         {
          if(tempMove.x > 0)
           RotateRight();
          else 
           RotateLeft();
         }
         else if(oneFingerConstrainY == false &&
		 tempThresh < 0.7f)
         {       
          if(tempMove.y > 0)
           RotateUp();
          else
           RotateDown();          
         }
        }        
       }
      }
     }
    
    // These flags tell the next frame whether something just finished, which is what triggers the
    // recount above.
    wasMoving = moving;
    wasRotating = rotating;
   }
  }
  }
 }

 /// <summary>
 /// Levels past the table's 38 entries are extrapolated in steps of 10, so level 38 gives 409974
 /// and level 39 gives 409984.
 /// </summary>
 public virtual int GetLeaderboardID(int level)
 {
  if(level>=leaderboards.Length)
   return 409974 + (level-leaderboards.Length)*10;
  return leaderboards[level];
 }

 public virtual void DisplayScores()
 {
  // A lower medal value is better. It is stored only when smaller than the saved one, with 1000
  // meaning none yet.
  if(PlayerPrefs.GetInt("challengeMode", 0) == 1)
  {
   if(challengeTimer.success)
   {
    if(challengeTimer.medal < 2)
    {
     if(PlayerPrefs.GetFloat(levelName + "_challenge", 1000) != 1000)
       scoreGratz[0].Hide(true);
    }
    else
     scoreGratz[0].Hide(true);

    if(PlayerPrefs.GetFloat(levelName + "_challenge", 1000)
       > challengeTimer.medal)
     PlayerPrefs.SetFloat(levelName + "_challenge", challengeTimer.medal);
   }
   else
    scoreGratz[0].Hide(true);
  }
  
  float scoreTime = PlayerPrefs.GetFloat(levelName + "_time", 1000);
  int scoreMoves = PlayerPrefs.GetInt(levelName + "_moves", 1000);
  int scoreSpins = PlayerPrefs.GetInt(levelName + "_spins", 1000);

  // Time is shown with truncated tenths. For example 75.37 s gives tMin 1, tSec 15, tMil 3 and "1m
  // 15.3s", while 9.87 s gives "9.8s".
  int tMin = Mathf.FloorToInt(timeTaken/60);
  int tSec;
  int tMil;
  string formatted;

  if(tMin > 0)
  {
   tSec = Mathf.FloorToInt(timeTaken-(tMin*60));
   tMil = Mathf.FloorToInt((timeTaken-tSec-(tMin*60))*10);
   formatted = string.Format("{0:D}m {1:D}.{2:D}s",tMin,tSec,tMil);
  }
  else
  {
   tSec = Mathf.FloorToInt(timeTaken);
   tMil = Mathf.FloorToInt((timeTaken-tSec)*10);
   formatted = string.Format("{0:D}.{1:D}s",tSec,tMil);
  }

  thisTime.Text = formatted;
  thisMoves.Text = numMoves.ToString();
  thisSpins.Text = numSpins.ToString();

  int currGroup = PlayerPrefs.GetInt("currPlayGroup",0);

  // 1000 is the "no record" sentinel, shown as dashes.
  if(scoreTime != 1000)
  {
   tMin = Mathf.FloorToInt(scoreTime/60);
   if(tMin > 0)
   {
    tSec = Mathf.FloorToInt(scoreTime-(tMin*60));
    tMil = Mathf.FloorToInt((scoreTime-tSec-(tMin*60))*10);
    formatted = string.Format("{0:D}m {1:D}.{2:D}s",tMin,tSec,tMil);
   }
   else
   {
    tSec = Mathf.FloorToInt(scoreTime);
    tMil = Mathf.FloorToInt((scoreTime-tSec)*10);
    formatted = string.Format("{0:D}.{1:D}s",tSec,tMil);
   }

   bestTime.Text = formatted;
   bestMoves.Text = scoreMoves.ToString();
   bestSpins.Text = scoreSpins.ToString();
  }
  else
  {
   bestTime.Text = "-";
   bestMoves.Text = "-";
   bestSpins.Text = "-";
  }

  // Each best is replaced only by a strictly lower value, and the calculator is given the size of
  // the improvement. A first clear beats the 1000 sentinel.
  if(timeTaken < scoreTime)
  {
   if (calc != null)
    calc.UpdateTime(currGroup, scoreTime-timeTaken);
   PlayerPrefs.SetFloat(levelName + "_time", timeTaken);
   hsTime.Hide(false);
  }
  else
   hsTime.Hide(true);
  
  if(numMoves < scoreMoves)
  {
   if (calc != null)
    calc.UpdateMove(currGroup, scoreMoves-numMoves);
   PlayerPrefs.SetInt(levelName + "_moves", numMoves);
   hsMoves.Hide(false);
  }
  else
   hsMoves.Hide(true);
	
  if(numSpins < scoreSpins)
  {
   if (calc != null)
    calc.UpdateSpin(currGroup, scoreSpins-numSpins);
   PlayerPrefs.SetInt(levelName + "_spins", numSpins);
   hsSpins.Hide(false);
  }
  else
   hsSpins.Hide(true);

  // In impossible mode the time is stored unconditionally, not only when it is a best.
  if (PlayerPrefs.GetInt("impossibleMode", 0) == 1)
  {
   PlayerPrefs.SetFloat(levelName+"_impossible", timeTaken);
  }

  winTrigger.OnMouseUp();
 }

 /// <summary>
 /// Ends the level. Resume is cleared and the clock is banked before DisplayScores, because
 /// DisplayScores compares the final timeTaken against the records.
 /// </summary>
 public virtual void GoToWinAnimation()
 {
  PlayerPrefs.SetInt("resumeLevel",-1);

  timeTaken += Time.time - timeSplit;

  labelScore.Text = 
   (cubes.Length) + " of " + (cubes.Length);
  gameState = 3; // solved
  finished = true;
  // The free spin after the win starts on a random axis at 30 degrees per second.
  rotTarget = Random.onUnitSphere * 2;
  rotDiff = Random.onUnitSphere * 30;
  panelDiff = new Vector3(0,0,0);

  hollowCamera.gameObject.active = false;
  haloCamera.gameObject.active = false;

  particleCamera.clearFlags = CameraClearFlags.SolidColor;
  
  if(rotateGizmo != null)
  {
   rotateGizmo.gameObject.active = false;
   backgroundGizmo.gameObject.active = false;
  }

  labelScore.gameObject.active = false;
  labelLabel.gameObject.active = false;

  if(PlayerPrefs.GetInt("sfxMute", 0) == 0)
   sfxWin.Play();

  dirtyUpdate = true;
  winRotBegin = false;

  if(tuteOne)
  {
   Color clr = GameObject.Find("winMessage").guiTexture.color;
   clr.a = 0.5f;
   GameObject.Find("winMessage").guiTexture.color = clr;
  }

  if(tuteThree)
   PlayerPrefs.SetInt("freePlay",1);
  
  // Story progress advances only when the level just won is the furthest one reached.
  if(PlayerPrefs.GetInt("storyLevel",0) == levelIndex)
   PlayerPrefs.SetInt("storyLevel",levelIndex + 1);

  // Winning the last level marks the story complete and resets storyLevel to 3 and levelToLoad to
  // 2.
  if(levelIndex == maxLevels - 1)
  {
   PlayerPrefs.SetInt("storyCompleteV1.0", 1);
   PlayerPrefs.SetInt("storyLevel",3);
   PlayerPrefs.SetInt("levelToLoad",2);
  }
  
  DisplayScores();
 }
	
 /// <summary>
 /// Counts cubes within 0.1 units of any marker, and `break` counts each cube at most once. For
 /// example 3 of 5 home returns 2. When the count equals the number of markers, including 0 of 0,
 /// it also calls GoToWinAnimation.
 /// </summary>
 public virtual int HowManyQbs2Go()
 {
  int count = 0;
  foreach(GameObject q in cubes)
  {
   foreach(GameObject p in origins)
   {
    if((p.transform.position-q.transform.position).magnitude < 0.1f)
    {
     count++;
     break;
    }
   }
  }

  // All qbs are home!
  if(count == origins.Length)
   GoToWinAnimation();

  return origins.Length - count;
 }

 /// <summary>
 /// Casts from the main camera through the touch point up to 300 units, hitting only layer 10 (mask
 /// 1 &lt;&lt; 10).
 /// </summary>
 public virtual GameObject SelectCube(Vector2 touch)
 {
  const int mask = 1 << 10;

  Ray ray = pCamera.ScreenPointToRay(new Vector3(touch.x, touch.y));
  RaycastHit hit = new RaycastHit();

  if(Physics.Raycast(ray, out hit, 300, mask))
   return hit.collider.gameObject;

  return null;
 }
	
 /// <summary>
 /// Each Rotate* call sets a 90-degree target relative to rotCurr, on x for up/down and on y for
 /// left/right, at aDiff degrees per second. In impossible mode the outline turns light during the
 /// spin and goes dark again at the snap.
 /// </summary>
 public virtual void RotateUp()
 {
  rotDiff = new Vector3(aDiff,0,0);
  rotTarget = rotCurr + new Vector3(90,0,0);
  debounce = 30;
  dirtyUpdate = true;

  if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
  {
   outlineToBlack = false;
   outlineToWhite = true;     
  }
 }
	
 public virtual void RotateDown()
 {
  rotDiff = new Vector3(-aDiff,0,0);
  rotTarget = rotCurr - new Vector3(90,0,0);
  debounce = 30;
  dirtyUpdate = true;

  if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
  {
   outlineToBlack = false;
   outlineToWhite = true;     
  }
 }

 public virtual void RotateLeft()
 {
  debounce = 30;
  rotDiff = new Vector3(0,aDiff,0);
  rotTarget = rotCurr + new Vector3(0,90,0);
  dirtyUpdate = true;

  if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
  {
   outlineToBlack = false;
   outlineToWhite = true;     
  }
 }

 public virtual void RotateRight()
 {
  debounce = 30;
  rotDiff = new Vector3(0,-aDiff,0);
  rotTarget = rotCurr + new Vector3(0,-90,0);
  dirtyUpdate = true;

  if(PlayerPrefs.GetInt("impossibleMode", 0) == 1)
  {
   outlineToBlack = false;
   outlineToWhite = true;     
  }
 }

 /// <summary>
 /// Time of the last bump sound, so blocked moves play it at most once every 0.5 s.
 /// </summary>
 public float bumpDebounce;
	
 /// <summary>
 /// Only validates and sets the target, and LateUpdate performs the slide. The move is refused if
 /// any cube lies within 0.1 of the new cell, or if the cell is farther than 6.99 from the world
 /// origin. For example (6,3,0) at 6.71 is allowed, while (6,4,0) at 7.21 is refused.
 /// </summary>
 public virtual bool TryMove(GameObject obj, Vector3 diff)
 {
  if(obj == null) // trying to move cube when nothing's there...
   return false;

  bool canMove = true;
  Vector3 newPos = obj.transform.position + diff;
	
  // Check against other cubes
  foreach(GameObject o in cubes)
  {
   if((o.transform.position - newPos).magnitude < 0.1f)
    canMove = false;
  }

  // Check boundary
  if(newPos.magnitude > cubeBoundary + 1.99f)
   canMove = false;
	
  if(canMove)
  {
   dirtyUpdate = true;
   cubeTarget = newPos;

   if(PlayerPrefs.GetInt("sfxMute", 0) == 0)
    sfxMove.PlayOneShot(sfxMove.clip);
  }
  else if(PlayerPrefs.GetInt("sfxMute", 0) == 0)
   if(Time.time > bumpDebounce + 0.5f)
   {
    sfxBump.PlayOneShot(sfxBump.clip);
    bumpDebounce = Time.time;
   }

  return canMove;
 }

 /// <summary>
 /// Each Move* call sets a world-axis unit step in cubeDiff, which LateUpdate also uses as the
 /// slide direction, and returns whether TryMove accepted it.
 /// </summary>
 public virtual bool MoveUp()
 {
  debounce = 30;
  cubeDiff = new Vector3(0,1,0);
  return TryMove(selected, cubeDiff);
 }
	
 public virtual bool MoveDown()
 {
  debounce = 30;
  cubeDiff = new Vector3(0,-1,0);
  return TryMove(selected, cubeDiff);
 }

 public virtual bool MoveLeft()
 {
  debounce = 30;
  cubeDiff = new Vector3(-1,0,0);
  return TryMove(selected, cubeDiff);
 }

 public virtual bool MoveRight()
 {
  debounce = 30;
  cubeDiff = new Vector3(1,0,0);
  return TryMove(selected, cubeDiff);
 }
}
