/*
 * Opens a fixed Twitter page when clicked: in an in-app web view on iPhone, and in the system
 * browser elsewhere. Update does nothing.
 */
using UnityEngine;

[System.Serializable]
public class btnTwitter : MonoBehaviour
{
	public virtual void Update()
	{
		return;
	}

	public virtual void OnMouseUp()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			EtceteraBinding.showWebPage("http://twitter.com/examplestudio");
		else
			Application.OpenURL("http://twitter.com/examplestudio");
	}
}
