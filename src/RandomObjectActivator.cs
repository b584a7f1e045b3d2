/*
 * Hides a target object on enable, then decides once per appearance whether to show it. The first
 * visibility event after leaving view flips a coin, unless under three seconds have passed since
 * enabling.
 */
using UnityEngine;

public class RandomObjectActivator : MonoBehaviour {

	public GameObject ObjectToActivate;
	public bool visible;
	float evokeTime;


	// Use this for initialization
	void Start () {
	
	}

	void Awake (){
	}

	void OnBecameVisible()
	{
		if(visible)return;

		if(Time.time - evokeTime > 3f)change();

		visible = true;
	}

	public void Hide(){
		ObjectToActivate.SetActive(false);
	}

	void OnEnable(){
		evokeTime = Time.time;
		ObjectToActivate.SetActive(false);
	}

	void OnBecameInvisible()
	{
		Debug.Log("OnBecameInvisible: "+this.gameObject.name);
	visible = false;
	}

	void change(){
		// Integer Range(0,2) gives 0 or 1, so the target shows on about half of the rolls.
		int check = Random.Range(0,2);
		Debug.Log("change: "+this.gameObject.transform.parent.name+" "+ObjectToActivate.name+"/"+check);
		if(check == 1)ObjectToActivate.SetActive(true);
		else ObjectToActivate.SetActive(false);
	}

	void OnDisable(){

	}

	// Update is called once per frame
	void Update () {
	
	}
}
