/*
 * A click runs the same panel swap and child forwarding as the hint button, then sets
 * smi.gameState to 1. panels needs at least as many entries as bringin.
 */
using UnityEngine;

public class BtnHintReturn : MonoBehaviour {
	public UIPanelManager[] dismiss;
	public UIPanelManager[] bringin;
	public string[] panels;
	public btnPanelControl[] children;
	
	public SpinMenuItem smi;

	public void OnMouseUp () {
		foreach(UIPanelManager p in dismiss)
			p.Dismiss();
		
		int i = 0;
		foreach(UIPanelManager p in bringin) {
			p.BringIn(panels[i]);
			i++;
		}
		
		foreach(btnPanelControl c in children)
			c.OnMouseUp();
		
		smi.gameState = 1;
	}
}
