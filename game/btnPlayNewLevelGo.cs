/*
 * Fills the level detail panel and starts the level. SetLevelIndex shows the name, time, moves,
 * spins and medals from genLevelManager, then brings in the triggerIn panels. PlayLevel and
 * PlayLevelImpossible store the mode flags, fire triggerExit and record start. Once mdelay seconds
 * have passed, Update saves the level and loads the game scene. HideMenu fires triggerOut.
 */
using UnityEngine;

[System.Serializable]
public class btnPlayNewLevelGo : MonoBehaviour
{
	private int levelIndex;

	private genLevelManager glm;

	private int realLevelIndex;

	public float mdelay = 1;

	public btnPanelControl[] triggerIn;
	public btnPanelControl[] triggerOut;
	public btnPanelControl[] triggerExit;

	public SpriteText levelName;
	public SpriteText time;
	public SpriteText moves;
	public SpriteText spins;

	public GameObject medalGoldOn;
	public GameObject medalGoldOff;
	public GameObject medalCrossOn;
	public GameObject medalCrossOff;

	private float start = 0;

	protected int levelOffset = 6;

	public virtual void Awake()
	{
		glm = (genLevelManager)FindObjectOfType(typeof(genLevelManager));

		// testing
		levelOffset = 0;

		if (PlayerPrefs.GetInt("LevelOffsetOverride", 0) == 1)
			levelOffset = 0;
	}

	public virtual void SetLevelIndex(int l)
	{
		levelIndex = l;

		// With no genLevelManager the texts and medals stay as they were, but the triggerIn panels
		// still open.
		if (glm != null)
		{
			// For a group whose base is 10, local level 3 gives 13; Update later saves this as
			// levelToLoad.
			realLevelIndex = glm.GetSelectedLevelBase() + l;

			levelName.Text = glm.GetLevelName(levelIndex);
			time.Text = glm.GetLevelTime(levelIndex);
			moves.Text = glm.GetLevelMoves(levelIndex);
			spins.Text = glm.GetLevelSpins(levelIndex);

			if (glm.HasGoldMedal(levelIndex))
				medalGoldOn.renderer.enabled = true;
			else
				medalGoldOn.renderer.enabled = false;

			if (glm.HasCrossMedal(levelIndex))
				medalCrossOn.renderer.enabled = true;
			else
				medalCrossOn.renderer.enabled = false;
		}

		foreach (btnPanelControl child in triggerIn)
			child.OnMouseUp();
	}

	public virtual void Update()
	{
		if (start != 0 && start + mdelay < Time.time)
		{
			// Clears any resumable level and marks this as a free-play start.
			PlayerPrefs.SetInt("resumeLevel", -1);
			PlayerPrefs.SetInt("freePlay", 1);
			PlayerPrefs.SetInt("levelToLoad", realLevelIndex);
			Application.LoadLevel(levelOffset + 2);
		}
	}

	public virtual void HideMenu()
	{
		foreach (btnPanelControl child in triggerOut)
			child.OnMouseUp();
	}

	public virtual void PlayLevel()
	{
		// Only the first press of either play button counts, since start is then non-zero.
		if (start == 0)
		{
			start = Time.time;

			// Exactly one of challengeMode and impossibleMode is set to 1.
			PlayerPrefs.SetInt("challengeMode", 1);
			PlayerPrefs.SetInt("impossibleMode", 0);
			foreach (btnPanelControl child in triggerExit)
				child.OnMouseUp();
		}
	}

	public virtual void PlayLevelImpossible()
	{
		if (start == 0)
		{
			start = Time.time;

			PlayerPrefs.SetInt("challengeMode", 0);
			PlayerPrefs.SetInt("impossibleMode", 1);
			foreach (btnPanelControl child in triggerExit)
				child.OnMouseUp();
		}
	}
}
