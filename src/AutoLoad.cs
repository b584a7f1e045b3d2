using UnityEngine;

public class AutoLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Loads index 1 as soon as this object starts.
		FindObjectOfType<API>().Load(1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
