/*
 * Runs a panel change on click. It dismisses each panel in dismiss, brings in each panel in
 * bringin, and passes the click to its children. On iPhone it can also show or hide the activity
 * spinner.
 */
using UnityEngine;

[System.Serializable]
public class btnPanelControl : MonoBehaviour
{
	public UIPanelManager[] dismiss;
	public UIPanelManager[] bringin;
	public string[] panels;

	public btnPanelControl[] children;

	public bool showSpinner = false;
	public bool hideSpinner = false;

	public virtual void OnMouseUp()
	{
		foreach (UIPanelManager panel in dismiss)
			panel.Dismiss();

		int p = 0;
		foreach (UIPanelManager panel in bringin)
		{
			// Uses the panel name at the same index, so panels needs at least as many entries as
			// bringin.
			panel.BringIn(panels[p]);
			p += 1;
		}

		foreach (btnPanelControl child in children)
			child.OnMouseUp();

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (showSpinner)
				EtceteraBinding.showActivityView();
			if (hideSpinner)
				EtceteraBinding.hideActivityView();
		}
	}
}
