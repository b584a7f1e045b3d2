using UnityEngine;

/// <summary>
/// Has no behaviour; capturing lives in ScreenCapture.
/// </summary>
public class Screenshot : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
