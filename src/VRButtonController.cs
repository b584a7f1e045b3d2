/*
 * Keeps a list of registered VRButtons and, every frame, casts a ray up to 500 units along
 * raycastObject's forward axis. It turns hits into HandleHit/HandleHitOut calls on the buttons and
 * relays hit, hit-out and click events to optional delegates. currentVRButton and lastVRButton
 * carry the last frame's target so leaving can be detected. Button clicks reach ClickCallback
 * through ButtonClickCallback, which is installed at registration. ClickButton does the same from
 * a screen point for touch input.
 */
using UnityEngine;
using System.Collections;
using FENTELIX;
using System.Collections.Generic;

public delegate void buttonDelegate(VRButton button);
public delegate bool raytraceNgui(Vector3 origin, Vector3 direction);

public class VRButtonController : MonoBehaviour, IEnumerable {
	
	/// <summary>
	/// Set in Awake, so the last controller to wake wins.
	/// </summary>
	public static VRButtonController Instance = null;
	
	public bool AssignVRButtonToNguiButton;
	public buttonDelegate HitCallback{
		get{
			return hitCallback;
		}
		set{
			hitCallback = value;
		}
	}
	
	public buttonDelegate HitoutCallback{
		get{
			return hitoutCallback;
		}
		set{
			hitoutCallback = value;
		}
	}
	
	public buttonDelegate ClickCallback{
		get{
			return clickCallback;
		}
		set{
			clickCallback = value;
		}
	}
	
	/// <summary>
	/// Disabling the instance stops Update and with it all raycasting.
	/// </summary>
	public static bool Active {
		get {
			if(Instance != null){
				return Instance.enabled;
			}else{
				return false;
			}
		}
		set {
			if(Instance != null){
				Instance.enabled = value;
			}
		}
	}
	List<VRButton> vrButtonList;
	
	public GameObject raycastObject;
	public Camera raycastCamera;
	
	public Vector3 screenCenter = new Vector3();
	
	
	#region unity
	void Awake(){
		vrButtonList = new List<VRButton>();

		Instance = this;
		
		if(raycastCamera == null){
			raycastCamera = Camera.main;
		}
		
		
		if(AssignVRButtonToNguiButton){
			// Only active UIButtons are found. Each VRButton added here registers itself in its
			// own Start.
			UIButton[] buttons =FindObjectsOfType<UIButton>();
			foreach(UIButton button in buttons){
				VRButton vrButton = button.gameObject.GetComponent<VRButton>();
				if(vrButton == null){
					vrButton = button.gameObject.AddComponent<VRButton>();
				}
			}
		}
	}
	
	public void init(){

		if(!API.cardboardEdition){
			// Integer division: a width of 1921 gives 960.
			screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}else{
			screenCenter = new Vector3(
				UnityEngine.VR.VRSettings.eyeTextureWidth / 2, 
				UnityEngine.VR.VRSettings.eyeTextureHeight / 2, 0

			);
		}
	}
	
	
	void Update () {
		RaycastButtons();
	}
	
	#endregion
	#region public
	
	public void RegisterVRButton(VRButton button){
		// No duplicate check is made; registering the same button twice lists it twice.
		vrButtonList.Add(button);
		button.ClickCallback = ButtonClickCallback;
	}

	public void DeRegisterVRButtonGo(GameObject go){
		vrButtonList.Remove(go.GetComponent<VRButton>());
	}
	
	public void DeRegisterVRButton(VRButton button){
		vrButtonList.Remove(button);
	}
	
	public void RegisterAllVRButtons(){
		vrButtonList.Clear();
		// Unlike FindObjectsOfType, this also returns inactive objects.
		VRButton[] allObjects = Resources.FindObjectsOfTypeAll<VRButton>();
		foreach(VRButton button in allObjects){
			RegisterVRButton(button);
			button.ClickCallback = ButtonClickCallback;
		}
	}
	
	public void clickVrButtonByName(string input){
		bool successfullClick = false;
		VRButton unclickableButton = null;

		Debug.Log("Try to click a vrButton named: " + input);

		// The first active button with the name wins. If every match is inactive, the first
		// inactive match is clicked instead.
		foreach(VRButton button in vrButtonList){
			if(button.gameObject.name == input){
				if(button.gameObject.activeInHierarchy){
					button.Click();
					successfullClick = true;
					break;
				}else{
					if(unclickableButton == null){
						unclickableButton = button;
					}
				}
			}
		}

		if(!successfullClick && unclickableButton != null){
			unclickableButton.Click();
		}
	}

	public void CheckList(){
	}
	
	public void ClearList(){
		vrButtonList.Clear();
	}
	
	
	// method enumerator

	public IEnumerator GetEnumerator(){
		for(int i = 0; i < vrButtonList.Count; i++){
			yield return vrButtonList[i];
		}
	}
	
	public IEnumerable Buttons(){
		for(int i = 0; i < vrButtonList.Count; i++){
			yield return vrButtonList[i];
		}
	}

	public VRButton currentVRButton;
	public VRButton lastVRButton;

	public bool ClickButton(Vector2 screenPos){
		if(raycastCamera == null){
			Debug.Log("no raycastcamera");
			return false;
		}

		Ray ray = raycastCamera.ScreenPointToRay(screenPos);

		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 500)){
			GameObject go = hit.collider.gameObject;
			VRButton vrButton = go.GetComponent<VRButton>();
			// A collider without a VRButton leaves currentVRButton null and returns false, and
			// lastVRButton is kept.
			currentVRButton = vrButton;

			if(lastVRButton != null && lastVRButton != vrButton){
				lastVRButton.HandleHitOut();
			}
			if(vrButton != null){
				vrButton.Click();
				lastVRButton = vrButton;
				return true;
			}
		}
		return false;
	}

	public static bool overGui = false;
	#endregion

	#region private
	buttonDelegate hitCallback;
	buttonDelegate hitoutCallback;
	buttonDelegate clickCallback;
	
	
	void ButtonClickCallback(VRButton vrButton){
		if(clickCallback != null){
			clickCallback(vrButton);
		}
	}
	
	public void ForceHitCallback(VRButton input){
		if(hitCallback != null){
			hitCallback(input);
		}
	}

	public void ForceHitOutCallback(VRButton input){
		if(hitoutCallback != null){
			hitoutCallback(input);
		}
	}
	private void RaycastButtons(){
	
		
		// On the first frame the main camera is adopted and the cast starts next frame.
		if(!raycastObject){
			raycastObject = Camera.main.gameObject;
			return;
		}
		
		Ray ray = new Ray(raycastObject.transform.position, raycastObject.transform.forward);

		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 500)){
			
			Debug.DrawLine(raycastObject.transform.position, hit.point, Color.green);
		
			
			GameObject go = hit.collider.gameObject;
			// This is the offset of the hit point from the object's pivot, which VRButton compares
			// with activationDistance for NEAR clicks. Example: pivot at the origin and hit at
			// (0.03, 0, 0) gives 0.03, which is under the default 0.05.
			float distance = Vector3.Distance(hit.transform.position, hit.point);
			float radius = hit.collider.bounds.size.x /2;
			

			if(API.vrState){
				overGui = true;
			}

			currentVRButton = go.GetComponent<VRButton>();
			if(currentVRButton != null){
				currentVRButton.crossHairDistance = distance;
			}

			// HandleHitOut always runs on the old button. The hit-out callback, and clearing
			// lastVRButton, are skipped when the new button is its child, so hitCallback at 663
			// fires only if the child's state changes.
			if(lastVRButton != null && lastVRButton != currentVRButton){
				lastVRButton.HandleHitOut();
				// make sure its not parent child

				if(currentVRButton != null){

					if(currentVRButton.transform.IsChildOf(lastVRButton.gameObject.transform)){
						// don't hit out, its part of the setup :)
						Debug.Log("supress hitOut on: " + currentVRButton.gameObject.name + " because current button(" + currentVRButton.transform.name + ") is a child");
					}
					else{
						if(hitoutCallback != null){
							hitoutCallback(lastVRButton);
						}
						lastVRButton = null;
						
					}
				}else{
					// A collider without a button ends the hover as empty space does.
					if(hitoutCallback != null){
						hitoutCallback(lastVRButton);
					}
					lastVRButton = null;
				}
				
			}

			
			if(currentVRButton != null){
				VRButtonState state = currentVRButton.State;
				currentVRButton.HandleHit(hit.collider);
				if(hitCallback != null){
					// Fires on fresh entry or when HandleHit changed the state (NONE to HOVER,
					// HOVER to FOCUS), not on every frame of a steady gaze.
					if(lastVRButton == null || currentVRButton.State != state){
						hitCallback(currentVRButton);
					}
				}
				lastVRButton = currentVRButton;
			}

			CrossHair.SetDistance(hit.distance, distance, radius);

		}else{

			
			// Hitting nothing releases the last button and clears the VR-over-GUI flag.
			overGui = false;
			currentVRButton = null;
			if(lastVRButton != null){
				lastVRButton.HandleHitOut();
				if(hitoutCallback != null){
					hitoutCallback(lastVRButton);
				}
				lastVRButton = null;
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the forward ray currently rests on a VRButton's collider.
	/// </summary>
	public bool singleRay(){
		if(raycastObject != null){
			
			Ray ray = new Ray(raycastObject.transform.position, raycastObject.transform.forward);
			
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 500)){
				GameObject go = hit.collider.gameObject;
				VRButton vrButton = go.GetComponent<VRButton>();
				if(vrButton){
					return true;
				}
				return false;
			}
			
			return false;
			
		}else{
			return false;
		}
	}
	#endregion
	
	
	/// <summary>
	/// Setting Active re-enables the colliders, restores the Normal NGUI state and resets timers.
	/// </summary>
	public void ActivateButtons(VRButton exclude){
		foreach(VRButton vrb in vrButtonList){
			if(vrb != exclude){
				vrb.Active = true;
			}
		}
	}
	
}
