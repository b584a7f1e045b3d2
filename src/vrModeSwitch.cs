/*
 * Shows or hides this object's renderer, and optionally the GameObject, to match VR mode: vrActive
 * marks content meant for VR. Start subscribes to API.SetVRmode and applies the current state at
 * once, and OnDestroy unsubscribes. The collider is enabled only in VR.
 */
using UnityEngine;

public class vrModeSwitch : MonoBehaviour {

	
	public bool vrActive;
	public bool DontAutoSetActive;
	public bool DeactivateGameobject;
	public bool LandScapeOnly;
	API api;
	Renderer rend;

	void Awake () {
		rend = GetComponent<Renderer>();
	}

	void OnDestroy(){
		API.SetVRmode -= SetVRmode;
	}

	void Start () {
		API.SetVRmode += SetVRmode;
		SetVRmode(API.vrState);
	}
	
	void SetVRmode(bool state){
		
		if(state){
			// Leaves the renderer to other code when this object is VR content that something else
			// switches on.
			if(DontAutoSetActive && vrActive){
				Debug.Log(gameObject.name + " is triggered from something else to be active, ignore it");
			}else if(rend){
				rend.enabled = vrActive;
			}
			if(DeactivateGameobject){
				gameObject.SetActive(vrActive);
			}
		}else{
			// Outside VR a landscape-only object follows the device orientation instead.
			if(LandScapeOnly){
				gameObject.SetActive(API.isLandscape);
			}else{
				if(rend){
					rend.enabled = !vrActive;
				}
				if(DeactivateGameobject){
					gameObject.SetActive(!vrActive);
				}
				
			}
		}

		Collider col = gameObject.GetComponent<Collider>();
		if(col){
			col.enabled = API.vrState;
		}
	}

}
