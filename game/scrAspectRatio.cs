using UnityEngine;

/// <summary>
/// Runs once at start. It picks an aspect-ratio band and moves each listed object away from x = 0
/// by that band's offset.
/// </summary>
public class scrAspectRatio : MonoBehaviour {

	// Use this for initialization

	//Array of objects in the scene
	public GameObject[] objectsToOffset;

	//each floats are offset from aspect ratio possibilities
	public float ar54offset;
	/// <summary>
	/// The 5:4 and 4:3 offsets default to 0, so those bands move nothing unless they are set in the
	/// inspector.
	/// </summary>
	public float ar43offset;
	public float ar32offset = 1.75f;
	public float ar1610offset = 2.75f;
	public float ar169offset = 2.75f;

	/// <summary>
	/// Read only when resOverride is true.
	/// </summary>
	public int widthOverride;
	public int heightOverride;
	public bool resOverride = false;

	void Start () {
		

		
		//std ratio
		
				
		//calc for each "standard" ratio to find the desired
		float ratio54 = 1.275F;
		// Each value is the upper bound of a band, and the bands are tested in ascending order.
		// For example, 1920x1080 gives 1.7778, which is at least 1.61 and below 1.7889, so it gets
		// the 16:9 offset.
		float ratio43 = 1.36666667F;
		float ratio32 = 1.55F;
		float ratio1610 = 1.61F;
		float ratio169 = 1.78888889F;
		
		//current screens ratio
		float screenRatio = (float)Screen.width / (float)Screen.height;


		// A zero override height makes the ratio infinite or NaN, and that falls through to the
		// last branch.
		if (resOverride == true) {
			
			//used for testing ratios on desktop. overriding screen size allows for slider adjustments on resizings, giving a preview of the correct width/height for each ratio
			screenRatio = (float)widthOverride / (float)heightOverride;
		}

		//finding ratio
		
		if(screenRatio < ratio54){
			
			// Objects left of x = 0 move further left and objects right of it move further right.
			// Objects exactly at 0 stay put.
			Debug.Log("5 x 4 aspect ratio");
			//finding objects to shift
			foreach(GameObject gameObj in objectsToOffset){
				
				//is the objects x position less than 0
				if(gameObj.transform.position.x < 0){
					
					//shift slightly away from origin from std
					gameObj.transform.Translate(-ar54offset,0,0);
				//is the objects x positin more than 0
				}else if(gameObj.transform.position.x > 0){
					
					//shift slightly away from origin from std
					gameObj.transform.Translate(ar54offset,0,0);
				}	
				
			}
			
			
		}else if(screenRatio < ratio43){
			
			Debug.Log("4 x 3 aspect ratio");
			//finding object to shift
			foreach(GameObject gameObj in objectsToOffset){
				
				//is the object less than 0
				if(gameObj.transform.position.x < 0){
					
					// Translate with plain numbers works in local space, so a rotated object moves
					// along its own x axis.
					gameObj.transform.Translate(-ar43offset,0,0);
					
				}else if(gameObj.transform.position.x > 0){
					
					gameObj.transform.Translate(ar43offset,0,0);
				}	
				
			}

		}else if(screenRatio < ratio32){
			
			Debug.Log("3 x 2 aspect ratio");

			//object finder
			foreach(GameObject gameObj in objectsToOffset){
				
				//is the object less than 0
				if(gameObj.transform.position.x < 0){
					
					gameObj.transform.Translate(-ar32offset,0,0);
					
				}else if(gameObj.transform.position.x > 0){
					
					gameObj.transform.Translate(ar32offset,0,0);
				}	
				
			}

			
		}else if(screenRatio < ratio1610){
			
			Debug.Log("16 x 10 aspect ratio");
			//finding object to shift
			foreach(GameObject gameObj in objectsToOffset){
				
				//is the object less than 0
				if(gameObj.transform.position.x < 0){
					
					gameObj.transform.Translate(-ar1610offset,0,0);
					
				}else if(gameObj.transform.position.x > 0){
					
					gameObj.transform.Translate(ar1610offset,0,0);
				}	
				
			}
			
		}else if(screenRatio < ratio169){
			
			Debug.Log("16 x 9 aspect ratio");
			//finding object to shift
			foreach(GameObject gameObj in objectsToOffset){
				
				//is the object less than 0
				if(gameObj.transform.position.x < 0){
					
					gameObj.transform.Translate(-ar169offset,0,0);
					
				}else if(gameObj.transform.position.x > 0){
					
					gameObj.transform.Translate(ar169offset,0,0);
				}	
				
			}
		}else{
			
			// Ratios of 1.7889 or more, such as 2:1, move nothing.
			Debug.Log("??? aspect ratio");
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
