/*
 * A click swaps UI panels and forwards the click to child panel controls. After mdelay seconds it
 * loads the scene for the stored play group.
 */
using UnityEngine;

public class BtnDone : MonoBehaviour {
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
		// start doubles as a flag: once it is nonzero the click counts as handled, so later clicks
		// do nothing.
		if(start == 0) {
			start = Time.time;
			
			foreach(UIPanelManager p in dismiss)
				p.Dismiss();
			
			// panels is read in step with bringin, so it needs at least as many entries.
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
			int currPlayGroup = PlayerPrefs.GetInt("currPlayGroup",0);
			// With levelOffset 0 and a stored currPlayGroup of 3, this loads scene index 5.
			Application.LoadLevel(levelOffset + 2 + currPlayGroup);
		}
	}
}
