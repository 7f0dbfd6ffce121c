/*
 * Opens a fixed YouTube page when clicked: in an in-app web view on iPhone, and in the system
 * browser elsewhere.
 */
using UnityEngine;

[System.Serializable]
public class btnYouTube : MonoBehaviour
{
	public virtual void OnMouseUp()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			EtceteraBinding.showWebPage("http://www.youtube.com/user/examplestudio");
		else
			Application.OpenURL("http://www.youtube.com/user/examplestudio");
	}
}
