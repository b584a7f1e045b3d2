/*
 * Shows the sphere build progress in a child label while a build runs. The start event from
 * SphereBuilder.sphereMaster enables this component and plays its tween forward. The end event
 * disables it and plays the tween back, or resets the tween when the object is inactive.
 */
using UnityEngine;

public class SingleProgress : MonoBehaviour {

	UILabel progressText;
	UITweener tween;

	void Awake () {
		progressText = this.GetComponentInChildren<UILabel>();
		tween = this.GetComponent<UITweener>();
		StaticTools.resetTween(tween);
		SphereBuilder.sphereMaster.BuildingStarted += BuildingStarted;
		SphereBuilder.sphereMaster.BuildingEnded += BuildingEnded;
	}

	// Use this for initialization
	void Start () {
		
	}

	void OnDestroy(){
		SphereBuilder.sphereMaster.BuildingStarted -= BuildingStarted;
		SphereBuilder.sphereMaster.BuildingEnded -= BuildingEnded;
	}

	void OnEnable(){
	}

	// Update is called once per frame
	void Update () {
		progressText.text = GetProgressText();
	}
	string GetProgressText(){
		// Exactly 0 reads INIT and exactly 1 reads CREATE; a value in between, such as 0.4567,
		// shows as 45.67%.
		if(SphereBuilder.progress == 0f)
			return "INIT";
		if(SphereBuilder.progress == 1f)
			return "CREATE";
		return (SphereBuilder.progress*100f).ToString("N2")+"%";
	}

	void BuildingStarted(){
		this.enabled = true;
		tween.Play(true);
		tween.ResetToBeginning();
	}

	void BuildingEnded(string error){
		this.enabled = false;
		if(this.gameObject.activeInHierarchy){
			tween.Play(false);
		}else{
			StaticTools.resetTween(tween);
		}
	}


}
