/*
 * Opens a fixed YouTube video in the system browser when clicked, on every platform.
 */
using UnityEngine;

[System.Serializable]
public class btnYouTubeHelp : MonoBehaviour
{
	public virtual void OnMouseUp()
	{
		Application.OpenURL("http://www.youtube.com/watch?v=EXAMPLE_VIDEO");
	}
}
