/*
 * Turns menu actions into scene loads by adding levelOffset to a fixed index. The main menu is
 * offset+1, the game is offset+2, and a group's level menu is offset+2+group.
 */
using UnityEngine;

[System.Serializable]
public class LevelLoader : MonoBehaviour
{
	protected int levelOffset;

	public LevelLoader()
	{
		levelOffset = 6;
	}

	public virtual void Awake()
	{
		// testing
		PlayerPrefs.SetInt("LevelOffsetOverride", 1);
		levelOffset = 0;

		if (PlayerPrefs.GetInt("LevelOffsetOverride", 0) == 1)
			levelOffset = 0;
	}

	public virtual void LoadMainMenu()
	{
		Application.LoadLevel(levelOffset + 1);
	}

	public virtual void LoadGame()
	{
		Application.LoadLevel(levelOffset + 2);
	}

	public virtual void LoadLevelMenu(int group)
	{
		// With offset 0, group 3 gives 0 + 2 + 3, so scene 5 loads.
		Application.LoadLevel(levelOffset + 2 + group);
	}
}
