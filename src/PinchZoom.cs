using UnityEngine;
using System.Collections;

public class PinchZoom : MonoBehaviour {
	public Camera cam01;
	public bool textureMode = false;
	UITexture texture;
	public GameObject scaler;
	public GameObject fovLabel;
	TextMesh fovText;

	float perspectiveZoomSpeed = 0.25f;        // The rate of change of the field of view in perspective mode.
	public float fovMin = 50;
	public float fovMax = 100;

	void Start() {
		cam01 = Camera.main;
		texture = GetComponent<UITexture>();
	}

	public void ResetScale() {
		scaler.transform.localScale = new Vector3(1f,1f,1f);
	}

	public void fovTo(string name) {
		int targetFov = int.Parse(name);
		StartCoroutine(FovChange(targetFov));
	}

	IEnumerator FovChange(int targetFov) {
		// Steps 10 degrees per second until the target is passed, so it may overshoot by one
		// frame's step; int.Parse in fovTo throws on a non-numeric name.
		if(targetFov < cam01.fieldOfView) {
			while (cam01.fieldOfView>targetFov) {
				cam01.fieldOfView-=Time.deltaTime*10f;
				yield return 0;
			}
		}
		else {
			while (cam01.fieldOfView<targetFov) {
				cam01.fieldOfView+=Time.deltaTime*10f;
				yield return 0;
			}
		}
	}

	void Update() {
		// If two touches on the screen...
		if (Input.touchCount == 2) {
			if(textureMode) {
				// While pinching the texture is moved under the scaler with dragging off; both are
				// undone when either finger lifts.
				if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began) {
					texture.gameObject.transform.parent = scaler.transform;
					texture.gameObject.GetComponent<UIDragObject>().enabled = false;
				}
				if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended) {
					texture.gameObject.transform.parent = scaler.gameObject.transform.parent;
					texture.gameObject.GetComponent<UIDragObject>().enabled = true;
				}
			}
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			
			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
			
			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
			
			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			
			if(textureMode) {
				float scale = (scaler.transform.localScale.x - (deltaMagnitudeDiff*0.01f));

				// Scale is clamped to the zoom range of the field of view, so scale stays between
				// 0.5 and 2 by default.
				scale = Mathf.Clamp(scale, fovMin / fovMax, fovMax / fovMin);
				scaler.transform.localScale = new Vector3(scale,scale,scale);
			}
			else {
				// ... change the field of view based on the change in distance between the touches.
				cam01.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
				// Make sure the field of view stays between fovMin and fovMax.
				cam01.fieldOfView = Mathf.Clamp(cam01.fieldOfView, fovMin, fovMax);
			}
		}
	}
	
}
