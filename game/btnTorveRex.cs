/*
 * Calling DoUrl opens a fixed web page: in an in-app web view on iPhone, and in the system browser
 * elsewhere.
 */
using UnityEngine;

[System.Serializable]
public class btnTorveRex : MonoBehaviour
{
	public virtual void DoUrl()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			EtceteraBinding.showWebPage("http://www.examplestudio.example");
		else
			Application.OpenURL("http://www.examplestudio.example");
	}
}
