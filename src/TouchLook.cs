/*
 * Turns swipes into rotation of a shared rotator object, parented to the API object, and each
 * frame eases this object toward the rotator. Drag distance is measured in screen widths and
 * scaled by sensitivity, and the pitch is clamped to ±80 degrees. After release, the easing rate
 * falls from dampingStart toward 1 so the motion coasts to a stop. With rootRotation set, yaw also
 * turns the grandparent and this object is not eased.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Touch Look")]
public class TouchLook : MonoBehaviour {
	[Header("Swipe related")]
	public bool touchDown;
	public bool touchUp;
    public bool touchSwiping;
    private Vector2 touchDownPosition;
	private Vector2 lastPosition;
	private float trackTime;
	public bool rootRotation;
	public bool invertX;
	public bool invertY;
	public GameObject rotator;
	
	[Header("Other")]
	float sensitivity = 100f;
	public bool startTimeDamp;
	public float dampingStart = 15;
	public float damping;
	int width;
	API api;
		
	void Awake() {
		if(GameObject.Find("rotator"))
			rotator = GameObject.Find("rotator").gameObject;
		else {
			rotator = Instantiate(new GameObject());
			rotator.name = "rotator";
		}
		api = FindObjectOfType<API>();
		rotator.transform.parent = api.transform;
		width = Screen.width;
		damping = dampingStart;
	}

	/// <summary>
	/// Rescales a touch delta to this frame's length. A delta recorded over 1/30 s in a 1/60 s
	/// frame gives dt = 0.5, which halves it. A zero touch deltaTime gives NaN or infinity, so dt
	/// falls back to 1.
	/// </summary>
	public static Vector2 FixTouchDelta(Touch touch)
	{
		float dt = Time.deltaTime / touch.deltaTime;
		if (float.IsNaN(dt) || float.IsInfinity(dt))
			dt = 1f;
		return touch.deltaPosition * dt;
	}

	public void applyHeadRotation() {
		rotator.transform.rotation = GameObject.Find("Head").transform.rotation;
	}

	void Update () {
		Vector2 movement = Vector2.zero;
		Vector2 mousePosition = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
		if(Input.touchCount != 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began) {
				touchDown = true;
				touchSwiping = true;
				lastPosition = Input.GetTouch(0).position;
			}
			// Movement is a fraction of the screen width read in Awake. For example, a 108-pixel
			// drag on a 1080-pixel-wide screen gives 0.1, which sensitivity turns into 10 degrees.
			movement = (Input.GetTouch(0).position - lastPosition) / width;
			lastPosition = Input.GetTouch(0).position;
			// A second finger ends the swipe as if the first finger had lifted.
			if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.touchCount>1) {
				touchUp = true;
			}
		}

		if(touchDown) {
			touchDown = false;
			startTimeDamp=false;
			damping = dampingStart;
			trackTime = 0;
		}
		if(startTimeDamp) {
			trackTime += Time.deltaTime;
			// SmoothStep clamps trackTime*2 to the range 0 to 1, so damping reaches 1 half a
			// second after release.
			damping = Mathf.SmoothStep(dampingStart,1,trackTime*2);
		}

		//auslaufen der Geschwindigkeit beim Loslassen
		if(!rootRotation) {
			transform.rotation = Quaternion.Slerp(transform.rotation, rotator.transform.rotation, Time.deltaTime*damping);
		}

		if(touchUp) {
			touchSwiping = false;
			touchUp = false;
			//calc whip speed
			startTimeDamp = true;
		}
		if(touchSwiping) { 
			//calculate distance/drag
            float y = sensitivity * movement.y;
            float x = sensitivity * movement.x * -1;
			float limitUD = 80f;
			Vector3 rotateVector = rotator.transform.localEulerAngles;
			// localEulerAngles.x comes back in the range 0 to 360. Folding it to -180..180 lets
			// the ±80 clamp work; for example, 350 becomes -10.
			float upDown = clampAngle(rotateVector.x);
			float clampedUpDown = Mathf.Clamp(upDown+y,-limitUD,limitUD);
			Vector3 xyVector = new Vector3(clampedUpDown, rotateVector.y + x,0);
			rotator.transform.localEulerAngles = xyVector;
        	if(rootRotation) {
				transform.parent.parent.Rotate(Vector3.up, x);
			}
		}
	}
	private float clampAngle(float angle) {
		if(angle > 180) angle = angle-360;
		return angle;
	}
}
