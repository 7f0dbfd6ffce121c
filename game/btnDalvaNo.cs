/*
 * Opens a fixed web page when clicked: in an in-app web view on iPhone, and in the system browser
 * elsewhere.
 */
using UnityEngine;

[System.Serializable]
public class btnDalvaNo : MonoBehaviour
{
	public virtual void OnMouseUp()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			EtceteraBinding.showWebPage("http://examplemusic.example/");
		else
			Application.OpenURL("http://examplemusic.example/");
	}
}
