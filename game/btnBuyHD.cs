/*
 * Opens a fixed store link through Application.OpenURL when DoUrl is called.
 */
using UnityEngine;

[System.Serializable]
public class btnBuyHD : MonoBehaviour
{
	public virtual void DoUrl()
	{
		Application.OpenURL("itms://itunes.apple.com/us/app/qbism-hd/idYOUR_APP_ID?mt=8&ls=1");
	}
}
