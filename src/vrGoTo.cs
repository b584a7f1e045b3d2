/*
 * Links this object to a vrView, either from the inspector or, at Awake, by matching connectedID
 * against each active vrView, and logs an error when none matches. With addPingPongScale it adds a
 * ping-pong TweenScale that grows by factor, so a scale of 1 and factor 0.1 peaks at 1.1. OnEnable
 * hides lockedHint by scaling it to zero.
 */
using UnityEngine;

public class vrGoTo : MonoBehaviour {

	public vrView connectedVRview;
	public GameObject lockedHint;
	public int connectedID = -1;

	public bool addPingPongScale;
	public float duration;
	public float factor = 0.1f;

	void Awake(){
		if(connectedVRview == null){
			Debug.Log(gameObject.name + " has no connected vr view, search for ID: " + connectedID);
			foreach(vrView vrv in FindObjectsOfType<vrView>()){
				if(connectedID == vrv.id){
					connectedVRview = vrv;
					break;
				}
			}
			if(connectedVRview == null){
				Debug.LogError(gameObject.name + " has no connected vr view!");
			}
		}
	}
	void Start () {
		if(addPingPongScale){
			TweenScale ts = gameObject.AddComponent<TweenScale>();
			ts.duration = duration;
			Vector3 scale = transform.localScale;
			ts.from = scale;
			ts.to = scale + (scale * factor);
			ts.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			ts.style = UITweener.Style.PingPong;
		}
	}

	void OnEnable(){
		if(lockedHint != null){
			lockedHint.transform.localScale = Vector3.zero;
		}
	}

}
