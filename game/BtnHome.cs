/*
 * A click swaps UI panels once and forwards the click to child controls. After mdelay seconds it
 * writes resumeLevel as -1 and loads scene index levelOffset + 1.
 */
using UnityEngine;

public class BtnHome : MonoBehaviour {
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
		// A nonzero start marks the click as handled, so repeat clicks are ignored.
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
		// Once the delay has passed, this branch runs on every later frame, not just the first.
		if(start != 0 && Time.time > start + mdelay) {
			PlayerPrefs.SetInt("resumeLevel", -1);
			Application.LoadLevel(levelOffset + 1);
		}
	}
}
