/*
 * Sums each group's saved time, moves and spins from the level list on Awake. Each Update method
 * then lowers one group's total by sub and, on iPhone with Game Center available, reports the new
 * total to that group's board. Unplayed levels add the default 1000 to each sum.
 */
using UnityEngine;

[System.Serializable]
public class scoreCalculator : MonoBehaviour
{
	public TextAsset levels;
	public float[] timeScores;
	public int[] moveScores;
	public int[] spinScores;

	// get "#_x_time" and sum groups
	public virtual void Awake()
	{
		// One slot for each group index 0 to 4, so the group parsed from each entry must fall in
		// that range.
		timeScores = new float[5];
		moveScores = new int[5];
		spinScores = new int[5];

		string[] levelArray = levels.text.Split('>');
		foreach (string z in levelArray)
		{
			string[] str = z.Split(':');

			string[] nameArray = str[0].Split('_');

			int gi = int.Parse(nameArray[1]);

			string name_s = nameArray[0];
			// For example, two unplayed levels in group 1 give a time total of 2000.
			timeScores[gi] += PlayerPrefs.GetFloat(name_s + "_time", 1000);
			moveScores[gi] += PlayerPrefs.GetInt(name_s + "_moves", 1000);
			spinScores[gi] += PlayerPrefs.GetInt(name_s + "_spins", 1000);
		}
	}

	/// <summary>
	/// sub is subtracted. Group g reports to board "(g+2)x(g+2)", e.g. group 1 gives
	/// "3x3.total_time"; time is truncated to int.
	/// </summary>
	public virtual void UpdateTime(int group, float sub)
	{
		// The total is lowered before reporting, so the score sent is the new total.
		timeScores[group] -= sub;
		if (Application.platform == RuntimePlatform.IPhonePlayer && GameCenterBinding.isGameCenterAvailable())
			GameCenterBinding.reportScore((int)timeScores[group], (group + 2) + "x" + (group + 2) + ".total_time");
	}

	public virtual void UpdateSpin(int group, int sub)
	{
		spinScores[group] -= sub;
		if (Application.platform == RuntimePlatform.IPhonePlayer && GameCenterBinding.isGameCenterAvailable())
			GameCenterBinding.reportScore(spinScores[group], (group + 2) + "x" + (group + 2) + ".total_spins");
	}

	public virtual void UpdateMove(int group, int sub)
	{
		moveScores[group] -= sub;
		if (Application.platform == RuntimePlatform.IPhonePlayer && GameCenterBinding.isGameCenterAvailable())
			GameCenterBinding.reportScore(moveScores[group], (group + 2) + "x" + (group + 2) + ".total_moves");
	}
}
