/*
 * Tracks time spent on a challenge and shows the time left before the bronze limit. A medal level
 * steps from gold to bronze as each limit passes, and passing the last limit marks failure. Setup
 * must come before BeginCountdown.
 */
using UnityEngine;

public class ChallengeTimer : MonoBehaviour {
	protected float startMultTime;
	protected float incMultTime;
	
	public bool playing = false;
	public bool paused = false;
	public bool success = false;
	public int medal = 0;
	
	protected int totalCubeCount = 0;
	protected int ceilCubeCount = 0;
	public float timeRemainingGold = 0.0f;
	public float timeRemainingSilver = 0.0f;
	public float timeRemainingBronze = 0.0f;
	
	protected float timeTaken = 0.0f;
	protected float timeStart = 0.0f;

	public void Start() {
		playing = false;
		paused = false;
		success = true;
	}

	public void BeginCountdown() {
		playing = true;
	}
	
	public void Setup(int start, float start_inc, int total, float inc) {
		startMultTime = start_inc;
		incMultTime = inc;
		
		ceilCubeCount = start;
		totalCubeCount = total;
		
		// With start_inc 4 and total 10, the limits are 15, 22.5 and 40 seconds, and the label
		// counts down from 40.
		timeRemainingGold = totalCubeCount * (startMultTime - 2.5f);
		timeRemainingSilver = totalCubeCount * (startMultTime - 1.75f);
		timeRemainingBronze = totalCubeCount * (startMultTime);
		
		timeTaken = 0;
		timeStart = timeRemainingBronze;
		medal = 0;
	}

	public void OverrideTimer(float t) {
		timeTaken = t;
	}
	
	public void SetCubeCount(int count) {
		// Reaching the total stops the timer. Only a count above the previous peak earns
		// incMultTime back, so losing and regaining cubes gives nothing.
		if(count == totalCubeCount) {
			playing = false;
			guiText.text = string.Empty;
		}else if(count > ceilCubeCount) {
			ceilCubeCount = count;
			timeTaken -= incMultTime;
		}
	}
	
	public void DoTimerLabel() {
		// A timeLeft of 75.36 shows as 1m 15.3s, and 42.87 shows as 42.8s.
		float timeLeft = timeStart - timeTaken;
		int mins = Mathf.FloorToInt(timeLeft/60);
		
		if(mins > 0) {
			int s = Mathf.FloorToInt(timeLeft - (mins*60));
			int mil = Mathf.FloorToInt((timeLeft - s - (mins*60))*10);
			
			string time = string.Format(
				"{0:D}m {1:D}.{2:D}s", 
				mins,
				s,
				mil
				);
			
			guiText.text = time;
		}else {
			int s = Mathf.FloorToInt(timeLeft);
			int mil = Mathf.FloorToInt((timeLeft - s)*10);
			
			string time = string.Format(
				"{0:D}.{1:D}s", 
				s,
				mil
				);
			
			guiText.text = time;
		}
	}
	
	public void Update() {
		if(!playing || paused) return;
		
		DoTimerLabel();
		timeTaken += Time.deltaTime;
		
		// The else-if chain moves the medal at most one step per frame. Medal 3 means the bronze
		// limit has passed.
		if(medal == 0 && timeTaken > timeRemainingGold)
			medal++;
		else if(medal == 1 && timeTaken > timeRemainingSilver)
			medal++;
		else if(medal == 2 && timeTaken > timeRemainingBronze) {
			medal = 3;
			playing = false;
			success = false;
		}
	}
}
