/*
 * Logs each lifecycle and visibility callback by name, showing the order in which Unity calls
 * them.
 */
using UnityEngine;

public class testAll : MonoBehaviour {

	void Start()
	{
		Debug.Log("Start");
	}

	void Awake()
	{
		Debug.Log("Awake");
	}

	void OnBecameVisible()
	{
		Debug.Log("OnBecameVisible");
	}
	
	void OnBecameInvisible()
	{
		Debug.Log("OnBecameInvisible");
	}

	void OnEnable()
	{
		Debug.Log("OnEnable");
	}


	void OnDisable()
	{
		Debug.Log("OnDisable");
	}

	// Update is called once per frame
	void Update () {
	
	}
}
