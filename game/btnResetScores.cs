/*
 * Options panel. It loads saved volumes on enable, pushes music volume to the AudioSequencer each
 * frame, saves slider values, and after a confirmation step wipes every level's saved records and
 * restores default volumes.
 */
using UnityEngine;

[System.Serializable]
public class btnResetScores : MonoBehaviour
{
	public TextAsset levels;

	public btnPanelControl[] resetBtnsShow;
	public btnPanelControl[] resetBtnsDismiss;

	public float sfxVol;
	public float mVol;

	public AudioSequencer audioSequencer;
	public UISlider sfxSlider;
	public UISlider mSlider;

	/// <summary>
	/// Holds the volumes read at the last LoadOptions, so DontResetScores can put them back.
	/// </summary>
	private float sfxVolOld;
	private float mVolOld;

	public setupGroupLevelBtns sgb;

	public virtual void Awake()
	{
		audioSequencer = (AudioSequencer)FindObjectOfType(typeof(AudioSequencer));
	}

	public virtual void OnEnable()
	{
		LoadOptions();
	}

	public virtual void Update()
	{
		if (audioSequencer != null)
			audioSequencer.SetVolume(mVol);
	}

	public virtual void ResetScores()
	{
		PlayerPrefs.SetInt("levelToLoad", 0);
		PlayerPrefs.SetInt("storyLevel", 0);
		PlayerPrefs.SetInt("resumeLevel", -1);
		PlayerPrefs.SetInt("freePlay", 0);

		// Uses the same record format as the level data, but only the name before '_'.
		string[] levelArray = levels.text.Split('>');
		foreach (string z in levelArray)
		{
			string[] str = z.Split(':');

			string[] nameArray = str[0].Split('_');
			string name_s = nameArray[0];

			// 1000 is the value other code reads as no record.
			PlayerPrefs.SetFloat(name_s + "_time", 1000);
			PlayerPrefs.SetInt(name_s + "_moves", 1000);
			PlayerPrefs.SetInt(name_s + "_spins", 1000);
			PlayerPrefs.SetInt(name_s + "_impossible", 1000);
			PlayerPrefs.SetInt(name_s + "_challenge", 1000);
		}

		ResetOptions();

		foreach (btnPanelControl z in resetBtnsDismiss)
			z.OnMouseUp();

		// Recomputes the group level buttons from the cleared records.
		sgb.Calc();
	}

	public virtual void DontResetScores()
	{
		// Drops any slider changes made since the last LoadOptions and saves the earlier values.
		mVol = mVolOld;
		sfxVol = sfxVolOld;

		SaveOptions();

		foreach (btnPanelControl z in resetBtnsDismiss)
			z.OnMouseUp();
	}

	public virtual void AreYouSureReset()
	{
		foreach (btnPanelControl z in resetBtnsShow)
			z.OnMouseUp();
	}

	public virtual void LoadOptions()
	{
		// Defaults are 3 for music and 6 for effects when nothing is saved.
		mVol = PlayerPrefs.GetInt("musicVol", 3);
		mVolOld = mVol;

		sfxVol = PlayerPrefs.GetInt("sfxVol", 6);
		sfxVolOld = sfxVol;
	}

	public virtual void SaveOptions()
	{
		// The cast truncates, so 5.5 is stored as 5.
		PlayerPrefs.SetInt("musicVol", (int)mVol);
		PlayerPrefs.SetInt("sfxVol", (int)sfxVol);

		if (audioSequencer != null)
			audioSequencer.SetVolume();
	}

	public virtual void ResetOptions()
	{
		PlayerPrefs.SetInt("musicVol", 3);
		PlayerPrefs.SetInt("sfxVol", 6);

		if (audioSequencer != null)
			audioSequencer.SetVolume();

		LoadOptions();
	}

	public virtual void SetVolumes()
	{
		// Scales slider values by 10; a value of 0.55 becomes 5.5.
		mVol = mSlider.Value * 10;
		sfxVol = sfxSlider.Value * 10;

		SaveOptions();
	}
}
