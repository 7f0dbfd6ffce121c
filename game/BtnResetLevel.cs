/*
 * A click swaps UI panels once and forwards the click to child controls. After mdelay seconds it
 * sets replayLevel to 1 and resumeLevel to -1, then loads scene index levelOffset + 2.
 */
using UnityEngine;

public class BtnResetLevel : MonoBehaviour {
	public int levelToLoad;
	public float mdelay = 0.0f;
	
	public UIPanelManager[] dismiss;
	public UIPanelManager[] bringin;
	public string[] panels;
	public btnPanelControl[] children;
	
	private float start = 0.0f;

	protected int levelOffset = 6;
	
	public void Awake () {
		levelOffset = 0;
		if(PlayerPrefs.GetInt("LevelOffsetOverride",0) == 1)
			levelOffset = 0;
	}
	
	public void OnMouseUp () {
		if(start == 0) {
			start = Time.time;
			
			foreach(UIPanelManager p in dismiss)
				p.Dismiss();
			
			int i = 0;
			foreach(UIPanelManager p in bringin) {
				p.BringIn(panels[i]);
				i++;
			}
			
			foreach(btnPanelControl c in children)
				c.OnMouseUp();
		}
	}
	
	public void Update () {
		if(start != 0 && Time.time > start + mdelay) {
			// Both preferences are written before the load, so the loaded scene can read them.
			PlayerPrefs.SetInt("replayLevel", 1);
			PlayerPrefs.SetInt("resumeLevel", -1);
			Application.LoadLevel(levelOffset + 2);
		}
	}
}
