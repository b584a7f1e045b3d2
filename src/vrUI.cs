/*
 * Shows a head-up menu when the main camera pitches to about myAngle degrees and hides it when the
 * view turns away. Awake stores the single Instance and finds the pin sprite, the vrUI root and
 * the vrUIcenter tween. Start subscribes to VR button clicks and can move the content under the
 * center. While API.vrState is on, a pitch inside myAngle ± myAngleSpread opens the menu at the
 * current yaw. Spending more than half a second outside that band, or more than 45 degrees of yaw
 * away, closes it unless freezeVRgui is set.
 */
using UnityEngine;

public class vrUI : MonoBehaviour {
	static UIPlayTween vrUIcenter;

	public bool reparentUI;
	public GameObject vrui;
	public GameObject[] vrUIcontent;
	static UISprite pin;
	public static vrUI Instance;
	public int myAngle = 40;
	public int myAngleSpread = 10;

	public float offTimer;

	public bool localFreeze = true;

	/// <summary>
	/// Static access to the freeze flag of the last instance to run Awake; setting it also switches
	/// the pin sprite to freeze_true or freeze_false.
	/// </summary>
	public static bool freezeVRgui {
		get {
			return Instance.localFreeze;
		}
		set {
			Instance.localFreeze = value;
			if(pin) {
				pin.spriteName = "freeze_" + freezeVRgui.ToString().ToLower();
			}
		}
	}
	void Awake(){
		Instance = this;

		if(GameObject.Find("pin"))
			pin = GameObject.Find("pin").GetComponent<UISprite>();
		if(pin) {
			pin.spriteName = "freeze_"+freezeVRgui.ToString().ToLower();
		}
		vrui = GameObject.Find("vrUI");
		vrUIcenter = GameObject.Find ("vrUIcenter").GetComponent<UIPlayTween>();
		// Only the first content entry is tweened, and Update checks its activeSelf to tell
		// whether the menu is open.
		vrUIcenter.tweenTarget = vrUIcontent[0];
		Debug.Log (vrUIcenter.name);
	}

	void Start() {
		Debug.Log("START vrui");
		VRButtonController vrb = FindObjectOfType<VRButtonController>();
		vrb.ClickCallback += VRClick;
		foreach(GameObject content in vrUIcontent) {
			Debug.Log("deact: "+content.name);
			if(reparentUI) {
				content.transform.parent = vrUIcenter.gameObject.transform;
				content.transform.localPosition = new Vector3(0,0,0);
			}
		}
		vrUIcenter.Play(false);
	}
	private float debugTimer = 0;
	private float initDirection;
	void Update() {
		if(API.vrState) {
			float anglex = Camera.main.transform.eulerAngles.x;
			float angley = Camera.main.transform.eulerAngles.y;
			// With the defaults 40 and 10, any pitch strictly between 30 and 50 degrees counts as
			// looking at the menu.
			if(anglex > myAngle-myAngleSpread && anglex < myAngle+myAngleSpread) {
				if(!vrUIcenter.tweenTarget.activeSelf && !freezeVRgui) {
					initDirection = angley;
					Debug.Log("initDir: "+initDirection);
					vrui.transform.eulerAngles = new Vector3(myAngle,Camera.main.transform.eulerAngles.y,0);
					vrUIcenter.Play(true);
				}
				// Yaw distance from where the menu opened, folded into the range 0 to 180. For
				// example, 350 against 10 gives 340, which folds to 20.
				float angle = Mathf.Abs(initDirection - angley);
				if(Mathf.Abs(angle) >180) { //xy Ebene Sprung beachten
					angle = Mathf.Abs(Mathf.Abs(angle)-360);
				}
				if(angle > 45) {
					offTimer += Time.deltaTime;
				}
				else offTimer = 0;

				debugTimer += Time.deltaTime;
				if(debugTimer > 1f) {
					debugTimer = 0;
					Debug.Log("angle: "+angle);
				}
			} else {
				// The timer also runs outside the pitch band, and a closed menu keeps its yaw
				// matched to the camera.
				offTimer += Time.deltaTime;
				if(!vrUIcenter.tweenTarget.activeSelf) {
					vrui.transform.eulerAngles = new Vector3(myAngle,Camera.main.transform.eulerAngles.y,0);
				}
			}
			if(offTimer > 0.5f && vrUIcenter.tweenTarget.activeSelf && !freezeVRgui) {
				offTimer = 0;
				vrUIcenter.Play(false);
			}
		}
	}
	public void VRClick(VRButton vrbutton) {
		if(vrbutton.name == "pin") {
			freezeVRgui = !freezeVRgui;
		}
	}

	public void adjustVRui(float convergence) {
		GameObject firstChild = vrui.transform.GetChild(0).gameObject; 
		TweenPosition tweenpos = firstChild.GetComponent<TweenPosition>();
		tweenpos.from = firstChild.transform.localPosition;
		// The z offset grows linearly with convergence: 2 gives 719.99946 - 0.5, about 719.5. The
		// scale target is convergence/1.5, so a convergence of 1.5 gives a scale of 1.
		float zOffset = 359.99973f*convergence;
		zOffset -= (convergence/4f);
		tweenpos.to = new Vector3(0, 0, zOffset);
		tweenpos.ResetToBeginning();
		tweenpos.PlayForward();

		TweenScale tweenscale = vrUIcenter.GetComponent<TweenScale>();
		tweenscale.from = vrUIcenter.transform.localScale;
		float scalefix = convergence/1.5f;
		tweenscale.to = new Vector3(scalefix,scalefix,scalefix);
		tweenscale.ResetToBeginning();
		tweenscale.PlayForward();
	}
}
