/*
 * Maps the controller's hit, hit-out and click events onto NGUI tween playback. Hover tweens play
 * forward on hit and in reverse on hit-out. Tween containers collapse once gaze leaves them and
 * their contents, and UIPlayTween toggles on click. Start needs a VRButtonController in the scene,
 * and the three handlers are combined with any existing subscribers.
 */
using UnityEngine;
using System.Collections.Generic;

public class VRButtonNguiBehavior : MonoBehaviour {

	public VRButtonController vrbc;
	// Use this for initialization
	void Start () {
		vrbc = FindObjectOfType<VRButtonController>();	
		vrbc.HitCallback += hitCallback;
		vrbc.HitoutCallback += hitOutCallback;
		vrbc.ClickCallback += clickCallback;
	}
	
	public void hitCallback(VRButton vrButton){
		UIPlayTween upt = vrButton.gameObject.GetComponent<UIPlayTween>();
		if(upt && vrButton.HoverOnly){

					// A detached, hidden target is moved onto the button. LookAt(2 * pos) turns
					// its forward axis along the direction from the world origin through pos.
					if(upt.tweenTarget.transform.parent.gameObject != upt.gameObject && upt.tweenTarget.activeSelf == false){
						// reposition tweens target
						Debug.Log("repos tween target");
						upt.tweenTarget.gameObject.transform.position = vrButton.gameObject.transform.position;
						Vector3 pos  = upt.tweenTarget.gameObject.transform.position;
						upt.tweenTarget.gameObject.transform.LookAt(2 * pos);
					}

			upt.Play(true);
		}
		else{
			// Other buttons animate their hover object, preferring UIPlayTween over a bare
			// UITweener.
			if(vrButton.HoverObject){
				
				UIPlayTween uptHover = vrButton.HoverObject.GetComponent<UIPlayTween>();
				if(uptHover){
					Debug.Log("play hover");
					uptHover.Play(true);
				} else{
					UITweener ut = vrButton.HoverObject.GetComponent<UITweener>();
					if(ut){
						ut.PlayForward();
					}
				}
			}
		}
	}
	public void hitOutCallback(VRButton vrButton){
		Debug.Log("hit OUT " + vrButton.gameObject.name + "@" + vrButton.State);
		if(vrButton.HoverObject){
			
			UIPlayTween uptHover = vrButton.HoverObject.GetComponent<UIPlayTween>();
			if(uptHover){
				uptHover.Play(false);
			} else{
				UITweener ut = vrButton.HoverObject.GetComponent<UITweener>();
				if(ut){
					ut.PlayReverse();
				}
			}
		}

		// if out of a tweenContiner, play backwards!
		UIPlayTween upt = vrButton.gameObject.GetComponentInParent<UIPlayTween>();
		// GetComponentInParent includes the button itself. The container reverses only if gaze
		// moved neither into its tweenTarget nor onto the container, and only when it is not set
		// to disable after playing forward.
		if(upt != null){
			VRButton uptvrButton = upt.GetComponent<VRButton>();
			if(uptvrButton != null){
				List<VRButton> vrButtonChildren = new List<VRButton>();
				upt.tweenTarget.GetComponentsInChildren(vrButtonChildren);


				if(vrButtonChildren.Contains(vrbc.currentVRButton) == false && (vrbc.currentVRButton == null || upt.gameObject != vrbc.currentVRButton.gameObject) ){

					// do not play this out, if the new vr button is somewhere intheree
					if(upt.disableWhenFinished != AnimationOrTween.DisableCondition.DisableAfterForward){
						// dont play it out if we start it afterward
						upt.Play(false);
					}


				}
			}
		}


		// if no single ray, recheck parents
		if(vrbc.singleRay() == false){

			// Once no VRButton is under the ray, the hit-out is passed to the nearest VRButton
			// ancestor. Calling the delegate reruns this method for that parent, so the chain
			// walks upward.
			if(vrButton.gameObject.transform.parent != null){
				VRButton parentVR = vrButton.gameObject.transform.parent.GetComponent<VRButton>();
				if(parentVR != null){
					
					Debug.Log("send hit out to parent");
					vrbc.HitoutCallback(parentVR);
					
				}else{
					// check for one layer higher
					parentVR = vrButton.gameObject.transform.parent.GetComponentInParent<VRButton>();
					if(parentVR != null){
						vrbc.HitoutCallback(parentVR);
					}
				}
			}

		}
	}
	
	void clickCallback(VRButton vrButton){
		UIPlayTween upt = vrButton.gameObject.GetComponent<UIPlayTween>();
		if(upt){
			Debug.Log("found! " + vrButton.clickType + " " + API.vrState + " " + upt.tweenTarget.activeSelf);

			// Containers that disable after reverse act as toggles: an open target closes, and a
			// closed one opens unless the button is HoverOnly in VR. Other containers always play
			// forward.
			bool continuesTween = upt.disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterReverse;
			// if continuesTween, we want to click and not hit
			// if its started playing, stop playing
			if(continuesTween){

				if(upt.tweenTarget.activeSelf){
					Debug.Log(upt.tweenTarget.gameObject.name + " is active!!!");
					vrButton.gameObject.GetComponent<UIPlayTween>().Play(false);

				}else 
					if(vrButton.HoverOnly == false || API.vrState == false){
					
					if(upt.tweenTarget.activeSelf == false){
						
						Debug.Log("click auf: "+ vrButton.gameObject.name);
						upt.Play(true);
					}
				}
			}


			else{


				upt.Play(true);
				Debug.Log("PLAY!");

			}
		}
	}
}
