/*
 * A VR-only progress panel for SphereBuilder. Its canvas is enabled only in VR, it turns to follow
 * the camera's yaw in 90-degree steps, and it prints the build progress each frame.
 * BuildingStarted enables the component and plays the tween forward. BuildingEnded disables it and
 * reverses the tween, or resets it when the panel is inactive.
 */
using UnityEngine;
using FENTELIX;
using UnityEngine.UI;

public class vrProgress : MonoBehaviour {

	private Text progressText;
	UITweener tween;
	Canvas canvas;

	// Use this for initialization
	void Awake () {
		canvas = GetComponent<Canvas>();
		progressText = GetComponentInChildren<Text>();
		tween = GetComponentInChildren<UITweener>();


		StaticTools.resetTween(tween);
	}

	void Start(){
		SphereBuilder.sphereMaster.BuildingStarted += BuildingStarted;
		SphereBuilder.sphereMaster.BuildingEnded += BuildingEnded;
	}

	void OnEnable(){
	}

	// Update is called once per frame
	void Update () {
		if(!API.vrState && canvas.enabled == true){
			canvas.enabled = false;
		}
		
		
		if(API.vrState && canvas.enabled == false){
			canvas.enabled = true;
		}

		float eulery = StaticTools.clampAngle(transform.eulerAngles.y);
		float euleryCam = StaticTools.clampAngle(Camera.main.transform.eulerAngles.y);

		float delta = StaticTools.clampAngle(eulery - euleryCam);
		// A positive yaw difference turns the panel by -90 degrees and a negative one by +90,
		// snapping it toward the camera once they are more than 45 degrees apart.
		int dir = delta >= 0 ? - 1 : 1;
		
		if(Mathf.Abs(delta) > 45){
			transform.Rotate(Vector3.up, 90 * dir);
		}
		progressText.text = GetProgressText();
	}


	string GetProgressText(){

		
		if(SphereBuilder.progress == 0f){
			return "INIT";
		}
		
		if(SphereBuilder.progress == 1f ){
			return "CREATE";
		}

	
		// N2 keeps two decimals, so 0.4567 prints as 45.67%.
		return (SphereBuilder.progress * 100).ToString("N2") + "%";
	}

	void BuildingStarted(){
		enabled = true;
		tween.Play(true);
		tween.ResetToBeginning();
	}

	void BuildingEnded(string error){
		enabled = false;
		// A tween cannot play on an inactive object, so it is reset instead.
		if(gameObject.activeInHierarchy){
			tween.Play(false);
		}else{
			StaticTools.resetTween(tween);
		}
	}
}
