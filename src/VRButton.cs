/*
 * A gaze-driven button that moves through the states NONE, HOVER, FOCUS and CLICK. Each frame the
 * ray hits it, the controller calls HandleHit with the struck collider, and it calls HandleHitOut
 * once the ray leaves; these two calls drive Hover, Focus and their Leave counterparts. While the
 * button is in FOCUS, Update advances clickTimer until Click fires. Click shows EnableOnClick, can
 * deactivate the button, and then invokes the callback that the controller installs when the
 * button registers in Start. An attached NGUI UIButton mirrors each state change.
 */
using UnityEngine;
using FENTELIX;

public class VRButton : MonoBehaviour {

	public delegate void Callback();
	public float ClickDelay = 0.5f;
	public ClickType clickType;
	public bool deactivateOnClick;
	public bool HoverOnly = false;
	public bool vrOnly = false;
	public bool freeze = false;
	public bool hideCrosshair;
	public bool keepCrosshair;
	public float crossHairDistance = 1f;
	public Color colorOverride = Color.white;
	public VRButtonState vrButtonState;

	public ClickType Type{
		get{ return clickType;}
	}


	VRButton parent;
	float clickTimer;
	UIButton nguiButton;
	public VRButtonState State{
		get { return vrButtonState;}
	}

	public VRButton Parent{
		get { return parent; }
		set { parent = value; }
	}

	[SerializeField] 
	private bool active = true;
	Collider innerCollider;
	Collider outerCollider;

	public GameObject hoverObject;
	public GameObject enableOnClick;
	public GameObject EnableOnClick{
		get { return enableOnClick; }
		set { enableOnClick = value; }
	}
	public bool Active{
		get{
			return active;
		}
		set{
			active = value;
			setActive(value);
		}
	}

	public bool Freeze{
		get{
			return freeze;
		}
		set{
			freeze = value;
		}
	}

	public bool VrOnly{
		get{
			return vrOnly;
		}
		set{
			vrOnly = value;
		}
	}

	public bool DeactivateOnClick{
		get { return deactivateOnClick; }
		set { deactivateOnClick = value; }
	}
	buttonDelegate clickCallback;


	public buttonDelegate ClickCallback{
		set { clickCallback = value; }
	}

	public float activationDistance = 0.05f;
	public float TimerNormalized{
		// Example: with ClickDelay 0.5 and clickTimer 0.25 this returns 0.5. Focus, Click and
		// setActive reset the timer to 0.
		get { return clickTimer / ClickDelay; }
	}

	public bool HideCrosshair{
		get { return hideCrosshair;}
	}

	public GameObject HoverObject{
		get { return hoverObject; }
		set { hoverObject = value; }
	}
	public bool supressHitInTouchMode = false;

	#region UNITY
	/// <summary>
	/// With two colliders, the smaller one (by box size, otherwise by bounds) becomes innerCollider
	/// and the larger becomes outerCollider. With one collider, only innerCollider is set, so
	/// HandleHit never sees an outer hit.
	/// </summary>
	void Awake(){

		Collider[] colliders = GetComponents<Collider>();
		if(colliders != null && colliders.Length > 0){
			innerCollider = colliders[0];
			if(colliders.Length > 1){
				BoxCollider[] boxColliders = GetComponents<BoxCollider>();
				if(boxColliders.Length > 1){
					if(boxColliders[0].size.magnitude < boxColliders[1].size.magnitude){
						outerCollider = boxColliders[1];
					}
					else{
						innerCollider = boxColliders[1];
						outerCollider = boxColliders[0];
					}
				}
				else{
					if(colliders[0].bounds.size.magnitude < colliders[1].bounds.size.magnitude){

						outerCollider = colliders[1];

					} else{
						innerCollider = colliders[1];
						outerCollider = colliders[0];
					}
				}
			}
			
		}




		nguiButton = gameObject.GetComponent<UIButton>();
		if(hoverObject != null){
			HoverObject = hoverObject;
		} else if(transform.Find("hover")){
			HoverObject = transform.Find("hover").gameObject;
		}

		if(transform.Find("EnableOnClick")){
			EnableOnClick = transform.Find("EnableOnClick").gameObject;
		}
	}
	void Start () {
		if(EnableOnClick != null){
			// The click target stays hidden until Click shows it.
			EnableOnClick.SetActive(false);
		}

		VRButtonController vrc = FindObjectOfType<VRButtonController>();
		if(vrc != null){
			// Registration replaces clickCallback with the controller's forwarder. If no
			// controller exists, Click only logs "no callback!".
			vrc.RegisterVRButton(this);
		}
	
	}
	public bool debugClick = false;
	/// <summary>
	/// Only FOCUS advances the timer: TIME clicks after ClickDelay seconds, NEAR clicks after 0.1
	/// s once the crosshair is within activationDistance of the button centre.
	/// </summary>
	void Update () {
		if(vrButtonState == VRButtonState.FOCUS) {
			if(clickType == ClickType.TIME) {
				
				clickTimer += Time.deltaTime;
				// The timer is not reset between frames while the button stays focused. At 60 fps
				// and a 0.5 s delay, the click fires on about the 31st frame.
				if(clickTimer > ClickDelay) {
					Click();
				}
				
			}else if(clickType == ClickType.NEAR && crossHairDistance < activationDistance) {
				clickTimer += Time.deltaTime;
				if(clickTimer > 0.1f) {
					Click();
				}
			}
		}
		
		if(Application.isEditor && debugClick){
			debugClick = false;
			Click();
		}
	}


	#endregion
	#region PUBLIC
	public void HandleHit(Collider col = null){
		// Moving out to the outer ring drops FOCUS or CLICK back to HOVER. This cancels a pending
		// timed click without ending the hover.
		if(col != null && col == outerCollider){

			switch(vrButtonState){
				case VRButtonState.NONE:
					Hover();
					break;
					
				case VRButtonState.FOCUS:
					FocusLeave();
					break;

				case VRButtonState.CLICK:
					FocusLeave();
					break;
					
			}	
			
		} else if(col == innerCollider || col == null){
			switch(vrButtonState){
				case VRButtonState.NONE:
					Hover();

					if(API.vrState){
						Focus();
					}
					break;
				
				case VRButtonState.HOVER:
					if(API.vrState){
						Focus();
					}
					break;
					
			}
		}
	
	}

	public void HandleHitOut(){
		// From CLICK or FOCUS this steps down through HOVER to NONE. If HoverOnly is set,
		// FocusLeave returns early, but HoverLeave still reaches NONE.
		switch(vrButtonState){
			case VRButtonState.CLICK:
				FocusLeave();
				HoverLeave();
				break;
				
			case VRButtonState.FOCUS:
				FocusLeave();
				HoverLeave();
				break;
				
			case VRButtonState.HOVER:
				HoverLeave();
				break;
				
			default:
				vrButtonState = VRButtonState.NONE;
				break;
				
		}
	}
	
	public void Hover(){
		vrButtonState = VRButtonState.HOVER;
		
		if(nguiButton != null){
			nguiButton.SetState(UIButtonColor.State.Hover, false);
		}
	}
	
	public void HoverLeave(){
		// Unity's overloaded bool check skips buttons already destroyed when a late hit-out
		// arrives.
		if(!this) {return;}
		vrButtonState = VRButtonState.NONE;	
		// Inactive buttons keep their Disabled NGUI look.
		if(nguiButton != null && Active){
			nguiButton.SetState(UIButtonColor.State.Normal, false);
		}
	}
	
	public void Focus(){
		if(HoverOnly) {return;}
		
		vrButtonState = VRButtonState.FOCUS;
		clickTimer = 0;
		if(nguiButton != null){
			if(clickType != ClickType.NONE && HoverOnly == false){
				nguiButton.SetState(UIButtonColor.State.Hover, false);
			}
		}
	}
	
	public void FocusLeave(){
		if(HoverOnly){return;}
		if(!this) {return;}

		vrButtonState = VRButtonState.HOVER;	
		if(nguiButton != null && Active){
			nguiButton.SetState(UIButtonColor.State.Normal, false);
		}
	}
	#endregion
	#region EVENTS

	/// <summary>
	/// Handles NGUI/touch clicks outside VR. Click's SendMessage also lands here, but state is then
	/// CLICK, so nothing happens.
	/// </summary>
	void OnClick(){
		if(!API.vrState){
		Debug.Log("vrb-OnClick: " + gameObject.name + " state: " + vrButtonState);
		switch(vrButtonState){
			case VRButtonState.FOCUS:
				HandleHitOut();
				break;
				
			case VRButtonState.NONE:
			case VRButtonState.HOVER:
				// This path invokes the callback directly and skips Click, so EnableOnClick and
				// deactivateOnClick are not applied.
				if(clickCallback != null && HoverOnly == false){

					vrButtonState = VRButtonState.CLICK;
					clickTimer = 0;
					
					if(clickCallback != null){
						clickCallback(this);
					}

					vrButtonState = VRButtonState.NONE;
					
				}else{
					Focus();
				}
				break;
		}
		}
	}
	#endregion
	
	public void Click() {
		if(HoverOnly){
			
			return;
			
		}
		Debug.Log(string.Format("Click({0}, {1})", gameObject.name, " type: " + clickType));
		vrButtonState = VRButtonState.CLICK;
		clickTimer = 0;

		if(nguiButton != null){
			nguiButton.SetState(UIButtonColor.State.Pressed, false);
		}
		gameObject.SendMessage("OnClick");
		if(EnableOnClick != null){


			// A separate EnableOnClick target replaces the button by hiding its GameObject. A
			// child target is shown alongside the button.
			if(EnableOnClick.transform.parent != transform){
				gameObject.SetActive(false);
			}
			EnableOnClick.SetActive(true);
		}

		if(deactivateOnClick){
			Active = false;
		}

		if(clickCallback != null){
			clickCallback(this);				
		}else{
			Debug.Log("no callback!");
		}
	}
	
	/// <summary>
	/// Disabling both colliders hides the button from the raycast entirely.
	/// </summary>
	void setActive(bool v){
		if(outerCollider != null){
			outerCollider.enabled = v;
		}
		if(innerCollider != null){
			innerCollider.enabled = v;
		}
		
		if(nguiButton != null){
			nguiButton.SetState(v?UIButtonColor.State.Normal:UIButtonColor.State.Disabled, false);
		}
		
		clickTimer = 0;
		
	}
}
