/*
 * Resume button. It disables its UIButton when nothing can be resumed. On the first click it fires
 * its child panel controls, then after mdelay seconds loads the saved level into the game scene.
 */
using UnityEngine;

[System.Serializable]
public class btnResume : MonoBehaviour
{
	public float mdelay;

	public btnPanelControl[] children;

	private float start = 0;

	protected int levelOffset = 6;

	public virtual void Awake()
	{
		// testing
		levelOffset = 0;

		if (PlayerPrefs.GetInt("LevelOffsetOverride", 0) == 1)
			levelOffset = 0;
	}

	public virtual void OnBecameVisible()
	{
		// A resumeLevel below zero, including the default -1 when none is stored, means there is
		// nothing to resume.
		if (PlayerPrefs.GetInt("resumeLevel", -1) < 0 && GetComponent("UIButton") != null)
			(GetComponent("UIButton") as UIButton).controlIsEnabled = false;
	}

	public virtual void OnMouseUp()
	{
		// start works as a once-only guard for clicks.
		if (start == 0)
		{
			start = Time.time;

			foreach (btnPanelControl child in children)
				child.OnMouseUp();
		}
	}

	public virtual void Update()
	{
		if (start != 0 && start + mdelay < Time.time)
		{
			// Copies resumeLevel into levelToLoad before loading scene levelOffset+2.
			PlayerPrefs.SetInt("levelToLoad", PlayerPrefs.GetInt("resumeLevel", 0));
			Application.LoadLevel(levelOffset + 2);
		}
	}
}
