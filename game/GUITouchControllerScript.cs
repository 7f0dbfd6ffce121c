using UnityEngine;

// Sends touch messages to GUI elements
// Messages sent: OnMouseDown, OnMouseUp, OnMouseOver, OnMouseExit

public class GUITouchControllerScript : MonoBehaviour {

	private bool wasMouseDownInPrevFrame = false;
	private bool wasMouseOverInPrevFrame = false;
	private GUIElement prevFrameElement = null;

	// true if, while the mouse is down tests if it is over any GUIElement underneath it,
	// so it can receive OnMouseUp events. Set it to false to force draggable OnMouseUp events
	// to be received by the element that the original OnMouseDown was issued on, even
	// if the mouse is over other elements at the time of being up.
	public bool detectOnMouseOver = true;  

	// returns the GUI Element "touched" by the user, thorugh the default cam.
	// it is assigned to the default cam in inspector
    GUIElement FindGUIElement(Camera camera, Vector3 mousePosition){
        // is the screen position within this camera's bounds?
        // assuming this camera renders to the entire screen, the only
        // time it would be outside the bounds is if the position is negative or
        // greater than the resolution
        if (!camera.pixelRect.Contains(mousePosition))
            return null;

        // Don't detect this GUI if there is no GUILayer
        GUILayer guiLayer = camera.GetComponent(typeof(GUILayer)) as GUILayer;
        if (!(guiLayer))
            return null;

        return guiLayer.HitTest(mousePosition);
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	// for all messages but OnMouseUp, detect if over the GUI Element can be issued
		if(Input.GetMouseButton(0) && detectOnMouseOver){
			GUIElement guiElementHit=null;
			guiElementHit=FindGUIElement(Camera.main,Input.mousePosition);
			
			if(guiElementHit){
				// if you were over a different frame before, and now you're over a different element, exit the other element.
				if(prevFrameElement!=null && guiElementHit!=prevFrameElement){
				// performs an OnMouseExit
					prevFrameElement.SendMessage("OnMouseExit",SendMessageOptions.DontRequireReceiver);
					// Clearing the over flag lets the new element receive OnMouseOver further down in
					// this same frame. The down flag stays set so the release is still reported.
					wasMouseOverInPrevFrame=false;
				}
				// OnMouseOver is sent once on entering an element, not on every frame the pointer
				// stays on it.
				if(!wasMouseOverInPrevFrame){
					wasMouseOverInPrevFrame=true;
					guiElementHit.SendMessage("OnMouseOver",SendMessageOptions.DontRequireReceiver);
				}

				// was this element down with the mouse in the previous frame?
				// if overwas mouse down on it before, send OnMouseUp message
				if(Input.GetMouseButtonDown(0)) {
					// The flag stops a second OnMouseDown from being sent before a release has
					// been seen.
					if(!wasMouseDownInPrevFrame){
						wasMouseDownInPrevFrame=true;
						guiElementHit.SendMessage("OnMouseDown",SendMessageOptions.DontRequireReceiver);
					}
				}
				else if(wasMouseDownInPrevFrame && !Input.GetMouseButton(0))
				{	
					guiElementHit.SendMessage("OnMouseUp",SendMessageOptions.DontRequireReceiver);
					wasMouseDownInPrevFrame=false;
				}
				// Remembered so a later frame can send OnMouseExit or OnMouseUp to this element
				// even when nothing is under the pointer.
				prevFrameElement=guiElementHit;
			}
			// no element being detected, but the mouse is down an there was previous element. The mouse slided away from the elemnt,
			// send OnMouseExist
			else if(wasMouseOverInPrevFrame){
				prevFrameElement.SendMessage("OnMouseExit",SendMessageOptions.DontRequireReceiver);
				// Only the over flag is cleared. The down flag stays set so the release is still
				// reported to this element.
				wasMouseOverInPrevFrame=false;
			}

		}
		// OnMouseUp also takes out-of-GUIElement positions into account,
		// in case a draggable element wants to know if, how far away from the finger
		// it is released
	// for OnMouseUp messages
		else if(Input.GetMouseButton(0)){
			GUIElement guiElementHit;
			guiElementHit=FindGUIElement(Camera.main,Input.mousePosition);
			// finger was down over a gui element. 
			if(guiElementHit){
				// Only the first frame of a press records the element. Later frames leave
				// prevFrameElement alone, so the release goes to the element first pressed.
				if(Input.GetMouseButtonDown(0) && !wasMouseDownInPrevFrame){
					wasMouseDownInPrevFrame=true;
					guiElementHit.SendMessage("OnMouseDown",SendMessageOptions.DontRequireReceiver);
					prevFrameElement=guiElementHit;
				
				}
				return;
			}
		}
		else if(wasMouseDownInPrevFrame && !Input.GetMouseButton(0))
		{		
			// Goes to the last recorded element, wherever the pointer is at the moment of release.
			prevFrameElement.SendMessage("OnMouseUp",SendMessageOptions.DontRequireReceiver);
			wasMouseDownInPrevFrame=false;						
		}


	}
}
