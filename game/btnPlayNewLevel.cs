/*
 * A level button in a group menu. At Start it removes its medal markers for medals not earned, and
 * PlayLevel sends its group-relative index to the level detail panel.
 */
using UnityEngine;

[System.Serializable]
public class btnPlayNewLevel : MonoBehaviour
{
	public int levelIndex;

	private genLevelManager glm;
	private btnPlayNewLevelGo go;

	private int realLevelIndex;

	public btnPanelControl[] children;

	public virtual void Awake()
	{
		glm = (genLevelManager)FindObjectOfType(typeof(genLevelManager));

		go = (btnPlayNewLevelGo)FindObjectOfType(typeof(btnPlayNewLevelGo));
	}

	public virtual void Start()
	{
		if (glm != null)
		{
			// Adds the selected group's base to the local index to get the level's overall index.
			realLevelIndex = glm.GetSelectedLevelBase() + levelIndex;

			Transform dot01 = gameObject.transform.Find("dot_01");
			// DestroyImmediate removes the marker within this frame when the gold medal is
			// missing.
			if (dot01 != null && glm.HasGoldMedal(levelIndex) == false)
				DestroyImmediate(dot01.gameObject);

			Transform dot02 = gameObject.transform.Find("dot_02");
			// Likewise removes dot_02 when the level has no cross medal.
			if (dot02 != null && glm.HasCrossMedal(levelIndex) == false)
				DestroyImmediate(dot02.gameObject);
		}
	}

	public virtual void Update()
	{
		return;
	}

	public virtual void PlayLevel()
	{
		go.SetLevelIndex(levelIndex);
	}
}
