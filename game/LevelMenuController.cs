/*
 * Reads the levels text asset into per-group lists of level names and cube-position shapes, and
 * rates each level from its saved PlayerPrefs records. It then shows a random shape behind the
 * menu, one after another. Awake parses the data and sets the first shape. SetShape places pooled
 * cubes for a shape. Update spins the parent cube, fades the shared cube material in and out, and
 * picks a new shape when the current one's time is up. All three methods work on the same cubes
 * array and the material of cubes[0].
 */
using UnityEngine;

[System.Serializable]
public class LevelMenuController : MonoBehaviour
{
	public GameObject item;
	public GameObject oQube;

	protected string levelText;
	public TextAsset levels;

	protected string[] names;

	/// <summary>
	/// Both arrays are filled in the same order for each group, so groups[g][l] holds a level's
	/// name and shapes[g][l] holds its Array of Vector3 positions.
	/// </summary>
	protected UnityScript.Lang.Array[] groups;
	protected UnityScript.Lang.Array[] shapes;

	protected GameObject[] cubes;
	public GameObject parentCube;

	public Vector3 rotDiff;

	// rendering stuff
	public Camera cubeCamera;

	public int loadGroup;
	public int currLevel;
	public int currGroup;

	public Color colorLerp;


	/// <summary>
	/// These count the levels in groups 0 to 4 that have a saved moves record.
	/// </summary>
	protected int groupCount2;
	protected int groupCount3;
	protected int groupCount4;
	protected int groupCount5;
	protected int groupCount6;
	public int menuState = 0;
	public GameObject[] spawns;

	protected int fpg = 0;
	protected int fpl = 0;
	/// <summary>
	/// Holds one rating per level, in file order: 0 none, 1 moves only, 2 impossible, 3 challenge,
	/// 4 challenge and impossible.
	/// </summary>
	protected int[] completed;
	protected GameObject[] dots;

	/// <summary>
	/// A shape fades out over the last fadeTime seconds before startTimer + shapeTimer.
	/// </summary>
	public float shapeTimer = 10;
	private float startTimer;

	public float fadeTime = 1.0f;
	public float fadeAlpha = 0.5f;
	public float pauseTime = 3;

	/// <summary>
	/// Adds the sizes of groups 0 to 3 that come before currGroup, then currLevel; e.g. group 2
	/// with 10 and 12 earlier levels, level 3 gives 25.
	/// </summary>
	public virtual int GetSelectedLevel()
	{
		int levelIndex = 0;

		if (currGroup > 0)
			levelIndex += groups[0].length;

		if (currGroup > 1)
			levelIndex += groups[1].length;

		if (currGroup > 2)
			levelIndex += groups[2].length;

		if (currGroup > 3)
			levelIndex += groups[3].length;

		levelIndex += currLevel;

		return levelIndex;
	}

	public virtual void Awake()
	{
		groups = new UnityScript.Lang.Array[5];
		groups[0] = new UnityScript.Lang.Array();
		groups[1] = new UnityScript.Lang.Array();
		groups[2] = new UnityScript.Lang.Array();
		groups[3] = new UnityScript.Lang.Array();
		groups[4] = new UnityScript.Lang.Array();

		shapes = new UnityScript.Lang.Array[5];
		shapes[0] = new UnityScript.Lang.Array();
		shapes[1] = new UnityScript.Lang.Array();
		shapes[2] = new UnityScript.Lang.Array();
		shapes[3] = new UnityScript.Lang.Array();
		shapes[4] = new UnityScript.Lang.Array();

		int id = 0;

		// Records are split on '>' and each has the form name_group:x y z,x y z,... with integer
		// coordinates. The group must be 0 to 4, or groups[gi] is out of range.
		string[] levelArray = levels.text.Split('>');
		completed = new int[levelArray.Length];
		foreach (string z in levelArray)
		{
			string[] str = z.Split(':');

			string[] nameArray = str[0].Split('_');

			int gi = int.Parse(nameArray[1]);
			groups[gi].Push(nameArray[0]);

			string name_s = nameArray[0];

			// A saved value other than the default 1000 counts as a record.
			if (gi == 0 && PlayerPrefs.GetInt(name_s + "_moves", 1000) != 1000)
				groupCount2 += 1;

			if (gi == 1 && PlayerPrefs.GetInt(name_s + "_moves", 1000) != 1000)
				groupCount3 += 1;

			if (gi == 2 && PlayerPrefs.GetInt(name_s + "_moves", 1000) != 1000)
				groupCount4 += 1;

			if (gi == 3 && PlayerPrefs.GetInt(name_s + "_moves", 1000) != 1000)
				groupCount5 += 1;

			if (gi == 4 && PlayerPrefs.GetInt(name_s + "_moves", 1000) != 1000)
				groupCount6 += 1;

			if (PlayerPrefs.GetInt(name_s + "_challenge", 1000) != 1000)
			{
				// gold cross
				if (PlayerPrefs.GetInt(name_s + "_impossible", 1000) != 1000)
					completed[id] = 4;
				// silver cross
				else
					completed[id] = 3;
			}
			else
			{
				// gold regular
				if (PlayerPrefs.GetInt(name_s + "_impossible", 1000) != 1000)
					completed[id] = 2;
				// silver regular
				else
				{
					if (PlayerPrefs.GetInt(name_s + "_moves", 1000) != 1000)
						completed[id] = 1;
				}
			}

			id += 1;

			// Each comma-separated entry gives one cube position.
			string[] slots = str[1].Split(',');

			UnityScript.Lang.Array tempArray = new UnityScript.Lang.Array();
			foreach (string s in slots)
			{
				string[] coords = s.Split(' ');
				tempArray.Push(new Vector3(int.Parse(coords[0]), int.Parse(coords[1]), int.Parse(coords[2])));
			}
			shapes[gi].Push(tempArray);
		}

		// These tagged cubes form the pool that SetShape reuses, so the pool must be at least as
		// large as the biggest shape.
		cubes = GameObject.FindGameObjectsWithTag("cube");
		parentCube.SetActiveRecursively(false);

		Color oldColor;
		// The change is made on the shared material, so every cube that uses it starts fully
		// transparent.
		oldColor = cubes[0].renderer.sharedMaterial.color;
		oldColor.a = 0;
		cubes[0].renderer.sharedMaterial.color = oldColor;

		// Random.value times 3.9, minus 0.5, falls between -0.5 and 3.4. This rounds to 0 through
		// 3, and the +1 gives 1 through 4, so group 0 is never shown.
		currGroup = (int)(Mathf.Round(Random.value * (groups.Length - 1.1f) - 0.5f) + 1);
		// For a group of 10 levels, the range is -0.5 to 9.4, which rounds to 0 through 9.
		currLevel = (int)Mathf.Round(Random.value * (shapes[currGroup].length - 0.1f) - 0.5f);

		SetShape(currGroup, currLevel);
		// The first shape stays invisible for 3 seconds, because the fade-in value is negative
		// until startTimer.
		startTimer = Time.time + 3;
	}

	public virtual void SetShape(int g, int l)
	{
		// Deactivates all cubes, then reactivates only the parent, so cubes not used by this shape
		// stay hidden.
		parentCube.SetActiveRecursively(false);

		parentCube.active = true;
		parentCube.transform.rotation = Quaternion.identity;
		// Picks a random spin axis at 20 degrees per second, which Update applies.
		rotDiff = Random.onUnitSphere * 20;

		int cubeCounter = 0;
		foreach (Vector3 a in (UnityScript.Lang.Array)shapes[g][l])
		{
			// Shapes in groups 0 and 2 are moved by half a unit on each axis.
			if (g == 0 || g == 2)
				cubes[cubeCounter].transform.position = a - new Vector3(0.5f, 0.5f, 0.5f);
			else
				cubes[cubeCounter].transform.position = a;

			cubes[cubeCounter].active = true;

			cubeCounter += 1;
		}
	}

	public virtual void Update()
	{
		if (parentCube.active)
			parentCube.transform.Rotate(rotDiff * Time.deltaTime, Space.World);

		// Fade-out: with fadeTime 1 and fadeAlpha 0.5, alpha falls from 0.5 to 0 over the last
		// second.
		if (Time.time > startTimer + shapeTimer - fadeTime)
		{
			float fade = ((startTimer + shapeTimer) - Time.time) * fadeAlpha;
			Color color = cubes[0].renderer.sharedMaterial.color;

			color.a = fade;
			cubes[0].renderer.sharedMaterial.color = color;
		}

		// Fade-in: alpha rises from 0 to 0.5 over the first second after startTimer, and stays
		// negative during the pause before it.
		if (Time.time < startTimer + fadeTime)
		{
			float fade = (Time.time - startTimer) * fadeAlpha;
			Color color = cubes[0].renderer.sharedMaterial.color;

			color.a = fade;
			cubes[0].renderer.sharedMaterial.color = color;
		}

		if (Time.time > startTimer + shapeTimer)
		{
			currGroup = (int)(Mathf.Round(Random.value * (groups.Length - 1.1f) - 0.5f) + 1);
			currLevel = (int)Mathf.Round(Random.value * (shapes[currGroup].length - 0.1f) - 0.5f);

			SetShape(currGroup, currLevel);
			// The new shape is placed at once but only shows after pauseTime, when the fade-in
			// starts.
			startTimer = Time.time + pauseTime;
		}
	}
}
