/*
 * Turns on API.vrState at start; vrUI checks this flag every frame.
 */
using UnityEngine;

public class MyViewer : MonoBehaviour {

	void Awake () {
	
	}
	void Start () {
		API.vrState = true;
	}
	
	void Update () {
	
	}
}
