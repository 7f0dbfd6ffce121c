/*
 * On the first click, passes the click to each child panel control, then loads scene levelOffset +
 * levelToLoad once mdelay seconds have passed.
 */
using UnityEngine;

[System.Serializable]
public class btnGeneralAction : MonoBehaviour
{
	public int levelToLoad;

	public float mdelay;

	public btnPanelControl[] children;

	protected int levelOffset;

	public btnGeneralAction()
	{
		levelOffset = 6;
	}

	public virtual void Start()
	{
		// testing
		levelOffset = 0;

		if (PlayerPrefs.GetInt("LevelOffsetOverride", 0) == 1)
			levelOffset = 0;
	}

	public virtual void OnMouseUp()
	{
		// A start value of zero means no click yet, so later clicks are ignored.
		if (start == 0)
		{
			start = Time.time;
			foreach (btnPanelControl child in children)
				child.OnMouseUp();
		}
	}

	private float start = 0;

	public virtual void Update()
	{
		// Keeps checking every frame until the delay has passed after the click.
		if (start != 0 && start + mdelay < Time.time)
			Application.LoadLevel(levelOffset + levelToLoad);
	}
}
